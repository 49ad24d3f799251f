/*
 * Runs a boss grenade drawn from a static pool, with PostLoad also preparing the HamsterExplosion
 * pool it detonates into. Fire starts it in LOFT, where it drifts under half gravity and spins.
 * When LOFT's wait ends, it spends seeks and enters SEEK while any remain, otherwise HIT. SEEK
 * flies straight at the hero with a looping sound, then returns to LOFT after seekTime. Both
 * moving states call collTest, which snaps to any line hit and switches to HIT. HIT's Update
 * branch makes an explosion that directly damages the recorded hit object, then dies.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;


namespace GameClasses
{
    //! Hamster boss grenade.  Lofts upward, then seeks the hero a few times before exploding.
    public class HamsterGrenade : EnemyShot
    {
        public enum STATES
        {
         LOFT,
         SEEK, 
         HIT,
  
        }

        public enum ANIMS
        {
            FLY,
            GETHIT_LAYER = 0,
  

            DIE = 0,
        }

        public override int CurrentState
        {
            set
            {
                base.CurrentState = value;
                // Resetting currentStateTime on every change lets the LOFT and SEEK timers measure
                // time spent in the current state.
                currentStateTime = 0f;
                switch (currentState)
                {
                    
                    case (int)STATES.LOFT:
                        // In Fire the state is set before vel = newDir, so this bump only takes
                        // effect on returns from SEEK.
                        vel.Y += loftVel;
                        PlayAnim((int)ANIMS.FLY, 0f, 1f);
                        currentClipData.frameNum = level.Rand.Next(1,
                            currentClipData.animClip.FrameEnd - 1);
                        changeDirEffect();
                        
                        break;
 
                    case (int)STATES.SEEK:
                        changeDirEffect();
                        // Entering SEEK spends a seek on top of the one LOFT spends, so each
                        // LOFT→SEEK cycle costs two.
                        seeksLeft--;
                        break;
                    
                    case (int)STATES.HIT:
                        CollOn = false;
                        PlayAnim((int)ANIMS.DIE, 0f, 1.5f);
                        break;

                   
                }
            }
        }

        /// <summary>
        /// Plays the blue-violet flash and spark burst at the grenade and restarts the flight clip;
        /// it runs on each LOFT and SEEK entry.
        /// </summary>
        private void changeDirEffect()
        {
            FlashObj.LaunchGroupSpread(3, MidGameAccess, FxSparkLists.thisObj, pos,
                2f, 4f, 300f, Color.BlueViolet);

            SparkNormal.LaunchGroupSpread(8, MidGameAccess, FxSparkLists.thisObj, pos,
                MathHelper.TwoPi, Vector2.UnitY, Vector2.One, true, Color.BlueViolet);


            PlayAnim((int)ANIMS.FLY, 0, 1f);
        }

        public override void Initialize(Level newLevel, Vector2 startPos, string objName)
        {
            base.Initialize(newLevel, startPos, objName);

      

            gameplayName = "shots\\hamstershot";


            damageAmount = 1;
            damageStyle = DamageInfo.Style.BULLET;
           
          

            flySpeed = .5f;

            flyTime = 3000f;
           
            
        }

        public override void PostLoad()
        {
            base.PostLoad();
            // The explosion pool is built here in the spark layer so MakeExplosion has instances
            // to draw from.
            HamsterExplosion.SpawnExplodeList(this, level.fxSparkListsLayer);
        }

        public override bool IsDead()
        {
            return dead;
        }

        public static ManyList ObjListAccess
        {
            get
            { return objList; }
        }

        public static void SpawnObjList(GameObj obj, GameLayer useLayer)
        {
            if (objList == null)
            {
                objList = new ManyList();

                for (int i = 0; i <= preMakeObjList - 1; i++)
                {
                    SpawnObjForList(objList, obj, useLayer);
                }

                objList.DieAll();
            }
        }


        static void SpawnObjForList(ManyList newManyList, GameObj obj, GameLayer useLayer)
        {
            HamsterGrenade newObj = (HamsterGrenade)objList.GetNew();

            if (newObj == null)
            {

                // Spawned with AFTER_OBJ placement, unlike layer-specific placement.
                newObj = (HamsterGrenade)GameObj.SpawnObj("GameClasses.HamsterGrenade", obj, obj, obj.Pos, 0f,
                    obj.Scale, 1, 1, obj.LevelAccess,
                    useLayer, GameObj.AddStyle.AFTER_OBJ);

                newObj.ManyNode = objList.AddNewObj(newObj);
                newObj.ManyListAccess = newManyList;

                obj.ASSERT(obj.DepthFull == 0,
                    "DepthFull is not zero for this shot--probably an object in the wrong layer.");
            }
            

            newObj.Maker = obj;
        }

        public static void LevelDestroyStatic()
        {
            // The explosion pool is released together with the grenade pool.
            HamsterExplosion.LevelDestroyStatic();

            if (objList != null)
            {
                objList.DieAll();
                objList = null;
            }
        }


        public override void Die()
        {
            base.Die();
            dead = true;
            // The loop sound stops only here, so it keeps playing through LOFT phases after the
            // first SEEK.
            stopLoopSound();
        }

        public override void  Fire(ManyList newManyList, Vector2 newPos,
            int newFaceX, int newFaceY, Vector2 newDir, int newThreadIndex)
        {
 	        base.Fire(newManyList, newPos, newFaceX, newFaceY, newDir, newThreadIndex);

           // Entering LOFT here also resets currentStateTime, starting the first loft wait.
           CurrentState = (int)STATES.LOFT;
      

            vel = newDir;

            bombHitObj = null;
            health = healthMax;
            dead = false;

            Angle = MathHelp.VectorToAng(vel);

            CollOn = true;
            // Both scale assignments are followed by CalcSpinSpeed's use of vel; the later
            // bombScale value is the one that remains.
            UniformScale = maker.UniformScale + extraScale;

            CalcSpinSpeed();
            UniformScale = HamsterBoss.bombScale;
            // With 5 seeks: LOFT ends 5→4, SEEK entry 4→3, LOFT ends 3→2, SEEK entry 2→1, LOFT
            // ends 1→0 → HIT, so there are two SEEK phases.
            seeksLeft = totalSeeks;
        }

        public void MakeExplosion(int newThreadIndex,
                    GameObj hitObj, 
                    CollSharedInfo cInfo)
        {
            Vector2 explosionOffset = MathHelp.RandVector2(level.Rand, 1f);
            Vector2 randomOffset = MathHelp.RandVector2(level.Rand, 1f);

            randomOffset = Vector2.Zero;

            // Maker is credited for the explosion, with the grenade itself as fallback.
            GameObj killer = Maker;

            if (killer == null)
                killer = this;

            HamsterExplosion explosion = HamsterExplosion.MakeBomberExplosionDuringGame(
                pos + explosionOffset,
                killer,
                randomOffset, newThreadIndex);

            // hitObj is null when HIT came from running out of seeks or from damage, and no direct
            // damage then happens.
            if (explosion != null)
                explosion.DamageDirectlyObj(hitObj, cInfo);
        }

        private void CalcSpinSpeed()
        {
            // spinSpeedMax is negative, so spin lies in (−0.01, 0]. Leftward grenades get the sign
            // flipped and spin the other way.
            spinSpeed = spinSpeedMax * (float)level.Rand.NextDouble();

            if (vel.X < 0)
                spinSpeed = -spinSpeed;
        }


        private void collTest()
        {
            // Tests the segment from startPos, set before this frame's move, to the current
            // position.
            Vector2 endPos = Pos;
            CollSharedInfo shared = CollSharedInfo.collShared[updateThreadIndex];

            shared.generalCollHit.Reset();

            if (Shot.bulletColl && level.LineCollFull(this, attackCollFlags, startPos, endPos,
                shared.generalCollHit))
            {
                //Setup damage info
                shared.damageInfo.Setup(damageAmount, shared.generalCollHit.pos,
                    shared.generalCollHit.normal,
                    shared.generalCollHit.collNode, damageStyle, this);

                //Correct the position.
                Vector2 dif = shared.generalCollHit.pos - endPos;
                Pos = pos + dif;
                // The hit object is kept for MakeExplosion, which runs on the next Update in HIT.
                bombHitObj = shared.generalCollHit.gameObj;
                if (bombHitObj is SamSkelObj)
                {
                    CurrentState = (int)STATES.HIT;
                }
                else
                {
  
                    Vector2 normal = shared.generalCollHit.normal;
                    if (normal != Vector2.Zero)
                    {
                        normal.Normalize();
                    }
                    else
                    {
                        normal = MathHelp.RandVector2Norm(level.Rand);
                    }


                    CurrentState = (int)STATES.HIT;
                }
            }

        }

        protected Cue loopSound;

        public void playLoopSound()
        {
            if (loopSound == null)
            {
                // The sound starts at volume 0 only once per flight; SetVolume is applied to it
                // every SEEK frame.
                loopSound = PlaySoundFull("HamsterHomingBombLoop");
                loopSound.SetVariable("setVolume", 0);
            }
        }

        public void stopLoopSound()
        {
            if (loopSound != null)
            {
                loopSound.Stop(AudioStopOptions.Immediate);
                // Clearing the cue lets the next flight of this pooled grenade start a fresh loop.
                loopSound = null;
            }

        }

        public override void Update(FrameTime frameTime, int newThreadIndex)
        {
            float moveAmount = frameTime.GetStep();
            base.Update(frameTime, newThreadIndex);

            switch (currentState)
            {
                case (int)STATES.LOFT:
         
                    startPos = Pos;
                    // A step of 16 changes vel.Y by −0.0005 × 0.5 × 16 = −0.004.
                    vel.Y += gravity * .5f * frameTime.GetStep();
                 
                    Pos += vel * moveAmount;
                    
                
                    Angle = angle + spinSpeed * moveAmount;

                    // dropTimer is set back to 0 here, so from then on only timeBetweenSeeks
                    // (1000) gates the switch.
                    if (currentStateTime > timeBetweenSeeks && currentStateTime > dropTimer)
                    {
                        dropTimer = 0f;
                        seeksLeft--;
                            if (seeksLeft > 0)
                            {
                                CurrentState = (int)STATES.SEEK;
                                }
                            else
                            {
                                CurrentState = (int)STATES.HIT;
                                }
                    }

                    // collTest still runs on a frame that changed state, using this frame's
                    // startPos.
                    collTest();

                break;

                case (int)STATES.SEEK:
                   playLoopSound();
                   SetVolume(ref loopSound);
                   startPos = Pos;
                    HeroObj hero = GetHero();
               
                    Vector2 diff = hero.PosSam - pos;
                    
                    diff.Normalize();
                    diff *= flySpeed;

                    // Velocity is replaced outright by a unit direction to the hero times flySpeed
                    // (0.5), so the turn is instant.
                    vel = diff;
                    Pos += vel * moveAmount;
                    Angle = angle + spinSpeed * moveAmount;

                    if (currentStateTime > seekTime)
                    {
                        // Returning to LOFT adds loftVel to the homing velocity.
                        CurrentState = (int)STATES.LOFT;
                    }
                    collTest();

                    break;

                case (int)STATES.HIT:

                    CollSharedInfo shared = CollSharedInfo.collShared[updateThreadIndex];
                    // The thread's shared collision info is passed so the explosion can damage
                    // bombHitObj directly.
                    MakeExplosion(newThreadIndex, bombHitObj, shared);
                    Die();
                    return;
            }
     

            


            GatherCollExtents(newThreadIndex);
        }

        
        #region Damage related methods

        //! Virtual method for doing damage.  Sets various variables, and kills if necessary.
        //! (version is a bit different from parent class).
        public override bool DamageHit(DamageInfo damage)
        {
           

            // Zero or negative damage is ignored and reports false.
            if (damage.amount <= 0)
            {
                return false;
            }

            Vector2 vel2D = Vector2.UnitY;

            if (damage.hitColl != null)
            {
                vel2D = damage.hitPos - damage.hitColl.Pos;
            }
            else
            {
                vel2D = damage.hitPos - Pos;
            }

            vel2D.Normalize();

            base.DamageHit(damage);

            if (MidGame.videoCaptureModeOn)
            {
            }
            else
                health -= Enemy.DamageMod(damage.amount);

            if (health <= 0 && !dead)
            {
                // A fatal hit only switches to HIT; the explosion follows on the next Update.
                CurrentState = (int)STATES.HIT;

                health = 0;

                return true;
            }
            else
            {
                PlayLayeredAnim((int)ANIMS.GETHIT_LAYER, AnimBlend.defaultBlendTime,
                    playSpeed);

                // Non-fatal hits knock the grenade opposite vel2D at a quarter of full speed (0.5
                // × 0.5).
                vel = -vel2D * flySpeed * .5f;

                return true;
            }

        }

        #endregion

        #region General Fields

        /// <summary>
        /// Start of the current frame's collTest segment, set by the LOFT and SEEK branches before
        /// moving.
        /// </summary>
        private Vector2 startPos;

        private float health = healthMax;
        private bool dead = false;
        private float loftVel = .1f;

        float spinSpeed = 0;

        /// <summary>
        /// Cleared in Fire so a reused grenade doesn't explode onto an object hit in a past flight.
        /// </summary>
        private GameObj bombHitObj = null;
        int seeksLeft = 0;

      public float dropTimer = 0f;
      /// <summary>
      /// Both times are compared with currentStateTime, which every state change resets.
      /// </summary>
      float timeBetweenSeeks = 1000f;
      float seekTime = 500f;

      #endregion
        #region Constants

        const float playSpeed = 1f;

        const float healthMax = 2f;

        public static float gravity = -.0005f;

        const float extraScale = .2f;

        const float spinSpeedMax = -.01f;

        /// <summary>
        /// Allows two SEEK phases, as traced in Fire.
        /// </summary>
        const int totalSeeks = 5;

        #endregion
        #region Static Fields

        /// <summary>
        /// Grenade pool shared by all instances and rebuilt per level.
        /// </summary>
        static ManyList objList = null;

        const int preMakeObjList = 20;

        #endregion


    }
}
