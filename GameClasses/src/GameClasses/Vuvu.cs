/*
 * Runs one kind of ground enemy and keeps a shared pool of its instances. The CurrentState setter
 * is the single entry point for state changes: it plays the matching animation, zeroes velocity
 * where needed and resets per-state data such as stateTime and the swipe hit flags. Each Update
 * applies gravity, moves the body, runs CollTest on a timer to find ground and walls, and then
 * advances the current state. CheckAttack chooses between jumping, swiping and running, and
 * DamageHit leads to knockback or one of the death states. PostLoad must run before any SWIPE,
 * because it allocates damageDone.
 */
using System;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;

using GameClasses;



namespace GameClasses
{
    [LevEditClass()]
    public class Vuvu : Enemy
    {
        /// <summary>
        /// PostLoad sets playSpeed to playSpeedBase plus a random fraction of playSpeedAdd, giving
        /// a value in [1.5, 1.7). playSpeedDef is used for the idle, falling and jump animations.
        /// </summary>
        protected float playSpeedAdd = 0.2f;
        protected float playSpeedBase = 1.5f;
        protected float playSpeed = 1.3f;
        protected float playSpeedDef = 1.3f;

        /// <summary>
        /// In DIE the animation speed is maxExplodePlaySpeed * playSpeed *
        /// explodeTimer.percentDone(). With playSpeed 1.6 it ramps from 0 up toward 6.4 as the
        /// timer fills.
        /// </summary>
        static protected float maxExplodePlaySpeed = 4.0f;
        /// <summary>
        /// Reset when DIE is entered and updated only while in DIE. When it is ready, the explosion
        /// fires and the state moves to DEAD.
        /// </summary>
        protected DelayTimer explodeTimer = new DelayTimer(2000);

        /// <summary>
        /// Length of the vertical ground probe before scaling. PostLoad randomizes it per instance,
        /// and CollTest multiplies it by UniformScale.
        /// </summary>
        protected float footDownTestLen = 0.0f;
        static private float footDownTestLenBase = 160.0f;
        /// <summary>
        /// Length of the wall probe before scaling. It also sets turnAroundRangeX.
        /// </summary>
        static private float forwardTestLen = 120.0f;

        static private float swipeTestDistanceX = 100.0f, swipeTestDistanceY = 100.0f;
        /// <summary>
        /// GroundTimer must exceed this value before landing counts as a hard fall (FALL_RECOVER)
        /// and before a missed ground trace clears the ground.
        /// </summary>
        static private float realFallTime = 500.0f;

        /// <summary>
        /// Public and mutable, so changing it affects the probe lengths of every instance loaded
        /// afterwards.
        /// </summary>
        public static int footDownTestLenVar = 15;

        /// <summary>
        /// With swipeOfsX at 0 and swipeWidth at 200, CheckAttack starts a swipe when the
        /// horizontal distance is under 0 + 100 - 2 = 98.
        /// </summary>
        static private float swipeWidth = 200.0f, swipeHeight = 200.0f;
        static private float swipeOfsX = 0.0f, swipeOfsY = 0.0f;

        static float swipeDamage = 2.0f;
        /// <summary>
        /// Animation frames on which a swipe deals damage, tested in order. damageDone holds one
        /// flag per entry, and damageTestIndex points at the next entry to test.
        /// </summary>
        static int[] swipeFrames = { 2, 13, 24 };
        private bool[] damageDone = null;
        private int damageTestIndex = 0;

        /// <summary>
        /// A swipe ends and returns to STAND once stateTime passes this value.
        /// </summary>
        static private float swipeAttackTime = 2000.0f;
        static float swipePlaySpeed = 3.0f;

        /// <summary>
        /// Values are cast to int and passed as animation indices (IDLE = 0 through DIE_LOOP = 6),
        /// so reordering them changes which animation plays.
        /// </summary>
        enum ANIMS
        {
            IDLE,
            RUN,
            ATTACK,
            FALLING,
            GET_HIT,
            KNOCK_BACK,
            DIE_LOOP
        }

        //=======================================================

