/*
 * A spawner that shows the gnarr spawner model and makes sure the Flea pool exists. It resolves a
 * trigger volume and a target volume from editor link ids. Each spawn takes a free Flea from the
 * pool, starts it at the spawn position, applies the shared spawner setup and gives it both
 * volumes.
 */
using Microsoft.Xna.Framework;

namespace GameClasses
{
    [LevEditClass]
    public class SpawnerFlea : Spawner
    {
        [LevEditGameObjLink]
        public int FleaTriggerVolumeLink
        {
            get { return triggerVolumeLink; }
            set { triggerVolumeLink = value; }
        }
        [LevEditGameObjLink]
        public int TargetVolumeLink
        {
            get { return targetVolumeLink; }
            set { targetVolumeLink = value; }
        }


        public override void Initialize(Level newLevel, Vector2 startPos, string objName)
        {
            base.Initialize(newLevel, startPos, objName);

            drawNodeName = "monsters\\spawner_gnarr";

        }

        public override void PostLoad()
        {
            base.PostLoad();

            Flea.SpawnObjList(this, Layer);

            // Links are resolved after base.PostLoad, and unresolved or unset links leave the
            // volumes as returned by ConnectObj.
            targetVolume = ConnectObj(targetVolumeLink);
            triggerVolume = ConnectObj(triggerVolumeLink);
        }

        public override void LevelDestroy()
        {
            base.LevelDestroy();
            // The Flea pool is static, so this destroys it for every flea spawner at once.
            Flea.destroyObjList();
        }


        public override void spawn(int newThreadIndex, Vector2 spawnPos)
        {
            GameObj enemy = null;
            ManyList manyListUsed = null;


            manyListUsed = Flea.ObjListAccess;
            enemy = Flea.ObjListAccess.GetNew();


            // When the pool has no free Flea, nothing spawns and lastSpawned becomes null.
            if (enemy != null)
            {
                ((Flea)enemy).SpawnInGameplay(manyListUsed,
                                             spawnPos, Vector2.Zero,
                                             newThreadIndex);

                BaseSpawnSetup((Enemy)enemy, this);
                ((Flea)enemy).setVolumes(triggerVolume, targetVolume);
            }

            lastSpawned = enemy;

        }
        protected GameObj triggerVolume = null;
        /// <summary>
        /// Both link ids default to -1 until the editor sets them.
        /// </summary>
        protected int triggerVolumeLink = -1;
        protected GameObj targetVolume = null;
        protected int targetVolumeLink = -1;

    }
}
