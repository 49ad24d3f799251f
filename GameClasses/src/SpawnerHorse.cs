/*
 * Places ObbedexHorse enemies taken from the horse class's shared static pool: PostLoad builds
 * that pool, spawn takes an idle horse and places it, and LevelDestroy tears the pool down. The
 * spawn point can follow a linked object or another spawner's latest enemy, shifted by an
 * editor-set Y offset, and the attach and close-range flags are passed on to each horse.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Design;

[LevEditClass]
public class SpawnerHorse : Spawner
{
    /// <summary>
    /// Editor-placed spawner that hands out pooled ObbedexHorse enemies instead of creating new
    /// objects at spawn time.
    /// </summary>
    public override void Initialize(Level newLevel, Vector2 startPos, string objName)
    {
        base.Initialize(newLevel, startPos, objName);
        drawNodeName = "monsters\\spawner_horse";
    }

    public override void PostLoad()
    {
        base.PostLoad();
        // Only the first horse spawner to load builds the pool; the others find it already
        // present.
        ObbedexHorse.SpawnObjList(this, Layer);
    }

    public override void LevelDestroy()
    {
        base.LevelDestroy();
        // The pool is shared, so this destroys it for every horse spawner.
        ObbedexHorse.destroyObjList();
    }

    public override void spawn(int newThreadIndex, Vector2 spawnPos)
    {
        GameObj tempEnemyObj = null;
        ManyList tempManyList = null;
        tempManyList = ObbedexHorse.ObjListAccess;
        // GetNew may return null when no pooled horse is idle; then nothing spawns.
        tempEnemyObj = (GameObj)ObbedexHorse.ObjListAccess.GetNew();
        if (tempEnemyObj != null)
        {
            if (locationObjLink != -1)
            {
                GameObj connObj = ConnectObj(locationObjLink);
                if (connObj != null)
                {
                    // A linked spawner supplies its latest live enemy's position; if it has none,
                    // the given spawnPos is kept, but the Y offset is still added.
                    if (connObj is Spawner)
                    {
                        Spawner tempSpawner = (Spawner)connObj;
                        if (tempSpawner.LastSpawned != null &&
                            !tempSpawner.LastSpawned.Deleted)
                        {
                            spawnPos = tempSpawner.LastSpawned.Pos;
                        }
                    }
                    else
                    {
                        spawnPos = connObj.Pos;
                    }
                    spawnPos.Y += locationObjYOffset;
                }
            }
            ((ObbedexHorse)tempEnemyObj).SpawnInGameplay(tempManyList, spawnPos, Vector2.Zero, 
                newThreadIndex, useAttachInfo, closeRange);
            BaseSpawnSetup((Enemy)tempEnemyObj, this);
        }
        // Set even when nothing spawned, so LastSpawned becomes null on an empty pool.
        lastSpawned = tempEnemyObj;
    }

    [LevEditGameObjLink]
    public int LocationObjLink
    {
        get { return locationObjLink; }
        set { locationObjLink = value; }
    }

    [LevEditFloat]
    public float LocationObjYOffset
    {
        get { return locationObjYOffset; }
        set { locationObjYOffset = value; }
    }

    [LevEditBool]
    public bool UseAttachInfo
    {
        get { return useAttachInfo; }
        set { useAttachInfo = value; }
    }

    [LevEditBool]
    public bool CloseRange
    {
        get { return closeRange; }
        set { closeRange = value; }
    }

    /// <summary>
    /// -1 means no linked object, so the given spawn position is used unchanged.
    /// </summary>
    private int locationObjLink = -1;
    private float locationObjYOffset = 0.0f;
    private bool useAttachInfo = false;
    private bool closeRange = false;
}