        public override Enemy.STATES CurrentState  
        {
            get
            {
                return state;
            }

            set
            {
                // The state being left decides the blend time: 50 when coming out of FALLING or
                // SWIPE, otherwise the default. The side effects run even when the new value
                // equals the old one, which is why callers check the state before setting FALLING
                // again.
                Enemy.STATES oldVal = state;
                float blendSpeed = AnimBlend.defaultBlendTime;
                switch (oldVal)
                {
                    case STATES.FALLING:
                    case STATES.SWIPE:
                        blendSpeed = 50.0f;
                        break;
                }

                state = value;
                // Every state entry restarts stateTime, which JUMP_UP_PAD and SWIPE compare
                // against their time limits.
                stateTime = 0;

                switch (state)
                {
                    case STATES.STAND:
                        // Standing zeroes velocity, including any fall speed left over from
                        // landing.
                        vel = Vector2.Zero;
                        PlayAnim((int)ANIMS.IDLE, blendSpeed, playSpeedDef);
                        break;

                    case STATES.FALLING:
                        PlayAnim((int)ANIMS.FALLING, blendSpeed, playSpeedDef);
                        break;

                    // Plays no animation. Update turns FALL_RECOVER into STAND on the next frame.
                    case STATES.FALL_RECOVER:
                        vel = Vector2.Zero;
                        break;

                    case STATES.RUN:
                        // The walk speed is recomputed before the run animation starts.
                        CalcWalkSpeed();
                        PlayAnim((int)ANIMS.RUN, blendSpeed, playSpeed);                        
                        break;

                    // Reuses the falling animation. The launch velocity is set by CheckAttack
                    // after this setter returns.
                    case STATES.JUMP_UP_PAD:
                        PlayAnim((int)ANIMS.FALLING, blendSpeed, playSpeedDef);
                        break;

                    case STATES.SWIPE:
                        {
                            // Clears every hit flag so a new swipe can deal damage on all of its
                            // frames again.
                            for (int i = 0; i < damageDone.Length; i++)
                            {
                                damageDone[i] = false;
                            }
                            damageTestIndex = 0;
                            didDamage = false;

                            vel.X = 0;
                            PlayAnim((int)ANIMS.ATTACK, AnimBlend.defaultBlendTime, swipePlaySpeed);
                        }
                        break;

                    case STATES.KNOCK_BACK:
                        vel.X = 0;
                        // Restarts the accumulated-damage count that DamageHit uses to trigger the
                        // next knockback.
                        knockbackTracker.reset();
                        playWoundSound();
                        PlayAnim((int)ANIMS.KNOCK_BACK, AnimBlend.defaultBlendTime, playSpeed);
                        break;

                    // Marks the enemy dead but keeps its velocity and collision. Update keeps
                    // applying gravity and running CollTest, and landing turns this state into
                    // DIE.
                    case STATES.DIE_FALLING:
                        {
                            health = 0;
                            dead = true;
                        }
                        break;

                    case STATES.DEAD_VISIBLE:
                        break;

                    case STATES.DIE:
                        {
                            health = 0;
                            dead = true;
                            // Blend time 0 switches to the death loop at once. Collision is turned
                            // off, so CollTest and damage no longer apply while the explode timer
                            // runs.
                            PlayAnim((int)ANIMS.DIE_LOOP, 0.0f, playSpeed);
                            explodeTimer.reset();
                            bodyTimer.reset();
                            vel = Vector2.Zero;
                            CollOn = false;
                        }
                        break;

                    case STATES.DEAD:
                        {
                            health = 0;
                            dead = true;
                            vel = Vector2.Zero;
                            // DEAD is only entered from DIE, after the explosion.
                            Die();
                        }
                        break;
                }

            }
        }


        public override void Initialize(Level newLevel, Vector2 startPos, string objName)
        {
            base.Initialize(newLevel, startPos, objName);

            gameplayName = "monsters\\VUVUZELATOR";
            // health itself is assigned from healthMax later, in PostLoad.
            healthMax = 14.0f;
        }

