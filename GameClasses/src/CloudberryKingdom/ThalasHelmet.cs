/*
 * An armor piece with 200 health, drawn from one class-wide pool of helmets. SpawnObjList builds
 * the pool once with 20 objects and puts them all to sleep. spawnInGameplay takes a free helmet,
 * resets it and restores its health and collision, or returns null. destroyObjList kills every
 * pooled helmet and drops the pool, so the next SpawnObjList builds a fresh one.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Key = Microsoft.Xna.Framework.Input.Keys;
using Buttons = Microsoft.Xna.Framework.Input.Buttons;

namespace CloudberryKingdom
{
    [LevEditClass]
    public class ThalasHelmet : DinoArmorBase
    {
        public override void Initialize(Level newLevel, Vector2 startPos, string objName)
        {
            base.Initialize(newLevel, startPos, objName);

            drawNodeName = "monsters\\Thalas_mask";
            gameplayName = "monsters\\Thalas_mask";
            healthMax = 200;
        }

        public override void PostLoad()
        {
            base.PostLoad();

            PlayAnim(0, AnimBlend.defaultBlendTime, 1.0f);
            health = healthMax;
        }

        /// <summary>
        /// Destroying any one helmet tears down the whole shared pool.
        /// </summary>
        public override void LevelDestroy()
        {
            base.LevelDestroy();

            LevelDestroyStatic();
        }

        /// <summary>
        /// Callers must handle null, which is returned when the pool has no free helmet.
        /// </summary>
        public static ThalasHelmet spawnInGameplay()
        {
            ThalasHelmet newObj = (ThalasHelmet)ObjListAccess.GetNew();

            if (newObj == null)
            {
                return null;
            }
            else
            {
                newObj.Reset();
                newObj.health = newObj.healthMax;
                newObj.CollOn = true;
            }
            return newObj;
        }

        public static void LevelDestroyStatic()
        {
            destroyObjList();
        }

        public override void Update(FrameTime frameTime, int newThreadIndex)
        {
            base.Update(frameTime, newThreadIndex);
        }
        public override void Draw(GraphicsDeviceManager graphics, DebugDraw ddraw, CamInfo camInfo)
        {
            base.Draw(graphics, ddraw, camInfo);
        }

        #region objlist stuff
        protected static ManyList objList = null;
        public static ManyList ObjListAccess { get { return objList; } }
        /// <summary>
        /// The number of helmets created up front by SpawnObjList.
        /// </summary>
        private static int preMakeObjList = 20;
        public static void SpawnObjList(GameObj obj, GameLayer useLayer)
        {
            // Because of this check, repeat calls while the pool exists change nothing, so several
            // makers can call it safely.
            if (objList == null)
            {
                objList = new ManyList();

                for (int i = 0; i < preMakeObjList; i++)
                {
                    SpawnObjForList(objList, obj, useLayer);
                }

                // All of the objects in the list start out sleeping
                objList.DieAll();
            }
        }

        /// <summary>
        /// Reuses a free pooled helmet when one exists; otherwise it spawns a new one outside the
        /// layer and links it to the pool node and list. Maker is set in both cases.
        /// </summary>
        private static void SpawnObjForList(ManyList newManyList, GameObj obj, GameLayer useLayer)
        {
            ThalasHelmet newObj = (ThalasHelmet)objList.GetNew();

            // If there isn't an object available, spawn one
            if (newObj == null)
            {
                newObj = (ThalasHelmet)GameObj.SpawnObj("CloudberryKingdom.ThalasHelmet", obj, obj, obj.Pos, 0, obj.Scale,
                                                                     1, 1, obj.LevelAccess, useLayer, GameObj.AddStyle.DONT_ADD);
                newObj.ManyNode = objList.AddNewObj(newObj);
                newObj.ManyListAccess = newManyList;

                obj.ASSERT(obj.DepthFull == 0, "DepthFull is not zero for this shot--probably an object in the wrong layer.");
            }

            newObj.Maker = obj;
        }

        public static void destroyObjList()
        {
            if (objList != null)
            {
                objList.DieAll();
                // objList is cleared before LevelDestroyStatic runs, so when that call comes back
                // into destroyObjList, the null check stops it.
                objList = null;
                LevelDestroyStatic();
            }
        }
        #endregion
    }
}
