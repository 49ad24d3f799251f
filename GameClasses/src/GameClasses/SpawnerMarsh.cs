/*
 * Places Marshhopper enemies from Marshhopper's static pool: PostLoad builds the pool in the
 * spawner's layer, spawn takes a free instance and sets it up at spawnPos, and LevelDestroy tears
 * the pool down.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace GameClasses
{
    //! Marshhopper spawner.
    [LevEditClass]
    public class SpawnerMarsh : Spawner
    {
        public override void  Initialize(Level newLevel, Vector2 startPos, string objName)
        {
            base.Initialize(newLevel, startPos, objName);

            drawNodeName = "monsters\\spawner_marshhopper";
        }

        public override void PostLoad()
        {
            base.PostLoad();
            
           Marshhopper.SpawnObjList(this, Layer);
        }

        public override void LevelDestroy()
        {
            base.LevelDestroy();

            Marshhopper.destroyObjList();
        }
        
        //! This calls an Enemy class function in order to kill all enemies in certain volume.
        public static void DieAllPurgeVolume(GameObj objCheck)
        {
            // Passes Marshhopper's pool so only pooled marshhoppers inside objCheck's volume are
            // killed.
            Enemy.DieAllPurgeVolume(Marshhopper.ObjListAccess, objCheck);
        }


        public override void spawn(int newThreadIndex, Vector2 spawnPos)
        {
            GameObj obj = null;
            ManyList manyList = null;

           
            manyList = Marshhopper.ObjListAccess;
            // GetNew gives null when no pooled enemy is free; then nothing spawns and lastSpawned
            // becomes null.
            obj = Marshhopper.ObjListAccess.GetNew();
           


            if (obj != null)
            {
                ((Marshhopper)obj).SpawnInGameplay(manyList,
                spawnPos, Vector2.Zero, newThreadIndex);



                BaseSpawnSetup((Enemy)obj, this);

            }
            lastSpawned = obj;

        }   

    }


}
