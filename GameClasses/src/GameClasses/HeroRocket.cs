/*
 * Pooled rocket projectile fired by the hero. SpawnShotList fills a shared pool once and kills
 * every entry so they are free to reuse; Fire puts a shot into the flying state, aims it along the
 * given direction and rescales it. Each Update moves the rocket along a segment and line-tests
 * that segment: fence hits bounce it and flight continues, while any other hit spawns an explosion
 * that damages the struck object, updates gun stats, adds blood or a scorch decal and kills the
 * shot. While flying it drops a smoke puff every 60 time units and explodes on its own once
 * flyTime is exceeded.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace GameClasses
{
    public class HeroRocket : HeroShot
    {
        /// <summary>
        /// The constructor loads the full delay, so the first puff comes 60 units into the flight,
        /// not at launch.
        /// </summary>
        protected DelayTimer smokeTimer = new DelayTimer(60);

        /// <summary>
        /// One pool shared by every rocket; it stays null until SpawnShotList builds it.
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

        private static int preMakeShotList = 15;
       
        /// <summary>
        /// Distance behind the rocket, times its X scale, at which smoke puffs spawn.
        /// </summary>
        private static float rocketSize = 30;
        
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
                        // Starts on a random frame from 1 to FrameEnd - 2 (the upper bound is
                        // exclusive), so rockets fired together do not animate in step.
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
           
            gameplayName = "shots\\hero_rocket";

            damageAmount = 1;
            damageStyle = DamageInfo.Style.BULLET;

            // Velocity is flySpeed times the fire direction, before owner velocity and the hero
            // step modifier are applied.
            flySpeed = 1.3f;
            flyTime = 1200;

            usesJumpPad = true;
            // Same index as the gunExperience entry that Update credits on enemy hits.
            gunType = 4;
        }

        public static void SpawnShotList(GameObj obj, GameLayer useLayer)
        {
            if (shotList == null)
            {
                // Bookmark - preMakeShotList
                shotList = new ManyList();

                
                for (int i = 0; i < preMakeShotList; i++)
                    SpawnShot(shotList, obj, useLayer);

                // Marks every prefilled rocket dead so the pool starts out fully available.
                shotList.DieAll();
            }
        }

        private static void SpawnShot(ManyList newManyList, GameObj obj, GameLayer useLayer)
        {

            // Reuses an entry from the static pool when GetNew returns one; a null result means a
            // new object is spawned and added to that pool.
            HeroRocket shot = (HeroRocket)shotList.GetNew();

            if (shot == null)
            {
                // make a new one!
                shot = (HeroRocket)GameObj.SpawnObj("GameClasses.HeroRocket", obj, obj, obj.Pos, 0, obj.Scale,
                    1, 1, obj.LevelAccess, useLayer, GameObj.AddStyle.IN_SPECIFIC_LAYER);
                shot.ManyNode = shotList.AddNewObj(shot);
                shot.ManyListAccess = newManyList;

                obj.ASSERT(obj.DepthFull == 0, "DepthFull is not zero for this shot--probably an object in the wrong layer.");
            }

            // Set on both reused and new shots, so the maker always reflects the latest caller.
            shot.Maker = obj;
        }

        /*
         *	Fire()
         */
        public override void Fire(ManyList newManyList, Vector2 newPos, int newFaceX, int newFaceY, Vector2 newDir, int newThreadIndex)
        {
            base.Fire(newManyList, newPos, newFaceX, newFaceY, newDir, newThreadIndex);
            
            CurrentState = (int)STATES.FLY;

            // Example: direction (1, 0) with speed 1.3 gives velocity (1.3, 0).
            vel = (flySpeed * newDir);

            Angle = MathHelp.VectorToAng(vel);

            AddOwnerVelocity();

            UniformScale = CheckGoldenScale(bulletScale);

            RefreshSkel(newThreadIndex);
        }

        public override void Update(FrameTime frameTime, int newThreadIndex)
        {
            // Read before base.Update so the movement below uses this frame's step modifier.
            float stepMod = frameTime.GetStepHeroMod();

            base.Update(frameTime, newThreadIndex);

            switch (currentState)
            {
                case (int)STATES.FLY:

                    // Testing the whole segment from the old position to the new one catches hits
                    // that a single point test would skip at speed.
                    Vector2 startPos = Pos;
                   Pos += (vel + ownerVel) * (stepMod);

                   Vector2 endPos = Pos;

                   // Collision scratch data is kept per update thread; Reset clears the previous
                   // hit before this test fills it.
                   CollSharedInfo collShared = CollSharedInfo.collShared[updateThreadIndex];

                   collShared.generalCollHit.Reset();

                    // check if bullet should hit anything.
                   if (bulletColl &&
                        level.LineCollFull(this, defaultHitFlags, startPos, endPos, collShared.generalCollHit))
                   {
                       Vector2 hitPos = collShared.generalCollHit.pos;

                       // handle bouncing
                       if ((collShared.generalCollHit.collNode.HitFlags & CollNode.FENCE) != 0)
                       {
                           // After bouncing, the sprite angle is recomputed from the new velocity
                           // and the rocket keeps flying this frame.
                           BounceShot(ref collShared, stepMod);

                           Angle = MathHelp.VectorToAng(vel);
                       }
                       else
                       {
                           // do explosion and damage directly
                           GameObj struckObj = collShared.generalCollHit.HitObj;

                           HeroRocketExplosion explosion = HeroRocketExplosion.MakeDuringGameplay(Pos, GetHero(),
                               Vector2.Zero, newThreadIndex);

                           // With no explosion returned, the direct damage is skipped, but stats,
                           // blood and death below still happen.
                           if (explosion != null)
                           {
                               explosion.DamageDirectlyObj(struckObj, collShared);
                           }


                           if (struckObj is Enemy)
                           {
                               // Credits the explosion's fixed damage to the stats whether or not
                               // the struck enemy actually took it.
                               MidGame.heroPersist.gunExperience[4].DamageAmount 
                                   += HeroRocketExplosion.explodeDamage;
                               MidGame.heroPersist.gunExperience[4].ShotsHit++;

                               if (collShared.generalCollHit.collNode.HitMaterial == CollNode.HitMaterialEnum.FLESH)
                               {
                                   BloodHit.LaunchGroupSpread(3, struckObj.MidGameAccess, FxSparkLists.thisObj,
                                       hitPos, 0.3f,
                                   Vector2.UnitY, new Vector2(1, 1), 0);

                                   BloodSpew.LaunchGroupSpread(4, struckObj.MidGameAccess, FxSparkLists.thisObj,
                                       hitPos, (float)Math.PI * 2,
                                       Vector2.UnitY, new Vector2(1.4f, 1.4f), 1f, 0);
                               }
                           }
                           

                           // A scorch decal needs a non-zero normal and an environment object; its
                           // angle is the negated normal angle plus a quarter turn.
                           if (collShared.generalCollHit.normal != Vector2.Zero &&
                               struckObj is EnvObj)
                           {
                               BlastDecal.Launch(MidGameAccess, FxDecalLists.thisObj,
                                   collShared.generalCollHit.pos,
                               -MathHelp.VectorToAng(collShared.generalCollHit.normal) + (float)Math.PI * .5f,
                                Vector2.One, Color.White);
                           }

                           Die();
                           // Leaving the switch here skips smoke and the timeout check on the
                           // impact frame.
                           break;
                       }
                   }

                    // continuously make smoke
                   smokeTimer.update(frameTime);

                   if (smokeTimer.isReady())
                   {
                       // Reset right after firing a puff keeps a steady 60-unit spacing between
                       // puffs.
                       smokeTimer.reset();

                       Vector2 smokeNormal = vel;
                       // Smoke trails behind along the flight direction at rocketSize times the X
                       // scale.
                       smokeNormal.Normalize();

                       SmokeTrail.LaunchGroupSpread(1, MidGameAccess, FxSparkLists.thisObj, pos - smokeNormal * rocketSize * scale.X, 0,
                           smokeNormal, new Vector2(.6f, .6f), 1, .5f, true, Color.White);
                   }


                   // Timing out also explodes the rocket, but with no struck object there is no
                   // direct damage and no stats update.
                   if (currentStateTime > flyTime)
                   {
                       HeroRocketExplosion.MakeDuringGameplay(Pos, GetHero(),
                           Vector2.Zero, newThreadIndex);

                       Die();
                   }
                    break;
                case (int)STATES.HIT:

                    // Nothing in this class enters HIT; if it is set, the shot is removed on its
                    // next update.
                    Die();
                    break;
            }
        }
        #endregion
    }
}
