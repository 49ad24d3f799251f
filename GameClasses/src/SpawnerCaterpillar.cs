/*
 * Spawns caterpillar enemies for a level-editor spawner. PostLoad makes the shared Caterfighter
 * and CaterfighterHead pools, and LevelDestroy tears them down. In spawn, a Caterfighter is taken
 * from its pool and placed with SpawnInGameplay, then given the base spawn setup, then this
 * spawner's jumpthrough and fade options. The editor properties only store values that spawn reads
 * later.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

[LevEditClassAttribute()]
public class SpawnerCaterpillar : Spawner
{
    /// <summary>
    /// Written only through SoldierSize, which keeps it at 0 or 1.
    /// </summary>
    private int soldierType = 0;

	private bool hitsJumpthrough = false;	

	private bool useAttachInfo = false;

    private bool fadesOnDeath = false;
#region LevelDesignerMethods

	[LevEditInt()]
	public int SoldierSize
	{
		get
		{
			return this.soldierType;
		}
		set
		{
			// Clamped to the range from 0 to 1.
			if (value < 0)
				value = 0;
			if (value > 1)
				value = 1;
			this.soldierType = value;			
		}
	}

    [LevEditBool()]
    public bool HitsJumpthrough
    {
        get
        {
            return hitsJumpthrough;
        }
        set
        {
            hitsJumpthrough = value;
        }
    }

    [LevEditBool()]
    public bool UseAttachInfo
    {
        get
        {
            return useAttachInfo;
        }
        set
        {
            useAttachInfo = value;
        }
    }

    [LevEditBool()]
    public bool FadesOnDeath
    {
        get
        {
            return fadesOnDeath;
        }
        set
        {
            fadesOnDeath = value;
        }
    }

#endregion LevelDesignerMethods


	public override void Initialize(Level newLevel, Vector2 startPos, string objName)
	{
		base.Initialize (newLevel, startPos, objName);
		this.drawNodeName = "monsters\\spawner_biomech";
	}

	public override void PostLoad()
	{
		base.PostLoad();
		// Both pools have to exist before the first spawn call, since spawn takes from them
		// directly.
		Caterfighter.SpawnObjList(this, this.Layer);
        CaterfighterHead.SpawnObjList(this, this.Layer);
	}

	public override void LevelDestroy()
	{
		base.LevelDestroy ();
		Caterfighter.destroyObjList();
        CaterfighterHead.LevelDestroyStatic();
	}

	public override void spawn(int newThreadIndex, Vector2 spawnPos)
	{
		GameObj newGuy = null;
        ManyList listFrom = null;

        // Only type 0 spawns anything; other sizes leave newGuy null, so nothing spawns and
        // lastSpawned is set to null.
        switch (this.soldierType)
        {
            case 0:
                // The pool is kept in listFrom so that SpawnInGameplay receives the same list the
                // object came from.
                listFrom = Caterfighter.ObjListAccess;                
                newGuy = Caterfighter.ObjListAccess.GetNew();
                break;
		}

        if (newGuy != null)
        {
            Caterfighter spawnedObj = (Caterfighter)newGuy;
            // DoIntro is passed through, so this spawner decides whether the new enemy plays its
            // intro.
            spawnedObj.SpawnInGameplay(listFrom, spawnPos, Vector2.Zero, newThreadIndex, this.DoIntro);
            BaseSpawnSetup((Enemy)newGuy, this);

			// Jumpthrough is only switched on here; a false flag makes no call.
			if (this.hitsJumpthrough)
			{
				spawnedObj.SetForJumpthrough();
			}

			// This is assigned on every spawn, so a reused pooled Caterfighter always takes this
			// spawner's setting.
			spawnedObj.FadesOnDeath = fadesOnDeath;
        }
        // Set even when nothing spawned, so a failed spawn clears lastSpawned.
        this.lastSpawned = newGuy;
    }
}
