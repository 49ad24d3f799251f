/*
 * Spawns LavaGollem enemies from a shared pool. PostLoad builds the pool and resolves the editor
 * link to an intro start point. spawn takes an idle gollem, gives it the intro spot when intros
 * are on, launches it and runs the base setup, and LevelDestroy tears the pool down.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace CloudberryKingdom
{
    [LevEditClass]
    public class SpawnerGollem : Spawner
    {
        private GameObj introStartPoint = null;
        [LevEditGameObjLink]
        public int IntroStartPoint
        {
            // Holds the editor's link id, which PostLoad turns into the introStartPoint object.
            get { return introStartPointLink; }
            set { introStartPointLink = value; }
        }
        protected int introStartPointLink = -1;

        #region Initialize
        public override void Initialize(Level newLevel, Vector2 startPos, string objName)
        {
            base.Initialize(newLevel, startPos, objName);

            drawNodeName = @"monsters\spawner_chimputee";
        }
        #endregion

        #region PostLoad
        public override void PostLoad()
        {
            base.PostLoad();
            
            LavaGollem.SpawnObjList(this, this.Layer);
            introStartPoint = ConnectObj(introStartPointLink);
        }
        #endregion

        #region DestroyLevel
        public override void LevelDestroy()
        {
            base.LevelDestroy();

            LavaGollem.destroyObjList();
        }
        #endregion

        /// <summary>
        /// Spawns LavaGollem(s).
        /// </summary>
        #region Spawn
        public override void spawn(int newThreadIndex, Vector2 spawnPos)
        {
            GameObj obj = null;

            ManyList lavaObjList = LavaGollem.ObjListAccess;
            // GetNew returns null when no idle gollem is free; nothing spawns then, and
            // lastSpawned becomes null.
            obj = LavaGollem.ObjListAccess.GetNew();
            if (obj != null)
            {
                if (this.DoIntro)
                {
                    if (introStartPoint != null)
                        ((LavaGollem)obj).setIntroSpot(introStartPoint.Pos);
                }

                ((LavaGollem)obj).SpawnInGameplay(lavaObjList, spawnPos, Vector2.Zero, newThreadIndex, this.DoIntro);
                BaseSpawnSetup((Enemy)obj, this);
            }

            lastSpawned = obj;
        }
        #endregion
    }
}
