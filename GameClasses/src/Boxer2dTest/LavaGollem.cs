/*
 * Drives a pooled lava golem enemy that hops toward the hero, scatters and launches GollemDrop
 * projectiles, and bursts into a MarshExplosion when it dies. PostLoad sets per-instance tuning
 * and readies the GollemDrop and MarshExplosion pools, and SpawnInGameplay resets an instance and
 * starts it in INTRO or STAND. Each Update runs a sight check, a throttled ground and wall probe
 * in CollTest, movement and gravity, periodic contact damage, then the state switch. The usual
 * loop runs from STAND into RUN hops or a JUMP_ATTACK, and CollTest's landing check returns it to
 * STAND.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;

namespace Boxer2dTest
{
    [LevEditClass()]

    public class LavaGollem : Enemy
    {
        #region Variables
        /// <summary>
        /// Randomized in PostLoad to the range [1, 1.2); it scales the interval between CheckAttack
        /// facing checks.
        /// </summary>
        private float playSpeed = 1;
        /// <summary>
        /// Makes STAND drop its fireballs once per entry; the STAND setter clears it again.
        /// </summary>
        private bool dropped = false;
        /// <summary>
        /// Editor-set link id; -1 until set, and resolved into boundary in PostLoad.
        /// </summary>
        private int boundaryId = -1;
        private GameObj boundary;

        /// <summary>
        /// Holds the position passed to SpawnInGameplay, even when the intro places the golem at
        /// introSpot instead.
        /// </summary>
        Vector2 targetPos = Vector2.Zero;

        /// <summary>
        /// Cleared right after its volume is set, so no sound reference is kept between hops.
        /// </summary>
        Cue bounceSound = null;

        /// <summary>
        /// FootDownTestLen is the distance to check for ground each frame.
        /// </summary>
        protected float footDownTestLen = 0;
        /// <summary>
        /// DiveGravityVec is the gravity force that this object should be under when not on the ground.
        /// </summary>
        protected Vector2 diveGravityVec = new Vector2(0, -0.0005f);

        /// <summary>
        /// Used to delay collsions.
        /// </summary>
        private float collTestTimer = 0;

        /// <summary>
        /// Starts at 100, so the first facing check happens after 100 step units.
        /// </summary>
        private float checkAttackTimer = 100;

        /// <summary>
        /// Read by the JUMP_ATTACK setter; CollTest clears it at the start of every forward wall
        /// probe.
        /// </summary>
        private bool hittingWall = false;
        #endregion

        #region Custom Properties
        /// <summary>
        /// The editor writes the raw id here; PostLoad turns it into an object with ConnectObj.
        /// </summary>
        [LevEditGameObjLink]
        public int Boundary
        {
            get { return boundaryId; }

            set { boundaryId = value; }
        }
        #endregion
        
        #region Enums
        private enum JUMP_TYPES
        {
            SMALL_JUMP,
            BIG_JUMP
        };

        /// <summary>
        /// DYING takes the next value, 8.
        /// </summary>
        private enum ANIMS
        {
            IDLE = 0,
            FLYING = 1,
            BOUND_SMALL_IDLE = 2,
            BOUNCE_SMALL = 3,
            BOUNCE_BIG = 4,
            KNOCK_BACK = 5,
            GET_HIT = 6,
            BIG_INTRO = 7,
            DYING
        };
        #endregion

        #region Constants
        private static float playSpeedAdd = 0.2f;
        private static float playSpeedBase = 1;
        private static float playSpeedDef = 1;
        private static float runVel = 0.3f;
        /// <summary>
        /// STAND chooses JUMP_ATTACK when the hero is farther than 400 units away, and RUN
        /// otherwise.
        /// </summary>
        private static float bigJumpDis = 400;

        public static int[] jumpFrames = 
        {
            6, 
            8
        };


        /// <summary>
        /// FootDownTestLenBase is the distance to check for ground each frame.
        /// </summary>
        private static float footDownTestLenBase = 350;

        /// <summary>
        /// FootDownTestLenVar is the variance in the distance to check for ground each frame.
        /// </summary>
        public static int footDownTestLenVar = 5;

        /// <summary>
        /// Length of the forward test for collisions.
        /// </summary>
        private static float forwardTestLen = 70f;

        /// <summary>
        /// Time the object is allotted in the air without test ground before it is declared to be non-wall-standing.
        /// </summary>
        private static float realFallTime = 0;
        /// <summary>
        /// Contact damage dealt to heroes on each 200-unit damageTimer tick.
        /// </summary>
        private static float jumpDamage = 4;

        /// <summary>
        /// RUN takes only the Y value (1.3) from here; its horizontal speed comes from runVel.
        /// </summary>
        private static Vector2 smallJumpBase = new Vector2(0.3f, 1.3f);
        /// <summary>
        /// JUMP_ATTACK launches at (0.3 * fakeFacingDirX, 1.3) on animation frame 8.
        /// </summary>
        private static Vector2 largeJumpBase = new Vector2(0.3f, 1.3f);
        #endregion

        /// <summary>
        /// While grounded, CollTest runs at most once per 50 step units.
        /// </summary>
        private static float collTestTime = 50;

        /// <summary>
        /// CheckAttack waits playSpeed * (100 + r * 300) between checks; with playSpeed 1.1 and r
        /// 0.5 that is 275.
        /// </summary>
        private static float checkAttackTimeAdd = 300;
        private static float checkAttackTimeBase = 100;

        /// <summary>
        /// Applied as UniformScale, which also scales every collision probe length.
        /// </summary>
        public static float marshScale = 0.4f;

        /// <summary>
        /// Shared by contact damage and by the lava drops made while dying.
        /// </summary>
        private DelayTimer damageTimer = new DelayTimer(200);
        /// <summary>
        /// Paces the burning-fire bursts during INTRO.
        /// </summary>
        private DelayTimer fireTimer = new DelayTimer(200);

        /// <summary>
        /// Line-of-sight is rechecked once every 1000 units.
        /// </summary>
        protected DelayTimer sightTimer = new DelayTimer(1000);

        /// <summary>
        /// Zero means no intro spot was set, and SpawnInGameplay then leaves the position alone.
        /// </summary>
        private Vector2 introSpot = Vector2.Zero;

        private bool doIntro = false;

        /// <summary>
        /// Movement and firing direction (+1 or -1) chosen by CheckAttack; it is kept apart from
        /// facingDirX and also picks the wall-probe side when vel.X is 0.
        /// </summary>
        private int fakeFacingDirX = 1;
        #region State Change/Set
        /// <summary>
        /// Setting a state resets stateTime and starts that state's animation. Assigning the same
        /// state again restarts the animation, which is how RUN loops.
        /// </summary>
        public override Enemy.STATES CurrentState
        {
            get { return base.CurrentState; }
            set
            {
                Enemy.STATES oldState = CurrentState;

                float blendTime = AnimBlend.defaultBlendTime;

                // The backing field is written first so the switch below acts on the new state.
                state = value;

                // Update uses stateTime to time the jump-pad state.
                stateTime = 0;

                switch (CurrentState)
                {
                    case STATES.INTRO:
                        PlayAnim((int)LavaGollem.ANIMS.BIG_INTRO, 0, playSpeedDef);
                        vel = Vector2.Zero;
                        break;
                    // STAND stops all motion and clears dropped so this visit drops a new set of
                    // fireballs.
                    case STATES.STAND:
                        vel = Vector2.Zero;
                        PlayAnim((int)LavaGollem.ANIMS.BOUNCE_BIG, AnimBlend.defaultBlendTime, playSpeedDef);
                        dropped = false;
                        break;
                    case STATES.FALLING:
                        break;
                    // The golem holds still until Update applies the launch velocity at frame 8;
                    // didDamage is cleared so the jump can hurt again.
                    case STATES.JUMP_ATTACK:
                        vel = Vector2.Zero;
                        didDamage = false;
                        if (hittingWall)
                        {
                            vel.Y *= 2;
                        }
                        PlayAnim((int)LavaGollem.ANIMS.BOUNCE_BIG, AnimBlend.defaultBlendTime, playSpeedDef);
                        playFireSound();
                        break;
                    // Only the animation changes here; Update forces the horizontal speed from
                    // jumpPadVel while this state lasts.
                    case STATES.JUMP_UP_PAD:
                        PlayAnim((int)LavaGollem.ANIMS.FLYING, AnimBlend.defaultBlendTime, playSpeedDef);
                        break;
                    case STATES.RUN:
                        PlayAnim((int)LavaGollem.ANIMS.BOUNCE_SMALL, AnimBlend.defaultBlendTime, playSpeedDef);
                        break;
                    // Dying turns collision off and zeroes health; Update then drives the drops,
                    // explosion and final DEAD state.
                    case STATES.DIE:
                        playDeathSound();
                        PlayAnim((int)ANIMS.DYING, AnimBlend.defaultBlendTime, playSpeedDef);
                        health = 0;
                        dead = true;
                        CollOn = false;

                        vel = Vector2.Zero;
                        break;
                    case STATES.DEAD:
                        Die();
                        break;
                    case STATES.TRIGGER_WAIT:
                        break;
                }
            }
        }
        #endregion

        #region Initialize
        public override void Initialize(Level newLevel, Vector2 startPos, string objName)
        {
            base.Initialize(newLevel, startPos, objName);
            drawNodeName = "";
            gameplayName = "Monsters\\lavagolem";
            // The 800 maximum is copied into health by PostLoad and by SpawnInGameplay.
            healthMax = 800;
            bloodMakeType = MidGame.BLOOD_TYPE.SPARKS;
        }
        public override void PostLoad()
        {
            base.PostLoad();

            UniformScale = marshScale;
            health = healthMax;

            // For example, NextDouble 0.5 gives a playSpeed of 1 + 0.5 * 0.2 = 1.1.
            playSpeed = playSpeedBase + (float)level.Rand.NextDouble() * playSpeedAdd;

            CurrentState = STATES.INIT;
            ClearGround();

            CollOn = true;

            MarshExplosion.SpawnExplodeList(this, level.fxSparkListsLayer);

            // Rand.Next(-5, 15) excludes 15, so the length is 345 to 364; staggering it keeps
            // golems from probing in lockstep.
            footDownTestLen = footDownTestLenBase + LevelAccess.Rand.Next(-footDownTestLenVar, footDownTestLenVar * 3);

            oldPos = Pos;

            objToAttack = GetHero();

            // With forwardTestLen 70 and a scale of 0.4, the hero must be more than 28 units
            // behind before CheckAttack turns the golem around.
            turnAroundRangeX = Math.Abs(forwardTestLen * scale.X);

            // The drop methods and the DIE state draw from this pool, so it must exist before any
            // Update.
            GollemDrop.SpawnObjList(this, layer);

            boundary = ConnectObj(boundaryId);
        }
        #endregion

        #region Custom Methods
        /// <summary>
        /// Sets the temporary intro location. Call prior to gameplay initialise.
        /// </summary>
        /// <param name="newIntroSpot">Temporary intro location</param>
        public void setIntroSpot(Vector2 newIntroSpot)
        {
            introSpot = newIntroSpot;
        }
        #endregion

        #region Destroy
        public override void LevelDestroy()
        {
            LevelDestroyStatic();
            base.LevelDestroy();
        }

        public static void LevelDestroyStatic()
        {
            destroyObjList();

            MarshExplosion.LevelDestroyStatic();
            GollemDrop.LevelDestroyStatic();
        }
        #endregion

        #region Spawn
        /// <summary>
        /// Call to spawn an object in gameplay mode.
        /// </summary>
        public void SpawnInGameplay(ManyList newManyList, Vector2 newPos, Vector2 startVel, int newThreadIndex, bool newDoIntro)
        {
            // The owning list is stored before Reset runs.
            manyList = newManyList;
            Reset();

            doIntro = newDoIntro;

            targetPos = newPos;

            if (doIntro)
            {
                CurrentState = STATES.INTRO;
                CurrentState = STATES.INTRO;
                // Without an intro spot, Pos is not assigned on the intro path.
                if (introSpot != Vector2.Zero)
                {
                    Pos = introSpot;
                }
            }
            else
            {
                Pos = newPos;
                CurrentState = STATES.STAND;
                CurrentState = STATES.STAND;
            }
            
            // Syncing oldPos stops the first CollTest from tracing from the golem's previous
            // location.
            oldPos = Pos;

            vel = Vector2.Zero;

            health = healthMax;
            dead = false;
            Angle = 0;
            CollOn = true;
            DrawOn = true;
            Alpha = 1f;
            RefreshSkel(newThreadIndex);

            objToAttack = GetHero();
        }
        #endregion

        #region Collision
        /// <summary>
        /// Probes vertically from oldPos, then sideways, and snaps the golem out of any solid
        /// surface it hits. The vertical probe also handles landing, leaving the ground and jump
        /// pads.
        /// </summary>
        private void CollTest()
        {
            CollSharedInfo sharedInfo = CollSharedInfo.collShared[updateThreadIndex];

            Vector2 startPos = oldPos;
            // Positive Y is up here, since jumps use positive vel.Y and gravity is negative.
            int dir = vel.Y > 0 ? 1 : -1;
            Vector2 endPos = Pos;
            // The probe end leads 10 units in the direction of horizontal travel.
            if (vel.X > 0)
            {
                endPos.X = endPos.X + 10;
            }
            else if (vel.X < 0)
            {
                endPos.X = endPos.X - 10;
            }

            // Upward probes use half the length; with 350 and a scale of 0.4, the probe reaches
            // 140 units down or 70 units up.
            if (dir > 0)
            {
                endPos += dir * footDownTestLen * 0.5f * UniformScale * Vector2.UnitY;
            }
            else
            {
                endPos += dir * footDownTestLen * UniformScale * Vector2.UnitY;
            }

            sharedInfo.generalCollHit.Reset();

            // Debug Draw
            debugDraw.DrawLine(startPos, endPos, Vector3.UnitZ);
            // If we hit something, slide along the ground.

            if (level.LineCollFull(this, envCollFlags, startPos, endPos, sharedInfo.generalCollHit))
            {
                // A jump pad hit takes precedence over normal landing handling.
                if (checkForJumpPad(sharedInfo))
                {
                    return;
                }
                else if (sharedInfo.generalCollHit.collNode != null && ((sharedInfo.generalCollHit.collNode.HitFlags & CollNode.SOLID) != 0 || ((sharedInfo.generalCollHit.collNode.HitFlags & CollNode.ONE_SIDED_PASSTHROUGH) != 0 && !sharedInfo.generalCollHit.startInside && vel.Y <= 0)))
                {
                    collTestTimer = 0;

                    // On a one-sided platform the golem settles only if the hero is no more than
                    // 100 units below the hit point; otherwise it keeps falling through.
                    if ((sharedInfo.generalCollHit.collNode.HitFlags & CollNode.ONE_SIDED_PASSTHROUGH) == 0 || (GetHero().PosSam.Y - sharedInfo.generalCollHit.pos.Y) >= -100)
                    {
                        // Moves the probe end to 1 unit below the hit point; with a 140-unit
                        // probe, the golem ends up about 139 units above the ground.
                        Vector2 newPos = sharedInfo.generalCollHit.pos - endPos;
                        Pos = Pos + newPos - Vector2.UnitY;

                        // A probe that started inside geometry moves oldPos to the snapped
                        // position, so the next probe starts from there.
                        if (sharedInfo.generalCollHit.startInside)
                        {
                            oldPos = Pos;
                        }

                        vel.Y = 0;

                        // A landing counts only on the first contact while moving down; it sends
                        // the golem back to STAND and records the new ground.
                        if (!groundInfo.OnGround)
                        {
                            // Impact?
                            if (dir < 0)
                            {
                                if (IsDead())
                                {
                                }
                                else
                                {
                                    if (CurrentState != STATES.STAND)
                                    {
                                        CurrentState = STATES.STAND;
                                    }
                                }

                                NewGround(sharedInfo.generalCollHit.HitObj, sharedInfo.generalCollHit.pos, sharedInfo.generalCollHit.normal, true, sharedInfo.generalCollHit.collNode.HitFlags);
                            }
                        }
                    }
                }
            }
            else
            {
                // In the air.  Go into fall state.
                if (groundInfo.GroundTimer > realFallTime && groundInfo.OnGround)
                {
                    ClearGround();
                    if (!IsDead())
                    {
                         if(CurrentState != STATES.JUMP_ATTACK && CurrentState != STATES.FALLING)
                         {
                              CurrentState = STATES.FALLING; 
                         }
                    }
                }
            }

            // Side.
            startPos = oldPos;

            // When the golem has no horizontal speed, the probe side comes from fakeFacingDirX.
            dir = vel.X > 0 ? 1 : -1;

            if (vel.X == 0)
            {
                dir = fakeFacingDirX;
            }

            // While falling with velocity against facingDirX, a probe runs 70 * scale units
            // opposite to dir first, using the same snap-and-stop rule as the forward probe.
            if (CurrentState == STATES.FALLING)
            {
                if (vel.X > 0 && facingDirX < 0 || vel.X < 0 && facingDirX > 0)
                {
                    endPos = Pos - forwardTestLen * dir * UniformScale * Vector2.UnitX;

                    sharedInfo.generalCollHit.Reset();

                    // Debug Draw
                    debugDraw.DrawLine(startPos, endPos, Vector3.UnitZ);

                    if (level.LineCollFull(this, envSideCollFlags, startPos, endPos, sharedInfo.generalCollHit))
                    {
                        if (!sharedInfo.generalCollHit.startInside && sharedInfo.generalCollHit.collNode != null && (sharedInfo.generalCollHit.collNode.HitFlags & CollNode.SOLID) != 0)
                        {
                            collTestTimer = 0;

                            Vector2 newPos = sharedInfo.generalCollHit.pos - endPos;
                            Pos = Pos + newPos - Vector2.UnitX;

                            if ((vel.X > 0 && fakeFacingDirX > 0) || (vel.X < 0 && fakeFacingDirX < 0))
                            {
                                vel.X = 0;
                            }
                        }
                    }
                }
            }
            // The forward wall probe is 70 * 0.4 = 28 units at the default scale.
            endPos = Pos + forwardTestLen * dir * UniformScale * Vector2.UnitX;

            sharedInfo.generalCollHit.Reset();

            // Debug Draw
            debugDraw.DrawLine(startPos, endPos, Vector3.UnitZ);
            hittingWall = false;
            // Only runs while moving sideways, so a golem at rest never snaps against a wall.
            if (vel.X != 0 && level.LineCollFull(this, envSideCollFlags, startPos, endPos, sharedInfo.generalCollHit))
            {
                if (!sharedInfo.generalCollHit.startInside && sharedInfo.generalCollHit.collNode != null && (sharedInfo.generalCollHit.collNode.HitFlags & CollNode.SOLID) != 0)
                {
                    collTestTimer = 0;
                    Vector2 newPos = sharedInfo.generalCollHit.pos - endPos;

                    // Leaves the golem 1 unit short of the wall.
                    Pos = Pos + newPos - Vector2.UnitX;

                    // Horizontal speed is cancelled only when the golem moves toward
                    // fakeFacingDirX.
                    if ((vel.X > 0 && fakeFacingDirX > 0) || (vel.X < 0 && fakeFacingDirX < 0))
                    {
                        hittingWall = false;
                        vel.X = 0;
                    }
                    
                }
            }
        }
        #endregion

        #region States

        #region Drop
        /// <summary>
        /// Pulls up to number drops from the GollemDrop pool and fires them with a downward
        /// velocity.
        /// </summary>
        public void dropFireBalls(int number)
        {
            for (int i = 0; i < number; i++)
            {
                GollemDrop newBolt = (GollemDrop)GollemDrop.ObjListAccess.GetNew();
                if (newBolt == null)
                {
                    // Returning here also skips the drop sound.
                    return;
                }

                // Each axis gets fakeFacingDirX * 0.4 * (1 - 2r), a value in (-0.4, 0.4]; Y is
                // then fixed at -0.5. For example, r 0.25 with facing 1 gives X 0.2.
                Vector2 randVel = (float)fakeFacingDirX * Vector2.One * 0.4f * (1f - 2f * (float)MidGame.Rand.NextDouble());
                randVel.Y = -0.5f;
                Vector2 newPos = Pos;
                newPos += new Vector2(5f - (float)MidGame.Rand.NextDouble() * 10f, 5f - (float)MidGame.Rand.NextDouble() * 10f);
                newBolt.Fire(GollemDrop.ObjListAccess, Pos, fakeFacingDirX, FacingDirY, randVel, UpdateThreadIndex);
            }
            PlaySound("LavaGolemLavaDrop");
        }

        public void launchFireBallsUp()
        {
            // Only the hard difficulty launches drops on each RUN hop.
            if(MidGameAccess.HardDifficulty())
            {
            for (int i = 0; i < 3; i++)
            {
                GollemDrop newBolt = (GollemDrop)GollemDrop.ObjListAccess.GetNew();
                if (newBolt == null)
                {
                    // An empty pool skips just that drop, so later iterations still try.
                    continue;
                }

                Vector2 randVel = vel + Vector2.UnitX * (float)MidGame.Rand.NextDouble() * 0.2f;
                Vector2 newPos = Pos;
                // Spawns 60 units above the golem, within 5 units either side, carrying the
                // golem's velocity plus up to 0.2 extra on X.
                newPos += new Vector2(5f - (float)MidGame.Rand.NextDouble() * 10f, 60);
                newBolt.Fire(GollemDrop.ObjListAccess, newPos, fakeFacingDirX, FacingDirY, randVel, UpdateThreadIndex);
            }
            PlaySound("LavaGolemLavaDrop");
            }
        }
        #endregion

        /// <summary>
        /// Counts the timer down; when it expires, re-acquires the hero and flips fakeFacingDirX if
        /// the hero is beyond turnAroundRangeX on the other side.
        /// </summary>
        private void CheckAttack(FrameTime frameTime)
        {
            checkAttackTimer -= frameTime.GetStep();
            if (checkAttackTimer <= 0)
            {
                checkAttackTimer = playSpeed * (checkAttackTimeBase + ((float)level.Rand.NextDouble() * checkAttackTimeAdd));
                objToAttack = GetHero();

                if (objToAttack != null && !objToAttack.IsDead())
                {
                    float distX = Math.Abs(objToAttack.Pos.X - Pos.X);
                    float distY = Math.Abs(objToAttack.Pos.Y - Pos.Y);

                    if (objToAttack.Pos.X < pos.X - turnAroundRangeX && fakeFacingDirX > 0)
                    {
                        fakeFacingDirX = -1;
                    }
                    else if (objToAttack.Pos.X > pos.X + turnAroundRangeX && fakeFacingDirX < 0)
                    {
                        fakeFacingDirX = 1;
                    }
                }
            }
        }

        #region Update
        public override void Update(FrameTime frameTime, int newThreadIndex)
        {
            base.Update(frameTime, newThreadIndex);

            // Sight.
            sightTimer.update(frameTime);
            // The hero counts as seen while attackAwareTimer is running or line of sight holds;
            // the sight sound plays only on the change from unseen to seen.
            if (sightTimer.isReady() && objToAttack != null)
            {

                sightTimer.reset();
                if (attackAwareTimer.GreaterThanZero() || LineOfSight(objToAttack.Pos))
                {
                    // Play sight sound.
                    if (!hasSight)
                    {
                        PlaySound("LavaGolemSight");
                    }
                    hasSight = true;
                }
                else
                {
                    hasSight = false;
                }
            }

            // During movies everything below is frozen, including collision and GatherCollExtents,
            // except the intro.
            if (MidGame.MoviePlaying || MidGame.NonHeroMoviePlaying)
            {
                if (CurrentState != STATES.INTRO)
                {
                    return;
                }
            }
            #region Collision Delay

            float newStep = frameTime.GetStep();

            collTestTimer -= newStep;
            // Refresh ground/wall collision.
            if (collTestTimer < 0 && CurrentState != STATES.INTRO)
            {
                // Airborne states leave the timer below zero, so they probe every frame.
                if (CurrentState != STATES.FALLING && CurrentState != STATES.JUMP_ATTACK && CurrentState != STATES.JUMP_UP_PAD)
                {
                    collTestTimer = collTestTime;
                }

                CollTest();
            }
            #endregion

            #region Update Pos/Speed
            // Caps downward speed at maxFallSpeedY.
            if (vel.Y < maxFallSpeedY)
            {
                vel.Y = maxFallSpeedY;
            }

            // oldPos is saved before moving so the next CollTest traces the path just taken.
            oldPos = Pos;
            Pos = pos + vel * frameTime.GetStep();

            // Gravity is added after the move, so it takes effect from the next frame; jump pads
            // use their own gravity.
            if (!groundInfo.OnGround && CurrentState != STATES.INTRO)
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
            #endregion

            stateTime += newStep;
            groundInfo.GroundTimer += newStep;

            #region Damage Heros for Jump
            // Contact damage checks run only while alive, once per damageTimer tick.
            if (!IsDead())
            {
                damageTimer.update(frameTime);
                if (damageTimer.isReady())
                {
                    didDamage = false;
                    damageTimer.reset();
                    DamageHeroesByContact(jumpDamage, newThreadIndex);
                }
            }
            #endregion

            #region State Updates
            switch (CurrentState)
            {
                // The INIT state set in PostLoad becomes STAND on the first Update.
                case STATES.INIT:
                    CurrentState = STATES.STAND;
                    break;
                case STATES.INTRO:
                    vel = Vector2.Zero;
                    fireTimer.update(frameTime);
                    if (fireTimer.isReady())
                    {
                        fireTimer.reset();
                        // Scatters a burning fire up to 100 units from the golem on each fireTimer
                        // tick.
                        BurnFire.LaunchGroupSpread(1, this, MidGameAccess, this, Pos + MathHelp.RandVector2(level.Rand, 100), 0, Vector2.UnitY, Vector2.One, false, 1000f);
                    }

                    if (AnimDone())
                    {
                        // This sets state directly, which skips the setter. STAND's animation
                        // does not restart, and stateTime keeps running.
                        state = STATES.STAND;
                    }
                    break;
                case STATES.STAND:

                    if (!dropped)
                    {
                        dropFireBalls(4);
                        dropped = true;
                    }

                    CheckAttack(frameTime);

                    // Decides at frame 8, or at the end of the animation if frame 8 is never
                    // passed.
                    if (JustPastFrame(8) || AnimDone())
                    {
                        if ((Pos - GetHero().PosSam).Length() > bigJumpDis)
                        {
                            CurrentState = STATES.JUMP_ATTACK;
                            return;
                        }
                        CurrentState = STATES.RUN;
                        return;
                    }
                    break;
                case STATES.RUN:
                    // Frame 2 of the small bounce starts the hop, fires the upward drops and plays
                    // the bounce sound.
                    if (JustPastFrame(2))
                    {
                        vel.X = runVel * fakeFacingDirX;
                        vel.Y = smallJumpBase.Y;
                        launchFireBallsUp();

                        bounceSound = PlaySoundFull("LavaGolemPogoBounceSmall");
                        // Set Sound Properties
                        SetVolume(ref bounceSound);
                        bounceSound = null;
                    }
                    // The golem stays in RUN until CollTest detects a landing and switches to
                    // STAND.
                    if (AnimDone())
                    {
                            CurrentState = STATES.RUN;
                    }
                    break;
                case STATES.JUMP_UP_PAD:
                    vel.X = jumpPadVel.X;
                    // After jumpPadLaunchTime the pad's lift ends and the golem falls normally.
                    if (stateTime > jumpPadLaunchTime)
                    {
                        CurrentState = STATES.FALLING;
                    }
                    break;
                case STATES.JUMP_ATTACK:
                    // Only the BOUNCE_BIG animation triggers the launch; CollTest's landing check
                    // ends the jump.
                    if (CurrentAnimIndex() == (int)ANIMS.BOUNCE_BIG)
                    {
                        if(JustPastFrame(8))
                        {
                            vel = largeJumpBase * new Vector2(fakeFacingDirX, 1);

                            bounceSound = PlaySoundFull("LavaGolemPogoBounceBig");
                            // Set Sound Properties
                            SetVolume(ref bounceSound);
                            bounceSound = null;
                        }
                    }
                    break;
                case STATES.DIE:
                    // While dying, one lava drop falls per damageTimer tick, inheriting the
                    // golem's velocity plus up to 0.6 on X.
                    damageTimer.update(frameTime);
                    if (damageTimer.isReady())
                    {
                        for (int i = 0; i < 1; i++)
                        {
                            GollemDrop newBolt = (GollemDrop)GollemDrop.ObjListAccess.GetNew();
                            if (newBolt == null)
                            {
                                break;
                            }

                            Vector2 randVel = vel;
                            randVel += Vector2.UnitX * (float)MidGame.Rand.NextDouble() * 0.6f;
                            Vector2 newPos = Pos;
                            newPos += new Vector2(5f - (float)MidGame.Rand.NextDouble() * 10f, 5f - (float)MidGame.Rand.NextDouble() * 10f);
                            newBolt.Fire(GollemDrop.ObjListAccess, newPos, fakeFacingDirX, FacingDirY, randVel, UpdateThreadIndex);
                            PlaySound("LavaGolemLavaDrop");
                        }

                        damageTimer.reset();
                    }

                    // Frame 5 of the dying animation spawns the MarshExplosion and plays the death
                    // sound.
                    if (JustPastFrame(5))
                    {
                        MarshExplosion.MakeMarshExplosionDuringGame(pos, this, Vector2.Zero, newThreadIndex);
                        PlaySound("LavaGolemDeath");
                    }
                    if (AnimDone())
                    {
                        CurrentState = STATES.DEAD;
                    }
                    break;
                case STATES.TRIGGER_WAIT:
                    break;
            }
            #endregion
            GatherCollExtents(newThreadIndex);
        }
        #endregion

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
                normal = damage.hitPos - ((AnimNode)damage.hitColl).Pos;
            }
            else
            {
                // Recalc normal.
                normal = damage.hitPos - Pos;
            }

            normal.Normalize();

            // While invincible the hit is refused and false is returned without applying damage.
            if (!invincible)
            {

                // Call base damage code.
                base.DamageHit(damage);

                // Damage.
                if (MidGame.videoCaptureModeOn)
                {
                }
                else
                {
                    health -= Enemy.DamageMod(damage.amount);
                }

                // Actually go into the die state and stuff.
                if (health <= 0 && !dead)
                {
                    // Throw a bunch of smaller shapes from the body piece hit.
                    Enemy.StandardDamageEffects(this, damage.hitPos, normal, 1f);

                    // Die!
                    health = 0;
                    CurrentState = STATES.DIE;
                    return true;
                }
                // A non-lethal hit makes the damager the golem's target.
                SetObjToAttack(damage.damager);
                return true;
            }
            return false;
        }
        #endregion

        #region SpawnObj
        public static ManyList ObjListAccess
        {
            get { return objList; }
        }

        /// <summary>
        /// Prebuilds preMakeObjList (10) golems once, then parks them all for reuse.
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
            // During the first fill no golem is parked, so each call spawns and registers a new
            // one.
            LavaGollem newObj = (LavaGollem)objList.GetNew();
            if (newObj == null)
            {
                // If we have modifications we need to make, they should be added to
                // newObj here.
                newObj = (LavaGollem)SpawnObj("Boxer2dTest.LavaGollem", obj, obj, obj.Pos, 0, obj.Scale, 1, 1, obj.LevelAccess, useLayer, AddStyle.IN_SPECIFIC_LAYER);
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
        /// objList is nulled before LevelDestroyStatic calls back into this method, so the nested
        /// call finds null and returns. The MarshExplosion and GollemDrop pools are torn down along
        /// with it.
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

        /// <summary>
        /// Hands instant death to the shared base handling.
        /// </summary>
        public override void InstantDeath(GameObj damager, int newThreadIndex)
        {
            InstantDeathBase(damager, newThreadIndex);
        }
        #endregion

        #region Constants
        /// <summary>
        /// Pool of golems used by SpawnObjList and emptied by destroyObjList.
        /// </summary>
        private static ManyList objList = null;
        private static int preMakeObjList = 10;
        #endregion
    }
}
