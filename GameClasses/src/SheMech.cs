/*
 * Drives a large boss enemy through a state machine of standing, running, shooting rockets, firing
 * kisses, falling, knockback and a timed death. PostLoad randomizes speeds, builds the rocket and
 * kiss pools, connects the linked volumes and picks the starting state. Each Update then applies
 * gravity, moves, runs ground and wall line probes in CollTest, and runs the branch for the
 * current state, where CheckAttack chooses between shooting, kissing and running. Every state
 * change goes through the CurrentState setter, which clears stateTime and starts the matching
 * animation, while DamageHit lowers health, triggers a linked stage volume at each health mark,
 * and starts knockback or the death sequence.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

[LevEditClass]
public class SheMech : BossBase
{
    /// <summary>
    /// Members are cast to int and passed to PlayAnim as animation indices (STAND is 0, KISS is 8),
    /// so reordering them changes which animation each state plays.
    /// </summary>
    protected enum ANIMS
    {
        STAND,
        RUN,
        SHOOT,
        KNOCKBACK,
        FALL,
        FALL_RECOVER,
        GETHIT_LAYER,
        DIE,
        KISS
    }

    /// <summary>
    /// Built in PostLoad with shotDelay (1000) and advanced in Update at playSpeed times the frame
    /// step; CheckAttack needs it ready to start a shot at long horizontal range, and resets it
    /// whenever it picks SHOOT or KISS with sight.
    /// </summary>
    protected DelayTimer shotTimer;
    /// <summary>
    /// Static, so all instances share one value, written by each PostLoad as 4 times playSpeedBase
    /// (6.0 with the default 1.5); shootState uses it for each replay of the shoot animation.
    /// </summary>
    private static float shootAnimSpeed;

    /// <summary>
    /// The setter is how a state is entered: it runs even when the value equals the current state,
    /// so assigning the same state again restarts stateTime and the animation, which is why callers
    /// such as CheckAttack test the state first.
    /// </summary>
    public override STATES CurrentState
    {
        get
        {
            return base.CurrentState;
        }
        set
        {
            STATES oldState = base.CurrentState;
            float blend = AnimBlend.defaultBlendTime;

            // Only leaving FALLING changes the blend, to 50 instead of AnimBlend.defaultBlendTime;
            // the cases that pass defaultBlendTime directly (FALLING, FALL_RECOVER, JUMP_UP_PAD,
            // KNOCK_BACK, DIE) ignore it.
            if (oldState == STATES.FALLING)
            {
                blend = 50.0f;
            }


            // state is written before stateTime is cleared and the switch runs, so every
            // case below sees the new state.
            state = value;
            stateTime = 0.0f;
            // States with no case here, such as INIT and TRIGGER_WAIT, only get the new value and
            // a zeroed stateTime, and keep whatever animation was already playing.
            switch (CurrentState)
            {
                case STATES.STAND:
                    vel = Vector2.Zero;
                    PlayAnim((int)ANIMS.STAND, blend,playSpeedDef);
                    break;
                case STATES.SHOOT:
                    vel = Vector2.Zero;
                    // The first play of a volley runs at four times playSpeedDef (5.2), while
                    // replays in shootState use shootAnimSpeed (6.0 by default).
                    PlayAnim((int)ANIMS.SHOOT, blend, playSpeedDef*4);
                    // Volley size grows with the health marks passed. If each play of the
                    // animation passes gunShootFrame once, stage 2 gives 4: each pass fires a
                    // rocket and decrements, and the animation replays until 0, so four rockets.
                    // At stage 0 it is 0, the first play still fires once (leaving -1), and the
                    // boss then stands, so one rocket.
                    shotsLeft = shotsToShoot*currentStage;
                    // Both vectors start on the facing axis; AimGuns(true) lerps the copy toward
                    // lastShotVec, and since they already match, the arms stay level along the
                    // facing side for the whole volley while fireMissile aims each rocket at the
                    // target.
                    if (facingDirX > 0)
                    {
                        lastShotVec = Vector2.UnitX;
                        lastShotVecLerp = lastShotVec;
                    }
                    else
                    {
                        lastShotVec = -Vector2.UnitX;
                        lastShotVecLerp = lastShotVec;
                    }
                    break;
                case STATES.TAUNT_INTRO:
                    vel = Vector2.Zero;
                    PlayAnim((int)ANIMS.KISS, blend, playSpeedDef);
                    break;
                case STATES.KISS:
                    vel = Vector2.Zero;
                    PlayAnim((int)ANIMS.KISS, blend, playSpeedDef);
                    break;
                case STATES.FALLING:
                    PlayAnim((int)ANIMS.FALL, AnimBlend.defaultBlendTime, playSpeedDef);
                    break;
                case STATES.FALL_RECOVER:
                    vel = Vector2.Zero;
                    PlayAnim((int)ANIMS.FALL_RECOVER, AnimBlend.defaultBlendTime, playSpeedDef);
                    break;
                case STATES.RUN:
                    CalcWalkSpeed();
                    PlayAnim((int)ANIMS.RUN, blend, walkPlaySpeed);
                    break;
                case STATES.JUMP_UP_PAD:
                    PlayAnim((int)ANIMS.FALL, AnimBlend.defaultBlendTime, playSpeedDef);
                    break;
                case STATES.KNOCK_BACK:
                    knockbackTracker.reset();
                    playWoundSound();
                    vel = Vector2.Zero;
                    // Knockback plays at half speed (0.65) and Update returns to STAND when the
                    // animation ends.
                    PlayAnim((int)ANIMS.KNOCKBACK, AnimBlend.defaultBlendTime, playSpeedDef*.5f);
                    break;
                case STATES.DEAD_VISIBLE:
                    HitFlagsOverride = 128;
                    break;
                case STATES.DIE:
                    // The object linked by DyingMovieDirectorLink is cast to MovieDirectorVolume
                    // and forced on as the death sequence begins.
                    MovieDirectorVolume movieVol = (MovieDirectorVolume)ConnectObj(dyingMovieDirectorLink);
                    movieVol.ForceOn();
                    
                    PlayAnim((int)ANIMS.DIE, AnimBlend.defaultBlendTime, 0.3f);
                    playDeathSound();
                    // Clearing the current boss here is matched by QuickLoad, which leaves it
                    // unset for a boss in DIE.
                    MidGame.BossCurrent = null;
                    health = 0;
                    dead = true;
                    vel = Vector2.Zero;
                    // bodyTimer restarts so the fade in Update's DIE branch runs from full alpha;
                    // that fade is used only with fadesOnDeath, which PostLoad sets false, so by
                    // default the else branch below runs.
                    bodyTimer.reset();
                    
                    if (fadesOnDeath)
                    {
                        CollOn = false;
                    }
                    else
                    {
                        HitFlagsOverride = 128;
                    }
                    break;
                case STATES.DEAD:
                    Die();
                    break;
                case STATES.STAND_NEW:
                    break;
                case STATES.DIE_FALLING:
                    break;
                case STATES.DEAD_DELETED:
                    break;
                case STATES.DEAD_VISIBLE_NO_COLLISION:
                    break;
            }
        }
    }

    /// <summary>
    /// Ticks only in DIE; every 300 of step it spawns a burst of blood and, when gore is allowed,
    /// bone chunks.
    /// </summary>
    private DelayTimer bloodTimer = new DelayTimer(300.0f);
    /// <summary>
    /// Guards KillAllEnemiesAndSpawners so it runs once, on the first DIE frame at or past dieTime.
    /// </summary>
    private bool killedAllEnemies = false;


    /// <summary>
    /// Past dieTime (3000) in DIE, IsDead reports true and enemies are cleared; past dieTimeFull
    /// (7000) DIE moves to DEAD.
    /// </summary>
    private static float dieTime = 3000.0f;
    private static float dieTimeFull = 7000.0f;
    public static int laserLimb = 24;
    /// <summary>
    /// PostLoad sets maxDistToPlayer to this base plus a random offset drawn with bounds -20 and
    /// 20; beyond that distance CheckAttack sends a boss with sight back to RUN.
    /// </summary>
    protected static float maxDistToPlayerBase = 300.0f;
    protected static int maxDistToPlayerVariant = 20;
    protected static float shotDelay = 1000.0f;
    /// <summary>
    /// PostLoad sets playSpeed to playSpeedBase plus up to playSpeedAdd, from 1.5 to below 1.7; it
    /// speeds up shotTimer and stretches the CheckAttack period (1.6 gives 1600 between checks).
    /// </summary>
    protected float playSpeedAdd = 0.2f;
    protected float playSpeedBase = 1.5f;
    protected float playSpeed = 1.3f;
    protected float playSpeedDef = 1.3f;
    /// <summary>
    /// PostLoad adds a random offset drawn with bounds -15 and 60 to this base, and CollTest
    /// multiplies the result by UniformScale.
    /// </summary>
    public static float footDownTestLenBase = 600.0f;
    /// <summary>
    /// Length of the side probes in CollTest, also multiplied by UniformScale.
    /// </summary>
    public static float forwardTestLen = 200.0f;
    /// <summary>
    /// CheckAttack starts a shot on horizontal distance only beyond this.
    /// </summary>
    static float swipeTestDistanceX = 200.0f;
    /// <summary>
    /// With 0, leaving ground is detected on the first CollTest miss once GroundTimer is positive.
    /// </summary>
    static float realFallTime = 0.0f;
    protected float gunShootFrame = 0.0f;
    protected float maxDistToPlayer = 500.0f;
    public static int footDownTestLenVar = 15;
    float walkPlaySpeed = 0.7f;
    protected float footDownTestLen = 0.0f;
    /// <summary>
    /// Collision flags passed to every LineCollFull probe in CollTest.
    /// </summary>
    protected static int envCollFlagsBio = 16448;
    int envCollFlagsCurrent = envCollFlagsBio;

    protected bool canMelee = false;
    /// <summary>
    /// Counts down by the frame step; CollTest runs when it goes negative and Update rearms it to
    /// collTestTime (50), except in FALLING and JUMP_UP_PAD where it stays negative so CollTest
    /// runs every frame.
    /// </summary>
    float collTestTimer = 0.0f;
    /// <summary>
    /// Frame of the KISS animation at which the kiss projectile fires and the smooch plays.
    /// </summary>
    private static float kissFrame = 10.0f;
    private static float collTestTime = 50;
    /// <summary>
    /// The first check comes 300 after load; later checks are spaced playSpeed times
    /// checkAttackTime.
    /// </summary>
    private float checkAttackTimer = 300.0f;
    private static float checkAttackTime = 1000.0f;
    /// <summary>
    /// PostLoad assigns this and later twice this, so the boss ends at a UniformScale of 1.0, which
    /// every probe length is multiplied by.
    /// </summary>
    public static float biomechScale = 0.5f;
    /// <summary>
    /// Joint indices of the two arm joints that AimGuns rotates together.
    /// </summary>
    static int armJointClose = 23;
    static int armJointFar = 71;
    /// <summary>
    /// Rockets per volley per stage passed; see the SHOOT case of the CurrentState setter.
    /// </summary>
    public int shotsToShoot = 2;
    public int shotsLeft = 0;
    /// <summary>
    /// lastShotVec is the fixed aim used during SHOOT; lastShotVecLerp follows the current aim by
    /// halving the gap on each AimGuns call and sets the arm angles.
    /// </summary>
    protected Vector2 lastShotVec = Vector2.Zero;
    protected Vector2 lastShotVecLerp = Vector2.Zero;

    /// <summary>
    /// nofStages is static, so it is already 3 when these instance arrays are sized even though it
    /// is declared below; stageNums holds the linked ids and stages the volumes PostLoad connects.
    /// </summary>
    Volume[] stages = new Volume[nofStages];
    int[] stageNums = new int[nofStages];
    static int nofStages = 3;
    /// <summary>
    /// Fractions of healthMax at which DamageHit advances a stage; with 2500 the marks are 1875,
    /// 1250 and 625.
    /// </summary>
    static float[] healthThreshes = new float[] { 0.75f, 0.5f, 0.25f };
    int currentStage = 0;
    /// <summary>
    /// Indexed by currentStage when its mark is crossed, in step with healthThreshes.
    /// </summary>
    static string[] hurtSounds = new string[] { "ShemechHelpPolice",
                                    "ShemechYouFiendYou",
                                    "ShemechMasher"};

    /// <summary>
    /// Spread, in world units, of the random rocket destination height around the target.
    /// </summary>
    public static int missileDropRange = 100;
    /// <summary>
    /// Counts SHOOT choices since the last KISS; at 3 the next choice is forced to KISS.
    /// </summary>
    int shotsInARow = 0;

    GameObj triggerVol = null;

    protected int triggerLink = -1;

    Volume movieTargetVol = null;
    protected int movieTargetLink = -1;
    int dyingMovieDirectorLink = -1;
    static int kissLimb = 513;
    /// <summary>
    /// Cleared when a run without sight hits a wall, which keeps CheckAttack from sending the boss
    /// back to RUN until sight returns.
    /// </summary>
    bool active = true;
    /// <summary>
    /// A landing shakes the camera only when GroundTimer is above this.
    /// </summary>
    protected static float shakeTime = 100.0f;

    /// <summary>
    /// Each stage property stores an object id; PostLoad connects only ids above zero, so an unset
    /// link leaves that stage null and DamageHit skips triggering it.
    /// </summary>
    [LevEditGameObjLink]
    public int Stage1Vol
    {
        get { return stageNums[0]; }
        set { stageNums[0] = value; }
    }

    [LevEditGameObjLink]
    public int Stage2Vol
    {
        get { return stageNums[1]; }
        set { stageNums[1] = value; }
    }

    [LevEditGameObjLink]
    public int Stage3Vol
    {
        get { return stageNums[2]; }
        set { stageNums[2] = value; }
    }

    [LevEditGameObjLink]
    public int TriggerLink
    {
        get { return triggerLink; }
        set { triggerLink = value; }
    }

    [LevEditGameObjLink]
    public int MovieTargetLink
    {
        get { return movieTargetLink; }
        set { movieTargetLink = value; }
    }

    [LevEditGameObjLink]
    public int DyingMovieDirectorLink
    {
        get { return dyingMovieDirectorLink; }
        set { dyingMovieDirectorLink = value; }
    }

    /// <summary>
    /// Sets the health pool (2500) and the shoot frame before PostLoad, which sizes the knockback
    /// tracker from healthMax.
    /// </summary>
    public override void Initialize(Level newLevel,Vector2 startPos,string objName)
    {
        base.Initialize(newLevel,startPos,objName);
        gameplayName = "monsters\\shemech";
        healthMax = 2500;
        health = healthMax;
        gunShootFrame = 4.0f;
    }

    /// <summary>
    /// Speeds and timers are randomized first, then the projectile pools are built, the trigger and
    /// movie links are resolved and the starting state chosen, and the stage volumes are connected
    /// last.
    /// </summary>
    public override void PostLoad()
    {
        base.PostLoad();
        UniformScale = biomechScale;
        health = healthMax;
        playSpeed = playSpeedBase + (float)level.Rand.NextDouble() * playSpeedAdd;
        ClearGround();

        CollOn = true;
        walkSpeed = 0.2f;
        walkSpeedBase = 0.25f;
        walkSpeedAdd = 0.01f;
        // Replaces the 0.2 above with a value from 0.25 to just under 0.26.
        walkSpeed = walkSpeedAdd * (float)level.Rand.NextDouble() + walkSpeedBase;

        shotTimer = new DelayTimer(shotDelay);
        maxDistToPlayer = maxDistToPlayerBase + LevelAccess.Rand.Next(-maxDistToPlayerVariant,maxDistToPlayerVariant);
        footDownTestLen = footDownTestLenBase + LevelAccess.Rand.Next(-footDownTestLenVar,footDownTestLenVar*4);
        fadesOnDeath = false;

        // Built from half and a third of healthMax, 1250 and about 833 for 2500; DamageHit feeds
        // it each surviving hit to decide knockback.
        knockbackTracker = new DamageTimeTracker(healthMax / 2.0f, healthMax / 3.0f);

        ShemechKiss.SpawnObjList(this,layer);
        ShemechRocket.SpawnObjList(this,layer);
        UniformScale = biomechScale*2.0f;

        shootAnimSpeed = 4.0f * playSpeedBase;


        objToAttack = GetHero();

        triggerVol = ConnectObj(triggerLink);
        movieTargetVol = ConnectVolume(movieTargetLink);
        // With a trigger link the boss waits in TRIGGER_WAIT; without one it enters INIT, which
        // Update turns into STAND on the next frame.
        if (triggerVol != null)
        {
            CurrentState = STATES.TRIGGER_WAIT;
        }
        else
        {
            CurrentState = STATES.INIT;
        }

        for (int stageIndex = 0; stageIndex < stages.Length; stageIndex++)
        {
            if (stageNums[stageIndex] > 0)
            {
                stages[stageIndex] = ConnectVolume(stageNums[stageIndex]);
            }
        }
    }

    /// <summary>
    /// Precedence groups this as (DIE and stateTime past dieTime) or DEAD_VISIBLE, so the boss
    /// counts as dead only after 3000 in DIE and not in DEAD.
    /// </summary>
    public override bool IsDead()
    {
        if (CurrentState == STATES.DIE && stateTime > dieTime || CurrentState == STATES.DEAD_VISIBLE) return true;
        else return false;
    }

    /// <summary>
    /// Readies a pooled instance for reuse: attaches it to the list, resets flags, alpha, health
    /// and collision, enters STAND, and places it at newPos with zero velocity before targeting the
    /// hero.
    /// </summary>
    public virtual void SpawnInGameplay(ManyList newManyList,Vector2 newPos,Vector2 startVel,int newThreadIndex)
    {
        manyList = newManyList;
        
        Reset();
        HitFlagsOverride = 0;
        Alpha = 1.0f;
        CurrentState = STATES.STAND;
        Pos = newPos;
        oldPos = Pos;
        vel = Vector2.Zero;
        health = healthMax;
        dead = false;
        Angle = 0.0f;
        CollOn = true;
        RefreshSkel(newThreadIndex);


        objToAttack = GetHero();
    }


    /// <summary>
    /// Runs up to three line probes from the previous position: one vertical along the sign of
    /// vel.Y for landing or leaving ground, one backward while FALLING, and one forward along the
    /// motion for walls. On a hit the boss is moved so the probe end lies one unit past the
    /// surface, which keeps the next probe touching it.
    /// </summary>
    protected void CollTest()
    {
        CollSharedInfo collShared = CollSharedInfo.collShared[updateThreadIndex];
        Vector2 downPos = oldPos;
        int downDir = (vel.Y > 0.0f ? 1 : -1);

        // downDir is -1 when vel.Y is zero or negative, and landing below only counts for that
        // direction.
        Vector2 downEnd = Pos + downDir * footDownTestLen * UniformScale * Vector2.UnitY;
        collShared.generalCollHit.Reset();
        debugDraw.DrawLine(downPos, downEnd, Vector3.UnitZ);

        if (level.LineCollFull(this, envCollFlagsCurrent, downPos, downEnd, collShared.generalCollHit))
        {
            // A jump pad hit ends the whole test, side probes included.
            if(checkForJumpPad(collShared) == true)
                return;
            // Precedence reads this as a solid node, or a one-sided passthrough node when the
            // probe did not start inside it and vel.Y is zero or negative, so rising through a
            // one-sided floor is not stopped.
            if (collShared.generalCollHit.collNode != null 
                && ((collShared.generalCollHit.collNode.HitFlags & CollNode.SOLID) != 0 
                || (collShared.generalCollHit.collNode.HitFlags & CollNode.ONE_SIDED_PASSTHROUGH) != 0
                && collShared.generalCollHit.startInside == false && vel.Y <= 0.0f))
            {
                collTestTimer = 0.0f;
                Vector2 diff = (collShared.generalCollHit.pos - downEnd);

                if (collShared.generalCollHit.startInside)
                {
                    // Starting inside the surface puts the boss back at its previous position
                    // instead of snapping.
                    Pos = oldPos;
                }
                else
                {
                    // With UniformScale 1 and footDownTestLen 600, Pos.Y 590 gives downEnd -10; a
                    // floor at 0 gives diff 10, so Pos.Y becomes 599 and the next probe again
                    // reaches one unit under the floor.
                    Pos = pos + diff - Vector2.UnitY;
                }
                vel.Y = 0.0f;
                // Landing runs only on the first contact after being airborne and only when
                // probing down; a ceiling hit just zeroes vel.Y.
                if (groundInfo.OnGround == false)
                {
                    if (downDir < 0)
                    {
                        if (IsDead())
                        {
                        }
                        else
                        {
                            CurrentState = STATES.FALL_RECOVER;
                            if (groundInfo.GroundTimer > shakeTime)
                            {
                                MidGameAccess.CamShakeAndControllerVibration(LevelAccess.Rand,7.0f,10.0f,500.0f,10.0f,10.0f,1000.0f);
                            }
                        }
                        NewGround(collShared.generalCollHit.HitObj,
                                        collShared.generalCollHit.pos,
                                        collShared.generalCollHit.normal,
                                        true,
                                        collShared.generalCollHit.collNode.HitFlags);
                    }
                }
            }
        }
        else
        {
            // No floor below: once on ground and GroundTimer is past realFallTime, ground is
            // cleared and the boss falls unless dead, and the state test avoids restarting the
            // fall animation.
            if (groundInfo.GroundTimer > realFallTime && groundInfo.OnGround)
            {
                ClearGround();
                if (IsDead() == false)
                {
                    if (CurrentState != STATES.FALLING)
                    {
                        CurrentState = STATES.FALLING;
                    }
                }
            }
        }
        downPos = oldPos;
        int hitDir = (vel.X > 0.0f ? 1 : -1);
        // A boss with no horizontal speed probes in its facing direction.
        if (vel.X == 0.0f)
        {
            hitDir = facingDirX;
        }
        if (CurrentState == STATES.FALLING)
        {
            Vector2 hitDownEnd = downPos - forwardTestLen * hitDir * UniformScale * Vector2.UnitX;
            collShared.generalCollHit.Reset();
            debugDraw.DrawLine(downPos, hitDownEnd, Vector3.UnitZ);

            if (level.LineCollFull(this, envCollFlagsCurrent, downPos, hitDownEnd, collShared.generalCollHit))
            {
                if (collShared.generalCollHit.startInside == false && collShared.generalCollHit.collNode != null && (collShared.generalCollHit.collNode.HitFlags & CollNode.SOLID) != 0)
                {
                    collTestTimer = 0.0f;
                    Vector2 diff = (collShared.generalCollHit.pos - hitDownEnd);
                    Pos = pos + diff - Vector2.UnitX;
                    if (vel.X > 0.0f && facingDirX > 0 || vel.X < 0.0f && facingDirX < 0)
                    {
                        vel.X = 0.0f;
                        if (CurrentState == STATES.RUN)
                        {
                            CalcWalkSpeed();
                        }
                    }
                }
            }
        }

        // This probe runs from the old position to forwardTestLen past the new one along hitDir,
        // so a wall crossed during this frame's move is still caught.
        Vector2 hitEnd = Pos + forwardTestLen * hitDir * UniformScale * Vector2.UnitX;
        collShared.generalCollHit.Reset();
        debugDraw.DrawLine(downPos, hitEnd, Vector3.UnitZ);

        if (level.LineCollFull(this, envCollFlagsCurrent, downPos, hitEnd, collShared.generalCollHit))
        {
            if (collShared.generalCollHit.startInside == false && collShared.generalCollHit.collNode != null && (collShared.generalCollHit.collNode.HitFlags & CollNode.SOLID) != 0)
            {
                collTestTimer = 0.0f;
                Vector2 diff = (collShared.generalCollHit.pos - hitEnd);
                Pos = pos + diff - Vector2.UnitX;
                // Velocity stops only when moving the way the boss faces; a running boss then
                // turns round and stands, and marks itself inactive when it has no sight.
                if (vel.X > 0.0f && facingDirX > 0 || vel.X < 0.0f && facingDirX < 0)
                {
                    vel.X = 0.0f;
                    if (CurrentState == STATES.RUN)
                    {
                        if (hasSight == false)
                        {
                            active = false;
                        }
                        FacingDirX = -FacingDirX;
                        CurrentState = STATES.STAND;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Called from STAND and RUN. Each time the timer expires it refreshes sight, turns toward the
    /// target and, in STAND or RUN, may start SHOOT or KISS; on frames between checks it may switch
    /// to RUN instead, so both decisions never happen on the same frame.
    /// </summary>
    private void CheckAttack(FrameTime frameTime)
    {
        checkAttackTimer -= frameTime.GetStep();
        if (objToAttack == null || objToAttack.IsDead())
            return;
        if (checkAttackTimer <= 0.0f)
        {
            checkAttackTimer = playSpeed * checkAttackTime;
            if (objToAttack.IsDead() == false)
            {
                // attackAwareTimer holds sight without a clear line; the sight sound plays only on
                // the change from no sight to sight.
                if (attackAwareTimer.GreaterThanZero() || LineOfSight(objToAttack.Pos))
                {
                    if (hasSight == false)
                    {
                        playSightSound();
                    }
                    hasSight = true;
                    active = true;
                }
                else
                {
                    hasSight = false;
                }
                float distX = Math.Abs(objToAttack.Pos.X - Pos.X);
                float distY = Math.Abs(objToAttack.Pos.Y - Pos.Y);
                if (objToAttack.Pos.X < pos.X && facingDirX > 0)
                {
                    FacingDirX = -1;
                }
                else if (objToAttack.Pos.X > pos.X && facingDirX < 0)
                {
                    FacingDirX = 1;
                }
                // start shooting
                if (CurrentState == STATES.RUN || CurrentState == STATES.STAND)
                {
                    // Grouped as (far horizontally and shotTimer ready) or more than 50 apart
                    // vertically, so a vertical gap starts an attack even while shotTimer is not
                    // ready.
                    if (distX > swipeTestDistanceX && shotTimer.isReady() ||
                        distY > 50.0f)
                    {
                        if (objToAttack == null)
                            return;
                        Vector2 dist = objToAttack.Pos - Pos;
                        // Without sight nothing starts, but the method still returns and skips the
                        // RUN decision for this frame.
                        if (hasSight)
                        {
                            shotTimer.reset();
                            // Nine times in ten, while fewer than three SHOOTs have been chosen in
                            // a row, the boss shoots; otherwise the count resets and it kisses, so
                            // at most three SHOOTs precede each KISS.
                            if (MidGame.Rand.Next(10) < 9 && shotsInARow < 3)
                            {
                                CurrentState = STATES.SHOOT;
                                shotsInARow++;
                            }
                            else
                            {
                                shotsInARow = 0;
                                CurrentState = STATES.KISS;
                            }
                        }
                        return;
                    }
                }
            }


        }
        else if (CurrentState != STATES.RUN && (hasSight == false && active == true || hasSight == true && (Pos-objToAttack.Pos).Length() > maxDistToPlayer))
        {
            // RUN is chosen when the boss has no sight but is still active, or has sight but is
            // farther than maxDistToPlayer; the state test keeps the setter from restarting the
            // run animation.
            CurrentState = STATES.RUN;
        }

        if (CurrentState == STATES.RUN)
        {
            CalcWalkSpeed();
        }
    }

    /// <summary>
    /// Order per frame: base update, the trigger check during movies, timers, gravity and movement,
    /// collision probes, the state branch, and GatherCollExtents last.
    /// </summary>
    public override void Update(FrameTime frameTime,int newThreadIndex)
    {
        base.Update(frameTime, newThreadIndex);
        
        // TRIGGER_WAIT is only left while a movie plays: once the trigger volume is active the
        // boss targets and faces the hero, becomes the current boss and starts running.
        if (MidGame.MoviePlaying || MidGame.NonHeroMoviePlaying)
        {
            if (CurrentState == STATES.TRIGGER_WAIT)
            {
                if (triggerVol.isActive())
                {
                    objToAttack = GetHero();
                    if (GetHero().Pos.X < pos.X)
                    {
                        FacingDirX =-1;
                    }
                    MidGame.BossCurrent = this;
                    CurrentState = STATES.RUN;
                    PlaySound("ShemechHelloBigBoy");
                }
            }
        }

        float step = frameTime.GetStep();
        collTestTimer -= step;
        // Scaling by playSpeed shortens the 1000 delay; at 1.6 it is ready after 625 of frame
        // step.
        shotTimer.update(frameTime.GetStep()*playSpeed);
        // Gravity here and the collision probes below are skipped while taunting or waiting for
        // the trigger.
        if (CurrentState != STATES.TAUNT_INTRO && CurrentState != STATES.TRIGGER_WAIT)
        {
            if (CurrentState == STATES.JUMP_UP_PAD)
            {
                vel += (frameTime.GetStep() * jumpPadGravityVec);
            }
            else
            {
                vel += (frameTime.GetStep() * gravityVec);
            }
            // The clamp keeps vel.Y from going below maxFallSpeedY, capping the fall speed.
            if (vel.Y < maxFallSpeedY)
            {
                vel.Y = maxFallSpeedY;
            }
        }
        // oldPos keeps the pre-move position that CollTest probes from.
        oldPos = Pos;
        Pos = pos + (vel * frameTime.GetStep());
        if (CurrentState != STATES.TAUNT_INTRO && CurrentState != STATES.TRIGGER_WAIT)
        {
            if (collTestTimer < 0)
            {
                if (CurrentState != STATES.FALLING && CurrentState != STATES.JUMP_UP_PAD)
                {
                    collTestTimer = collTestTime;
                }
                CollTest();
            }
        }

        // Both timers advance after the state switch logic above may have reset stateTime, so a
        // freshly entered state starts counting from this frame's step.
        stateTime += step;
        groundInfo.GroundTimer += step;
        switch (CurrentState)
        {
            case STATES.INIT:
                CurrentState = STATES.STAND;
                break;
            case STATES.STAND:
                AimGuns(false);
                CheckAttack(frameTime);
                break;
            case STATES.FALL_RECOVER:
                if (AnimDone())
                {
                    CurrentState = STATES.STAND;
                }
                break;
            case STATES.RUN:
                AimGuns(false);
                CalcWalkSpeedX();
                // Footstep shake and sound on frames 15 and 29 of the run animation.
                if (JustPastFrame(15) || JustPastFrame(29))
                {
                    MidGameAccess.CamShakeAndControllerVibration(LevelAccess.Rand,1.0f,4.0f,400.0f,10.0f,10.0f,1000.0f);
                    playWalkSound();
                }
                // During a movie the boss walks without attacking until it is inside the movie
                // target volume, then taunts.
                if (MidGame.MoviePlaying || MidGame.NonHeroMoviePlaying)
                {
                    if (movieTargetVol != null && ObjInVolume(movieTargetVol,this) == true)
                    {
                        CurrentState = STATES.TAUNT_INTRO;
                    }
                }
                else
                {
                    CheckAttack(frameTime);
                }
                break;
            // Holds the kiss animation and then a standing pose for as long as the movie plays,
            // and returns to STAND once it ends.
            case STATES.TAUNT_INTRO:
                if (JustPastFrame(8.0f) && CurrentAnimIndex() == (int)ANIMS.KISS)
                {
                    PlaySound("ShemechSmooch");
                }
                if (MidGame.MoviePlaying || MidGame.NonHeroMoviePlaying)
                {
                    if (AnimDone())
                    {
                        vel = Vector2.Zero;
                        // PlayAnim is called directly so the state stays TAUNT_INTRO; going
                        // through the setter would reset stateTime.
                        PlayAnim((int)ANIMS.STAND, AnimBlend.defaultBlendTime, playSpeedDef);
                    }
                }
                else
                {
                    CurrentState = STATES.STAND;
                }
                break;
            case STATES.KISS:
                if (JustPastFrame(kissFrame))
                {
                    PlaySound("ShemechSmooch");
                    fireKiss(newThreadIndex);
                }
                if (AnimDone())
                {
                    CurrentState = STATES.STAND;
                }
                break;
            case STATES.KNOCK_BACK:
                if (AnimDone())
                {
                    CurrentState = STATES.STAND;
                }
                break;
            // Horizontal velocity follows jumpPadVel.X under jump pad gravity until
            // jumpPadLaunchTime, then the boss falls under normal gravity.
            case STATES.JUMP_UP_PAD:
                vel.X = jumpPadVel.X;
                if (stateTime > jumpPadLaunchTime)
                {
                    CurrentState = STATES.FALLING;
                }
                break;
            case STATES.SHOOT:
                AimGuns(true);
                shootState(newThreadIndex);
                break;
            // Death timeline in stateTime: frame 20 of the animation shakes, deactivates every
            // stage volume and plays a line; blood bursts every 300; at dieTime enemies and
            // spawners are cleared once; past dieTimeFull the state becomes DEAD. When the
            // animation ends, the boss goes to DEAD_VISIBLE or fades, and none of these steps run
            // after DIE is left.
            case STATES.DIE:
                if (JustPastFrame(20))
                {
                    MidGameAccess.CamShakeAndControllerVibration(LevelAccess.Rand, 4.0f, 8.0f, 800.0f, 10.0f, 10.0f, 1000.0f);
                    for (int stageIndex = 0; stageIndex < stages.Length; stageIndex++)
                    {
                        if (stages[stageIndex] != null)
                        {
                            stages[stageIndex].deactivate();
                        }
                    }
                    PlaySound("ShemechWhyDoesLove");
                }
                bloodTimer.update(step);
                if (bloodTimer.isReady())
                {
                    // The shake and death sound come with the blood only until IsDead turns true
                    // at 3000.
                    if (IsDead() == false)
                    {
                        MidGameAccess.CamShakeAndControllerVibration(MidGame.Rand, 0.5f, 10.0f, 300.0f, 5.0f, 5.0f, 300.0f);
                        playDeathSound();
                    }
                    bloodTimer.reset();
                    BloodHit.LaunchGroupSpread(2, MidGameAccess, FxSparkLists.thisObj, Pos, 6.0f, Vector2.UnitY, new Vector2(4.0f), 0);
                    BloodSpew.LaunchGroupSpread(3, MidGameAccess, FxSparkLists.thisObj, Pos, 6.0f, Vector2.UnitY, new Vector2(4.0f), 1.0f, 0);
                    if (MidGame.allowGoreChunks)
                    {
                        BoneChunks.LaunchGroupSpread(2, this, MidGameAccess, FxSparkLists.thisObj, Pos, 3.0f, Vector2.UnitY, new Vector2(1.0f), 1.0f, 1.0f, 6, 0.5f, Color.Red);
                        BoneChunks.LaunchGroupSpread(2, this, MidGameAccess, FxSparkLists.thisObj, Pos, 3.0f, Vector2.UnitY, new Vector2(2.0f), 1.0f, 0.9f, 7, 0.3f, Color.Red);
                    }
                }
                if (stateTime >= dieTime && killedAllEnemies == false)
                {
                    KillAllEnemiesAndSpawners(newThreadIndex);
                    killedAllEnemies = true;
                     
                }
                if (stateTime > dieTimeFull)
                {
                    CurrentState = STATES.DEAD;
                }
                

                if (AnimDone())
                {
                    if (fadesOnDeath)
                    {
                        bodyTimer.update(frameTime.GetStep());
                        Alpha = 1.0f - bodyTimer.percentDone();
                        if (bodyTimer.isReady())
                        {
                            CurrentState = STATES.DEAD;
                        }
                    }
                    else
                    {
                        CurrentState = STATES.DEAD_VISIBLE;
                    }
                }
                break;
        }
        GatherCollExtents(newThreadIndex);
    }

    /// <summary>
    /// Rotates both arm joints toward the aim. The lerp halves the gap each call: from (1,0) toward
    /// (0,1) it gives (0.5,0.5), then (0.25,0.75). Angles are written only when the target is on
    /// the facing side, and facing left mirrors the angle as Pi minus the vector angle.
    /// </summary>
    protected void AimGuns(bool useLastShot)
    {
        if (objToAttack == null)
        {
            return;
        }
        Joint myJointClose = GetJoint(armJointClose);
        Joint myJointFar = GetJoint(armJointFar);
        // diffVec always measures to the real target, even when useLastShot aims along
        // lastShotVec, so the side test follows the target's position.
        Vector2 diffVec = objToAttack.Pos - ((AnimNode)myJointClose).DrawPos;
        Vector2 aimVec;
        if (useLastShot)
        {
            aimVec = lastShotVec;
        }
        else
        {
            aimVec = diffVec;
        }
        
        
        lastShotVecLerp = Vector2.Lerp(lastShotVecLerp, aimVec, 0.5f);

        if (diffVec.X > 0.0f && facingDirX > 0)
        {
            
            myJointClose.drawInfo.angle = MathHelp.VectorToAng(lastShotVecLerp);
            ReprocessJoint(myJointClose, updateThreadIndex);
            // The far arm copies the close arm's angle, and each joint is reprocessed after its
            // angle is set.
            myJointFar.drawInfo.angle = myJointClose.drawInfo.angle;
            ReprocessJoint(myJointFar, updateThreadIndex);

        }
        else if (diffVec.X < 0.0f && facingDirX < 0)
        {
            myJointClose.drawInfo.angle = -MathHelp.VectorToAng(lastShotVecLerp)+MathHelper.Pi;
            ReprocessJoint(myJointClose, updateThreadIndex);
            myJointFar.drawInfo.angle = myJointClose.drawInfo.angle;
            ReprocessJoint(myJointFar, updateThreadIndex);
        }
        
    }

    public override void playWalkSound()
    {
        base.playWalkSound();
        PlaySound("BiomechBigWalk");
    }

    public override void playDeathSound()
    {
        base.playDeathSound();
        PlaySound("BiomechBigDeath");
    }

    public override void playSightSound()
    {
        base.playSightSound();
        PlaySound("BiomechBigSight");
    }

    public override void playWoundSound()
    {
        base.playWoundSound();
    }

    public override void playFireSound()
    {
        base.playFireSound();
        PlaySound("BiomechBigFire");
    }

    /// <summary>
    /// Fires a rocket as the animation passes gunShootFrame and, when the animation ends, replays
    /// it while shotsLeft is positive or returns to STAND.
    /// </summary>
    protected virtual void shootState(int newThreadIndex)
    {
        if (JustPastFrame(gunShootFrame))
        {
            fireMissile(newThreadIndex);
            playFireSound();
        }
        if (AnimDone())
        {
            if (shotsLeft > 0)
            {
                PlayAnim((int)ANIMS.SHOOT, AnimBlend.defaultBlendTime, shootAnimSpeed);
            }
            else
            {
                CurrentState = STATES.STAND;
            }
        }
    }

    /// <summary>
    /// Returns true when the hit was taken, including hits on an already dead boss, and false for
    /// non-positive amounts or while invincible. base.DamageHit runs first, then health drops by
    /// DamageMod of the amount except in video capture mode.
    /// </summary>
    public override bool DamageHit(DamageInfo damage)
    {
        if (damage.amount <= 0)
            return false;
        // deathNormal points from the hit collider's position, or the boss's own when there is
        // none, to the hit point, and is used only for the death effects.
        Vector2 deathNormal = Vector2.UnitY;
        if (damage.hitColl != null)
        {
            deathNormal = (damage.hitPos - damage.hitColl.Pos);
        }
        else
        {
            deathNormal = (damage.hitPos - Pos);
        }
        deathNormal.Normalize();
        if (!invincible)
        {
            base.DamageHit(damage);

            if (MidGame.videoCaptureModeOn)
            {
            }
            else
            {
                float oldHealth = health;
                health -= DamageMod(damage.amount);
                // The stage advances at most once per hit and only when health falls below its
                // threshold from at or above it (a hit may end exactly on a mark), so each stage
                // fires once; once past the last one, currentStage stays at 3 and no index goes
                // out of range.
                if (currentStage < healthThreshes.Length)
                {
                    // At stage 0 the mark is 1875, so a hit taking health from 1900 to 1800 plays
                    // the first hurt line, triggers the first stage volume if linked, and moves to
                    // stage 1 with its mark at 1250.
                    float healthTest = healthThreshes[currentStage] * healthMax;
                    if (health < healthTest && oldHealth >= healthTest)
                    {
                        PlaySound(hurtSounds[currentStage]);
                        if (stages[currentStage] != null)
                        {
                            stages[currentStage].TriggerOn(0);
                        }
                        currentStage++;

                    }
                }
            }

            // Death is entered once; dead is then set, so later hits take the early return below.
            if (health <= 0 && !dead)
            {
                StandardDamageEffects(this, damage.hitPos, deathNormal, 1.0f);
                health = 0.0f;
                CurrentState = STATES.DIE;
                return true;
            }
            else
            {
                if (dead)
                {
                    return true;
                }

                // A surviving hit retargets the damager and adds to the knockback tracker;
                // knockback starts only on the ground and not while already in KNOCK_BACK.
                SetObjToAttack(damage.damager);
                knockbackTracker.addDamage(damage.amount);
                if (knockbackTracker.isReady() && CurrentState != STATES.KNOCK_BACK && groundInfo.OnGround)
                {
                    CurrentState = STATES.KNOCK_BACK;
                }
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Takes a rocket from the ShemechRocket pool, fires it from the laser joint toward the target,
    /// and gives it a destination height and target position; when the pool yields nothing, no shot
    /// is counted.
    /// </summary>
    public void fireMissile(int newThreadIndex)
    {
        if (objToAttack == null)
            return;
        ManyList mList = ShemechRocket.ObjListAccess;
        ShemechRocket mk = null;

        mk = (ShemechRocket)mList.GetNew();
        if (mk != null)
        {
            mk.Maker = this;
            mk.UpdateDead = false;
            Vector3 colorScaleVec = Vector3.One;
            Joint launchPos = GetJoint(laserLimb);



            Vector2 firePos = ((AnimNode)launchPos).DrawPos;
            Vector2 force = Vector2.UnitX*facingDirX;

            // aim
            force = objToAttack.Pos - firePos;
            mk.Fire(mList, firePos, facingDirX, 1, force,newThreadIndex);
            // Picks a height within about missileDropRange of the target; above the muzzle it is
            // moved below the muzzle, and below the last ground it is moved above ground, the
            // ground clamp winning. Target Y 50 and a roll of 30 give 120, which stands with the
            // muzzle above and ground below.
            float targetHeight = objToAttack.Pos.Y-MidGame.Rand.Next(missileDropRange*2)+missileDropRange;
            if (targetHeight > firePos.Y)
            {
                targetHeight = firePos.Y - MidGame.Rand.Next(missileDropRange);
            }
            if (targetHeight < groundInfo.lastGroundPos.Y)
            {
                targetHeight = groundInfo.lastGroundPos.Y + MidGame.Rand.Next(missileDropRange);
            }
            mk.DestinationHeight = targetHeight;
            mk.TargetPos = objToAttack.Pos;
            shotsLeft--;
        }
    }

    /// <summary>
    /// Same pooled fire as fireMissile but from the kiss joint, with no destination height and no
    /// shot count.
    /// </summary>
    public void fireKiss(int newThreadIndex)
    {
        if (objToAttack == null)
            return;
        ManyList mList = ShemechKiss.ObjListAccess;
        ShemechKiss mk = null;

        mk = (ShemechKiss)mList.GetNew();
        if (mk != null)
        {
            mk.Maker = this;
            mk.UpdateDead = false;
            Vector3 colorScaleVec = Vector3.One;
            Joint launchPos = GetJoint(kissLimb);



            Vector2 firePos = ((AnimNode)launchPos).DrawPos;
            Vector2 force = Vector2.UnitX * facingDirX;

            // aim
            force = objToAttack.Pos - firePos;

            mk.Fire(mList, firePos, facingDirX, 1, force,newThreadIndex);

        }
    }
    /// <summary>
    /// Clears the static kiss and rocket pools along with the level.
    /// </summary>
    public override void LevelDestroy()
    {
        base.LevelDestroy();
        LevelDestroyStatic();
    }
    public static void LevelDestroyStatic()
    {
        ShemechKiss.LevelDestroyStatic();
        ShemechRocket.LevelDestroyStatic();
    }
    public static ManyList ObjListAccess
    {
        get { return objList; }
    }
    /// <summary>
    /// Builds the shared pool only while objList is null: pre-makes preMakeObjList (20)
    /// BiomechSmall objects, then kills them all so they start free for GetNew.
    /// </summary>
    public static void SpawnObjList(GameObj obj,GameLayer useLayer)
    {
        if (objList == null)
        {
            int i;
            objList = new ManyList();
            for (i = 0; i < preMakeObjList; i++)
            {
                SpawnObjForList(objList, obj, useLayer);
            }
            objList.DieAll();
        }
    }
    /// <summary>
    /// Reuses a free object when objList.GetNew returns one, otherwise spawns a BiomechSmall in the
    /// given layer and adds it; either way its maker is set to obj.
    /// </summary>
    static void SpawnObjForList(ManyList newManyList,GameObj obj,GameLayer useLayer)
    {
        BiomechSmall shot;
        shot = (BiomechSmall)objList.GetNew();
        if (shot == null)
        {
            shot = (BiomechSmall)GameObj.SpawnObj("GameClasses.BiomechSmall", obj, obj, obj.Pos, 0.0f, obj.Scale, 1, 1, obj.LevelAccess, useLayer, GameObj.AddStyle.IN_SPECIFIC_LAYER);
            shot.ManyNode = objList.AddNewObj(shot);
            shot.ManyListAccess = newManyList;
            obj.ASSERT(obj.DepthFull == 0.0f, "DepthFull is not zero for this shot--probably an object in the wrong layer.");
        }
        shot.Maker = obj;
    }

    /// <summary>
    /// Kills and drops the pool so the next SpawnObjList rebuilds it, then clears the projectile
    /// pools too.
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

    static ManyList objList = null;
    static int preMakeObjList = 20;

    /// <summary>
    /// currentStage is written after the base data, and QuickLoad must read it back at the same
    /// point.
    /// </summary>
    public override void QuickSave(System.IO.BinaryWriter fs)
    {
        base.QuickSave(fs);
        AnimNode.AddTextLine(fs, currentStage.ToString());
    }

    public override void QuickLoad(System.IO.BinaryReader sr)
    {
        base.QuickLoad(sr);
        // Read right after the base data, matching QuickSave, so the stage and with it the volley
        // size carry over a reload.
        currentStage = AnimNode.ReadIntInternational(sr);
        // Restoring the current boss only when the fight has started and the boss is still alive
        // mirrors how the trigger and death paths set and clear it. IsDead is false early in DIE
        // and in DEAD, so those states are tested too.
        if (CurrentState != STATES.TRIGGER_WAIT && IsDead() == false && CurrentState != STATES.DIE && CurrentState != STATES.DEAD)
        {
            MidGame.BossCurrent = this;
        }
    }
}
