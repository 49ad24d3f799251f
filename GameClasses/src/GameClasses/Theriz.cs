/*
 * Drives the Theriz, an armoured or grazing dinosaur enemy, through a per-frame state machine.
 * Update applies gravity, moves the body, runs the ground and wall line tests in CollTest,
 * refreshes targets, and then runs the branch for the current state. Assigning CurrentState is how
 * every transition starts its animation and resets stateTime, so nearly all behaviour flows
 * through that setter. Without armour the creature loops an eating animation until it is hit. With
 * armour it shoots lasers and chases or swipes at its target. A static pool of instances and a
 * shared draw-node reference are built on first PostLoad and cleared again by LevelDestroyStatic.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;

namespace GameClasses
{    
    [LevEditClass]
    public class Theriz : DinoBase
    {
        /// <summary>
        /// Each value is cast to int and passed to PlayAnim or PlayLayeredAnim, so it must match
        /// the slot order of the animations in the loaded model.
        /// </summary>
        protected enum ANIMS
        {
            IDLE = 0,
            WALK = 1,
            KNOCKBACK = 2,
            SWIPE = 3,
            DIE = 4,
            GET_HIT = 5,            
            GET_HIT_HEAD = 6,
            EAT_LICK_LEAVES_UP = 7, 
            EAT_CHEW_LEAVES_LOOP = 8,
            EAT_GRAB_LEAVES = 9,
            EAT_GO_UP_NO_LEAVES = 10,
            EAT_START_CHEWING = 11,
            EAT_GO_UP_LEAVES_PLAY_REVERSE = 12,
            WALK_MAD = 13,
            FALLING = 14,
            FALL_RECOVER = 15,
            SHOT_LAYER = 16,
            IDLE_MEAN = 17,
            SWIPE_BACK = 18
        };

        /// <summary>
        /// Playback speed for the eating animations. PostLoad sets it to three quarters of
        /// playSpeedDef.
        /// </summary>
        float eatPlaySpeed = 1.0f;

        /// <summary>
        /// Minimum gap between laser shots while armoured; UpdateShootGun resets it after each
        /// shot.
        /// </summary>
        DelayTimer turretTimer = new DelayTimer(1000.0f);
        /// <summary>
        /// Limits how often a friendly armoured Theriz drops its current target and searches for a
        /// new one.
        /// </summary>
        DelayTimer enemyTestTimer = new DelayTimer(1000.0f);

        /// <summary>
        /// Length of the vertical ground probe in CollTest, scaled by UniformScale (230 * 0.8 = 184
        /// at the default scale).
        /// </summary>
        protected float footDownTestLen = 230.0f;
        public static int footDownTestLenVar = 15;

        /// <summary>
        /// When set, an idle Theriz deletes itself with a spawn effect once the camera comes within
        /// warpOutDist, and it fires warpInTrigger first if that is linked.
        /// </summary>
        protected bool warpedOutByMental = false;
        [LevEditBool]
        public bool WarpedOutByMental
        {
            get { return warpedOutByMental; }
            set { warpedOutByMental = value; }
        }

        /// <summary>
        /// Resolved from warpInTriggerLink in PostLoad; it stays null when the link does not
        /// connect.
        /// </summary>
        protected GameObj warpInTrigger = null;
        protected int warpInTriggerLink = -1;
        [LevEditGameObjLink]
        public int WarpInTriggerLink
        {
            get { return warpInTriggerLink; }
            set { warpInTriggerLink = value; }
        }

        /// <summary>
        /// Resolved from triggerLink in PostLoad. A connected volume puts the creature into
        /// TRIGGER_WAIT, hidden and without collision, until the volume reports active.
        /// </summary>
        private GameObj triggerVol = null;
        protected int triggerLink = -1;

        [LevEditGameObjLink]
        public int TriggerLink
        {
            get { return triggerLink; }
            set { triggerLink = value; }
        }

        private static float warpOutDist = 300.0f;

        private static ObjScene staticDrawNodeReference = null;

        private static float therizScale = 0.8f;
     
        /// <summary>
        /// Joint ids on the model: the laser starts at laserLimb's draw position, and the joint
        /// gunShootJointId is rotated to aim.
        /// </summary>
        private static int laserLimb = 191;
        private static int gunShootJointId = 190;

        /// <summary>
        /// Dead zone around the target's X for awayFromPlayer. It is also the close range, plus 5,
        /// at which a friendly Theriz counts as arrived.
        /// </summary>
        private static float facingTestDistX = 50.0f;

        /// <summary>
        /// Horizontal distance below which a hostile Theriz stops running and swipes.
        /// </summary>
        private float playerSafeDist = 300.0f;

        /// <summary>
        /// Chosen when MELEE is entered; it selects the back-swipe animation and its hit box for
        /// the whole swipe.
        /// </summary>
        private bool backAttack = false;

        //Attacks
        private static float swipeWidth = 300.0f;
        /// <summary>
        /// Front swipe hit box is swipeWidth by swipeHeight, centred at Pos plus (-facingDirX *
        /// swipeOfsX, swipeOfsY). The back swipe uses the Back variants.
        /// </summary>
        private static float swipeHeight = 400.0f; 
        private static float swipeOfsX = 200.0f;
        private static float swipeOfsY = -100.0f;
        private static float swipeWidthBack = 300.0f;
        private static float swipeHeightBack = 400.0f;
        private static float swipeOfsXBack = 0.0f;
        private static float swipeOfsYBack = 100.0f;        
        /// <summary>
        /// A hero struck by the swipe is pushed at (punchSpeedX, punchSpeedY) for punchTime through
        /// PunchedHard.
        /// </summary>
        private static float punchTime = 1000.0f;
        private static float punchSpeedX = 0.6f;
        private static float punchSpeedY = 0.2f;
        /// <summary>
        /// Animation frames at which the swipe can deal damage; only the first one that lands
        /// counts per swipe.
        /// </summary>
        private static float swipeFrame = 11.0f;
        private static float swipeFrame2 = 20.0f;
        private static float swipeDamage = 15.0f;

        /// <summary>
        /// Each instance runs at runningSpeedBase plus a random share of runningSpeedAdd, giving a
        /// speed from 0.2 up to just under 0.25, so a group does not move in lockstep.
        /// </summary>
        private static float runningSpeedBase = 0.2f;
        private static float runningSpeedAdd = 0.05f;
        private float runningSpeed = 0.2f;

        private static float forwardTestLen = 140.0f;

        private static int neckCollJointId = 609;

        /// <summary>
        /// Every assignment plays the entry animation for the new state and zeroes stateTime, even
        /// when the value equals the current state, so per-state timers and AnimDone checks
        /// restart.
        /// </summary>
        public override STATES CurrentState
        {
            get { return state; }
            set
            {
                // Leaving TRIGGER_WAIT undoes the hiding and disabled collision that its entry
                // case applied.
                STATES oldState = CurrentState;
                if (oldState == STATES.TRIGGER_WAIT)
                {
                    DrawOn = true;
                    CollOn = true;
                }
                state = value;
                switch (CurrentState)
                {
                    case STATES.IDLE:
                        vel = Vector2.Zero;
                        // Entering IDLE starts the eating loop. Update's IDLE branch then chains
                        // each eating animation to the next as it finishes.
                        PlayAnim((int)ANIMS.EAT_GO_UP_LEAVES_PLAY_REVERSE, AnimBlend.defaultBlendTime, eatPlaySpeed);
                        break;

                    case STATES.TRIGGER_WAIT:
                        vel = Vector2.Zero;
                        DrawOn = false;
                        CollOn = false;
                        PlayAnim((int)ANIMS.IDLE, AnimBlend.defaultBlendTime, playSpeedDef);
                        break;

                    case STATES.STAND:
                        vel = Vector2.Zero;
                        PlayAnim((int)ANIMS.IDLE, AnimBlend.defaultBlendTime, playSpeedDef);
                        break;

                    case STATES.MELEE_WAIT:
                        vel = Vector2.Zero;
                        PlayAnim((int)ANIMS.IDLE_MEAN, AnimBlend.defaultBlendTime, playSpeedDef);
                        break;

                    case STATES.RUN:
                        // getTarget returns Vector2.Zero when there is nothing to chase, so the
                        // calm walk plays then and the angry walk plays otherwise.
                        if (getTarget() != Vector2.Zero)
                        {
                            PlayAnim((int)ANIMS.WALK_MAD, AnimBlend.defaultBlendTime, playSpeedDef);
                        }
                        else
                        {
                            PlayAnim((int)ANIMS.WALK, AnimBlend.defaultBlendTime, playSpeedDef);
                        }
                        break;

                    case STATES.MELEE:
                        // Cleared here so each swipe can land one hit. The MELEE update reads it
                        // after AttackDamageFull to tell whether the hit landed.
                        didDamage = false;
                        vel = Vector2.Zero;
                        backAttack = false;
                        if (objToAttack != null)
                        {
                            // Back swipe is picked when the attacked object is more than 100 above
                            // Pos and under 200 away horizontally. Example: target at (1050, 620)
                            // and Pos (1000, 500) gives 50 and 120, so backAttack is true.
                            float distBack = (float)Math.Abs(objToAttack.Pos.X - Pos.X);
                            float distHeight = objToAttack.Pos.Y - Pos.Y;                            
                            if (distHeight > 100.0f && distBack < 200.0f)
                            {
                                backAttack = true;
                            }
                        }
                        if (backAttack)
                        {
                            PlayAnim((int)ANIMS.SWIPE_BACK, AnimBlend.defaultBlendTime, 1.0f);
                        }
                        else
                        {
                            PlayAnim((int)ANIMS.SWIPE, AnimBlend.defaultBlendTime, 1.0f);
                        }                        
                        break;
                    case STATES.KNOCK_BACK:
                        vel.X = 0.0f;
                        PlayAnim((int)ANIMS.KNOCKBACK, AnimBlend.defaultBlendTime, playSpeed);
                        // Restarts the accumulated-damage tracker so the next knockback needs
                        // fresh damage.
                        knockbackTracker.reset();
                        break;
                    case STATES.DIE:
                        PlayAnim((int)ANIMS.DIE, AnimBlend.defaultBlendTime, 0.7f);
                        // A dying Theriz takes only one-sided pass-through hits.
                        HitFlagsOverride = CollNode.ONE_SIDED_PASSTHROUGH;
                        break;
                    case STATES.JUMP_UP_PAD:
                        eatingPlants = false;
                        PlayAnim((int)ANIMS.FALLING, AnimBlend.defaultBlendTime, playSpeed);
                        break;
                    case STATES.FALLING:
                        PlayAnim((int)ANIMS.FALLING, AnimBlend.defaultBlendTime, playSpeed);
                        break;
                    case STATES.FALL_RECOVER:
                        vel = Vector2.Zero;
                        PlayAnim((int)ANIMS.FALL_RECOVER, AnimBlend.defaultBlendTime, playSpeed);
                        break;
                    case STATES.DIE_FALLING:
                        PlayAnim((int)ANIMS.FALLING, AnimBlend.defaultBlendTime, playSpeedDef);
                        // Dying in mid-air marks the creature dead at once but keeps Update's
                        // physics running, because that block also runs for DIE_FALLING. CollTest
                        // switches to DIE when it lands.
                        health = 0.0f;
                        dead = true;
                        break;
                    case STATES.DEAD:
                        dead = true;
                        health = 0.0f;
                        // DEAD is the final state: Die() removes the object after health and dead
                        // are forced.
                        Die();
                        break;
                }
                stateTime = 0.0f;
            }
        }

        public override void Initialize(Level newLevel, Vector2 startPos, String objName)
        {
            base.Initialize(newLevel, startPos, objName);
            // Both names point at the same asset path, one for drawing and one for gameplay data.
            drawNodeName = "monsters\\theriz";
            gameplayName = "monsters\\theriz";
            helmetAttachJoint = 5;
            armorLights = new int[] { 222, 223 };
        }

        /// <summary>
        /// Runs two line tests against the level each frame, one vertical and one horizontal, both
        /// starting at oldPos. Update must set oldPos before integrating Pos, or the segments start
        /// in the wrong place.
        /// </summary>
        private void CollTest()
        {
            CollSharedInfo collShared = CollSharedInfo.collShared[updateThreadIndex];
            //ground collision     
            Vector2 fromVec = oldPos;
            // The code treats negative Y as the landing direction: only a probe cast toward
            // negative Y, which happens when vel.Y is not positive, can land the creature below.
            int downDir = vel.Y > 0 ? 1 : -1;

            // Probe end is Pos pushed along Y by the scaled foot length. Example: Pos.Y 500,
            // falling, scale 0.8 gives toVec.Y = 500 - 184 = 316.
            Vector2 toVec = Pos + downDir * footDownTestLen * UniformScale * Vector2.UnitY;
            collShared.generalCollHit.Reset();
            debugDraw.DrawLine(fromVec, toVec, Vector3.UnitZ);
            if (level.LineCollFull(this, Enemy.envCollFlags, fromVec, toVec, collShared.generalCollHit))
            {
                // A jump pad hit takes over the rest of the frame, so the ground and wall handling
                // is skipped.
                if (checkForJumpPad(collShared)) return;
                // Already standing inside a one-sided platform while not rising: hold the old
                // height instead of snapping, so the creature rests on the platform surface.
                if ((collShared.generalCollHit.collNode.HitFlags & CollNode.ONE_SIDED_PASSTHROUGH) != 0 && collShared.generalCollHit.startInside && vel.Y <= 0.0f && groundInfo.OnGround == true)
                {
                    vel.Y = 0.0f;
                    pos.Y = oldPos.Y;
                }
                else if (collShared.generalCollHit.collNode != null && ((collShared.generalCollHit.collNode.HitFlags & CollNode.SOLID) != 0 || ((collShared.generalCollHit.collNode.HitFlags & CollNode.ONE_SIDED_PASSTHROUGH) != 0 && !collShared.generalCollHit.startInside && vel.Y <= 0.0f)))
                {
                    // Moves the body so the probe end sits exactly on the hit point, plus one more
                    // unit for slopes. A probe that began inside geometry instead restores the
                    // previous position.
                    Vector2 diff = collShared.generalCollHit.pos - toVec;
                    Pos = pos + diff - Vector2.UnitY; //move a little extra for slopes                    
                    vel.Y = 0.0f;
                    if (collShared.generalCollHit.startInside)
                    {
                        Pos = oldPos;
                    }

                    if (CurrentState == STATES.TRIGGER_WAIT)
                    {

                    }
                    else if (groundInfo.OnGround == false || CurrentState == STATES.FALLING || CurrentState == STATES.FALLING_DEAD || CurrentState == STATES.DIE_FALLING)
                    {
                        // Landing logic runs only for probes toward negative Y. A dead creature
                        // starts DIE once, and a live one recovers from the fall with a camera
                        // shake. Both record the new ground.
                        if (downDir < 0)
                        {
                            if (IsDead())
                            {
                                if (CurrentState != STATES.DIE && CurrentState != STATES.DEAD)
                                {
                                    PlaySound("TherizDies");
                                    CurrentState = STATES.DIE;
                                }
                            }
                            else
                            {
                                CurrentState = STATES.FALL_RECOVER;
                                CamShakeAndControllerVibration(level.Rand, 7.0f, 10.0f, 500.0f, 10, 10, 600);
                            }
                            NewGround(collShared.generalCollHit.HitObj, collShared.generalCollHit.pos, collShared.generalCollHit.normal, true, collShared.generalCollHit.collNode.HitFlags);
                        }
                        groundInfo.lastGroundPos = collShared.generalCollHit.pos;
                        groundInfo.lastGroundNormal = collShared.generalCollHit.normal;
                    }
                }
            }
            else
            {
                // Ground loss waits until groundInfo.GroundTimer passes realFallTime, so brief
                // gaps under the feet do not start a fall.
                if (groundInfo.GroundTimer > realFallTime && groundInfo.OnGround == true)
                {
                    ClearGround();
                    if (!IsDead())
                    {
                        if (CurrentState != STATES.FALLING && CurrentState != STATES.TRIGGER_WAIT)
                        {
                            CurrentState = STATES.FALLING;
                        }
                    }
                }
            }

            //wall collsion
            fromVec = oldPos;
            // Horizontal probe follows vel.X, or -facingDirX when standing still, because movement
            // runs opposite to facingDirX (see RUN).
            downDir = vel.X > 0 ? 1 : -1;
            if (vel.X == 0.0f) // if not moving, use facing direction
            {
                downDir = -facingDirX;
            }

            // Scaled forward reach; 140 * 0.8 = 112 at the default scale.
            toVec = Pos + forwardTestLen * downDir * UniformScale * Vector2.UnitX;
            collShared.generalCollHit.Reset();
            debugDraw.DrawLine(fromVec, toVec, Vector3.UnitZ);
            if (level.LineCollFull(this, Enemy.envCollFlags, fromVec, toVec, collShared.generalCollHit))
            {
                // Only solid walls stop the creature, and only when the probe started outside
                // them; one-sided platforms are ignored sideways.
                if (collShared.generalCollHit.startInside == false && collShared.generalCollHit.collNode != null && (collShared.generalCollHit.collNode.HitFlags & CollNode.SOLID) != 0)
                {
                    Vector2 diff = collShared.generalCollHit.pos - toVec;
                    Pos = pos + diff - Vector2.UnitX;
                    // vel.X is zeroed only when its sign matches facingDirX. A grounded runner
                    // that is stopped this way stands and turns around.
                    if ((vel.X > 0.0f && facingDirX > 0) ||
                        (vel.X < 0.0f && facingDirX < 0))
                    {
                        vel.X = 0.0f;
                        if (CurrentState == STATES.RUN)
                        {
                            if (groundInfo.OnGround)
                            {
                                CurrentState = STATES.STAND;
                                FacingDirX = -FacingDirX;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Refreshes currentTarget each frame through updateTarget. Armoured creatures also point
        /// the gun joint at the target, and grazing ones skip targeting while eatingPlants is set.
        /// </summary>
        private void UpdateTargetAll(FrameTime frameTime, int newThreadIndex)
        {
            if (hasArmor)
            {
                //always get new enemies while they have armor
                if (isPlayerFriend)
                {
                    enemyTestTimer.update(frameTime.GetStep());
                    if (enemyTestTimer.isReady())
                    {
                        // A friendly armoured Theriz drops targets that are player friends or
                        // Longi. It then searches again when it has no target or the target is
                        // dead, deleted or the hero.
                        if (objToAttack != null && objToAttack is DinoBase)
                        {
                            DinoBase testDino = (DinoBase)objToAttack;
                            if (testDino.IsPlayerFriend || testDino is Longi)
                            {
                                objToAttack = null;
                            }
                        }
                        if (objToAttack == null || objToAttack.IsDead() || objToAttack.Deleted || objToAttack is HeroObj)
                        {
                            enemyTestTimer.reset();
                            FindNewEnemy();
                        }
                    }
                }
                updateTarget();

                //aim gun
                if (currentTarget != null)
                {
                    Joint gunControl = GetJoint(gunShootJointId);
                    if (gunControl != null)
                    {
                        // Angle from the target to the gun joint. When facing negative X the angle
                        // is mirrored as Pi minus the angle to suit the flipped model.
                        float ang = MathHelp.VectorToAng(gunControl.DrawPos - currentTarget.Pos);
                        if (facingDirX < 0)
                        {
                            ang = MathHelper.Pi - ang;
                        }
                        gunControl.Angle = ang;
                    }                 
                }
            }
            else if (!eatingPlants)
            {
                updateTarget();
            }
        }

        /// <summary>
        /// Fires when turretTimer allows, while armoured and with a target, except at the hero
        /// while friendly. Each shot also layers the recoil animation over the current one.
        /// </summary>
        private void UpdateShootGun(FrameTime frameTime, int newThreadIndex)
        {
            if (hasArmor)
            {
                if (currentTarget != null)
                {
                    if (!(currentTarget is HeroObj && isPlayerFriend == true)) 
                        {
                        Joint gunControl = GetJoint(gunShootJointId);
                        if (gunControl != null)
                        {
                            // This timer takes frameTime itself, unlike enemyTestTimer, which
                            // takes frameTime.GetStep().
                            turretTimer.update(frameTime);
                            if (turretTimer.isReady())
                            {
                                turretTimer.reset();
                                fireGun(newThreadIndex);
                                PlayLayeredAnim((int)ANIMS.SHOT_LAYER, AnimBlend.defaultBlendTime, playSpeed);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Chooses the first real state after INIT or a trigger. Armour makes the creature hostile
        /// and alert in STAND, and no armour starts the grazing IDLE loop.
        /// </summary>
        private void InitStateUpdate()
        {
            HasArmorPostLoad();
            if (hasArmor)
            {
                isEnemy = true;
                isPlayerFriend = false;
                CurrentState = STATES.STAND;
            }
            else
            {
                CurrentState = STATES.IDLE;
            }
        }

        /// <summary>
        /// Eating sound plays only while visible, and SetVolume adjusts it after it starts.
        /// </summary>
        private void UpdateEatingTree()
        {
            if (drawOn)
            {
            Microsoft.Xna.Framework.Audio.Cue sound = PlaySoundFull("TherizEatingTree");
            SetVolume(ref sound);
            }
        }

        public override void Update(FrameTime frameTime, int newThreadIndex)
        {           

            // Advanced before base.Update and the state logic, so time spent in a state includes
            // this frame.
            stateTime += frameTime.GetStep();

            base.Update(frameTime, newThreadIndex);
            // Physics and targeting run for the living and for DIE_FALLING, so a creature killed
            // in the air keeps falling until CollTest lands it.
            if (IsDead() == false || CurrentState == STATES.DIE_FALLING)
            {
               
                if (IsDead() == false || CurrentState == STATES.DIE_FALLING)
                {                    
                    if (CurrentState == STATES.JUMP_UP_PAD)
                    {
                        vel += frameTime.GetStep() * jumpPadGravityVec;
                    }
                    else
                    {
                        vel += frameTime.GetStep() * gravityVec;
                    }
                }

                // oldPos must be saved before Pos moves, because CollTest uses it as the start of
                // both probes and as the restore point.
                oldPos = Pos;
                Pos += vel * frameTime.GetStep();
                //Update collision here
                CollTest();
             
                GatherCollExtents(newThreadIndex);

                //update target here so we can shoot at stuff
                UpdateTargetAll(frameTime, newThreadIndex);
            }

            // State logic runs after movement and collision, so transitions made by CollTest this
            // frame are already in effect.
            switch (CurrentState)
            {
                case STATES.INIT:
                    InitStateUpdate();
                    break;

                case STATES.TRIGGER_WAIT:
                    // Once the linked volume is active, the creature appears, with a spawn effect
                    // unless it is eating, and picks its state as INIT would.
                    if (triggerVol.isActive())
                    {
                        if (!eatingPlants)
                        {
                            PlaySpawnEffect();
                        }
                        InitStateUpdate();
                    }
                    break;

                case STATES.IDLE:
                    int animIndex = CurrentAnimIndex();
                    if (AnimDone())
                    {
                        // Eating cycle: go-up-reverse, lick, grab (which plays the chewing sound),
                        // start chewing played backwards through its negative speed, chew loop,
                        // and back to go-up-reverse.
                        switch (animIndex)
                        {
                            case (int)ANIMS.EAT_GO_UP_LEAVES_PLAY_REVERSE:
                                PlayAnim((int)ANIMS.EAT_LICK_LEAVES_UP, AnimBlend.defaultBlendTime, eatPlaySpeed);
                                break;
                            case (int)ANIMS.EAT_LICK_LEAVES_UP:
                                PlayAnim((int)ANIMS.EAT_GRAB_LEAVES, AnimBlend.defaultBlendTime, eatPlaySpeed);
                                break;
                            case (int)ANIMS.EAT_GRAB_LEAVES:
                                UpdateEatingTree();
                                PlayAnim((int)ANIMS.EAT_START_CHEWING, AnimBlend.defaultBlendTime, -eatPlaySpeed);
                                break;
                            case (int)ANIMS.EAT_START_CHEWING:
                                PlayAnim((int)ANIMS.EAT_CHEW_LEAVES_LOOP, AnimBlend.defaultBlendTime, eatPlaySpeed);
                                break;
                            case (int)ANIMS.EAT_CHEW_LEAVES_LOOP:
                                PlayAnim((int)ANIMS.EAT_GO_UP_LEAVES_PLAY_REVERSE, AnimBlend.defaultBlendTime, eatPlaySpeed);
                                break;
                        }
                    }
                    if (warpedOutByMental)
                    {
                        // Warp-out uses the distance from the camera centre at this creature's
                        // depth. Inside warpOutDist it fires the linked trigger and removes
                        // itself.
                        if (DistToCameraMiddle(CamAccess.Pos, Pos, depthFull, DepthY) < warpOutDist)
                        {
                            if (warpInTrigger != null)
                            {
                                warpInTrigger.TriggerOn(0);
                            }
                            PlaySpawnEffect();
                            CurrentState = STATES.DEAD;
                        }
                    }
                    break;

                case STATES.FALL_RECOVER:
                    if (AnimDone())
                    {
                        if (eatingPlants)
                        {
                            CurrentState = STATES.IDLE;
                        }
                        else
                        {
                            CurrentState = STATES.STAND;
                        }
                    }
                    break;

                case STATES.STAND:
                    // Shooting and turning toward the target pause while any cutscene plays.
                    if (!MidGame.MoviePlaying && !MidGame.NonHeroMoviePlaying)
                    {
                        UpdateShootGun(frameTime, newThreadIndex);
                        FacingDirX = awayFromPlayer();
                    }
                    // Accumulated damage takes priority. After that, checkPlayerDistance returning
                    // false means the target is close, which leads to a swipe, and returning true
                    // means it is far, which leads to a run.
                    if (knockbackTracker.isReady())
                    {
                        PlaySound("TherizHurt");
                        CurrentState = STATES.KNOCK_BACK;
                    }
                    else if (checkPlayerDistance() == false)                    
                    {
                        // A friendly Theriz swipes only at a non-hero target, so standing next to
                        // the player never starts an attack.
                        if (isPlayerFriend == false || (currentTarget != null && !(currentTarget is HeroObj)))                        
                        {
                            if (!MidGame.MoviePlaying && !MidGame.NonHeroMoviePlaying)
                            {
                                PlaySound("TherizAngrySwipe");
                                CurrentState = STATES.MELEE;
                            }
                        }
                    }
                    else 
                    {
                        if (!MidGame.MoviePlaying && !MidGame.NonHeroMoviePlaying)
                        {
                            CurrentState = STATES.RUN;
                        }
                    }
                    break;

                case STATES.JUMP_UP_PAD:
                    // Horizontal speed is held at the negated jump pad speed for the whole launch.
                    vel.X = -jumpPadVel.X;
                    break;

                case STATES.RUN:
                    UpdateShootGun(frameTime, newThreadIndex);
                    // Footstep shake and sound land on the two foot-down frames of the walk cycle.
                    if (JustPastFrame(14.0f) || JustPastFrame(29.0f))
                    {
                        CamShakeAndControllerVibration(level.Rand, 1.0f, 4.0f, 500.0f, 10, 10, 500);
                        PlaySound("TherizFootstep");
                    }                    
                    if (checkPlayerDistance() == false)
                    {
                        // On reaching the target a hostile runner swipes and a friendly one just
                        // stands.
                        if (isPlayerFriend == false)
                        {
                            if (!MidGame.MoviePlaying && !MidGame.NonHeroMoviePlaying)
                            {
                                PlaySound("TherizAngrySwipe");
                                CurrentState = STATES.MELEE;
                            }
                        }
                        else
                        {
                            CurrentState = STATES.STAND;
                        }
                    }
                    else
                    {
                        FacingDirX = awayFromPlayer();
                        if (knockbackTracker.isReady())
                        {
                            PlaySound("TherizHurt");
                            CurrentState = STATES.KNOCK_BACK;    
                        }
                        else
                            vel.X = -facingDirX * runningSpeed;
                    }
                    break;

                case STATES.KNOCK_BACK:
                    if (AnimDone())
                    {
                        CurrentState = STATES.STAND;
                    }
                    break;

                case STATES.MELEE:
                    // Checked on both swipe frames, but didDamage stops a second hit once the
                    // first one landed.
                    if (!didDamage && (JustPastFrame(swipeFrame) || JustPastFrame(swipeFrame2)))
                    {
                        Vector2 attackPos = Pos;
                        GameObj attackedObj = null;
                        if (backAttack)
                        {
                            attackPos += new Vector2(-facingDirX * swipeOfsXBack, swipeOfsYBack);
                            attackedObj = AttackDamageFull(attackPos, swipeWidthBack, swipeHeightBack, DamageAttackAmount(swipeDamage), attackHitFlags, DamageInfo.Style.CONTACT, newThreadIndex);
                        }
                        else
                        {
                            // The second front-swipe frame lowers the box centre by 200 on Y.
                            // Example facing +1 at Pos (1000, 500): frame 11 hits at (800, 400),
                            // frame 20 at (800, 600).
                            if (JustPastFrame(swipeFrame2))
                            {
                                attackPos.Y += 200.0f;
                            }
                            attackPos += new Vector2(-facingDirX * swipeOfsX, swipeOfsY);
                            attackedObj = AttackDamageFull(attackPos, swipeWidth, swipeHeight, DamageAttackAmount(swipeDamage), attackHitFlags, DamageInfo.Style.CONTACT, newThreadIndex);
                        }

                        if(didDamage)
                        {
                            BloodHit.LaunchGroupSpread(2, MidGameAccess, FxSparkLists.thisObj, attackPos, 0.3f, Vector2.UnitY, Vector2.One, 0);
                            BloodSpew.LaunchGroupSpread(1, MidGameAccess, FxSparkLists.thisObj, attackPos, 0.5f, Vector2.UnitY, Vector2.One, 0.5f, 0);
                            BloodSpew.LaunchGroupSpread(1, MidGameAccess, FxSparkLists.thisObj, attackPos, 0.5f, -Vector2.UnitY, Vector2.One, 1.5f, 0);
                            PlaySound("Splat");   
                            // Only SamSkelObj victims trigger the hard punch. The push is aimed
                            // away from the creature and reversed in X for a back swipe.
                            if (attackedObj != null && attackedObj is SamSkelObj)
                            {
                                Vector2 punchVel = new Vector2(-facingDirX * punchSpeedX, punchSpeedY);
                                if (backAttack)
                                {
                                    punchVel.X = -punchVel.X;
                                }
                                GetHero().PunchedHard(punchVel, punchTime);
                                PlaySound("ExplosionKamikaze");
                                MidGameAccess.CamShakeAndControllerVibration(level.Rand, 0.5f, 10.0f, 800.0f, 10, 10, 1000);
                            }
                        } 
                    }
                    // A landed swipe waits through the mean idle in MELEE_WAIT before returning to
                    // STAND; a miss returns at once.
                    if(AnimDone())
                    {
                        if(didDamage)
                        {
                            CurrentState = STATES.MELEE_WAIT;
                        }
                        else
                        {
                            CurrentState = STATES.STAND;
                        }
                    }
                    break;

                case STATES.MELEE_WAIT:
                    if (AnimDone())
                    {
                        CurrentState = STATES.STAND;
                    }
                    break;

                case STATES.DIE:
                    if (JustPastFrame(21.0f))
                    {
                        CamShakeAndControllerVibration(level.Rand, 7.0f, 10.0f, 500.0f, 10, 10, 600);
                    }
                    break;
            }
        }

        /// <summary>
        /// Sets stats, facing and pools after loading. The order matters: scale and facing before
        /// base.PostLoad, and the trigger link last so it can override INIT with TRIGGER_WAIT.
        /// </summary>
        public override void PostLoad()
        {         
            healthMax = 400.0f;
            health = healthMax;
            // Knockback thresholds come from max health: 400 gives 200 and about 133.3.
            knockbackTracker = new DamageTimeTracker(healthMax / 2, healthMax / 3);

            // A negative X scale from the editor becomes facing -1 with a positive uniform scale,
            // so the model is never mirrored by scale.
            float scaleX = scale.X;
            UniformScale = therizScale;
            if (scaleX < 0.0f)
            {
                Scale = new Vector2(therizScale, therizScale);
                FacingDirX = -1;
            }
            else
            {
                FacingDirX = 1;
            }

            base.PostLoad();
            // The first loaded Theriz copies its draw node into a shared static reference.
            // SpawnInGameplay later copies collision nodes from it into pooled instances.
            if (staticDrawNodeReference == null)
            {
                if (staticDrawNodeReference == null)
                {                    
                    staticDrawNodeReference = new ObjScene(MidGameAccess, "drawNode");
                }
                staticDrawNodeReference.Copy(drawNode, level.ContentMan, LowGame.loadingThreadIndex);
            }

            CurrentState = STATES.INIT;

            // Rolled again in SpawnInGameplay, since pooled instances are reset when reused.
            runningSpeed = runningSpeedBase + (float)(level.Rand.NextDouble()) * runningSpeedAdd;

            CollOn = true;

            // Both pools are static and built once; later calls leave them as they are.
            TherizHelmet.SpawnObjList(this, layer);            

            TherizLaser.SpawnObjList(this, layer);            

            // Reassigning the property runs its setter with the loaded value.
            HasArmor = hasArmor;
            oldPos = Pos;

            playSpeed = 1.0f;

            playSpeedDef = playSpeed;

            // Grazing animations play at 0.75 of normal speed.
            eatPlaySpeed = playSpeedDef * 0.75f;

            warpInTrigger = ConnectObj(warpInTriggerLink);

            triggerVol = ConnectObj(triggerLink);

            if (triggerVol != null)
            {
                CurrentState = STATES.TRIGGER_WAIT;
            }           
        }

        /// <summary>
        /// Pooled instances come back without collision nodes, so they are copied from the shared
        /// reference made in PostLoad before anything can hit them.
        /// </summary>
        public override void SpawnInGameplay(ManyList newManyList, Vector2 newPos, Vector2 startVel, int newThreadIndex)
        {
            base.SpawnInGameplay(newManyList, newPos, startVel, newThreadIndex);
            drawNode.CopyCollNodes(staticDrawNodeReference);
            runningSpeed = runningSpeedBase + (float)(level.Rand.NextDouble()) * runningSpeedAdd; //have to do this here because runningSpeed gets resest elsewhere
        }

        /// <summary>
        /// With armour, the creature gets a helmet from the helmet pool if it has none, hides the
        /// armour joint by alpha 0, and is hit only by bullet, lightning and spike collisions.
        /// </summary>
        public override void HasArmorPostLoad()
        {
            base.HasArmorPostLoad();
            if (hasArmor)
            {
                if (helmet == null)
                {
                    helmet = TherizHelmet.spawnInGameplay();
                    if (helmet != null)
                        helmet.setParentDino(this);
                }
                Joint armorJoint = GetJoint(armorJointId);
                armorJoint.Alpha = 0.0f;
                HitFlagsOverride = CollNode.BULLET | CollNode.LIGHTNING | CollNode.SPIKE;
            }
            else
            {
                Joint armorJoint = GetJoint(armorJointId);
                armorJoint.Alpha = -2.0f;
            }
        }

        public override void SetAsFriend()
        {
            base.SetAsFriend();
            // Scaling the neck collision joint to zero removes that hit area once the creature is
            // friendly.
            Joint helmetColl = GetJoint(neckCollJointId);
            helmetColl.Scale = Vector2.Zero;
        }

        /// <summary>
        /// Returns false when the target is in reach: within 55 horizontally for a friend, or under
        /// playerSafeDist for an enemy. Example: enemy at X 1000 and target at 800 gives 200, below
        /// 300, so false and the creature swipes. No target counts as far.
        /// </summary>
        protected bool checkPlayerDistance()
        {
            Vector2 target = getTarget();
            if (target != Vector2.Zero)
            {
                float distBack = (float)Math.Abs(Pos.X - target.X);
                if (isPlayerFriend)
                {
                    if (distBack < facingTestDistX + 5.0f)
                    {
                        return false;
                    }
                }
                else if (distBack < playerSafeDist)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Picks facingDirX from the target's side, with a 50-unit dead zone. Example: Pos.X 1000
        /// and target 900 gives 1000 &gt; 950, so 1. Inside the zone or with no target the facing
        /// stays as it is.
        /// </summary>
        protected int awayFromPlayer()
        {
            Vector2 target = getTarget();
            if (target != Vector2.Zero)
            {
                if (Pos.X > target.X + facingTestDistX)
                {
                    return 1;
                }
                else if (pos.X < target.X - facingTestDistX)
                {
                    return -1;
                }
            }
            return facingDirX;
        }

        /// <summary>
        /// Takes a laser from the shared pool; nothing fires when the pool is empty. Callers must
        /// have a non-null currentTarget.
        /// </summary>
        public void fireGun(int newThreadIndex)
        {
            ManyList objList = TherizLaser.ObjListAccess;
            TherizLaser bullet = null;
            bullet = (TherizLaser)objList.GetNew();
            if (bullet != null)
            {
                bullet.Maker = this;
                bullet.UpdateDead = false;

                Joint gunBarrel = GetJoint(laserLimb);
                Vector2 fireVec = gunBarrel.DrawPos;
                Vector2 fireVec2;

                // Converting to an angle and back turns the aim offset into a unit direction,
                // whatever the distance.
                fireVec2 = currentTarget.Pos - fireVec;
                float fireAng = MathHelp.VectorToAng(fireVec2);
                fireVec2 = MathHelp.AngToVector(fireAng);

                bullet.Fire(objList, fireVec, facingDirX, 1, fireVec2, newThreadIndex);
                if (isPlayerFriend)
                {
                    bullet.FriendWithPlayer();
                }
            }
        }

        public override void Draw(GraphicsDeviceManager graphics, DebugDraw ddraw, CamInfo camInfo)
        {
            base.Draw(graphics, ddraw, camInfo);
            if (helmet != null)
            {
                helmet.Draw(graphics, ddraw, camInfo);
            }
        }

        public override bool DamageHit(DamageInfo damage)
        {
            // Damage of zero or less, or damage during a cutscene, is refused with false and has
            // no effect.
            if (damage.amount <= 0.0f || MidGame.MoviePlaying || MidGame.NonHeroMoviePlaying) return false;

            if (IsDead() == false)
            {
                base.DamageHit(damage);
                health -= damage.amount;
                // Lethal damage in mid-air falls as DIE_FALLING and only becomes DIE on landing in
                // CollTest; on the ground DIE starts at once.
                if (health <= 0)
                {
                    if (groundInfo.OnGround == false)
                    {
                        CurrentState = STATES.DIE_FALLING;
                    }
                    else
                    {
                        PlaySound("TherizDies");
                        CurrentState = STATES.DIE;
                    }
                    return true;
                }

                // The damager becomes the attack target before the reaction is chosen.
                SetObjToAttack(damage.damager);

                // Reaction priority: a grazing creature stops eating and is knocked back; contact
                // from another dino knocks back; a head or neck hit plays the head flinch layer;
                // any other hit plays the general flinch layer.
                if (CurrentState == STATES.IDLE)
                {
                    eatingPlants = false;
                    PlaySound("TherizAngryRoar");
                    CurrentState = STATES.KNOCK_BACK;
                }
                else if (damage.damager is DinoBase && damage.style == DamageInfo.Style.CONTACT)
                {
                    PlaySound("TherizHurt");
                    CurrentState = STATES.KNOCK_BACK;
                }
                else if (damage.hitColl != null && (damage.hitColl.id == collHeadId || damage.hitColl.id == collNeckId))
                {
                    PlayLayeredAnim((int)ANIMS.GET_HIT_HEAD, AnimBlend.defaultBlendTime, playSpeed);
                }
                else
                {
                    PlayLayeredAnim((int)ANIMS.GET_HIT, AnimBlend.defaultBlendTime, playSpeed);
                }
            }
            else
            {
                // Hits after death make sure the death animation is running, without restarting
                // DIE or interrupting DIE_FALLING.
                if (CurrentState != STATES.DIE && CurrentState != STATES.DIE_FALLING)
                {
                    PlaySound("TherizDies");
                    CurrentState = STATES.DIE;
                }
            }
            return true;
        }

        public override void DebugDraw(DebugDraw ddraw)
        {
            base.DebugDraw(ddraw);
            if (helmet != null)
            {
                helmet.DebugDraw(ddraw);
            }
        }

        ///static stuff

        protected static ManyList objList = null;
        /// <summary>
        /// Number of Theriz instances created the first time the pool is built.
        /// </summary>
        private static int preMakeObjList = 10;

        public static ManyList ObjListAccess
        {
            get { return objList; }
        }

        /// <summary>
        /// Builds the shared pool once. DieAll then parks every created instance so GetNew can hand
        /// them out later.
        /// </summary>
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
            // Reuses a free pooled instance when there is one. Otherwise it spawns a new object in
            // the given layer and registers it with the pool.
            Theriz shot = (Theriz)objList.GetNew();
            if (shot == null)
            {
                shot = (Theriz)GameObj.SpawnObj("GameClasses.Theriz", obj, obj, obj.Pos, 0.0f, obj.Scale, 1, 1, obj.LevelAccess, useLayer, GameObj.AddStyle.IN_SPECIFIC_LAYER);
                shot.ManyNode = objList.AddNewObj(shot);
                shot.ManyListAccess = newManyList;
                obj.ASSERT(obj.DepthFull == 0.0f, "DepthFull is not zero for this shot--probably an object in the wrong layer.");
            }
            shot.Maker = obj;
        }

        /// <summary>
        /// Clears the shared draw reference and the helmet and laser pools, then the Theriz pool.
        /// destroyObjList calls back into this method, and the recursion stops because objList is
        /// already null by then.
        /// </summary>
        public static void LevelDestroyStatic()
        {
            if (staticDrawNodeReference != null)
            {
                staticDrawNodeReference = null;
            }
            TherizHelmet.LevelDestroyStatic();
            TherizLaser.LevelDestroyStatic();
            destroyObjList();
        }

        public static void destroyObjList()
        {
            if (objList != null)
            {
                objList.DieAll();
                objList = null;
                LevelDestroyStatic();
            }
        }

        public static void DieAll()
        {
            if (objList != null)
            {
                objList.DieAll();
            }
        }

        /// <summary>
        /// Each instance's level teardown also clears the static data shared by all instances.
        /// </summary>
        public override void LevelDestroy()
        {
            base.LevelDestroy();
            LevelDestroyStatic();
        }
    }
}
