/*
 * An enemy that waits, optionally until a linked trigger object becomes active, emerges, falls,
 * and then alternates between standing, running toward the hero and jumping dive attacks. Update
 * runs each frame in a fixed order. It applies gravity and the fall-speed cap and moves by
 * velocity, then calls CollTest, whose line tests snap the body to floors and walls and trigger
 * landing transitions. Next it advances timers, eases the body angle and runs the per-state logic,
 * and last it adds any sliding-ground push. Every transition goes through the CurrentState setter,
 * which sets the animation, velocity, sounds and death flags for the new state. The runSound cue
 * is shared by the setter, the update-range callbacks, Die and LevelDestroy.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using Microsoft.Xna.Framework.Audio;

namespace GameClasses {
    [LevEditClass]
    public class Worm : Enemy {
        private enum ANIMS
        {
            IDLE = 0,
            WALK,
            EMERGE_CEILING,
            EMERGE_GROUND,
            JUMP_BITE,
            FALLING,
            GET_HIT,
            SPIT,
            KNOCK_BACK,
            EXPLODE,
            FALLING2,
            DIE
        }

        /// <summary>
        /// PostLoad sets playSpeed = playSpeedBase + random[0,1) * playSpeedAdd, a value from 2.4
        /// up to 2.6. That value scales the attack-check interval and the get-hit animation speed.
        /// </summary>
        protected float playSpeedBase = 2.4f;
        static float playSpeedAdd = .2f;
        static float playSpeedDef = 1.6f;
        private float playSpeed = 1;

        protected float playSpeedEmerge = 1.6f;
        protected float playSpeedRun = 2.4f;

        /// <summary>
        /// PostLoad adds Rand.Next(-15, 60) to the base, giving a foot line length from 40 to 114.
        /// CollTest then multiplies it by UniformScale, so at scale 0.4 the line is 16 to 45.6
        /// units long.
        /// </summary>
        static float footDownTestLenBase = 55;
        public static int footDownTestLenVar = 15;
        static float forwardTestLen = 35;

        /// <summary>
        /// Interval in ms between blood bursts while the emerge animation plays.
        /// </summary>
        protected DelayTimer bloodTimer = new DelayTimer(100);

        /// <summary>
        /// Zero means the worm leaves the ground on the first frame its downward line misses, as
        /// long as any ground time has accumulated.
        /// </summary>
        static float realFallTime = 0;

        protected int chunksLaunched = 3;
        protected float chunksScale = 1;

        /// <summary>
        /// Link index resolved in PostLoad into triggerObj. While an object is found, the worm
        /// stays hidden and without collision in INIT until that object is active.
        /// </summary>
        protected int triggerLink = -1;
        protected GameObj triggerObj = null;

        protected Cue runSound;
        
        // Dive swipe attack members
        protected float footDownTestLen = 0;
        /// <summary>
        /// Horizontal distance to the hero below which CheckAttack starts a dive instead of
        /// running. Vertical distance is not considered.
        /// </summary>
        protected float diveSwipeTestDistanceX = 180;

        /// <summary>
        /// Used instead of gravityVec during DIVE_SWIPE. It is multiplied by the frame step each
        /// frame, so it gives a much floatier arc.
        /// </summary>
        protected Vector2 diveGravityVec = new Vector2(0, -.0005f);

        protected float diveSwipeDamage = 15;
        
        /// <summary>
        /// Milliseconds spent in POST_DIVE_STAND before returning to STAND.
        /// </summary>
        static float postDiveRecoverTime = 1000;

        // Floor test members
        float collTestTimer = 0;
        static float collTestTime = 50;

        /// <summary>
        /// Update moves Angle 10% of the remaining gap toward targetAngle each frame, regardless of
        /// frame length. From 0 toward 1 the angle runs 0.1, 0.19, 0.271 and so on.
        /// </summary>
        float targetAngle = 0;
        static float angleLerp = .1f;

        static float checkAttackTime = 100;
        /// <summary>
        /// Starting at the full interval delays the first attack check by 100 ms. Later reloads are
        /// scaled by playSpeed.
        /// </summary>
        float checkAttackTimer = checkAttackTime;

        /// <summary>
        /// Applied as UniformScale in PostLoad. That also scales the lengths of the foot and
        /// forward collision lines.
        /// </summary>
        protected float wormScale = .4f;
        protected bool smallWorm = false;

        #region Get Set Accessors
        [LevEditGameObjLink]
        public int TriggerLink
        {
            get { return triggerLink; }
            set { triggerLink = value; }
        }

        /// <summary>
        /// The blend time is shortened to 50 when leaving FALLING or DIVE_SWIPE, but only STAND,
        /// STAND_NEW, POST_DIVE_STAND and RUN use it. Leaving RUN always stops the running sound,
        /// so no other state keeps it playing.
        /// </summary>
        public override STATES CurrentState
        {
            get { return state; }
            set
            {
                float blendTime = AnimBlend.defaultBlendTime;

                STATES lastState = state;
                
                switch (lastState)
                {
                    case STATES.FALLING:
                    case STATES.DIVE_SWIPE:
                        {
                            blendTime = 50;
                            break;
                        }
                    case STATES.RUN:
                        {
                            StopSound(ref runSound);
                            break;
                        }                        
                }

                // stateTime resets on every assignment, including re-entering the same
                // state.
                state = value;

                stateTime = 0;
                // INIT has no entry work: Update's INIT case waits there for the trigger.
                switch (state)
                {
                    case STATES.INIT: { break; }
                    case STATES.STAND:
                        {
                            Angle = 0;

                            vel = Vector2.Zero;

                            PlayAnim((int)ANIMS.IDLE, blendTime, playSpeedDef);
                            break;
                        }
                    case STATES.STAND_NEW:
                        {
                            // Keeping the current angle as the target stops the easing from
                            // rotating the body while it emerges.
                            targetAngle = Angle;

                            facePlayer();

                            // With an angle magnitude beyond π the facing is flipped and the
                            // ceiling emerge animation plays. Otherwise the ground emerge
                            // animation plays.
                            if (Math.Abs(angle) > Math.PI)
                            {
                                FacingDirX = -FacingDirX;
                                PlayAnim((int)ANIMS.EMERGE_CEILING, blendTime, playSpeedEmerge);
                            }
                            else
                            {
                                PlayAnim((int)ANIMS.EMERGE_GROUND, blendTime, playSpeedEmerge);
                            }

                            break;
                        }
                    case STATES.POST_DIVE_STAND:
                        {
                            vel = Vector2.Zero;

                            PlayAnim((int)ANIMS.IDLE, blendTime, playSpeedDef);
                            break;
                        }
                    case STATES.JUMP_UP_PAD:
                        {
                            // Eases the body level during the pad launch. JUMP_UP_PAD velocity
                            // comes from jumpPadVel and jumpPadGravityVec in Update.
                            targetAngle = 0;

                            PlayAnim((int)ANIMS.JUMP_BITE, AnimBlend.defaultBlendTime, playSpeedDef);
                            break;
                        }
                    case STATES.KNOCK_BACK:
                        {
                            // Clears accumulated damage so the next knockback needs a fresh
                            // threshold of hits.
                            knockbackTracker.reset();
                            vel = Vector2.Zero;

                            PlaySound("ObbedexWound");

                            PlayAnim((int)ANIMS.KNOCK_BACK, AnimBlend.defaultBlendTime, playSpeedDef);

                            break;
                        }
                    case STATES.FALLING:
                        {
                            targetAngle = 0;

                            // The same angle test as STAND_NEW chooses between the two falling
                            // animations.
                            if (Math.Abs(angle) > Math.PI)
                            {
                                PlayAnim((int)ANIMS.FALLING, AnimBlend.defaultBlendTime, playSpeedDef);
                            }
                            else
                            {
                                PlayAnim((int)ANIMS.FALLING2, AnimBlend.defaultBlendTime, playSpeedDef);
                            }
                            break;
                        }
                    case STATES.RUN:
                        {
                            StartRunSound();

                            // The velocity from CalcWalkSpeed is rotated by the body angle,
                            // negated when facing left to match the mirrored targetAngle from
                            // CollTest, so the run follows the surface slope.
                            CalcWalkSpeed();
                            if (facingDirX < 0)
                            {
                                vel = MathHelp.RotateVector(vel, -angle);
                            }
                            else
                            {
                                vel = MathHelp.RotateVector(vel, angle);
                            }

                            PlayAnim((int)ANIMS.WALK, blendTime, playSpeedRun);
                            break;
                        }
                    case STATES.DIVE_SWIPE: 
                        {
                            targetAngle = 0;

                            // Cleared so contact damage from this dive can land again.
                            didDamage = false;

                            // Uses jumpSpeedX 0.5 and jumpSpeedY 0.15 set in PostLoad.
                            CalcJumpSpeed();

                            PlayAnim((int)ANIMS.JUMP_BITE, AnimBlend.defaultBlendTime, playSpeedDef);
                            break;
                        }
                    case STATES.EXPLODE_DEAD:
                        {
                            // Collision off and velocity zero freeze the body in place. Update
                            // spawns the gore once this animation ends.
                            PlayAnim((int)ANIMS.EXPLODE, AnimBlend.defaultBlendTime, playSpeedDef * 1.2f);

                            health = 0;
                            dead = true;

                            CollOn = false;
                            vel = Vector2.Zero;

                            break;
                        }
                    case STATES.DIE_FALLING:
                        {
                            // Collision and velocity are kept so the body keeps falling. CollTest
                            // switches it to DIE when it lands while dead.
                            StopSound(ref runSound);
                            PlayAnim((int)ANIMS.FALLING2, AnimBlend.defaultBlendTime, playSpeedDef);

                            health = 0;
                            dead = true;

                            break;
                        }
                    case STATES.DIE:
                        {
                            StopSound(ref runSound);
                            PlayAnim((int)ANIMS.DIE, AnimBlend.defaultBlendTime, 1);
                            playDeathSound();

                            health = 0;
                            dead = true;

                            CollOn = false;
                            vel = Vector2.Zero;
                            // Restarts the fade timer that Update's DIE case runs after the death
                            // animation.
                            bodyTimer.reset();

                            break;
                        }
                    case STATES.DEAD:
                        {
                            // Die also stops the running sound before the base teardown.
                            Die();
                            StopSound(ref runSound);
                            break;
                        }
                }
            }
        }
        #endregion

        #region Initialization
        /// <summary>
        /// These values are read by PostLoad, which runs later. walkSpeed is overwritten there with
        /// walkSpeedBase + walkSpeedAdd * random, a value from 0.3 up to 0.31.
        /// </summary>
        public override void Initialize(Level newLevel, Vector2 startPos, string objName) {
            base.Initialize(newLevel, startPos, objName);

            gameplayName = "monsters\\meatworm";

            healthMax = 14;
            walkSpeed = .05f;
            walkSpeedBase = .3f;
            walkSpeedAdd = .01f;

            bloodMakeType = MidGame.BLOOD_TYPE.WHITE;
        }

        public override void PostLoad() {
            base.PostLoad();

            UniformScale = wormScale;
            health = healthMax;

            // Integer division with healthMax 14 gives arguments 7 and 4.
            knockbackTracker = new DamageTimeTracker(healthMax / 2, healthMax / 3);
            playSpeed = playSpeedBase + (float)level.Rand.NextDouble() * playSpeedAdd;

            // Sets the state through the setter so stateTime resets. Update's INIT case then
            // chooses when to emerge.
            CurrentState = STATES.INIT;

            ClearGround();

            CollOn = true;

            jumpSpeedX = .5f;
            jumpSpeedY = .15f;

            walkSpeed = walkSpeedAdd * (float)level.Rand.NextDouble() + walkSpeedBase;

            footDownTestLen = footDownTestLenBase + LevelAccess.Rand.Next(-footDownTestLenVar, footDownTestLenVar * 4);

            level.FindGameObj(triggerLink, ref triggerObj);

            if (triggerObj != null)
            {
                DrawOn = false;
                CollOn = false;
            }

            // Makes the first CollTest lines start at the spawn position instead of an older
            // position.
            oldPos = Pos;

            objToAttack = GetHero();
        }

        /// <summary>
        /// Puts a worm back into play at newPos through newManyList. Reset runs first, then
        /// STAND_NEW starts the emerge animation and faces the hero. Health, the dead flag, alpha
        /// and collision are restored by hand, and the skeleton is refreshed on the given thread.
        /// startVel is not read; velocity starts at zero.
        /// </summary>
        public void SpawnInGameplay(ManyList newManyList, Vector2 newPos, Vector2 startVel, int newThreadIndex)
        {
            manyList = newManyList;

            Reset();

            CurrentState = Worm.STATES.STAND_NEW;

            PlaySound("wormEmerge");

            Pos = newPos;
            // oldPos equal to Pos gives the first collision lines no sweep from an older position.
            oldPos = Pos;

            vel = Vector2.Zero;

            health = healthMax;
            dead = false;

            Alpha = 1;

            CollOn = true;

            RefreshSkel(newThreadIndex);
        }
        #endregion
        
        #region Functionality
        /// <summary>
        /// Runs line tests from last frame's position using the per-thread shared hit record, which
        /// is reset before each test. The first is a vertical foot line for floors and landing,
        /// followed by a backward wall line only while falling, and last a forward wall line. Hits
        /// snap the position, set the target angle and drive landing and falling state changes.
        /// </summary>
        private void CollTest()
        {
            CollSharedInfo collInfo = CollSharedInfo.collShared[updateThreadIndex];

            Vector2 footTestStart = oldPos;

            int dirY = -1;

            if (state == STATES.DIVE_SWIPE && vel.Y > 0)
            {
                // Don't collide with floor upon jumping
                dirY = 1;
            }

            // While rising in a dive, dirY is +1, so the line points up and the landing branch
            // below is skipped. Otherwise, with a foot length of 60 at scale 0.4, the line ends 24
            // units below Pos.
            Vector2 footTestEnd = Pos + dirY * footDownTestLen * UniformScale * Vector2.UnitY;

            // Down Line Coll
            collInfo.generalCollHit.Reset();
            debugDraw.DrawLine(footTestStart, footTestEnd, Vector3.UnitZ);
            if (level.LineCollFull(this, envCollFlags, footTestStart, footTestEnd, collInfo.generalCollHit) )
            {
                // A true result skips the whole test, including the wall lines, for this frame.
                if (checkForJumpPad(collInfo)) return;

                // The hit counts as floor if it is solid, or if it is one-sided passthrough that
                // the line did not start inside while the worm is not rising.
                if (collInfo.generalCollHit.collNode != null
                    && ((collInfo.generalCollHit.collNode.HitFlags & CollNode.SOLID) != 0
                    || (collInfo.generalCollHit.collNode.HitFlags & CollNode.ONE_SIDED_PASSTHROUGH) != 0 && !collInfo.generalCollHit.startInside && vel.Y <= 0))
                {
                    collTestTimer = 0;

                    if (facingDirX > 0)
                    {
                        // Body tilt is the surface normal angle minus a quarter turn, mirrored
                        // when facing left, so the worm lies along the slope.
                        targetAngle = MathHelp.VectorToAng(collInfo.generalCollHit.normal) - (float)(Math.PI / 2);
                    }
                    else
                    {
                        targetAngle = -MathHelp.VectorToAng(collInfo.generalCollHit.normal) + (float)(Math.PI / 2);
                    }

                    Vector2 relPos = collInfo.generalCollHit.pos - footTestEnd;
                    // With foot line end E = Pos - L·UnitY, the new Pos = hit + (L - 1)·UnitY. The
                    // body rests one unit closer than the full line length, so next frame's foot
                    // line still reaches the floor.
                    Pos = pos + relPos - Vector2.UnitY;
                    if (collInfo.generalCollHit.startInside)
                    {
                        // Moving oldPos too keeps the next frame's line from starting inside the
                        // surface again.
                        oldPos = Pos;
                    }

                    vel.Y = 0;
                    // Landing logic runs on first contact, or while a falling state is still
                    // active after contact.
                    if (!groundInfo.OnGround || state == STATES.FALLING || state == STATES.FALLING_DEAD || state == STATES.DIE_FALLING)
                    {
                        // When Landing
                        if (dirY < 0)
                        {
                            if (IsDead())
                            {
                                // DIE, DEAD and EXPLODE_DEAD are excluded so an ongoing death
                                // sequence is not restarted.
                                if (state != STATES.DIE && state != STATES.DEAD  && state != STATES.EXPLODE_DEAD)
                                {
                                    CurrentState = STATES.DIE;
                                }
                            }
                            else
                            {
                                if (state == STATES.DIVE_SWIPE)
                                {
                                    CurrentState = STATES.POST_DIVE_STAND;
                                }
                                else
                                {
                                    CurrentState = STATES.STAND;
                                }
                            }
                            // Ground is only registered on a downward landing, never during a
                            // rising dive. The last ground position and normal are still updated
                            // in both cases.
                            NewGround(collInfo.generalCollHit.HitObj, collInfo.generalCollHit.pos, collInfo.generalCollHit.normal, true, collInfo.generalCollHit.collNode.HitFlags);
                            
                        }
                        groundInfo.lastGroundPos = collInfo.generalCollHit.pos;
                        groundInfo.lastGroundNormal = collInfo.generalCollHit.normal;
                    }
                }
            }
            else
            {
                // Reached on a miss. With realFallTime at 0, any grounded worm that has spent time
                // on the ground leaves it immediately.
                if (groundInfo.GroundTimer > realFallTime && groundInfo.OnGround)
                {
                    ClearGround();
                    if (!IsDead())
                    {
                        if (state != STATES.DIVE_SWIPE && state != STATES.FALLING)
                        {
                            // Only fall when not dive swiping or alredy falling
                            CurrentState = STATES.FALLING;
                        }
                    }
                }
            }

            // Do forward test
            footTestStart = oldPos;
            // dirY now holds horizontal direction: the sign of vel.X, or the facing when not
            // moving sideways.
            dirY = vel.X > 0 ? 1 : -1;

            if (vel.X == 0)
            {
                dirY = facingDirX;
            }

            if( state == STATES.FALLING )
            {
                // While falling, a line behind the body is also tested, so it cannot drift into a
                // wall on that side.
                footTestEnd = Pos - forwardTestLen * dirY * UniformScale * Vector2.UnitX;

                collInfo.generalCollHit.Reset();
                debugDraw.DrawLine(footTestStart, footTestEnd, Vector3.UnitZ);
                if (level.LineCollFull(this, envSideCollFlags, footTestStart, footTestEnd, collInfo.generalCollHit))
                {
                    if (!collInfo.generalCollHit.startInside && collInfo.generalCollHit.collNode != null && (collInfo.generalCollHit.collNode.HitFlags & CollNode.SOLID) != 0)
                    {
                        collTestTimer = 0;

                        Vector2 relPos = collInfo.generalCollHit.pos - footTestEnd;
                        Pos = pos + relPos - Vector2.UnitX;
                        // Horizontal velocity is zeroed only when it points the way the worm
                        // faces.
                        if (vel.X > 0 && facingDirX > 0 ||
                            vel.X < 0 && facingDirX < 0)
                        {
                            vel.X = 0;
                        }
                    }
                }
            }

            // Forward line from last position to 35 × scale ahead of the new one, 14 units at
            // scale 0.4.
            footTestEnd = Pos + forwardTestLen * dirY * UniformScale * Vector2.UnitX;

            collInfo.generalCollHit.Reset();
            debugDraw.DrawLine(footTestStart, footTestEnd, Vector3.UnitZ);
            if (level.LineCollFull(this, envSideCollFlags, footTestStart, footTestEnd, collInfo.generalCollHit))
            {
                if (!collInfo.generalCollHit.startInside && collInfo.generalCollHit.collNode != null && (collInfo.generalCollHit.collNode.HitFlags & CollNode.SOLID) != 0)
                {
                    collTestTimer = 0;

                    Vector2 relPos = collInfo.generalCollHit.pos - footTestEnd;
                    Pos = pos + relPos - Vector2.UnitX;
                    if (vel.X > 0 && facingDirX > 0 ||
                        vel.X < 0 && facingDirX < 0)
                    {
                        vel.X = 0;
                        
                        if (state == STATES.RUN)
                        {
                            // A running worm that reaches a wall turns around.
                            FacingDirX = -FacingDirX;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Throttled to one check per playSpeed × 100 ms, 240 to 260 ms. The worm turns only when
        /// the hero is more than turnAroundRangeX past it on the other side, so small crossings do
        /// not flip it. Within diveSwipeTestDistanceX it dives, otherwise it runs. RUN is not
        /// re-entered if already running, which keeps its timer and sound.
        /// </summary>
        private void CheckAttack(FrameTime frameTime)
        {
            checkAttackTimer -= frameTime.GetStep();
            if (checkAttackTimer <= 0)
            {
                checkAttackTimer = playSpeed * checkAttackTime;

                HeroObj targHero = GetHero();

                if( !targHero.IsDead() )
                {
                    float dx = Math.Abs(targHero.Pos.X - Pos.X);
                    float dy = Math.Abs(targHero.Pos.Y - Pos.Y);
                    {
                        if (targHero.Pos.X < pos.X - turnAroundRangeX && facingDirX > 0)
                        {
                            FacingDirX = -1;
                        }
                        else if (targHero.Pos.X > pos.X + turnAroundRangeX && facingDirX < 0)
                        {
                            FacingDirX = 1;
                        }
                    }
                    if (dx < diveSwipeTestDistanceX)
                    {
                        CurrentState = STATES.DIVE_SWIPE;
                        PlaySound("wormJump");
                    }
                    else
                    {
                        if (state != STATES.RUN)
                        {
                            CurrentState = STATES.RUN;
                        }
                    }
                }
            }
        }
        
        public override void playDeathSound()
        {
            PlaySound("wormDie");
        }

        #region Sound
        /// <summary>
        /// Stops the cue when the worm leaves the update range. EnteredUpdateRange restarts it if
        /// the worm is still running.
        /// </summary>
        public override void ExitedUpdateRange()
        {
            base.ExitedUpdateRange();

            StopSound(ref runSound);
        }

        public override void EnteredUpdateRange()
        {
            base.EnteredUpdateRange();
            
            if (state == STATES.RUN)
            {
                StartRunSound();
            }
        }

        private void StartRunSound()
        {
            // Only a missing cue starts a new one, so repeated calls never stack loops. It starts
            // at zero volume, and the RUN update sets the volume each frame.
            if (runSound == null)
            {
                runSound = PlaySoundFull("wormWalk");

                runSound.SetVariable("setVolume", 0);
            }
        }

        public override void AddVelocity(Vector2 newVelocity)
        {
            // Zero pushes and those during DEAD_VISIBLE or EXPLODE_DEAD are ignored. Airborne
            // pushes are ignored too, since only a grounded worm is switched to a falling state,
            // lifted off the ground and given the velocity.
            if (state != STATES.DEAD_VISIBLE && state != STATES.EXPLODE_DEAD && newVelocity != Vector2.Zero)
            {
                // Only change states in ground or no velocity is applied
                {
                    if (groundInfo.OnGround)
                    {
                        if (IsDead())
                        {
                            CurrentState = STATES.DIE_FALLING;
                        }
                        else
                        {
                            CurrentState = STATES.FALLING;
                        }
                        ClearGround();
                        vel += newVelocity;
                    }
                }
            }
        }
        #endregion
        #endregion

        #region Game Flow
        /// <summary>
        /// The fixed order matters. Collision must follow the move so it can correct this frame's
        /// position, state logic sees the corrected ground state, and the sliding push changes only
        /// next frame's motion.
        /// </summary>
        public override void Update(FrameTime frameTime, int newThreadIndex) {
            base.Update(frameTime, newThreadIndex);

            float curStep = frameTime.GetStep();
            collTestTimer -= curStep;

            // Handle gravity
            if (!IsDead() && state != STATES.STAND_NEW || state == STATES.DIE_FALLING) // Unless your showing off the worm
            {
                if (state == STATES.JUMP_UP_PAD)
                {
                    vel += frameTime.GetStep() * jumpPadGravityVec;
                }
                else if (state == STATES.DIVE_SWIPE)
                {
                    vel += frameTime.GetStep() * diveGravityVec;
                }
                else
                {
                    vel += frameTime.GetStep() * gravityVec;
                }
            }

            // Y grows upward, as the downward gravity vectors show. Raising vel.Y to maxFallSpeedY
            // caps the fall speed.
            if (vel.Y < maxFallSpeedY)
            {
                vel.Y = maxFallSpeedY;
            }

            // Apply vel to pos
            oldPos = Pos;
            Pos = pos + vel * frameTime.GetStep();

            // Check Different Collision Cases
            if (state != STATES.STAND_NEW)
            {
                if ((state != STATES.FALLING && state != STATES.DIVE_SWIPE && state != STATES.JUMP_UP_PAD) || Angle != 0)
                {
                    collTestTimer = collTestTime;
                }
                CollTest();
            }

            // Update State Data
            stateTime += curStep;
            groundInfo.GroundTimer += curStep;
            Angle = MathHelper.Lerp(angle, targetAngle, angleLerp);
            switch (state)
            {
                case STATES.INIT:
                    {
                        // With a trigger object, the worm becomes visible and collidable only once
                        // the trigger is active.
                        if (triggerObj != null)
                        {
                            if (triggerObj.isActive())
                            {
                                DrawOn = true;
                                CollOn = true;
                                CurrentState = STATES.STAND_NEW;
                            }
                        }
                        else
                        {
                            CurrentState = STATES.STAND_NEW;
                        }
                        break;
                    }
                case STATES.STAND:
                    {
                        vel.X = 0;

                        CheckAttack(frameTime);
                        break;
                    }
                // Gravity and collision are off here. When the emerge animation ends, FALLING lets
                // both take over.
                case STATES.STAND_NEW:
                    {
                        vel.X = 0;
                        if (AnimDone())
                        {
                            CurrentState = STATES.FALLING;
                        }
                        else
                        {
                            bloodTimer.update(frameTime);
                            if(bloodTimer.isReady())
                            {
                                Vector2 bloodDir = Vector2.One;
                                if( facingDirX > 0)
                                {
                                    // Blood sprays at right angles to the body: angle minus a
                                    // quarter turn when facing right, plus one when facing left.
                                    bloodDir = MathHelp.AngToVector(angle - (float)(Math.PI / 2));
                                }
                                else
                                {
                                    bloodDir = MathHelp.AngToVector(angle + (float)(Math.PI / 2));
                                }
                                bloodTimer.reset();

                                BloodHit.LaunchGroupSpread(2, MidGameAccess, FxSparkLists.thisObj, pos, 1.5f, bloodDir, Vector2.One, 0);
                                BloodSpew.LaunchGroupSpread(2, MidGameAccess, FxSparkLists.thisObj, pos, 1.5f, bloodDir, Vector2.One, .5f, 0);
                                BloodSpew.LaunchGroupSpread(3, MidGameAccess, FxSparkLists.thisObj, pos, 1.5f, bloodDir, Vector2.One, 2, 0);
                            }
                        }
                        break;
                    }
                case STATES.POST_DIVE_STAND:
                    {
                        vel.X = 0;
                        if (stateTime > postDiveRecoverTime)
                        {
                            // A zero timer makes the first STAND frame check for an attack at
                            // once.
                            checkAttackTimer = 0;
                            CurrentState = STATES.STAND;
                        }
                        break;
                    }
                case STATES.KNOCK_BACK:
                    {
                        vel.X = 0;
                        if (AnimDone())
                        {
                            CurrentState = STATES.STAND;
                        }
                        break;
                    }                            
                case STATES.RUN:
                    {
                        SetVolume(ref runSound);

                        // During movies, Update returns early, skipping the sliding-ground push
                        // and the collision-extents refresh for the frame.
                        if (MidGame.MoviePlaying || MidGame.NonHeroMoviePlaying)
                        {
                            return;
                        }

                        // Horizontal speed is recalculated and rotated to the body angle every
                        // frame, since the angle keeps easing toward the slope.
                        CalcWalkSpeedX();
                        if (facingDirX < 0)
                        {
                            vel = MathHelp.RotateVector(vel, -angle);
                        }
                        else
                        {
                            vel = MathHelp.RotateVector(vel, angle);
                        }

                        // Enough accumulated damage interrupts the run with a knockback. Otherwise
                        // the worm keeps checking for attacks.
                        if (knockbackTracker.isReady())
                        {
                            CurrentState = STATES.KNOCK_BACK;
                        }
                        else
                        {
                            if (JustPastFrame(6))
                            {
                            }

                            CheckAttack(frameTime);
                        }
                        break;
                    }
                case STATES.JUMP_UP_PAD:
                    {
                        vel.X = jumpPadVel.X;

                        // Horizontal velocity is held at the pad value until the launch time
                        // passes, then normal gravity takes over in FALLING.
                        if (stateTime > Worm.jumpPadLaunchTime)
                        {
                            CurrentState = STATES.FALLING;
                        }

                        break;
                    }
                case STATES.DIVE_SWIPE:
                    {
                        // Contact damage runs every frame of the dive. The dive ends only when
                        // CollTest lands the worm and switches it to POST_DIVE_STAND.
                        DamageHeroesByContact(DamageAttackAmount(diveSwipeDamage), newThreadIndex);

                        break;
                    }
                case STATES.FALLING_DEAD:
                    {
                        if (groundInfo.OnGround)
                        {
                            // A body killed in the air explodes on reaching the ground.
                            CurrentState = STATES.EXPLODE_DEAD;
                        }

                        break;
                    }

                #region Dying States
                case STATES.DIE:
                    {
                        vel.X = 0;

                        if (AnimDone())
                        {
                            // Once the death animation ends, the body fades out over the body
                            // timer and then enters DEAD.
                            bodyTimer.update(frameTime.GetStep());

                            Alpha = 1 - bodyTimer.percentDone();
                            if (bodyTimer.isReady())
                            {
                                CurrentState = STATES.DEAD;
                            }
                        }
                        break;
                    }
                case STATES.EXPLODE_DEAD:
                    {
                        // Gore and sound spawn once, when the explode animation ends, and the
                        // switch to DEAD stops this case from running again.
                        if (AnimDone())
                        {
                            BloodHit.LaunchGroupSpread(1, MidGameAccess, FxSparkLists.thisObj, Pos, .3f, Vector2.UnitY, Vector2.One, 0);
                            BloodSpew.LaunchGroupSpread(2, MidGameAccess, FxSparkLists.thisObj, Pos, 4f, Vector2.UnitY, Vector2.One, 1f, 2);

                            if (MidGame.allowGoreChunks)
                            {
                                BoneChunks.LaunchGroupSpread(chunksLaunched, this, MidGameAccess, FxSparkLists.thisObj, Pos, 3f, vel + Vector2.UnitY, new Vector2(chunksScale, chunksScale), 1f, .5f, 10, .5f, Color.White);
                                BoneChunks.LaunchGroupSpread(1, this, MidGameAccess, FxSparkLists.thisObj, Pos, 3f, vel, new Vector2(chunksScale, chunksScale), 1f, .5f, 11, .3f, Color.White);
                            }

                            PlaySound("Splat");

                            CurrentState = STATES.DEAD;
                        }
                        break;
                    }
                case STATES.INTRO:
                    {
                        break;
                    }
                case STATES.TRIGGER_WAIT:
                    {
                        break;
                    }
                case STATES.SHOOT:
                    {
                        break;
                    }
                case STATES.SWIPE:
                    {
                        break;
                    }
                case STATES.POST_SWIPE:
                    {
                        break;
                    }
                #endregion
            }

            //  Moving ground
            {
                // Adds TravelSpeed times the unit vector of the ground object's Angle to velocity
                // each frame the worm stands on a SlidingGround.
                if (groundInfo.groundObj != null && groundInfo.groundObj is SlidingGround)
                {
                    SlidingGround groundSlide = (SlidingGround)groundInfo.groundObj;
                    Vector2 normal = MathHelp.AngToVector(groundInfo.groundObj.Angle);
                    vel += groundSlide.TravelSpeed * normal;
                }
            }

            GatherCollExtents(newThreadIndex);
        }
            
        public override void Die()
        {
            StopSound(ref runSound);
            base.Die();
        }
        #endregion

        #region Reset and Destroy
        public override void LevelDestroy()
        {   
            StopSound(ref runSound);
            base.LevelDestroy();
        }
        #endregion

        #region Game Interactions
        /// <summary>
        /// Non-positive damage and damage while invincible return false with no effect. The hit
        /// normal runs from the hit collider's position, or from the worm's position when there is
        /// none, to the hit point, and is used for the death effects. Fatal damage picks
        /// EXPLODE_DEAD for a nearby explosion or a chainsaw, DIE on the ground and DIE_FALLING in
        /// the air. Non-fatal damage retargets the damager, adds to the knockback tracker and plays
        /// a layered hit animation.
        /// </summary>
        public override bool DamageHit(DamageInfo damage)
        {
            if (damage.amount <= 0)
            {
                return false;
            }

            Vector2 normal = Vector2.UnitY;
            if (damage.hitColl != null)
            {
                normal = damage.hitPos - damage.hitColl.Pos;
            }
            else
            {
                normal = damage.hitPos - Pos;
            }
            normal.Normalize();

            if (!invincible)
            {
                base.DamageHit(damage);

                if (MidGame.videoCaptureModeOn)
                {
                }
                else
                    health -= DamageMod(damage.amount);

                // The dead check keeps a second fatal hit from restarting the death state.
                if (health <= 0 && !dead)
                {
                    StandardDamageEffects(this, damage.hitPos, normal, 1);

                    health = 0;

                    if (damage.style == DamageInfo.Style.EXPLOSION && Vector2.Distance(damage.hitPos, Pos) < gibExplodeDistance
                            ||
                        damage.style == DamageInfo.Style.CHAINSAW)
                    {
                        CurrentState = STATES.EXPLODE_DEAD;
                    }
                    else
                    {
                        if (groundInfo.OnGround)
                        {
                            CurrentState = STATES.DIE;
                        }
                        else
                        {
                            CurrentState = STATES.DIE_FALLING;
                        }
                    }
                }
                else
                {
                    SetObjToAttack(damage.damager);

                    knockbackTracker.addDamage(damage.amount);

                    {
                        PlayLayeredAnim((int)ANIMS.GET_HIT, AnimBlend.defaultBlendTime, playSpeed);
                    }
                }

                // Shotgun hits push the worm along the shot direction at 0.7 plus 0.3 upward.
                // AddVelocity applies this only while grounded.
                if (damage.damager is ShotgunShot)
                {
                    Vector2 shotDir = damage.damager.GetVelocity();
                    if (shotDir != Vector2.Zero)
                    {
                        shotDir.Normalize();
                        AddVelocity(.7f * shotDir + new Vector2(0, .3f));
                    }
                }

                return true;
            }
            else
                return false;
        }
        #endregion
        
        /// <summary>
        /// Faces whichever side the hero's PosSam lies on. With no hero, facing is unchanged. Equal
        /// X faces left.
        /// </summary>
        public void facePlayer()
        {
            HeroObj targHero = GetHero();
            if( targHero == null )
            {
                return;
            }
            if (targHero.PosSam.X > pos.X)
            {
                FacingDirX = 1;
            }
            else
            {
                FacingDirX = -1;
            }
        }

        /// <summary>
        /// Delegates entirely to the shared instant-death handling, with no worm-specific state
        /// change.
        /// </summary>
        public override void InstantDeath(GameObj damager, int newThreadIndex)
        {
            InstantDeathBase(damager, newThreadIndex);
        }
    }
}
