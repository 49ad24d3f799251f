using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.IO;

namespace Game
{
    /// <summary>
    /// Projectile fired. Projectiles spawn, fly through the air.
    /// </summary>
    public class ShemechRocket : EnemyShot
    {
        static float playSpeed = 1f;

        static float healthMax = 10f;

        static float maxFlyVel = 2f;
        static float flyAccel = .001f;
        static float vertVel = .0001f;

        static int fireLimb = 4;
        static float hitAngleRand = .8f;

        static int startRange = 10;
        static float startOffset = 25f;

        static public float gravity = -.001f;

        Vector2 targetPos;
        static float damageDamp = .8f;

        /// <summary>
        /// Overwritten with healthMax on every Fire, so this initial value only matters before the
        /// first firing.
        /// </summary>
        float health = 3f;
        bool dead = false;

        float rotDir = 1f;

        static float launchThresh = 10f;

        float destinationHeight;

        float damageFlyTime;

        public Vector2 TargetPos
        {
            get { return targetPos; }
            set { targetPos = value; }
        }

        public float DestinationHeight
        {
            get { return destinationHeight; }
            set { destinationHeight = value; }
        }

        /// <summary>
        /// The current discrete states of this object; must be a value that
        /// can be cast as an int or an overriden set and get.
        /// </summary>
        public override int CurrentState
        {
            get { return base.CurrentState; }
            set
            {
                base.CurrentState = value;
                switch (currentState)
                {
                    // DROPPING and FLY share the same clip. FLY also starts on a random frame, so
                    // a volley of rockets does not animate in lockstep.
                    case (int)STATES.DROPPING:
                        PlayAnim((int)ANIMS.FLY, 0, 1f);

                        break;

                    case (int)STATES.FLY:
                        PlayAnim((int)ANIMS.FLY, 0, 1f);
                        //Randomize frame
                        currentClipData.frameNum = level.Rand.Next(1,
                            currentClipData.animClip.FrameEnd - 1);
                        // Drops the fall speed on launch and captures the hero's position once.
                        // Vertical steering then aims at that stored point, not at the hero's live
                        // position.
                        vel.Y = 0f;
                        Joint joint = GetJoint(fireLimb);
                        // Shows the exhaust limb, which Fire hides while the rocket is still
                        // dropping.
                        joint.Alpha = 1f;
                        TargetPos = GetHero().PosSam;
                        break;

                    case (int)STATES.HIT:
                        CollOn = false;
                        PlayAnim((int)ANIMS.FLY, 0, 1.5f);
                        break;

                }
            }
        }

        public enum STATES
        {
            DROPPING,
            FLY,
            DAMAGED,
            HIT
        }
        public enum ANIMS
        {
            FLY,

            /// <summary>
            /// Hit and death reuse the flight clip; these are aliases, not separate animations.
            /// </summary>
            GETHIT_LAYER = FLY,
            DIE = FLY
        }

        //Start of main object get/set functions

        /// <summary>
        /// The initialize method is run when the game first starts.
        /// Place any code in here that loads content or need to be run only once
        /// during the game.
        /// </summary>
        public override void Initialize(Level newLevel, Vector2 startPos, string objName)
        {
            base.Initialize(newLevel, startPos, objName);

            gameplayName = "shots\\mech_rocket";
            drawNodeName = "shots\\mech_rocket";
            damageAmount = 1f;
            damageStyle = DamageInfo.Style.BULLET;
            flyTime = 5000;
            damageFlyTime = 1000f;

            UniformScale = BiomechBase.biomechScale * .5f;
        }

        public override void PostLoad()
        {
            // This call is necessary to add the object to a level after the level has been loaded:
            base.PostLoad();

            // Add any special LOADED (that is, after being added to the level) 
            //initialization code here.
            Tint = new Vector3(1f, .9f, 1f);
            BomberExplosion.SpawnExplodeList(this, level.fxSparkListsLayer);

            // Picks a tumble direction of +1 or -1 at random for the DAMAGED state.
            rotDir = 1 - MidGame.Rand.Next(2) * 2;
        }

        public override bool IsDead()
        {
            return dead;
        }

        #region Memory Managment & Initialization

        /// <summary>
        /// Returns the object list to the caller.  The object list is the multi-linked
        /// triple layer list that contains all the enemies. PROBABLY DON'T NEED
        /// TO OVERRIDE THIS.  JUST CHANGE LAYER TO FX_SPARKS
        /// </summary>
        public static ManyList ObjListAccess
        {
            get { return objList; }
        }

