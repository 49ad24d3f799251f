/*
 * A destructible hamster-wheel segment that passes all damage it takes to its HamsterBoss, and can
 * be knocked loose to tumble off under reduced gravity. Segments come from a shared static pool of
 * 16 that SpawnObjList builds once and destroyObjList tears down. setParentHamster must be called
 * before any hit arrives, because the parent field starts null. Calling explode switches collision
 * off and starts the fall that Update plays out each frame. Reset turns collision back on and
 * refills health only for a segment that had collision switched off.
 */
using Microsoft.Xna.Framework;

namespace ProjectMayhem
{
    [LevEditClass]
    public class HamsterWheelSection : Enemy
    {
        public override void Initialize(Level newLevel, Vector2 startPos, string objName)
        {
            base.Initialize(newLevel, startPos, objName);

            drawNodeName = "";
            gameplayName = "monsters\\hamsterwheelseg";
            healthMax = 3;
            health = healthMax;
            A_U = true;
        }

        bool exploding = false;
        HamsterBoss parentHamster = null;
        /// <summary>
        /// This starting value only lasts until explode replaces it with a random spin rate.
        /// </summary>
        float explodeTorque = 0.001f;

        public void explode()
        {
            exploding = true;
            CollOn = false;

            float horVel = 1;
            // With horVel = 1 the sideways speed falls in [-0.5, 0.5). The vertical speed falls in
            // [0, 3).
            vel.X = (float)MidGame.Rand.NextDouble() * horVel - 0.5f * horVel;
            vel.Y = (float)MidGame.Rand.NextDouble() * 3;
            // Next(10) yields 0 to 9, so the spin rate lies between 0 and 9/5000 = 0.0018 per
            // step.
            explodeTorque = MidGame.Rand.Next(10) / 5000f;
        }

        public void setParentHamster(HamsterBoss newParentHamster)
        {
            parentHamster = newParentHamster;
        }

        public override void PostLoad()
        {
            base.PostLoad();
        }

        public override void Reset()
        {
            base.Reset();
            
            // Collision is only off after explode, so only an exploded segment gets its collision
            // and health restored.
            if (!collOn)
            {
                CollOn = true;
                health = healthMax;
            }

            exploding = false;
        }

        protected static int gunJointId = 12;
        protected static ManyList objList = null;
        private static int preMakeObjList = 16;

        #region Static Stuff

        public static void LevelDestroyStatic()
        {
            destroyObjList();
        }

        public override void Update(FrameTime frameTime, int newThreadIndex)
        {
            base.Update(frameTime, newThreadIndex);

            if (exploding)
            {
                Angle += frameTime.GetStep() * explodeTorque;

                // Velocity is updated before position, with gravity at a quarter of its strength,
                // which makes the fall slow and floaty.
                vel += gravityVec * frameTime.GetStep() * 0.25f;

                Pos += vel * frameTime.GetStep();
            }

            // This runs every frame, exploding or not, so the collision bounds follow the moved
            // and rotated segment.
            GatherCollExtents(newThreadIndex);
        }

        public static ManyList ObjListAccess
        {
            get
            {
                return objList;
            }
        }

        public static void SpawnObjList(GameObj obj, GameLayer useLayer)
        {
            if (objList == null)
            {
                // The 16 objects are made up front, then DieAll marks them unused so GetNew can
                // hand them out later.
                objList = new ManyList();
                for (int i = 0; i < preMakeObjList; i++)
                    SpawnObjForList(objList, obj, useLayer);
                objList.DieAll();
            }
        }

        private static void SpawnObjForList(ManyList newManyList, GameObj obj, GameLayer useLayer)
        {
            // A dead pooled object is reused first. A new one is spawned only when the pool has
            // none free.
            HamsterWheelSection newObj = (HamsterWheelSection)objList.GetNew();

            if (newObj == null)
            {
                newObj = (HamsterWheelSection)GameObj.SpawnObj("ProjectMayhem.HamsterWheelSection", obj, obj, obj.Pos, 0, obj.Scale,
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
                // objList is cleared before LevelDestroyStatic calls back into this method. The
                // null check then ends that round trip after one call.
                objList = null;
                LevelDestroyStatic();
            }
        }
        #endregion

        public override bool DamageHit(DamageInfo damage)
        {
            // Hits count only against the parent boss. This segment's own health is never lowered
            // here.
            return parentHamster.DamageHit(damage);
        }

        public override void DebugDraw(DebugDraw ddraw)
        {
            base.DebugDraw(ddraw);
        }
    }

    
}
