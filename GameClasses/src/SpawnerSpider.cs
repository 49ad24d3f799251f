/*
 * A spawner that produces SpiderBig enemies from a shared object list. PostLoad fills that list
 * for this spawner's layer and LevelDestroy tears it down. spawn takes one object from the list,
 * places it, applies the common spawn setup and optionally enables jumpthrough collision.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;


[LevEditClass]
public class SpawnerSpider : Spawner
{
    int soldierType = 0;

    [LevEditInt]
    public int SoldierSize
    {
        get
        {
            return soldierType;
        }
        set
        {
            // Every value is clamped to 0, the only type that spawn handles.
            int val = value;

            if( val < 0 )
            {
                val = 0;
            }
            if( val > 0 )
            {
                val = 0;
            }


            soldierType = val;
        }
    }

    bool hitsJumpthrough = false;

    [LevEditBool]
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

    bool useAttachInfo = false;
    [LevEditBool]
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

    public override void Initialize(Level newLevel, Vector2 startPos, string objName)
    {
        base.Initialize(newLevel, startPos, objName);
        drawNodeName = "monsters\\spawner_biomech";
    }

    override public void PostLoad()
    {
        base.PostLoad();

        SpiderBig.SpawnObjList(this, Layer);
    }

    override public void LevelDestroy()
    {
        base.LevelDestroy();

        SpiderBig.destroyObjList();
    }

    override public void spawn(int newThreadIndex, Vector2 spawnPos)
    {
        GameObj spawned_obj = null;

        ManyList ml = null;

        switch (soldierType)
        {
            case 0:
                {
                    ml = SpiderBig.ObjListAccess;
                    // GetNew can return null, in which case nothing spawns and lastSpawned becomes
                    // null.
                    spawned_obj = ml.GetNew();
                    if (spawned_obj != null)
                    {
                        SpiderBig spawned_obj_cast = (SpiderBig)spawned_obj;
                        spawned_obj_cast.SpawnInGameplay(ml, spawnPos, Vector2.Zero, newThreadIndex, DoIntro);

                        BaseSpawnSetup((Enemy)spawned_obj, this);

                        // Jumpthrough collision is enabled after the common spawn setup has run.
                        if (hitsJumpthrough)
                        {
                            spawned_obj_cast.SetForJumpthrough();
                        }
                    }
                }
                break;
        }

        lastSpawned = spawned_obj;
    }


}