        /// <summary>
        /// Creates a list of Projctiles of the specified
        /// length and stores them in a list. 
        /// PROBABLY DON'T NEED TO CHANGE, JUST CHANGE
        /// LAYER TO FX_SPARKS, OR TO THE RIGHT SHOOTING LAYER.
        /// </summary>
        /// <param name="length">number of objects to create</param>
        /// <param name="obj">parent object</param>
        public static void SpawnObjList(GameObj obj, GameLayer useLayer)
        {
            if (objList == null)
            {
                objList = new ManyList();

                for (int i = 0; i < preMakeObjList; i++)
                {
                    SpawnObjForList(objList, obj, useLayer);
                }

                objList.DieAll();
            }
            
        }

        private static int preMakeObjList = 20;

        //need one of these in every projectile

        /// <summary>
        /// Helper to make an object for the list.  Called by SpawnObjList();
        /// </summary>
        private static void SpawnObjForList(ManyList newManyList,
            GameObj obj, GameLayer useLayer)
        {
            ShemechRocket o = (ShemechRocket)objList.GetNew();

            // Create a new base on Make.  Change in all three places
            if (o == null)
            {
                o = (ShemechRocket)GameObj.SpawnObj("Game.ShemechRocket", obj,
                    obj, obj.Pos, 0f, obj.Scale, 1, 1,
                    obj.LevelAccess, useLayer, GameObj.AddStyle.AFTER_OBJ);
                o.ManyNode = objList.AddNewObj(o);
                o.ManyListAccess = newManyList;
                obj.ASSERT(obj.DepthFull == 0.0f,
                    "DepthFull is not zero for this shot--" +
                    "probably an object in the wrong layer.");
            }

            o.Maker = obj;
        }

        private static ManyList objList = null;

        public static void LevelDestroyStatic()
        {
            if (objList != null)
            {
                objList.DieAll();
                objList = null;

                BomberExplosion.LevelDestroyStatic();
            }
            
        }
        
        #endregion

        /// <summary>
        /// Adds this projectile to the level.  should be called from the shooting enemy
        /// </summary>
        /// <param name="list">the list to add the projectile to</param>
        /// <param name="startPos">the projectiles starting position</param>
        /// <param name="threadIndex">the thread index</param>
        public override void Fire(ManyList newManyList,
            Vector2 newPos, int newFaceX, int newFaceY, Vector2 newDir, int newThreadIndex)
        {
            // The offset is computed before base.Fire sets the position, so it is added to the old
            // pooled position. Next(-10, 10) yields -10 to 9, plus 25 along newDir.
            Vector2 randomAdd = new Vector2(
                level.Rand.Next(-startRange, startRange) + (startOffset * newDir.X),
                level.Rand.Next(-startRange, startRange) + (startOffset * newDir.Y));                 
            Pos = Pos + randomAdd;
            // Setting the state runs the CurrentState setter, which starts the fly animation
            // before base.Fire runs.
            CurrentState = (int)STATES.DROPPING;

            base.Fire(newManyList, newPos, newFaceX, newFaceY, newDir, newThreadIndex);

            newDir.Normalize();

            FacingDirX = newFaceX;
            vel.X = 0;
            vel.Y = 0;

            health = healthMax;
            dead = false;
            CollOn = true;
            Angle = 0f;
            Joint joint = GetJoint(fireLimb);
            // Hides the exhaust while dropping. The FLY state setter later sets it back to 1.
            joint.Alpha = -1;
        }