        public override void PostLoad()
        {
            base.PostLoad();

            UniformScale = gnarrScale;

            health = healthMax;

            // Example: a random value of 0.5 gives 1.5 + 0.5 * 0.2 = 1.6.
            playSpeed = playSpeedBase + (float)level.Rand.NextDouble() * playSpeedAdd;

            // INIT does nothing in the setter. The first Update moves it to STAND.
            CurrentState = STATES.INIT;
            NewGround(null, Vector2.Zero, Vector2.UnitY, true, 0);
            CollOn = true;

            jumpSpeedX = .15f;

            walkSpeed = 0.2f;
            walkSpeedBase = HeroObj.walkSpeedDef + 0.03f;
            walkSpeedAdd = 0.01f;
            // The final walk speed lies in [walkSpeedDef + 0.03, walkSpeedDef + 0.04).
            walkSpeed = walkSpeedAdd * (float)(level.Rand.NextDouble()) + walkSpeedBase;

            // Random.Next excludes its upper bound, so the offset lies in [-15, 59] and the length
            // in [145, 219]. Multiplied by UniformScale 0.3, a length of 160 becomes 48.
            footDownTestLen = footDownTestLenBase + LevelAccess.Rand.Next(-footDownTestLenVar, footDownTestLenVar * 4);

            KamikazeExplosion.SpawnExplodeList(this, level.fxSparkListsLayer);

            fadesOnDeath = false;

            // One flag per swipe frame (three here). Entering SWIPE before this allocation would
            // dereference null.
            damageDone = new bool[swipeFrames.Length];
            
            // Makes the first CollTest trace start at the current position instead of a stale one.
            oldPos = Pos;

            objToAttack = GetHero();

            // With scale.X at 0.3 this is 36. Math.Abs keeps the range positive if scale.X is
            // negative.
            turnAroundRangeX = Math.Abs( forwardTestLen * scale.X );
        }

        /// <summary>
        /// Reuses a pooled instance. Reset runs first, then the state, then position, health and
        /// collision are restored.
        /// </summary>
        public void SpawnInGameplay(ManyList newManyList, Vector2 newPos, Vector2 startVel, int newThreadIndex)
        {
            manyList = newManyList;

            Reset();
            if (MidGame.MoviePlaying == false && MidGame.NonHeroMoviePlaying == false)
            {
                // When no movie is playing, a spawned enemy always starts in the air.
                CurrentState = STATES.FALLING;
            }
            else
            {
                //don't start falling if a movie is playing
                CurrentState = STATES.STAND;
            }

            // GroundTimer starts at realFallTime and grows every frame, so the first landing after
            // a spawn goes through FALL_RECOVER rather than straight to RUN or STAND.
            groundInfo.GroundTimer = realFallTime;
            Pos = newPos;
            oldPos = Pos;
            vel = Vector2.Zero;
            health = healthMax;
            dead = false;
            Angle = 0.0f;
            CollOn = true;
            RefreshSkel(newThreadIndex);
            Alpha = 1.0f;
        }

