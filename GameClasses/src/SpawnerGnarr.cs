/*
 * Spawns male or female Gnarr enemies, depending on the clamped Gender setting. PostLoad creates
 * both object pools and LevelDestroy frees them. Each spawn takes an object from the selected
 * pool, but only while the global live count is below its maximum. The static helpers kill or
 * purge members of both pools.
 */
using System;
using Microsoft.Xna.Framework;

[LevEditClass]
public class SpawnerGnarr : Spawner
	{
	int genderType = 0;
    [LevEditInt]
    public int Gender
        {
        get { return genderType; }
        // Clamps out-of-range values, so 5 becomes 1 and -3 becomes 0.
        set { 
                int newVal = value;
                if (newVal < 0) newVal = 0;
                if (newVal > 1) newVal = 1;
                genderType = newVal; 
                }
        }

	public override void Initialize( Level newLevel, Vector2 startPos, String objName )
		{
		base.Initialize( newLevel, startPos, objName );
		drawNodeName = @"monsters\spawner_gnarr";

		}

	public override void PostLoad()
		{
		base.PostLoad();

		GnarrMale.SpawnObjList( this, Layer );
        GnarrFemale.SpawnObjList(this, Layer);
		}

	public override void LevelDestroy()
		{
		base.LevelDestroy();
		GnarrMale.destroyObjList();
		GnarrFemale.destroyObjList();
		}


	public override void spawn( Int32 newThreadIndex, Vector2 spawnPos )
		{
		GameObj newGnarr = null;
		ManyList objList = null;

        // Nothing is taken from a pool once the live count reaches the limit. newGnarr then stays
        // null and no enemy is spawned.
        if ( GnarrBase.gnarrLiveCount < GnarrBase.gnarrLiveMax)
            switch ( genderType )
                {
                // Every value other than 1, including the default 0, uses the male pool.
                default:
                    objList = GnarrMale.ObjListAccess;
                    newGnarr = GnarrMale.ObjListAccess.GetNew();
                    break;
                case 1:
                    objList = GnarrFemale.ObjListAccess;
                    newGnarr = GnarrFemale.ObjListAccess.GetNew();
                    break;
                }

		// GetNew can return null when the pool has nothing free; in that case the spawn is
		// skipped.
		if ( newGnarr != null )
			{
			( ( GnarrBase )newGnarr ).SpawnInGameplay( objList, spawnPos, Vector2.Zero, newThreadIndex );
			BaseSpawnSetup( ( Enemy )newGnarr, this );
			}
		// Assigned even when nothing was spawned, so lastSpawned can be null after a call.
		lastSpawned = newGnarr;
		}

	public static void DieAllPurgeVolume( GameObj objCheck )
		{
		Enemy.DieAllPurgeVolume( GnarrMale.ObjListAccess, objCheck );
		Enemy.DieAllPurgeVolume( GnarrFemale.ObjListAccess, objCheck );
		}

	public static void DieAll()
		{
		GnarrMale.DieAll();
		GnarrFemale.DieAll();
		}
	}
