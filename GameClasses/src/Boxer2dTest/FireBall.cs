/*
 * Runs a pooled fireball enemy shot that arcs under gravity, explodes on contact or timeout, and
 * can be shot down. SpawnObjList fills a static ManyList with 50 instances once and parks them.
 * Fire reuses an instance, offsets its start and resets its per-shot fields. Each FLY Update moves
 * the shot and line-tests from the old to the new position. A hit, flyTime expiry or health
 * drained by DamageHit switches it to HIT, and the next Update spawns a BomberExplosion and
 * removes the shot. LevelDestroy tears down the static pool, so the next SpawnObjList rebuilds it.
 */
using System;
using System.Linq;

using Microsoft;
using Microsoft.Xna;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;


namespace Boxer2dTest
{
    public class FireBall : EnemyShot
    {
        #region Variables
        /// <summary>
        /// The instance initializer reads the static healthMax (2), and Fire restores it on every
        /// reuse from the pool.
        /// </summary>
        private float health = healthMax;
        /// <summary>
        /// Set only while processing HIT, reported by IsDead and cleared again by Fire.
        /// </summary>
        private bool dead = false;
        private float spinSpeed = 0;
        /// <summary>
        /// Object struck by the FLY line test; it stays null when the shot times out or is shot
        /// down, and is handed to MakeExplosion either way.
        /// </summary>
        private GameObj bombHitObj = null;
        /// <summary>
        /// Paces smoke puffs from UpdateSmoke to one each time this 100-unit delay elapses.
        /// </summary>
        private DelayTimer sparksTimer = new DelayTimer(100);
        #endregion

        #region Enums
        /// <summary>
        /// All three values are 0, so flying, the hit layer and dying all play the same first clip.
        /// </summary>
        public enum ANIMS
        {
            FLY = 0,
            GETHIT_LAYER = 0,
            DIE = 0,
        };

        /// <summary>
        /// The base setter runs first so the switch below reads the new state; each state then
        /// starts its animation.
        /// </summary>
        public override int CurrentState
        {
            set
            {
                base.CurrentState = value;
                switch (CurrentState)
                {
                    case (int)STATES.FLY:
                        PlayAnim((int)ANIMS.FLY, 0f, playSpeed);
                        // Rand.Next excludes its upper bound, so the start frame is 1 to
                        // FrameEnd-2; for example, FrameEnd 10 gives frames 1 through 8, which
                        // keeps fireballs fired together out of step.
                        currentClipData.frameNum = level.Rand.Next(1, currentClipData.animClip.FrameEnd - 1);
                        break;


                    case (int)STATES.HIT:
                        // Collision is switched off so nothing can hit the shot again in the one
                        // frame before it explodes.
                        CollOn = false;
                        PlayAnim((int)ANIMS.FLY, 0f, playSpeed * 1.5f);
                        break;
                }
            }
        }
        
        public enum STATES
        {
            FLY = 0,
            HIT = 1
        };
        #endregion

        #region Constants
        private static float playSpeed = 1f;
        private static float healthMax = 2;
        /// <summary>
        /// Fire adds Rand.Next(-10, 10), which is -10 to 9, per axis plus 25 along the fire
        /// direction; a direction of (1, 0) gives an X offset of 15 to 34 and a Y offset of -10 to
        /// 9.
        /// </summary>
        private static int startRange = 10;
        private static float startOffset = 25;
        /// <summary>
        /// Added to vel.Y per step unit during FLY; the negative value pulls the shot down, bending
        /// its path into an arc.
        /// </summary>
        public static float gravity = -0.0005f;
        /// <summary>
        /// Each non-lethal hit multiplies velocity by this, so (0, -0.5) becomes (0, -0.4).
        /// </summary>
        private static float damageDamp = 0.8f;
        /// <summary>
        /// CalcSpinSpeed scales this by a random value in [0, 1), giving a spin in (-0.01, 0]
        /// before any sign flip.
        /// </summary>
        private static float spinSpeedMax = -0.01f;
        private static Vector2 sparkScale = new Vector2(0.3f, 0.3f);
        #endregion