        /// <summary>
        /// While grounded, CollTest runs once every collTestTime of step. Update does not recharge
        /// the timer in FALLING or JUMP_UP_PAD, so airborne enemies test every frame.
        /// </summary>
        static float collTestTime = 50.0f;
        private float collTestTimer = 0.0f;
        /// <summary>
        /// First traces vertically from oldPos past the feet to find or lose the ground, then
        /// traces sideways for walls. It moves Pos and changes state as a result.
        /// </summary>
        private void CollTest()
        {
            // Hit data comes from a per-thread shared buffer, so it must be reset before each
            // trace and read before the next one.
            CollSharedInfo sharedInfo = CollSharedInfo.collShared[updateThreadIndex];

            Vector2 startPos = oldPos;
            // Zero vertical velocity gives -1, so standing and falling enemies probe downward.
            // Only that direction can register a landing.
            int dir = vel.Y > 0 ? 1 : -1;
            Vector2 vertDistVec = dir * footDownTestLen * UniformScale * Vector2.UnitY;
            Vector2 endPos = Pos + vertDistVec;

            CollHitGame hitInfo = sharedInfo.generalCollHit;
            hitInfo.Reset();

            debugDraw.DrawLine(startPos, endPos, Vector3.UnitZ);
            touchingSticky = false;
            if (level.LineCollFull(this, Enemy.envCollFlags, startPos, endPos, hitInfo))
            {
                // A jump pad hit ends the test early, skipping both the landing and the wall
                // traces.
                if (checkForJumpPad(sharedInfo))
                {
                    return;
                }

                touchingSticky = false;
                // Solid nodes always count as ground; one-way nodes count only when not started
                // inside and not moving upward, so the enemy jumps up through them.
                if (hitInfo.collNode != null
                    && ((hitInfo.collNode.HitFlags & CollNode.SOLID) != 0
                        || (((hitInfo.collNode.HitFlags & CollNode.ONE_SIDED_PASSTHROUGH) != 0)
                            && hitInfo.startInside == false
                            && vel.Y <= 0)))
                {
                    // Setting the timer to 0 makes Update run CollTest again on the next frame
                    // instead of waiting a full interval.
                    collTestTimer = 0;

                    // This places the probe's end exactly on the hit point, then lowers it by one
                    // unit. Example: ground at y = 0 with a probe of 48 leaves Pos.Y at 47, so the
                    // next probe still overlaps the ground.
                    Vector2 hitBack = hitInfo.pos - endPos;
                    Pos = pos + hitBack - Vector2.UnitY; //clip with nail so we are considered on the ground 100% of the time!
                    // If the trace started inside geometry, oldPos is moved too, so the next trace
                    // does not start inside it again.
                    if (hitInfo.startInside)
                    {
                        oldPos = Pos;
                    }
                    vel.Y = 0;
                    // State changes happen only on the frame the enemy becomes grounded, not on
                    // every ground hit.
                    if (groundInfo.OnGround == false)
                    {
                        if (dir < 0)
                        {
                            if (IsDead())
                            {
                                // The death sound for an airborne death is deferred until this
                                // landing, where DIE starts.
                                if (state == STATES.DIE_FALLING)
                                {
                                    playDeathSound();
                                    CurrentState = STATES.DIE;
                                }
                            }
                            else if (groundInfo.GroundTimer > realFallTime)
                            {
                                CurrentState = STATES.FALL_RECOVER;
                            }
                            else
                            {
                                if (vel.X != 0)
                                {
                                    CurrentState = STATES.RUN;
                                }
                                else
                                {
                                    CurrentState = STATES.STAND;
                                }
                            }

                            // NewGround runs after the state change and uses the hit node's flags,
                            // so the ground is recorded whichever state was chosen.
                            NewGround(hitInfo.HitObj, hitInfo.pos, hitInfo.normal, true, hitInfo.collNode.HitFlags);

                            {
                                // The dust puff is launched only when the ground's hit material is
                                // NONE.
                                if (groundInfo.hitMaterial == CollNode.HitMaterialEnum.NONE)
                                {
                                    DustPuff.LaunchGroupSpread(2, MidGameAccess, FxSparkLists.thisObj, hitInfo.pos, 2.0f, new Vector2(0, 1), new Vector2(0.6f, 0.6f), 1.0f, 0.5f, true, Color.White);
    }
                            }
                        }
                    }
                }
            }
            else
            {
                // A missed ground trace only counts after the enemy has been grounded longer than
                // realFallTime, which filters out brief gaps.
                if (groundInfo.GroundTimer > realFallTime && groundInfo.OnGround)
                {                    
                    if (groundInfo.groundObj != null && groundInfo.groundObj.Updated == false && groundInfo.groundObj.Deleted == false)
                    {
                        int site = 0;
                        site++;
                        //we don't know if the ground moved out from under us forever or if it is just paging in and out.  If it is a one shot platform we will
                        //likely fall to oblivion.  
                    }
                    else
                    {
                        // Clears the ground and falls, but FALLING is set only when not already
                        // falling, because the setter would restart the animation.
                        ClearGround();
                        if (!IsDead())
                        {
                            if (state != STATES.FALLING)
                            {
                                CurrentState = STATES.FALLING;
                            }
                        }
                    }
                }
            }

            if (!IsDead())
            {
                //If we do face to face fighting the one below fails to detect attacks since the attack is a little too high up.  

                //wall trace
                startPos = oldPos;
                // With no horizontal velocity the trace uses the facing direction.
                dir = vel.X > 0 ? 1 : -1;
                if( vel.X == 0 )
                {
                    dir = facingDirX;
                }
                if (state == STATES.FALLING)
                {
                    //wall side trace.  Only do it if the enemy is moving INTO the wall and not OUTOF the wall.  
                    if ((vel.X > 0 && facingDirX < 0) || (vel.X < 0 && facingDirX > 0))
                    {                        
                        endPos = Pos - forwardTestLen * dir * UniformScale * Vector2.UnitX;
                        hitInfo.Reset();
                        debugDraw.DrawLine(startPos, endPos, Vector3.UnitZ);
                        if (level.LineCollFull(this, Enemy.envSideCollFlags, startPos, endPos, hitInfo))
                        {
                            // Starting inside a wall restores last frame's position.
                            if (hitInfo.startInside)
                            {
                                Pos = oldPos;
                            }

                            // Only nodes with ALL_HERO flags push the enemy back.
                            if (hitInfo.startInside == false && hitInfo.collNode != null && (hitInfo.collNode.HitFlags & CollNode.ALL_HERO) != 0)
                            {
                                collTestTimer = 0;
                                Vector2 hitBack = hitInfo.pos - endPos;

                                Pos = pos + hitBack;

                                if ((vel.X > 0 && facingDirX > 0) || (vel.X < 0 && facingDirX < 0))
                                {
                                    vel.X = 0;
                                    if (state == STATES.RUN)
                                    {
                                        CalcWalkSpeed();
                                    }
                                }
                            }

                            // Any hit on this falling trace skips the forward trace below.
                            return;
                        }
                    }
                }

                            // Forward probe along the facing direction, 120 * 0.3 = 36 units long
                            // at the default scale.
                            endPos = Pos + forwardTestLen * facingDirX * UniformScale * Vector2.UnitX;
                            hitInfo.Reset();
                debugDraw.DrawLine(startPos, endPos, Vector3.UnitZ);
                if (level.LineCollFull(this, Enemy.envSideCollFlags, startPos, endPos, hitInfo))
                {
                    if (hitInfo.startInside)
                    {
                        Pos = oldPos;
                    }

                    if (hitInfo.startInside == false && hitInfo.collNode != null && (hitInfo.collNode.HitFlags & CollNode.ALL_HERO) != 0)
                    {
                        collTestTimer = 0;

                        Vector2 hitBack = hitInfo.pos - endPos;

                        Pos = pos + hitBack;

                        // Stops only when moving toward the wall. A running enemy also turns
                        // around and recomputes its walk speed.
                        if ((vel.X > 0 && facingDirX > 0) || (vel.X < 0 && facingDirX < 0))
                        {
                            vel.X = 0;
                            if (state == STATES.RUN)
                            {
                                //turn around
                                FacingDirX = -FacingDirX;
                                CalcWalkSpeed();
                            }
                        }

                    }
                }

                
            }
        }

