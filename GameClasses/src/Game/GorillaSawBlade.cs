using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Game
{
    /// <summary>
    /// Projectile used for damaging the player.
    /// </summary>
    [LevEditClass]
    public class GorillaSawBlade : EnemyShot
    {
        static float dAmount = 10f;
        static float colRad = 100f;
        static float damageRad = 100f;
        static float jumpPadUpVel = 1f;

        static public int laserLimb = 24;

        Vector2 lastPos = Vector2.Zero;
        GroundInfo groundInfo = new GroundInfo();

        Vector2 gravityVec = new Vector2(0f, -0.003f);

        DelayTimer damageTimer = new DelayTimer(100f);

        float maxLaunchVelX = 0.12f;

        float maxVel = 0.5f;

        bool movingHor = true;

        public override void Initialize(Level newLevel, Vector2 startPos, string objName)
        {
            base.Initialize(newLevel, startPos, objName);

            drawNodeName = "shots\\gorillablade";
            gameplayName = "shots\\gorillablade";
        }

        /// <summary>
        /// Adds the object to the level after everything has been loaded and initialized.
        /// </summary>
        public override void PostLoad()
        {
            // This call is necessary to add the object to a level after the level has been loaded:
            base.PostLoad();
        }

        void CollTest()
        {
            CollSharedInfo collShared = CollSharedInfo.collShared[updateThreadIndex];
            // A zero lastPos stands for "no previous position yet", so the first sweep starts at
            // the current position. A blade that really sits at the origin is treated the same
            // way.
            if (lastPos == Vector2.Zero)
            {
                lastPos = Pos;
            }

            Vector2 from, to, dir;
            from = lastPos;
            to = Pos;

            //Ground
            if (from != to)
            {
                float dir1;
                if (vel.Y > 0)
                {
                    dir1 = 1;
                }
                else
                {
                    dir1 = -1;
                }

                // The ground probe always runs colRad units straight up or down from the last
                // position, in the direction of vertical travel. It is not swept along the real
                // path. A vel.Y of exactly zero probes downward.
                to = new Vector2(from.X, from.Y + colRad * dir1);
                dir = to - from;
                float len = dir.Length();
                dir.Normalize();

                collShared.generalCollHit.Reset();
                debugDraw.DrawLine(from, to, Vector3.UnitZ);
                if (level.LineCollFull(this, CollNode.SOLID | CollNode.ALL_ENEMY, from, to, collShared.generalCollHit) == true)
                {
                    if (collShared.generalCollHit.startInside == false)
                    {

                        if (collShared.generalCollHit.HitObj is Jumppad && !IsDead())
                        {
                            vel.Y = jumpPadUpVel;
                        }
                        else
                        {
                            // Bounce at half speed when falling or rising faster than 0.5 per
                            // step. Below that the blade settles on the ground. For example, vel.Y
                            // of -0.8 becomes 0.4, and the next impact at 0.4 stops it.
                            if (System.Math.Abs(vel.Y) > 0.5)
                            {
                                vel.Y = -vel.Y * 0.5f;
                            }
                            else
                            {
                                groundInfo.OnGround = true;
                                vel.Y = 0f;
                            }
                        }
                        // Snaps the blade back along the probe so its centre sits colRad away from
                        // the hit point. Only Y is corrected, so horizontal motion is untouched.
                        Pos = new Vector2(pos.X, (collShared.generalCollHit.pos - dir * colRad).Y);
                    }
                }
                else
                {
                    // Any frame where the downward or upward probe misses clears OnGround. This
                    // stops the horizontal acceleration until the blade lands again.
                    groundInfo.OnGround = false;
                }

                //Wall coll
                from = lastPos;
                to = new Vector2(from.X + facingDirX * colRad, from.Y);
                dir = to - from;
                dir.Normalize();

                collShared.generalCollHit.Reset();
                debugDraw.DrawLine(from, to, Vector3.UnitZ);
                // The wall probe uses a raw flag value of 64 rather than the named CollNode
                // constants that the ground probe uses.
                if (level.LineCollFull(this, 64, from, to, collShared.generalCollHit) == true)
                {
                    if (collShared.generalCollHit.startInside == false)
                    {
                        // The facing, velocity and position changes made here are followed at once
                        // by BlowUp. A wall hit therefore always ends the blade, and the return
                        // skips the lastPos update.
                        Pos = new Vector2((collShared.generalCollHit.pos - dir * colRad).X, pos.Y);
                        vel.X = 0f;
                        FacingDirX = -FacingDirX;
                        vel.Y = jumpPadUpVel;
                        BlowUp();
                        return;
                    }
                }
            }
            lastPos = pos;
        }

        /// <summary>
        /// Adds this projectile to the level.  should be called from the shooting enemy
        /// </summary>
        /// <param name="list">the list to add the projectile to</param>
        /// <param name="startPos">the projectiles starting position</param>
        /// <param name="threadIndex">the thread index</param>
        public void Fire(ManyList list, Vector2 startPos, int newFacingDir, Vector2 shootVec, int newThreadIndex)
        {
            //Call reset in the subclass
            Reset();

            Pos = startPos;
            Angle = 0f;
            FacingDirX = newFacingDir;

            // Only the magnitude is tested. An over-limit X is replaced by the cap in the facing
            // direction, so a shot vector that points against newFacingDir is flipped. For
            // example, X of -0.3 with facing 1 becomes 0.12.
            if (System.Math.Abs(shootVec.X) > maxLaunchVelX)
            {
                shootVec.X = maxLaunchVelX * FacingDirX;
            }
            vel = shootVec;

            // Seeding lastPos with the start position stops the first CollTest sweeping from the
            // previous pooled life's position.
            lastPos = startPos;
            Angle = 0f;

            manyList = list;
            RefreshSkel(newThreadIndex);
        }

        /// <summary>
        /// Run every frame to update sprite data and handle collision.
        /// </summary>
        /// <param name="frameTime">the time between frames</param>
        /// <param name="threadIndex">the thread index</param>
        public override void Update(
            FrameTime frameTime,
            int newThreadIndex)
        {
            // Handle default updating (highlight code and the Barrier Logic).  Don't remove:
            base.Update(frameTime, newThreadIndex);

            // The blade only accelerates while grounded, at 0.001 per ms in the facing direction,
            // and is capped at maxVel. Gravity applies every frame, so airborne blades keep their
            // launch X speed.
            if (movingHor)
            {
                //Velocity
                if (groundInfo.OnGround)
                {
                    vel.X += .001f * frameTime.GetStep() * FacingDirX;
                    if (System.Math.Abs(vel.X) > maxVel)
                    {
                        vel.X = FacingDirX * maxVel;
                    }
                }
                vel.Y += gravityVec.Y * frameTime.GetStep();
            }

            Pos = pos + vel * frameTime.GetStep();

            // Spins at a fixed rate regardless of speed or direction.
            Angle -= .01f*frameTime.GetStep();

            //Collide with walls and grounds
            CollTest();

            //Damage timer and attack
            damageTimer.update(frameTime);
            // After hitting the hero the timer is reset, which gives roughly 100 ms between repeat
            // hits. Hitting the gorilla destroys the blade instead. didDamage is cleared here so
            // that AttackDamageFull may run again.
            if (damageTimer.isReady())
            {
                didDamage = false;
                GameObj hitObj = AttackDamageFull(pos, damageRad, damageRad, dAmount, CollNode.ALL_HERO | CollNode.ALL_ENEMY, DamageInfo.Style.HEAVY_CONTACT, newThreadIndex);
                if (hitObj != null)
                {
                    if (hitObj is SamSkelObj)
                    {
                        damageTimer.reset();
                    }
                    else if (hitObj is GorillaBoss)
                    {
                        BlowUp();
                    }
                }
            }

            //Part of the main update call.  Don't remove:
            GatherCollExtents(newThreadIndex);
        }

        void BlowUp()
        {
                // Shared death effect for wall and gorilla hits. The dust is emitted upward, and
                // the chunks scatter along the current travel direction.
                DustPuff.LaunchGroupSpread(6,
                  MidGameAccess, FxSparkLists.thisObj, Pos, 6f,
                  Vector2.UnitY, Vector2.One, 1f, 1f, true, Color.White);

                // A zero vector cannot be normalised, so a motionless blade throws its chunks
                // straight up instead.
                if (vel == Vector2.Zero)
                {
                    vel = Vector2.UnitY;
                }
                else
                {
                    vel.Normalize();
                }

                BoneChunks.LaunchGroupSpread(10, this,
                  MidGameAccess, FxSparkLists.thisObj, Pos, 3f,
                  vel, new Vector2(1f, 1f), 1f,
                  .5f, 1, .9f, Color.White);

                Die();
            
        }

        /// <summary>
        /// Kills projectile.  Called when going off-screen.
        /// </summary>
        public override void Die()
        {
            base.Die();
        }

        public override void LevelDestroy()
        {
            base.LevelDestroy();

            LevelDestroyStatic();
        }

        /// <summary>
        /// Calls destroyObjList, which itself calls back into LevelDestroyStatic. The recursion
        /// stops only because objList is set to null before the call.
        /// </summary>
        public static void LevelDestroyStatic()
        {
            destroyObjList();
        }

        #region Memory Managment & Initialization

        /// <summary>
        /// Returns the object list to the caller.
        /// </summary>
        public static ManyList ObjListAccess
        {
            get { return objList; }
        }

        /// <summary>
        /// Creates a list of Projctiles of the specified
        /// length and stores them in a list. Called by the Procedure
        /// </summary>
        /// <param name="length">number of objects to create</param>
        /// <param name="obj">parent object</param>
        public static void SpawnObjList(GameObj obj, GameLayer useLayer)
        {
            // The pool is built once per level. Later calls are ignored until destroyObjList
            // clears objList.
            if (objList == null)
            {
                objList = new ManyList();

                for (int i = 0; i < preMakeObjList; i++)
                {
                    SpawnObjForList(objList, obj, useLayer);
                }

                // Pre-made shots start dead, so GetNew can hand them out when fired.
                objList.DieAll();
            }
        }

        static private int preMakeObjList = 20;

        /// <summary>
        /// Helper to make an object for the list.  Called by SpawnObjList();
        /// </summary>
        private static void SpawnObjForList(ManyList newManyList,
            GameObj obj, GameLayer useLayer)
        {
            // GetNew returns a dead pooled object when one exists. Only when it returns null is a
            // new blade spawned and registered in the list.
            GorillaSawBlade o = (GorillaSawBlade)objList.GetNew();

            // Create a new base on Make.  Change in all three places
            if (o == null)
            {
                o = (GorillaSawBlade)GameObj.SpawnObj("Game.GorillaSawBlade", obj,
                    obj, obj.Pos, 0f, obj.Scale, 1, 1,
                    obj.LevelAccess, useLayer, GameObj.AddStyle.IN_SPECIFIC_LAYER);
                o.ManyNode = objList.AddNewObj(o);
                o.ManyListAccess = newManyList;
                obj.ASSERT(obj.DepthFull == 0.0f,
                    "DepthFull is not zero for this shot--" +
                    "probably an object in the wrong layer.");
            }

            o.Maker = obj;
        }

        private static ManyList objList = null;

        /// <summary>
        /// Deletes the object list.  This would be called
        /// when a level is ended.
        /// </summary>
        public static void destroyObjList()
        {
            if (objList != null)
            {
                objList.DieAll();
                objList = null;

                LevelDestroyStatic();
            }
        }
        
        #endregion

        /// <summary>
        /// Circle test at attackPos against the given flags. It returns the object hit even when
        /// DamageHit refused the damage. width and height only size the debug rectangle, and the
        /// radius always comes from damageRad.
        /// </summary>
        protected GameObj AttackDamageFull(Vector2 attackPos,
            float width, float height, float damageAmount, int collFlags,
            DamageInfo.Style damageStyle, int newThreadIndex)
        {
            GameObj hitObj = null;

            if (!didDamage)
            {
                CollSharedInfo collShared = CollSharedInfo.collShared[newThreadIndex];
                collShared.generalCollHit.Reset();
                // The blade's own collision is switched off during the query so the circle test
                // cannot report the blade itself. It is restored only if it was on before.
                bool collState = collOn;
                collOn = false;

                Vector2 attackPosition = attackPos;
                debugDraw.DrawRect(attackPosition, width / 2.0f, height / 2.0f,
                    0, Vector3.UnitX);
                Vector2 attackExtents = new Vector2(width / 2.0f, height / 2.0f);

                if (level.CircleColl(this,
                    collFlags, attackPosition, damageRad, collShared.generalCollHit) == true)
                {
                    collShared.damageInfo.Setup(damageAmount,
                        collShared.generalCollHit.pos,
                        collShared.generalCollHit.normal, collShared.generalCollHit.collNode,
                        damageStyle, this /* inflictor */);
                    
                    GameObj hitGameObj = (GameObj)collShared.generalCollHit.gameObj;
                    // The hit normal points from the victim toward the blade. It is left as zero
                    // when both positions coincide, because a zero vector cannot be normalised.
                    collShared.damageInfo.hitNormal = this.Pos - (hitGameObj).Pos;
                    if (collShared.damageInfo.hitNormal != Vector2.Zero)
                    {
                        collShared.damageInfo.hitNormal.Normalize();
                    }
                    collShared.damageInfo.hitPos = (hitGameObj).Pos;

                    if (hitGameObj.DamageHit(collShared.damageInfo) == true)
                    {
                        didDamage = true;
                    }
                    hitObj = hitGameObj;
                }

                if (collState == true)
                {
                    collOn = true;
                }
            }

            return hitObj;
        }
    }
}