        #region Misc
         /// <summary>
         /// Shared pool of every fireball; null until SpawnObjList builds it, and null again after
         /// destroyObjList.
         /// </summary>
         private static ManyList objList = null;
        private static int preMakeObjList = 50;

       public static float fireBallScale = 0.5f;
        #endregion

        #region Initialize
        public override void Initialize(Level newLevel, Vector2 startPos, string objName)
        {
            base.Initialize(newLevel, startPos, objName);

            // Set the object name and type const.
            gameplayName = "shots\\fireball";
            drawNodeName = "shots\\fireball";

            // Set default damage.
            damageAmount = 1f;
            damageStyle = DamageInfo.Style.BULLET;

            // Set fly speed.
            flySpeed = 0.7f;
            flyTime = 3000;
        }

        /// <summary>
        /// Prepares the BomberExplosion pool in the spark layer that MakeExplosion draws from, then
        /// applies the fireball scale.
        /// </summary>
        public override void PostLoad()
        {
            base.PostLoad();
            BomberExplosion.SpawnExplodeList(this, level.fxSparkListsLayer);
            UniformScale = fireBallScale;
        }
        #endregion

        #region Properties
        public override bool IsDead()
        {
            return dead;
        }
        #endregion

        #region SpawnObj
            public static ManyList ObjListAccess
        {
            get { return objList; }
        }

        /// <summary>
        /// Builds the pool only once; later calls do nothing while objList exists. DieAll
        /// afterwards parks all 50 so GetNew can hand them out.
        /// </summary>
        public static void SpawnObjList(GameObj obj, GameLayer useLayer)
        {
            if (objList == null)
            {
                // Make the initial list.
                objList = new ManyList();

                // Populate the list.
                for (int i = 0; i < preMakeObjList; ++i)
                {
                    SpawnObjForList(objList, obj, useLayer);
                }

                objList.DieAll();
            }
        }

        private static void SpawnObjForList(ManyList newManyList, GameObj obj, GameLayer useLayer)
        {
            // During the initial fill GetNew finds no parked instance, so a fresh fireball is
            // spawned and registered in objList.
            FireBall newObj = (FireBall)objList.GetNew();
            if (newObj == null)
            {
                // If we have modifications we need to make, they should be added to
                // newObj here.
                newObj = (FireBall)SpawnObj(
                    "Boxer2dTest.FireBall",
                    obj,
                    obj,
                    obj.Pos,
                    0,
                    obj.Scale,
                    1,
                    1,
                    obj.LevelAccess,
                    useLayer,
                    AddStyle.IN_SPECIFIC_LAYER);
                newObj.ManyNode = objList.AddNewObj(newObj);
                newObj.ManyListAccess = newManyList;
                obj.ASSERT(obj.DepthFull == 0, "DepthFull is not zero for this shot--probably an object in the wrong layer.");
            }
            // If we have setup that should happen before every launch goes here.
            newObj.Maker = obj;
        }
        #endregion

        #region Destroy
        /// <summary>
        /// Destroying any one fireball clears the static pool that all of them share.
        /// </summary>
        public override void LevelDestroy()
        {
            LevelDestroyStatic();
            base.LevelDestroy();
        }   
        
         public static void LevelDestroyStatic()
        {
            destroyObjList();
        }

        /// <summary>
        /// Parks every pooled shot, then drops the list so SpawnObjList will build a new one.
        /// </summary>
        public static void destroyObjList()
        {
            if (objList != null)
            {
                objList.DieAll();
                objList = null;
	        } 
        }

        /// <summary>
        /// Parks every fireball but keeps the list, unlike destroyObjList.
        /// </summary>
        public static void DieAll()
        {
            // Make sure list already exists.
            if (objList != null)
            {
                objList.DieAll();
            }
        }
        #endregion