        private void CheckAttack(FrameTime frameTime)
        {
            // Throttled: the timer is recharged to playSpeed * checkAttackTime, which is 320 at
            // playSpeed 1.6, so faster enemies check less often.
            checkAttackTimer -= frameTime.GetStep();
            if (checkAttackTimer <= 0 && !IsDead())
            {
                checkAttackTimer = playSpeed * checkAttackTime;
                HeroObj target = GetHero();
                if (target != null && !target.IsDead())
                {
                    // A recent hit (attackAwareTimer) counts as sight without a line-of-sight
                    // test. The sight sound plays only on the frame sight is gained.
                    if (attackAwareTimer.GreaterThanZero() || LineOfSight(target.PosSam))
                    {
                        if (hasSight == false)
                        {
                            playSightSound();
                        }

                        hasSight = true;
                    }
                    else
                    {
                        hasSight = false;
                        // Losing sight returns before any state decision, so the current state
                        // carries on.
                        return;
                    }

                    float dist = Math.Abs(target.Pos.X - Pos.X);
                    float absVertDist = Math.Abs(target.Pos.Y - Pos.Y);
                    float jumpDistance = Math.Abs(absVertDist);

                    // The enemy turns only when the hero is more than turnAroundRangeX behind it,
                    // so small crossings do not flip its facing back and forth.
                    if( target.Pos.X < pos.X - turnAroundRangeX && facingDirX > 0 )
                    {
                        FacingDirX = -1;
                    }
                    else if( target.Pos.X > pos.X + turnAroundRangeX && facingDirX < 0 )
                    {
                        FacingDirX = 1;
                    }

                    // Jumps when the hero is more than belowJumpHeight above, within jumpXRange
                    // horizontally, and the enemy stands on a ground object.
                    if (target.Pos.Y > Enemy.belowJumpHeight + Pos.Y && groundInfo.groundObj != null && dist < Enemy.jumpXRange)
                    {
                        PlaySound("vuvu_jump");
                        CurrentState = STATES.JUMP_UP_PAD;
                        ClearGround();
                        // The state is set first because its setter leaves velocity alone.
                        // jumpPadVel then stores the velocity after CalcJumpSpeed, and Update
                        // re-applies its X component during the jump.
                        CalcJumpSpeed();
                        jumpPadVel = vel;
                    }
                    else if (dist < swipeOfsX + 0.5f * swipeWidth - 2 && absVertDist < swipeHeight)
                    {
                        playFireSound();
                        CurrentState = STATES.SWIPE;
                        return;
                    }
                    else
                    {
                        if (state == STATES.RUN)
                        {
                            // Closer cases were caught above, so this silent swipe covers only 98
                            // <= dist < 100 with a vertical gap under 100.
                            if (dist < swipeTestDistanceX)
                            {

                                if (absVertDist < swipeTestDistanceY)
                                {
                                    CurrentState = STATES.SWIPE;
                                    return;
                                }
                            }
                        }
                        else if (state != STATES.RUN)
                        {
                            // Any state other than RUN that reaches here starts running.
                            CurrentState = STATES.RUN;
                        }
                    }

                    if (state == STATES.RUN)
                    {
                        // Recomputed on every check so facing changes made above take effect.
                        CalcWalkSpeed();
                    }
                }
            }
        }