        public void MakeExplosion(int newThreadIndex)
        {
            // randomVel is always replaced with zero, so explosions never inherit velocity. Only
            // the position is jittered, by up to one unit.
            Vector2 randomAdd = MathHelp.RandVector2(level.Rand, 1);
            Vector2 randomVel = MathHelp.RandVector2(level.Rand, 1);
            randomVel = Vector2.Zero;

            GameObj creator = Maker;
            // A rocket with no Maker credits itself as the creator of the explosion.
            if (creator == null)
            {
                creator = this;
            }

            BomberExplosion.MakeBomberExplosionDuringGame(pos + randomAdd, creator, randomVel, newThreadIndex);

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
            float checkStep = frameTime.GetStep();

            // Handle default updating (highlight code and the Barrier Logic).  Don't remove:
            base.Update(frameTime, newThreadIndex);

            switch (currentState)
            {
                case (int)STATES.DROPPING:
                    //Physics
                    vel.Y += gravity * frameTime.GetStep();
                    Pos = pos + vel * checkStep;

                    // Launches once within 10 units of destinationHeight. A rocket that falls past
                    // that band within one step keeps falling and is never launched.
                    if (System.Math.Abs(pos.Y - destinationHeight) < launchThresh)
                    {
                        CurrentState = (int)STATES.FLY;
                    }
                    break;

                case (int)STATES.FLY:
                    Vector2 from = Pos;
                    vel.X += flyAccel * frameTime.GetStep() * FacingDirX;
                    if (System.Math.Abs(vel.X) > maxFlyVel)
                    {
                        vel.X = maxFlyVel * FacingDirX;
                    }
                    // Vertical steering adds a constant 0.0001 per ms toward the target height. It
                    // has no cap and no damping, so the rocket overshoots and oscillates around
                    // the target.
                    vel.Y += System.Math.Sign(targetPos.Y - Pos.Y) * frameTime.GetStep() * vertVel;

                    //Physics
                    Pos = Pos + vel * checkStep;

                    Vector2 to = Pos;

                    CollSharedInfo collShared = CollSharedInfo.collShared[updateThreadIndex];
                    collShared.generalCollHit.Reset();
                    if (bulletColl)
                    {
                        if (level.LineCollFull(this,
                            attackCollFlags, from, to, collShared.generalCollHit) == true)
                        {
                            // Surfaces flagged for bouncing deflect the rocket without damage or a
                            // state change.
                            if ((collShared.generalCollHit.collNode.HitFlags &
                                (int)CollNode.FlagEnum.BOUNCE) != 0)
                            {
                                // Use generalized bounce code in Shot.cs.
                                BounceShot(ref collShared, checkStep);
                            }
                            else
                            {
                                collShared.damageInfo.Setup(damageAmount,
                                    collShared.generalCollHit.pos,
                                    collShared.generalCollHit.normal,
                                    collShared.generalCollHit.collNode,
                                    damageStyle, this /* inflictor */);
                                // Moves the rocket back to the contact point before exploding
                                // there.
                                Vector2 diff = collShared.generalCollHit.pos - to;
                                Pos = pos + diff;

                                GameObj hitObj = (GameObj)collShared.generalCollHit.gameObj;

                                // Hitting the hero skips the random angle and the normal handling
                                // used for other targets.
                                if (hitObj is SamSkelObj)
                                {
                                    MakeExplosion(newThreadIndex);
                                    hitObj.DamageHit(collShared.damageInfo);
                                    CurrentState = (int)STATES.HIT;
                                    return;
                                    
                                }
                                

                                Vector2 normal = collShared.generalCollHit.normal;
                                if (normal != Vector2.Zero)
                                {
                                    normal.Normalize();
                                }
                                else
                                {
                                    normal = MathHelp.RandVector2Norm(level.Rand);
                                }

                                hitObj.DamageHit(collShared.damageInfo);

                                // Faces the hit surface with up to ±0.4 radians of random spread.
                                // The raw hit normal is used here, not the normalised copy above.
                                Angle = MathHelp.VectorToAng(collShared.generalCollHit.normal)
                                    + (float)(level.Rand.NextDouble() * hitAngleRand -
                                    .5f * hitAngleRand);

                                MakeExplosion(newThreadIndex);  

                                CurrentState = (int)STATES.HIT;
                                return;
                            }
                        }
                    }

                    //Update helper to check if time is greater than flytime and kill
                    if (currentStateTime > flyTime)
                    {
                        dead = true;
                        Die();
                        return;
                    }
                    break;

                case (int)STATES.DAMAGED:

                    //Collision.  Move the ray if the projectile is moving
                    from = Pos;

                    //Physics                              
                    Angle += .005f * frameTime.GetStep() * rotDir;
                    // While tumbling, thrust follows the spinning angle, so the path curls. Only
                    // the X component is capped.
                    vel += flyAccel * MathHelp.AngToVector(angle) * frameTime.GetStep() * FacingDirX;

                    if (System.Math.Abs(vel.X) > maxFlyVel)
                    {
                        vel.X = maxFlyVel * FacingDirX;
                    }
                    vel.Y += System.Math.Sign(targetPos.Y - Pos.Y) * frameTime.GetStep() * vertVel;

                    //Physics
                    Pos = Pos + vel * checkStep;

                    to = Pos;
                    collShared = CollSharedInfo.collShared[updateThreadIndex];
                    collShared.generalCollHit.Reset();
                    if (bulletColl)
                    {
                        if (level.LineCollFull(this,
                            attackCollFlags, from, to, collShared.generalCollHit) == true)
                        {
                            if ((collShared.generalCollHit.collNode.HitFlags &
                                (int)CollNode.FlagEnum.BOUNCE) != 0)
                            {
                                // Use generalized bounce code in Shot.cs.
                                BounceShot(ref collShared, checkStep);
                            }
                            else
                            {
                                collShared.damageInfo.Setup(damageAmount,
                                    collShared.generalCollHit.pos,
                                    collShared.generalCollHit.normal,
                                    collShared.generalCollHit.collNode,
                                    damageStyle, this /* inflictor */);
                                Vector2 diff = collShared.generalCollHit.pos - to;
                                Pos = pos + diff;

                                GameObj hitObj = (GameObj)collShared.generalCollHit.gameObj;

                                if (hitObj is SamSkelObj)
                                {
                                    MakeExplosion(newThreadIndex);
                                    hitObj.DamageHit(collShared.damageInfo);
                                    CurrentState = (int)STATES.HIT;
                                    return;

                                }

                                Vector2 normal = collShared.generalCollHit.normal;
                                if (normal != Vector2.Zero)
                                {
                                    normal.Normalize();
                                }
                                else
                                {
                                    normal = MathHelp.RandVector2Norm(level.Rand);
                                }

                                hitObj.DamageHit(collShared.damageInfo);

                                Angle = MathHelp.VectorToAng(collShared.generalCollHit.normal)
                                    + (float)(level.Rand.NextDouble() * hitAngleRand - .5f * hitAngleRand);

                                MakeExplosion(newThreadIndex);

                                CurrentState = (int)STATES.HIT;
                                return;
                            }
                        }
                    }

                    //Update helper to check if time is greater than flytime and kill
                    if (currentStateTime > damageFlyTime)
                    {
                        MakeExplosion(newThreadIndex);
                        dead = true;
                        Die();
                        return;
                    }
                   
                    break;

                case (int)STATES.HIT:

                    //Remain in state until anim is complete
                    AnimDone();

                    dead = true;
                    Die();
                    return;

            } /* switch */

            //Part of the main update call.  Don't remove:
            GatherCollExtents(newThreadIndex);
        }