        #region Fire        
        public override void Fire(ManyList newManyList, Vector2 newPos, int newFaceX, int newFaceY, Vector2 newDir, int newThreadIndex)
        {
            // The random jitter and directional offset are applied to the current position before
            // base.Fire runs.
            Vector2 randStart = new Vector2(level.Rand.Next(-startRange, startRange) + startOffset * newDir.X, level.Rand.Next(-startRange, startRange) + startOffset * newDir.Y);
            Pos += randStart;
            CurrentState = (int)STATES.FLY;
            base.Fire(newManyList, newPos, newFaceX, newFaceY, newDir, newThreadIndex);
            // Velocity is forced to 0.5 straight down after base.Fire, so newDir only affects the
            // start offset.
            vel = -Vector2.UnitY * 0.5f;

            bombHitObj = null;
            health = healthMax;
            dead = false;
            // 270 degrees points the sprite down to match the new velocity; FLY updates then take
            // the angle from vel.
            Angle = MathHelper.ToRadians(270);
            CollOn = true;
            UniformScale = FireBall.fireBallScale;
            // vel.X is 0 at this point, so the spin keeps its negative sign here.
            CalcSpinSpeed();
            
        }
        #endregion

        #region Explode
        public void MakeExplosion(int newThreadIndex, GameObj hitObj, CollSharedInfo cInfo)
        {
            // Credit for the explosion goes to the shooter, or to the fireball itself when there
            // is none.
            GameObj newMaker = Maker;
            if (newMaker == null)
            {
                newMaker = this;
            }


            // Make explosion.
            Vector2 mod2 = MathHelp.RandVector2(level.Rand, 1f);
            Vector2 randVel = MathHelp.RandVector2(level.Rand, 1f);
            // The random velocity is zeroed, so the explosion starts at rest and only the mod2
            // position offset is random.
            randVel = Vector2.Zero;
            BomberExplosion newExplode = BomberExplosion.MakeBomberExplosionDuringGame(pos + mod2, newMaker, randVel, newThreadIndex);

            // Do damage.
            if (newExplode != null && !(hitObj is Flea))
            {
                newExplode.DamageDirectlyObj(hitObj, cInfo);
            }
        }

        /// <summary>
        /// Example: NextDouble 0.5 gives -0.005, which becomes 0.005 when the shot moves left.
        /// </summary>
        private void CalcSpinSpeed()
        {
            // Figure out spin speed.
            spinSpeed = spinSpeedMax * (float)level.Rand.NextDouble();

            if (vel.X < 0)
            {
                spinSpeed = -spinSpeed;
            }
        }
        #endregion

        #region Sparks
        /// <summary>
        /// Each time the timer fires, launches a smoke puff aimed 90 degrees off the flight angle;
        /// when facing left, the angle is mirrored as -rot - pi.
        /// </summary>
        private void UpdateSmoke(float timeStep)
        {
            sparksTimer.update(timeStep);
            if (sparksTimer.isReady())
            {
                sparksTimer.reset();
                Vector2 newPos = Pos;
                float newRot = angle + MathHelper.ToRadians(90);
                if (facingDirX < 0)
                {
                    newRot = -newRot - MathHelper.Pi;
                }
                SmokeTrail.LaunchFireballSmoke(MidGameAccess, FxSparkLists.thisObj, newPos, 0.2f, MathHelp.AngToVector(newRot), sparkScale + MathHelp.RandVector2(level.Rand, 0.1f),1f,1f, Color.White);
                
            }
        }
        #endregion