        public override void Update(FrameTime frameTime, int newThreadIndex)
        {
            base.Update(frameTime, newThreadIndex);

            // Everything after the base update, including movement and collision, is skipped while
            // a movie plays.
            if (MidGame.MoviePlaying || MidGame.NonHeroMoviePlaying)
            {
                return;
            }

            float step = frameTime.GetStep();

            if (IsDead() == false)
            {
                // Jumping uses its own gravity vector. Airborne death (DIE_FALLING) uses the
                // normal one.
                if (state == STATES.JUMP_UP_PAD)
                {
                    vel += frameTime.GetStep() * jumpPadGravityVec;
                }
                else if (CurrentState == STATES.JUMP_UP_PAD || CurrentState == STATES.FALLING)
                {
                    vel += frameTime.GetStep() * gravityVec;
                }
            }
            else if (state == STATES.DIE_FALLING)
            {
                vel += frameTime.GetStep() * gravityVec;
            }

            // maxFallSpeedY acts as a floor on downward (negative Y) speed.
            if (vel.Y < maxFallSpeedY)
            {
                vel.Y = maxFallSpeedY;
            }

            // oldPos is saved before moving, and CollTest traces start from it.
            oldPos = Pos;
            Pos = pos + vel * frameTime.GetStep();
            if (IsDead() == false || state == STATES.DIE_FALLING)
            {
                collTestTimer -= step;
                if (collTestTimer < 0)
                {
                    if (state != STATES.FALLING && state != STATES.JUMP_UP_PAD)
                    {
                        collTestTimer = collTestTime;
                    }
                    CollTest();
                }
            }

            // The timers advance after collision, so a state entered inside CollTest ends this
            // frame with stateTime equal to step.
            stateTime += step;
            groundInfo.GroundTimer += step;
            switch (state)
            {
                case STATES.INIT:
                    CurrentState = STATES.STAND;
                    break;

                case STATES.STAND:
                    CheckAttack(frameTime);
                    break;

                case STATES.KNOCK_BACK:
                    if (AnimDone())
                    {
                        CurrentState = STATES.STAND;
                    }
                    break;

                case STATES.FALL_RECOVER:
                    CurrentState = STATES.STAND;
                    break;

                case STATES.RUN:
                    CheckAttack(frameTime);
                    break;

                // Horizontal speed is held at the launch value until jumpPadLaunchTime, then
                // normal falling takes over.
                case STATES.JUMP_UP_PAD:
                    vel.X = jumpPadVel.X;
                    if (stateTime > jumpPadLaunchTime)
                    {
                        CurrentState = STATES.FALLING;
                    }
                    break;

                case STATES.SWIPE:
                    {
                        // Each swipe frame deals damage at most once per cycle, checked in order
                        // through damageTestIndex.
                        if (damageTestIndex < damageDone.Length && damageDone[damageTestIndex] == false && JustPastFrame(swipeFrames[damageTestIndex]))
                        {
                            damageDone[damageTestIndex] = true;
                            didDamage = false;
                            
                            Vector2 hitPos = new Vector2(facingDirX * swipeOfsX, swipeOfsY) + pos;
                            // Hits any hero in a 200 by 200 area at pos, using swipeDamage passed
                            // through DamageAttackAmount.
                            AttackDamageFull(pos, swipeWidth, swipeHeight, DamageAttackAmount(swipeDamage), CollNode.ALL_HERO, DamageInfo.Style.CONTACT, newThreadIndex);
                            damageTestIndex++;
                        }

                        // Frame 28 clears the flags so a looping attack animation can hit again
                        // before swipeAttackTime ends the state.
                        if (JustPastFrame(28))
                        {
                            for (int i = 0; i < damageDone.Length; i++)
                            {
                                damageDone[i] = false;
                            }
                            damageTestIndex = 0;
                            didDamage = false;
                        }

                        if (stateTime > swipeAttackTime)
                        {
                            CurrentState = STATES.STAND;
                        }
                    }
                    break;

                case STATES.DIE:
                    {
                        explodeTimer.update(frameTime);
                        if (explodeTimer.isReady())
                        {
                            KamikazeExplosion.MakeKamikazeExplosionDuringGame(Pos, this, Vector2.Zero, newThreadIndex);

                            // A zero velocity is replaced with straight up, so the chunks still
                            // get a direction.
                            if (vel == Vector2.Zero)
                            {
                                vel = Vector2.UnitY;
                            }

                            // Example: a zero velocity becomes (0, 1) and then (0, 0.3 + 0.6) =
                            // (0, 0.9).
                            vel = new Vector2(vel.X * .5f, vel.Y * .3f + .6f);

                            BoneChunks.LaunchGroupSpread(3, this, MidGameAccess, FxSparkLists.thisObj, Pos, 5.0f, vel, new Vector2(0.6f, 0.6f), 1.0f, 0.5f, 8, 0.3f, Color.White);
                            BoneChunks.LaunchGroupSpread(3, this, MidGameAccess, FxSparkLists.thisObj, Pos, 3.0f, vel, new Vector2(0.6f, 0.6f), 1.0f, 0.5f, 9, 0.8f, Color.White);

                            CurrentState = STATES.DEAD;
                        }
                        else
                        {
                            // Example: playSpeed 1.6 at 50% done gives 4 * 1.6 * 0.5 = 3.2.
                            SetAnimSpeed(maxExplodePlaySpeed * playSpeed * explodeTimer.percentDone());
                        }
                    }
                    break;

                //DUMMY THINGS
                case STATES.INTRO:
                    break;

                case STATES.TRIGGER_WAIT:
                    break;

                case STATES.STAND_NEW:
                    break;

                case STATES.SHOOT:
                    break;

            }

            GatherCollExtents(newThreadIndex);
        }

