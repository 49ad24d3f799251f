/*
 * Pooled pistol bullet fired by the hero. SpawnShotList fills a shared pool of 30 once and kills
 * every entry; Fire jitters the start position, aims the shot and sets its velocity. Each Update
 * moves the bullet along a line-tested segment, and the hit node's flags pick the outcome: a
 * blocked effect, a bounce, or damage to the struck object. A damaging hit turns the bullet into a
 * randomly rotated and scaled hit sprite, plays blood, spark or splat effects chosen by blood type
 * and material, and may leave a bullet hole. The shot then dies on its next update, or it dies
 * once flyTime passes without a damaging hit.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace GameClasses
{
    public class MPistolShot : HeroShot
    {
        /// <summary>
        /// Shared pool for every pistol shot; it stays null until SpawnShotList builds it.
        /// </summary>
        public static ManyList shotList = null;
        #region SHOT_SECTION

        #region Shared Vars
        public enum ANIMS
        {
            FLY,
            HIT
        }

        public enum STATES
        {
            FLY = 0,
            HIT
        }

        /// <summary>
        /// Number of shots created up front.
        /// </summary>
        private static int preMakeShotList = 30;

        /// <summary>
        /// The hit sprite's angle varies uniformly by up to 0.4 radians either side of the surface
        /// normal.
        /// </summary>
        private static float hitAngleRand = .8f;
        /// <summary>
        /// The hit sprite's scale falls between 0.8 and 1.1.
        /// </summary>
        private static float hitScaleAdd = .3f;
        private static float hitScaleBase = .8f;

        /// <summary>
        /// Random.Next excludes its upper bound, so the jitter on each axis is -3 to 2.
        /// </summary>
        private static int startRange = 3;
        private static float startOffset = 5;

        #endregion

        public override int CurrentState
        {
            set
            {
                base.CurrentState = value;

                switch (currentState)
                {
                    case (int)STATES.FLY:
                        PlayAnim((int)ANIMS.FLY, 0, 1);
                        // Starts on a random frame from 1 to FrameEnd - 2 so shots do not animate
                        // in step.
                        currentClipData.frameNum = level.Rand.Next(1, currentClipData.animClip.FrameEnd - 1);
                        break;
                    case (int)STATES.HIT:
                        break;
                }
            }
        }

        public override void Initialize(Level newLevel, Vector2 startPos, string objName)
        {
            base.Initialize(newLevel, startPos, objName);

            gameplayName = "shots\\pistolshot";

            damageAmount = 1;
            damageStyle = DamageInfo.Style.BULLET;

            // Speed 2.8 along the fire direction; the shot is removed once its state time passes
            // 900.
            flySpeed = 2.8f;
            flyTime = 900;
            // Same index as the gunExperience entry credited on enemy hits.
            gunType = 0;
        }

        public static void SpawnShotList(GameObj obj, GameLayer useLayer)
        {
            if (shotList == null)
            {
                // Bookmark - preMakeShotList
                shotList = new ManyList();
                for (int i = 0; i < preMakeShotList; i++)
                    SpawnShot(shotList, obj, useLayer);

                // Marks every prefilled shot dead so the whole pool is available.
                shotList.DieAll();
            }
        }

        private static void SpawnShot(ManyList newManyList, GameObj obj, GameLayer useLayer)
        {
            // Reuses an entry from the static pool; a null result means a new shot is spawned and
            // added to that pool.
            MPistolShot shot = (MPistolShot)shotList.GetNew();

            if (shot == null)
            {
                // make a new one!
                shot = (MPistolShot)GameObj.SpawnObj("GameClasses.MPistolShot", obj, obj, obj.Pos, 0, obj.Scale,
                    1, 1, obj.LevelAccess,
                    useLayer, GameObj.AddStyle.IN_SPECIFIC_LAYER);
                shot.ManyNode = shotList.AddNewObj(shot);
                shot.ManyListAccess = newManyList;

                obj.ASSERT(obj.DepthFull == 0, "DepthFull is not zero for this shot--probably an object in the wrong layer.");
            }

            // Set on both reused and new shots.
            shot.Maker = obj;
        }

        /*
         *	Fire()
         */
        public override void Fire(ManyList newManyList, Vector2 newPos, int newFaceX, int newFaceY, Vector2 newDir,
            int newThreadIndex)
        {
            base.Fire(newManyList, newPos, newFaceX, newFaceY, newDir, newThreadIndex);

            CurrentState = (int)STATES.FLY;
            // Example: direction (1, 0) gives an X offset of 5 plus -3..2, so 2 to 7, and a Y
            // offset of -3 to 2.
            Vector2 spawnOffset = new Vector2(
                (level.Rand.Next(-startRange, startRange) + startOffset * newDir.X),
                (level.Rand.Next(-startRange, startRange) + startOffset * newDir.Y));

            Pos = Pos + spawnOffset;

            vel = (flySpeed * newDir);

            Angle = MathHelp.VectorToAng(vel);

            AddOwnerVelocity();

            // The base size 0.21 is passed through CheckGoldenScale before it is applied.
            UniformScale = CheckGoldenScale(.21f);

            RefreshSkel(newThreadIndex);
        }



        public override void Update(FrameTime frameTime, int newThreadIndex)
        {
            float stepMod = frameTime.GetStepHeroMod();

            base.Update(frameTime, newThreadIndex);

            switch (currentState)
            {
                case (int)STATES.FLY:
                   Vector2 startPos = Pos;
                   // Owner velocity is added on every step, and both are scaled by the hero step
                   // modifier.
                   Pos += (vel + ownerVel) * (stepMod);
                   Vector2 endPos = Pos;

                   // Per-thread collision scratch data, cleared before each line test.
                   CollSharedInfo collShared = CollSharedInfo.collShared[updateThreadIndex];

                   collShared.generalCollHit.Reset();

                    // check if bullet should hit anything.
                   if (bulletColl &&
                        level.LineCollFull(this, defaultHitFlags, startPos, endPos, collShared.generalCollHit))
                   {
                       // Flag 512 is tested before FENCE, so a node with both bits gets the
                       // blocked effect; neither branch breaks, so flight and the timeout check go
                       // on.
                       if ((collShared.generalCollHit.collNode.HitFlags & 512) != 0)
                       {
                           BlockedShotEffect(ref collShared, stepMod);
                       }
                       else if ((collShared.generalCollHit.collNode.HitFlags & CollNode.FENCE) != 0)
                       {
                           BounceShot(ref collShared, stepMod);
                       }
                      
                       else
                       {
                          

                           float newDamage = damageAmount;
                           // Damage goes through CheckGoldenDamage, and this same value is what
                           // gets added to the stats.
                           newDamage = CheckGoldenDamage(damageAmount);

                           // damage the enemy
                           collShared.damageInfo.Setup(newDamage,
                               collShared.generalCollHit.pos, collShared.generalCollHit.normal,
                               collShared.generalCollHit.collNode,
                               damageStyle, (GameObj)this);

                           GameObj struckObj = (GameObj)collShared.generalCollHit.gameObj;

                           // Stats count a hit only when DamageHit returns true and the struck
                           // object is an Enemy.
                           if (struckObj.DamageHit(collShared.damageInfo) &&
                               struckObj is Enemy)
                           {
                               MidGame.heroPersist.gunExperience[0].DamageAmount += newDamage;
                               MidGame.heroPersist.gunExperience[0].ShotsHit++;
                           }

                           // Display random gore
                           // face hitting object
                           FacingDirX = 1;
                           // could use average from two objects.
                           Angle = MathHelp.VectorToAng(collShared.generalCollHit.normal) + (float)(level.Rand.NextDouble() * hitAngleRand - .5f * hitAngleRand);
                           UniformScale = (float)(hitScaleAdd * level.Rand.NextDouble() + hitScaleBase);

                           // The HIT case calls Die, so the hit sprite lasts only until the shot's
                           // next update.
                           CurrentState = (int)STATES.HIT;
                         
                           MidGame.BLOOD_TYPE blood = struckObj.bloodMakeType;
                        
                           bool isBloodHardcoded = false;


                           // When the global blood type is anything but RED, the GREEN and WHITE
                           // branches are skipped; the SPARKS and material branches still follow
                           // the struck object's own type.
                           if (MidGame.bloodType != MidGame.BLOOD_TYPE.RED)
                           {
                               blood = MidGame.bloodType;
                               isBloodHardcoded = true;

                           }

                           // Green blood: small hit and spew bursts along the normal, then a
                           // splat.
                           if (!isBloodHardcoded && struckObj.bloodMakeType == MidGame.BLOOD_TYPE.GREEN)
                           {
                               BloodHit.LaunchGroupSpread(2, MidGameAccess, FxSparkLists.thisObj, collShared.generalCollHit.pos, 0.3f,
                                   collShared.generalCollHit.normal, Vector2.One, 1);

                               BloodSpew.LaunchGroupSpread(1, MidGameAccess, FxSparkLists.thisObj, collShared.generalCollHit.pos, 0.3f,
                                   collShared.generalCollHit.normal, Vector2.One, 1f, 1);

                                PlaySound("Splat");
                           }
                           else if (!isBloodHardcoded && struckObj.bloodMakeType == MidGame.BLOOD_TYPE.WHITE)
                           {
                               BloodSpew.LaunchGroupSpread(2, MidGameAccess, FxSparkLists.thisObj, collShared.generalCollHit.pos, 0.3f,
                                   collShared.generalCollHit.normal, new Vector2(.5f, .5f), 0.3f, 4);

                               BloodSpew.LaunchGroupSpread(2, MidGameAccess, FxSparkLists.thisObj, collShared.generalCollHit.pos, 0.3f,
                                   -collShared.generalCollHit.normal, Vector2.One, 1f, 2);

                               BloodHit.LaunchGroupSpread(2, MidGameAccess, FxSparkLists.thisObj, collShared.generalCollHit.pos, 0.3f,
                                   collShared.generalCollHit.normal, Vector2.One, 0);

                               PlaySound("Splat");
                           }
                           else if (struckObj.bloodMakeType == MidGame.BLOOD_TYPE.SPARKS)
                           {
                               Vector2 newScale = new Vector2(1.5f, 1.5f);
                               SparkNormal.LaunchGroupSpread(6, MidGameAccess, FxSparkLists.thisObj, collShared.generalCollHit.pos, 0.6f,
                                   collShared.generalCollHit.normal, newScale, true, Color.White);

                               SparkHit.LaunchGroupSpread(1, MidGameAccess, FxSparkLists.thisObj, collShared.generalCollHit.pos, 0.3f,
                                   collShared.generalCollHit.normal, newScale, true, Color.White);

                                PlaySound("Splat");
                           }
                           else if(collShared.generalCollHit.collNode.HitMaterial ==
                               CollNode.HitMaterialEnum.FLESH)
                           {
                               if (collShared.generalCollHit.gameObj is Enemy)
                               {
                                   BloodSpew.LaunchGroupSpread(2, MidGameAccess, FxSparkLists.thisObj, collShared.generalCollHit.pos, 0.3f,
                                    collShared.generalCollHit.normal, new Vector2(.5f, .5f), 0.3f, 0);

                                   BloodSpew.LaunchGroupSpread(2, MidGameAccess, FxSparkLists.thisObj, collShared.generalCollHit.pos, 0.3f,
                                       -collShared.generalCollHit.normal, Vector2.One, 1f,0);

                                   BloodHit.LaunchGroupSpread(2, MidGameAccess, FxSparkLists.thisObj, collShared.generalCollHit.pos, 0.3f,
                                       collShared.generalCollHit.normal, Vector2.One,0);

                                    PlaySound("Splat");
                               }
                               else
                               {
                                   BloodSpew.LaunchGroupSpread(1, MidGameAccess, FxSparkLists.thisObj, collShared.generalCollHit.pos, 0.3f,
                                   collShared.generalCollHit.normal,new Vector2(.4f,.4f), 0.3f, 0);

                                   BloodHit.LaunchGroupSpread(1, MidGameAccess, FxSparkLists.thisObj, collShared.generalCollHit.pos, 0.3f,
                                       collShared.generalCollHit.normal, Vector2.One,0);

                                    PlaySound("Splat");
                               }

                           }
                           else
                           {
                               SparkNormal.LaunchGroupSpread(3, MidGameAccess, FxSparkLists.thisObj, collShared.generalCollHit.pos, 0.3f,
                                  collShared.generalCollHit.normal, Vector2.One, true, Color.White);

                               SparkHit.LaunchGroupSpread(1, MidGameAccess, FxSparkLists.thisObj, collShared.generalCollHit.pos, 0.3f,
                                  collShared.generalCollHit.normal, Vector2.One, true, Color.White);

                                PlaySound("shotHit");
                           }


                           // Bullet holes only go on environment objects with a non-zero normal,
                           // and never on water; the decal angle is the negated normal angle plus
                           // a quarter turn.
                           if (struckObj.isEnvObj && 
                               collShared.generalCollHit.normal != Vector2.Zero &&
                               collShared.generalCollHit.collNode.HitMaterial != 
                               CollNode.HitMaterialEnum.WATER)
                           {
                               BulletHole.Launch(MidGameAccess, FxDecalLists.thisObj,
                                   collShared.generalCollHit.pos,
                               - MathHelp.VectorToAng(collShared.generalCollHit.normal) + (float)Math.PI * .5f,
                                Vector2.One, Color.White);
                           }

                           // Leaves the switch so a damaging hit skips the timeout check this
                           // frame.
                           break;
                       }
                     
                   }

                   if (currentStateTime > flyTime)
                   {
                       // Unlike the rocket, a timed-out bullet disappears with no effect.
                       Die();
                   }
                    break;
                case (int)STATES.HIT:

                    Die();
                    break;
            }
        }
        #endregion
    }
}