        /// <summary>
        /// Applies damage to the projectile; it tumbles when badly hurt and is destroyed at zero health.
        /// </summary>
        public override bool DamageHit(DamageInfo damage)
        {
            // Zero or negative damage is rejected before any side effect takes place.
            if (damage.amount <= 0)
                return false;

            Vector2 hitNormal = Vector2.UnitY;
            if (damage.hitColl != null)
            {
                // The hit normal is measured from the hitting collider when one exists, otherwise
                // from the rocket itself. If hitPos equals that origin the vector is zero and its
                // normalisation is undefined.
                hitNormal = damage.hitPos - damage.hitColl.Pos;
            }
            else
            {
                hitNormal = damage.hitPos - Pos;
            }
            hitNormal.Normalize();

            base.DamageHit(damage);

            // In video capture mode the rocket takes no health loss but still plays hit reactions.
            if (!MidGame.videoCaptureModeOn)
                health -= Enemy.DamageMod(damage.amount);

            

            // Every hit at or below 5 health, half of healthMax, restarts DAMAGED. That resets
            // currentStateTime and so extends the tumble timeout.
            if (health <= healthMax * .5f)
            {
                CurrentState = (int)STATES.DAMAGED;
            }

            

            // dead is set only when the rocket dies, so this guard does not stop repeated entry
            // before that. The HIT state does stop collision, though.
            if (health <= 0 && dead == false)
            {
                Enemy.StandardDamageEffects(this, damage.hitPos, hitNormal, 1);
                health = 0;
                CurrentState = (int)STATES.HIT;
                return true;
            }
            else
            {

                PlayLayeredAnim((int)ANIMS.GETHIT_LAYER, AnimBlend.defaultBlendTime,
                    playSpeed);
                // A surviving hit slows the rocket to 80 percent of its speed.
                vel = damageDamp * vel;
                return true;
            }
        }
        public override void QuickSave(BinaryWriter fs)
        {
            // The id must be written before the base data, and QuickLoad reads destinationHeight
            // last. The write and read order must stay matched.
            saveId(fs);

            // Handle the inherited object quicksave
            base.QuickSave(fs);

            write(fs, destinationHeight);
            
        }

        public override void QuickLoad(BinaryReader sr)
        {
            base.QuickLoad(sr);
            read(sr, ref destinationHeight);
        }

        
    }
}