        public override bool DamageHit(DamageInfo damage)
        {
            // Zero or negative damage is ignored and reports no hit.
            if (damage.amount <= 0)
                return false;

            Vector2 damageNormal = Vector2.UnitY;
            if (damage.hitColl != null)
            {
                // The normal points from the hit collision node, or from this enemy, toward the
                // hit position.
                damageNormal = damage.hitPos - ((AnimNode)(damage.hitColl)).Pos;
            }
            else
            {
                damageNormal = damage.hitPos - this.Pos;
            }
            damageNormal.Normalize();

            // Invincible enemies skip all damage handling and return false.
            if (!invincible)
            {
                base.DamageHit(damage);

                bool showBloodOverlay = false;
                if (MidGame.videoCaptureModeOn)
                {
                }
                else
                {
                    // Video capture mode never checks for the blood overlay.
                    showBloodOverlay = DamageReduceBloodCheck(damage.amount);
                }

                // Already-dead enemies return false. health is read after the base call has
                // handled the damage.
                if (!dead)
                {
                    if (health <= 0)
                    {
                        StandardDamageEffects(this, damage.hitPos, damageNormal, 1.0f);

                        if (damage.style == DamageInfo.Style.EXPLOSION || damage.style == DamageInfo.Style.CHAINSAW || (damage.damager != null && damage.damager is DamageVolume))
                        {
                            CurrentState = STATES.DIE;
                            // readyUp runs after the setter, which resets explodeTimer, so the
                            // order matters: in reverse, the reset would undo it.
                            explodeTimer.readyUp();
                        }
                        else if (!groundInfo.OnGround)
                        {
                            // Airborne deaths fall first. CollTest plays the death sound and moves
                            // to DIE on landing.
                            CurrentState = STATES.DIE_FALLING;
                        }
                        else
                        {
                            playDeathSound();
                            CurrentState = STATES.DIE;
                        }

                        return true;
                    }
                    else
                    {
                        // Shot damagers get no effects here. Other damagers get them only when the
                        // blood overlay check passes.
                        if (damage.damager is Shot == false && showBloodOverlay)
                        {
                            StandardDamageEffects(this, damage.hitPos, damageNormal, 1.0f);
                        }

                        // Keeps CheckAttack aware of the hero without line of sight for a while
                        // after being hit.
                        attackAwareTimer.reset();

                        knockbackTracker.addDamage(damage.amount);
                        // Knockback triggers only once enough damage has built up and the enemy is
                        // on the ground.
                        if (knockbackTracker.isReady() && groundInfo.OnGround)
                        {
                            CurrentState = STATES.KNOCK_BACK;
                        }

                        SetObjToAttack(damage.damager);
                        
                        // A layered animation shows the hit without replacing the current state's
                        // animation.
                        PlayLayeredAnim((int)ANIMS.GET_HIT, AnimBlend.defaultBlendTime, playSpeed);
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Holds the cue from playFireSound so death and wound sounds can stop the swipe sound.
        /// </summary>
        private Cue attackSound = null;

        public override void playDeathSound()
        {
            base.playDeathSound();
            StopSound(ref attackSound);
            PlaySound("vuvu_die");
        }

        public override void playWalkSound()
        {
            base.playWalkSound();
        }

        public override void playWoundSound()
        {
            base.playWoundSound();
            StopSound(ref attackSound);
            PlaySound("vuvu_knockback");
        }

        public override void playFireSound()
        {
            base.playFireSound();
            attackSound = PlaySoundFull("vuvu_attack");
        }

        public override void playSightSound()
        {
            base.playSightSound();
            PlaySound("vuvu_sight");
        }

        public override void LevelDestroy()
        {
            base.LevelDestroy();

            // Clears static state shared by every instance. A second call finds objList null, so
            // destroyObjList does nothing again.
            LevelDestroyStatic();
        }

        static public void LevelDestroyStatic()
        {
            KamikazeExplosion.LevelDestroyStatic();
            destroyObjList();
        }

        /// <summary>
        /// Base interval for CheckAttack, scaled by playSpeed.
        /// </summary>
        static float checkAttackTime = 200.0f;
        private float checkAttackTimer = 200.0f;

        //**********************

        public static float gnarrScale = .3f;

        /// <summary>
        /// Pool shared by every instance. It is built once by SpawnObjList and emptied by
        /// destroyObjList.
        /// </summary>
        private static ManyList objList = null;
        public static ManyList ObjListAccess
        {
            get { return objList; }
        }

        /// <summary>
        /// SpawnObjList builds preMakeObjList (20) instances only when the pool does not exist,
        /// then marks them all dead so they wait for reuse. Later calls do nothing until
        /// destroyObjList.
        /// </summary>
        private static int preMakeObjList = 20;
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

        private static void SpawnObjForList(ManyList newManyList, GameObj obj, GameLayer useLayer)
        {
            // Takes a free pooled object first and creates a new one only when none is available.
            Vuvu newGameObj = (Vuvu)objList.GetNew();
            if (newGameObj == null)
            {
                newGameObj = (Vuvu)SpawnObj("GameClasses.Vuvu", obj, obj, obj.Pos, 0.0f, obj.Scale, 1, 1, obj.LevelAccess, useLayer, GameObj.AddStyle.IN_SPECIFIC_LAYER);
                newGameObj.ManyNode = objList.AddNewObj(newGameObj);
                newGameObj.ManyListAccess = newManyList;

                // Checks that the new object's DepthFull is zero, which relates to the layer it
                // was added to.
                obj.ASSERT(obj.DepthFull == 0, "DepthFull is not zero for this shot--probably an object in the wrong layer.");
            }

            //reset everytime
            newGameObj.Maker = obj;
        }

        public static void destroyObjList()
        {
            if (objList != null)
            {
                // Kills all pooled objects, then drops the pool so the next SpawnObjList builds a
                // fresh one.
                objList.DieAll();
                objList = null;
            }
        }

        /// <summary>
        /// Unlike destroyObjList, this keeps the pool for reuse.
        /// </summary>
        public static void DieAll()
        {
            if (objList != null)
            {
                objList.DieAll();
            }
        }

        public override void InstantDeath(GameObj damager, int newThreadIndex)
        {
            InstantDeathBase(damager, newThreadIndex);
        }
    }
}
