/*
 * Places pooled Vuvu enemies into the level: PostLoad makes sure the shared Vuvu pool exists,
 * spawn takes a free pool entry, resets it at the spawn position and applies the common spawner
 * setup, and LevelDestroy tears the shared pool down.
 */
using Microsoft.Xna.Framework;
using GameClasses;

namespace GameClasses
{
    [LevEditClass()]    
    public class SpawnerVuvu : Spawner
    {
        public override void Initialize(Level newLevel, Vector2 startPos, string objName)
        {
            base.Initialize(newLevel, startPos, objName);
            drawNodeName = "monsters\\spawner_horse";

            Tint = Vector3.UnitX;
        }

        public override void PostLoad()
        {
            base.PostLoad();

            // Only the first spawner to load builds the pool; the rest share it.
            Vuvu.SpawnObjList(this, Layer);
        }

        public override void LevelDestroy()
        {
            base.LevelDestroy();
            // The null check inside makes this do nothing once the pool is gone, so several
            // spawners can call it.
            Vuvu.destroyObjList();
        }

        public override void spawn(int newThreadIndex, Vector2 spawnPos)
        {
            GameObj newEnemy = null;
            ManyList newList = null;

            // The shared pool is handed to the new enemy as its owning list.
            newList = Vuvu.ObjListAccess;
            // Pool exhausted gives null: nothing spawns and lastSpawned is cleared.
            newEnemy = (GameObj)Vuvu.ObjListAccess.GetNew();
            if (newEnemy != null)
            {
                ((Vuvu)newEnemy).SpawnInGameplay(newList, spawnPos, Vector2.Zero, newThreadIndex);

                BaseSpawnSetup((Enemy)newEnemy, this);
            }

            lastSpawned = newEnemy;
        }

    }
}