        #region Update
        public override void Update(FrameTime frameTime, int newThreadIndex)
        {
            float step = frameTime.GetStep();



            // The base update runs before the state logic, so currentStateTime is current for the
            // timeout check.
            base.Update(frameTime, newThreadIndex);

            
            switch (CurrentState)
            {
                case (int)STATES.FLY:
                    // Save old position.
                    Vector2 startPos = Pos;

                    // Update vel with gravity.
                    vel.Y += gravity * frameTime.GetStep();

                    // Actually move the fireball.
                    Pos += vel * step;


                    // Points the sprite along its velocity so it follows the arc.
                    Angle = MathHelp.VectorToAng(vel);

                    UpdateSmoke(step);

                    // Get the end position.  We want to test from the start pos
                    //  to the end pos.
                    Vector2 endPos = Pos;

                    // Get shared info.
                    CollSharedInfo sharedInfo = CollSharedInfo.collShared[updateThreadIndex];

                    // Reset the collision return.
                    sharedInfo.generalCollHit.Reset();

                    // Test from startPos to endPos.
                    if (bulletColl && level.LineCollFull(this, (int)attackCollFlags | CollNode.ALL_HERO, startPos, endPos, sharedInfo.generalCollHit))
                    {
                        // If we hit a damage stopper, go ahead and stop now.
                        if ((sharedInfo.generalCollHit.collNode.HitFlags & (int)CollNode.FlagEnum.BOUNCE) != 0)
                        {
                            // Bounce surfaces deflect the shot, which stays in FLY.
                            BounceShot(ref sharedInfo, step);
                        }
                        else
                        {
                            // Setup the damage structure with all the info about what we hit
                            //  and how much damage to do.
                            sharedInfo.damageInfo.Setup(damageAmount, sharedInfo.generalCollHit.pos, sharedInfo.generalCollHit.normal, sharedInfo.generalCollHit.collNode, damageStyle, this);


                            // Position at collision point.
                            Vector2 newPos = sharedInfo.generalCollHit.pos - endPos;
                            // Pos still equals endPos here, so adding hit.pos - endPos places the
                            // fireball exactly at the hit point.
                            Pos = Pos + newPos;

                            // Hit thing.
                            bombHitObj = (GameObj)sharedInfo.generalCollHit.gameObj;

                            if (bombHitObj is SamSkelObj)
                            {
                                CurrentState = (int)STATES.HIT;
                                return;
                            }

                            Vector2 normal = sharedInfo.generalCollHit.normal;
                            if (normal != Vector2.Zero)
                            {
                                normal.Normalize();
                            }
                            else
                            {
                                normal = MathHelp.RandVector2Norm(level.Rand);
                            }

                            CurrentState = (int)STATES.HIT;
                            return;
                        }
                    }

                    // After 3000 units in FLY with no hit, the shot goes to HIT with bombHitObj
                    // null.
                    if (currentStateTime > flyTime)
                    {
                        CurrentState = (int)STATES.HIT;
                        return;
                    }

                    

                    break;
                // HIT runs on the Update after the switch: it explodes, marks the shot dead and
                // removes it, returning before GatherCollExtents.
                case (int)STATES.HIT:
                    sharedInfo = CollSharedInfo.collShared[updateThreadIndex];
                    MakeExplosion(newThreadIndex, bombHitObj, sharedInfo);
                    dead = true;
                    Die();
                    return;
            }
            // Only reached when the shot is still flying this frame.
            GatherCollExtents(newThreadIndex);
        }
        #endregion

        #region Damage
       public override bool DamageHit(DamageInfo damage)
        {
            if (damage.amount <= 0)
            {
                return false; ;
            }

            // If we didn't get a normal, get one.
            Vector2 normal = Vector2.UnitY;

            if (damage.hitColl != null)
            {
                // Builds a direction from the hit collision node's centre, or from the fireball's
                // centre, to the hit point.
                normal = damage.hitPos -  ((AnimNode)damage.hitColl).Pos;
            }
            else
            {
                // Recalc normal.
                normal = damage.hitPos - Pos;
            }

            normal.Normalize();

            // Call base damage code.
            base.DamageHit(damage);


            // Damage.
            if (MidGame.videoCaptureModeOn)
            {
            }
            else
            {
                // Video capture mode leaves health untouched, so the fireball cannot be shot down
                // then.
                health -= Enemy.DamageMod(damage.amount);
            }

            // Actually go into the die state and stuff.
            if (health <= 0 && !dead)
            {
                // Just die.
                
                CurrentState = (int)STATES.HIT;
                health = 0;
                return true;
            }

            // Regular hit effects.
            PlayLayeredAnim((int)ANIMS.GETHIT_LAYER, AnimBlend.defaultBlendTime, playSpeed);

            // De-accelerate
            vel = damageDamp * vel;
            return true;
        }
        #endregion
    }
}
