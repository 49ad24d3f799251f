/*
 * Runs an enemy as a state machine layered on Enemy: it walks, charges along the ground or through
 * the air, flies, and fires ScarabFlame projectiles from a skeleton joint. Update applies gravity,
 * moves by vel, runs the throttled CollTest probes, then runs per-state logic in its switch. State
 * changes go through the CurrentState setter, which first runs exit actions for the old state and
 * then sets animation, velocity and sound for the new one. DamageHit lowers health, activates
 * linked helper objects at health thresholds and forces knockback or death. A static ManyList pool
 * and a static draw-node reference let SpawnInGameplay reuse instances, so some Scarab's PostLoad
 * must run before a pooled spawn.
 */
using System;
using Microsoft.Xna.Framework;

using System.IO;
using Microsoft.Xna.Framework.Graphics;

[LevEditClass]
public class Scarab : Enemy
{
    /// <summary>
    /// PostLoad gives each Scarab its own animation rate, playSpeedBase + rand * playSpeedAdd,
    /// which lies between 1.5 and just under 1.7. That playSpeed drives the run, charge and
    /// knockback animations and the CheckAttack interval. playSpeedDef stays fixed for idle, flying
    /// and intro animations.
    /// </summary>
    protected float playSpeedAdd = 0.2f;
    protected float playSpeedBase = 1.5f;
    protected float playSpeed = 1.3f;
    protected float playSpeedDef = 1.3f;
    /// <summary>
    /// Shared by every Scarab. The first PostLoad builds it, SpawnInGameplay copies collision nodes
    /// from it into pooled instances, and LevelDestroy nulls it so the next level builds a fresh
    /// one.
    /// </summary>
    static ObjScene staticDrawNodeReference = null;
    /// <summary>
    /// Controls both when a charge may start and how long it lasts. STAND only enters CHARGE_REV
    /// when this timer is ready, entering CHARGE resets it, and its percentDone passing 0.9
    /// switches the charge from accelerating to braking.
    /// </summary>
    protected DelayTimer chargeTime = new DelayTimer(3000);
    /// <summary>
    /// STAND makes one attack decision each time this timer is ready, then resets it, so a standing
    /// Scarab re-evaluates every 500 step units.
    /// </summary>
    protected DelayTimer standTime = new DelayTimer(500);
    /// <summary>
    /// facePlayerTimer and betweenFlames are advanced each frame in Update only while the Scarab is
    /// alive.
    /// </summary>
    protected DelayTimer facePlayerTimer = new DelayTimer(1000);
    /// <summary>
    /// spewFire spawns a flame only when this is ready and resets it right after, so a shooting
    /// animation emits at most one flame per 100 step units.
    /// </summary>
    protected DelayTimer betweenFlames = new DelayTimer(100);
    /// <summary>
    /// Charge limits in velocity per step unit. chargeAccel of 0.001 reaches maxChargeVel 0.4 after
    /// about 400 units. maxChargeVel is also the horizontal speed of FLYBY_SPECIAL, and
    /// maxChargeVelY caps vertical steering in a flying charge.
    /// </summary>
    protected float maxChargeVel = 0.4f;
    protected float maxChargeVelY = 0.2f;
    protected float chargeAccel = 0.001f;
    protected float chargeDecel = 0.001f;
    /// <summary>
    /// These are static, so every Scarab shares them. shootPlaySpeed is the rate of the shooting
    /// animations, and recoverPlaySpeed is the rate of the charge-end animations.
    /// </summary>
    static float shootPlaySpeed = 0.35f;
    static float recoverPlaySpeed = 0.85f;
    /// <summary>
    /// In a flying charge the Scarab steers vertically towards the height where the hero is this
    /// many units above it.
    /// </summary>
    static float yChargeSize = 100.0f;
    protected int shotsFired = 0;
    protected Vector2 aimPos = Vector2.Zero;
    /// <summary>
    /// Chooses between the grounded and the airborne variant of most states. While it is set,
    /// Update applies no gravity, and CollTest skips its vertical probe except during FLY_INTRO.
    /// </summary>
    protected bool flying = false;
    protected bool flyBySpecial = false;
    /// <summary>
    /// PostLoad resolves this from flyIntroDestLink. INIT only starts the fly-in intro when both
    /// this volume and triggerObj exist, and FLY_INTRO then heads straight at its position.
    /// </summary>
    Volume flyIntroDestVol = null;
    protected int flyIntroDestLink = -1;
    protected int triggerLink = -1;
    /// <summary>
    /// While the Scarab is in INIT and this object exists, Update returns early every frame until
    /// the object reports isActive.
    /// </summary>
    protected GameObj triggerObj = null;
    protected int helpSpawnTriggerLink1 = -1;
    /// <summary>
    /// Has one slot per entry of helpSpawnTriggerHealthPercentage. DamageHit activates slot i when
    /// health first drops through threshold i.
    /// </summary>
    protected GameObj[] helpSpawnTriggerObj = null;
    protected int helpSpawnTriggerLink2 = -1;
    /// <summary>
    /// A flying charge ends as soon as the Scarab leaves this volume, and flying CHARGE_END drifts
    /// back towards its position. Both states read it directly, so a flying Scarab needs a linked
    /// range volume.
    /// </summary>
    Volume flyRangeVol = null;
    protected int flyRangeLink = -1;
    /// <summary>
    /// CollTest offsets the end of its vertical ray by this length times UniformScale. With the
    /// base of 160 and scale 0.7, the ray ends 112 units below the centre when falling, or above it
    /// when rising.
    /// </summary>
    protected float footDownTestLen = 0;  // later set from the static base length
    /// <summary>
    /// This timer is shared by the flying dust in CollTestDustFly and the grounded charge dust in
    /// CollTest. Each caller resets it when it fires, giving one puff at most every 60 step units.
    /// </summary>
    private DelayTimer dustTimer = new DelayTimer(60);

    protected Vector2 diveGravityVec = new Vector2(0, -0.001f);

    /// <summary>
    /// Index of the skeleton joint whose draw position and angle place and aim every flame.
    /// </summary>
    protected static int fireJoint = 3;
    protected static int maxShots = 15;

    /// <summary>
    /// Hit box of the grounded charge. It is centred 150 units ahead of the Scarab, with X mirrored
    /// by FacingDirX, and measures 120 wide by 240 tall.
    /// </summary>
    protected static Vector2 chargeDamageOffset = new Vector2(150, 0);
    protected static Vector2 chargeDamageSize = new Vector2(120,240);

    static float footDownTestLenBase = 160;
    /// <summary>
    /// Horizontal probe length, scaled by UniformScale, so 140 units at scale 0.7.
    /// </summary>
    static float forwardTestLen = 200;
    /// <summary>
    /// When CheckAttack finds the Scarab not running and the hero more than this far away
    /// horizontally, it switches to RUN.
    /// </summary>
    static float approachDist = 1000;
    static float realFallTime = 500;  // how long before the Scarab is falling after has detected the end of his floor
    public static int footDownTestLenVar = 15;
    static float downTestDust = 1200;  // distance to search for hard ground under
    static float dustXRange = 300;   // range to spread the dust
    /// <summary>
    /// A grounded charge that hits the hero deals this base amount through DamageAttackAmount. It
    /// then punches the hero with velocity (facingDirX * punchSpeedX, punchSpeedY) for punchTime.
    /// </summary>
    static float chargeDamage = 30;
    static float punchTime = 1000;
    static float punchSpeedX = 0.7f;
    static float punchSpeedY = 0.2f;
    static float postDiveRecoverTime = 1000;
    /// <summary>
    /// FLYBY_SPECIAL starts at vel.Y = -0.25, moving down, and gains 0.00013 per step unit. vel.Y
    /// therefore turns positive after about 0.25 / 0.00013 ≈ 1923 units, and that is when the fire
    /// starts.
    /// </summary>
    static float flyBySpecialYSpeed = -0.25f;
    static float flyBySpecialYAcc = 0.00013f;
    static float flyIntroSpeed = 0.3f;
    /// <summary>
    /// RUN lasts at least this long before CheckAttack returns the Scarab to STAND.
    /// </summary>
    static float chaseTime = 1000;
    /// <summary>
    /// STAND picks SHOOT_UP when the hero is more than this far above and the signed X distance is
    /// below shootDistXFar.
    /// </summary>
    static float shootHighYTest = 180;
    static float fireSpeed = 0.8f;
    /// <summary>
    /// Signed X distance bands used by STAND. The Scarab shoots when the hero is between 300 and
    /// 500 to its right, and otherwise tries to charge.
    /// </summary>
    protected static float shootDistXFar = 500;
    protected static float shootDistXNear = 300;
    /// <summary>
    /// spewFire only emits from frame 9 through 26 of the shooting animation, or from frame 2 when
    /// flying. shootSound stops once the animation passes frame 26.
    /// </summary>
    static float shootFrameStartFlying = 2;
    static float shootFrameStart = 9;
    static float shootFrameEnd = 26;
    /// <summary>
    /// CollTest runs at most once per 50 step units, except in FALLING and JUMP_UP_PAD, where the
    /// timer is never refilled and the test runs every frame.
    /// </summary>
    static float collTestTime = 50;
    /// <summary>
    /// CheckAttack refills its countdown with playSpeed times this value, so a faster Scarab checks
    /// less often.
    /// </summary>
    static float checkAttackTime = 200;


    private float collTestTimer = 0;
    private float checkAttackTimer = checkAttackTime;
    public static float scarabScale = 0.7f;
    Microsoft.Xna.Framework.Audio.Cue loopSound;
    Microsoft.Xna.Framework.Audio.Cue shootSound;
    /// <summary>
    /// Each member is cast to int for PlayAnim and compared with CurrentAnimIndex, so its position
    /// in this list is the animation index it selects. Reordering the members changes which
    /// animation plays.
    /// </summary>
    enum ANIMS
    {
        IDLE,
        WALK,
        RUN,
        CHARGE_REV,
        CHARGE_RECOVER,
        SHOOT_FIRE,
        FLY_PREP,
        FLYING,
        FLY_RECOVER,
        GET_HIT,
        DIE_ON_GROUND,
        DIE_IN_AIR,
        DEAD_FALLING,
        DEAD_HIT_GROUND,
        KNOCKBACK_GROUND,
        KNOCKBACK_AIR,
        FLY_CHARGE_REV,
        FLY_END_CHARGE,
        SHOOT_UP,
        FLY_SHOOT,
        FLY_SHOOT_UP
    };

    /// <summary>
    /// Index of the next helper threshold to watch. It only increases, one step per crossing, and
    /// stops at the array length.
    /// </summary>
    private int healthThresholdIndex = 0;
    /// <summary>
    /// With healthMax 150 these give thresholds of 97.5 and 52.5. Only the entry at
    /// healthThresholdIndex is tested, and the index only moves forward, so the list must stay in
    /// descending order. PostLoad fills exactly two helper slots to match it.
    /// </summary>
    static float[] helpSpawnTriggerHealthPercentage =
    {
        0.65f,
        0.35f
    };

    /// <summary>
    /// Editor-set flag. If the Scarab is already FALLING when flight is switched on, it goes
    /// straight to STAND with a fresh standTime, so it hovers instead of continuing to fall.
    /// </summary>
    [LevEditBool()]public bool Flying
    {
        get { return flying; }
        set
        {
            flying = value;
            if (state == STATES.FALLING && flying)
            {
                CurrentState = STATES.STAND;
                standTime.reset();
            }
        }
    }
    /// <summary>
    /// Editor-set flag. Turning it on while the Scarab is FALLING starts the fly-by immediately
    /// through the state setter.
    /// </summary>
    [LevEditBool()]
    public bool FlyBySpecial
    {
        get { return flyBySpecial; }
        set
        {
            flyBySpecial = value;
            if (state == STATES.FALLING && flyBySpecial)
            {
                CurrentState = STATES.FLYBY_SPECIAL;
            }
        }
    }
    /// <summary>
    /// The link properties only store raw link ids. PostLoad resolves them into volumes or objects,
    /// so a later change has no effect until the next PostLoad; SetFlyRangeLink and QuickLoad also
    /// resolve the range link.
    /// </summary>
    [LevEditGameObjLink()]
    public int FlyIntroDestLink
    {
        get { return flyIntroDestLink; }
        set
        {
            flyIntroDestLink = value;
        }
    }
    [LevEditGameObjLink()]
    public int TriggerLink
    {
        get { return triggerLink; }
        set
        {
            triggerLink = value;
        }
    }
    [LevEditGameObjLink()]
    public int HelpSpawnTriggerLink1
    {
        get { return helpSpawnTriggerLink1; }
        set
        {
            helpSpawnTriggerLink1 = value;
        }
    }
    [LevEditGameObjLink()]
    public int HelpSpawnTriggerLink2
    {
        get { return helpSpawnTriggerLink2; }
        set
        {
            helpSpawnTriggerLink2 = value;
        }
    }
    [LevEditGameObjLink()]
    public int FlyRangeLink
    {
        get { return flyRangeLink; }
        set
        {
            flyRangeLink = value;
        }
    }

    /// <summary>
    /// Sets the values PostLoad depends on, such as healthMax 150. Health itself and the random
    /// speeds are only filled in later, in PostLoad.
    /// </summary>
    public override void Initialize(Level newLevel, Vector2 startPos, String objName)
    {
        base.Initialize(newLevel, startPos, objName);
        drawNodeName = "";
        gameplayName = "monsters\\scarab";
        healthMax = 150;
        bloodMakeType = MidGame.BLOOD_TYPE.GREEN;

    }

    /// <summary>
    /// Prepares a placed Scarab for play. It sets scale, health, random speeds and the INIT state,
    /// creates the flame pool, resolves every editor link, builds the knockback tracker and, once
    /// per class, the shared draw-node reference.
    /// </summary>
    public override void PostLoad()
    {
        base.PostLoad();
        UniformScale = scarabScale;

        health = healthMax;

        // Example: a random value of 0.5 gives 1.5 + 0.5 * 0.2 = 1.6.
        playSpeed = playSpeedBase + ((float)level.Rand.NextDouble()) * playSpeedAdd;

        CurrentState = STATES.INIT;

        ClearGround();
        CollOn = true;

        walkSpeed = 0.2f;
        walkSpeedBase = HeroObj.walkSpeedDef + 0.03f;
        walkSpeedAdd = 0.01f;
        // This overwrites the 0.2 set just above. The result is the hero's default walk speed plus
        // 0.03, plus up to a further 0.01 at random.
        walkSpeed = walkSpeedAdd * (float)level.Rand.NextDouble() + walkSpeedBase;
        footDownTestLen = footDownTestLenBase;

        fadesOnDeath = false;

        // Creates the ScarabFlame pool here, before any spewFire can ask it for a flame.
        ScarabFlame.SpawnObjList(this, layer);

        flyIntroDestVol = ConnectVolume(flyIntroDestLink);
        flyRangeVol = ConnectVolume(flyRangeLink);
        triggerObj = ConnectObj(triggerLink);

        // The array is sized from the percentage table but filled by index 0 and 1 below, so the
        // table length and the two link fields must change together.
        helpSpawnTriggerObj = new GameObj[helpSpawnTriggerHealthPercentage.Length];  // various amounts of health reductions can trigger helpers
        helpSpawnTriggerObj[0] = ConnectObj(helpSpawnTriggerLink1);
        helpSpawnTriggerObj[1] = ConnectObj(helpSpawnTriggerLink2);

        // With healthMax 150, the first argument is 50.
        knockbackTracker = new DamageTimeTracker(healthMax / 3.0f, 1);

        // Only the first Scarab to reach PostLoad builds the static reference and calls Copy with
        // its own drawNode. Later instances and pooled spawns rely on it.
        if (staticDrawNodeReference == null)
        {
            if (staticDrawNodeReference == null)
            {
                staticDrawNodeReference = new ObjScene(MidGameAccess, "drawNode");
            }
            staticDrawNodeReference.Copy(drawNode, level.ContentMan, LowGame.loadingThreadIndex);
        }

        // Aligns oldPos with the placed position, so the first CollTest ray does not sweep from a
        // stale point.
        oldPos = Pos;

        // The intro and fly-by states use this target to pick their facing and direction.
        objToAttack = GetHero();
    }

    /// <summary>
    /// Unlike the FlyRangeLink property, this resolves the volume at once, so it can be called
    /// after PostLoad.
    /// </summary>
    public void SetFlyRangeLink(int rangeLink)
    {
      flyRangeLink = rangeLink;
      flyRangeVol = ConnectVolume(flyRangeLink);
    }

    /// <summary>
    /// Starts the wing loop only when no loop cue is held, and starts it at setVolume 0. While the
    /// Scarab is alive, Update calls SetVolume on loopSound every frame.
    /// </summary>
    private void PlayFlySound()
    {
        if (loopSound == null)
        {
            loopSound = PlaySoundFull("ScarabFlapWings");
            loopSound.SetVariable("setVolume", 0.0f);
        }
    }

    private void PlayShootSound()
    {
        if (shootSound == null)
        {
            shootSound = PlaySoundFull("ScarabShootFire");
            shootSound.SetVariable("setVolume", 0.0f);
        }
    }

    /// <summary>
    /// Shares loopSound with PlayFlySound, so only one of the two loops can play. Whichever starts
    /// first stays until something stops loopSound.
    /// </summary>
    private void PlayChargeSound()
    {
        if (loopSound == null)
        {
            loopSound = PlaySoundFull("ScarabCharge");
            loopSound.SetVariable("setVolume", 0.0f);
        }
    }


    /// <summary>
    /// Setting a state runs the exit and entry actions below and resets stateTime. Even re-setting
    /// the current state replays its entry actions, which restarts the animation and timers.
    /// </summary>
    public override STATES CurrentState
    {
        get
        {
            return state;
        }
        set
        {
            // Entry actions that pass blendTime use this default, except after leaving FALLING,
            // where they blend in 50 units for a quicker landing.
            float blendTime = AnimBlend.defaultBlendTime;
            // First switch runs exit actions for the state being left, using the old state; the second
            // switch runs entry actions for the new one. Swapping their order would make the exit
            // actions act on the new state.
            switch (state)
            {
                case STATES.INIT:
                    DrawOn = true;  // was turned off, or at least was intended to be so
                    break;
                case STATES.FALLING:
                    blendTime = 50;
                    // Leaving FALLING stops the looping cue that its entry action may have
                    // started.
                    StopSound(ref loopSound);
                    break;
                case STATES.SHOOT:
                case STATES.SHOOT_UP:
                    // Leaving either shooting state silences the flame sound started by spewFire.
                    StopSound(ref shootSound);
                    break;
                case STATES.FLY_INTRO:
                    flying = false;  // just to get PlayFlySound started so it doesn't have to know about this
                    break;
            }

            state = value;
            // stateTime counts time spent in the current state; Update adds the timestep each frame and
            // checks it against thresholds such as chaseTime and postDiveRecoverTime.
            stateTime = 0;  // nice to reset the local state timer here
            switch (state)
            {

                case STATES.INIT:
                    DrawOn = false;
                    break;
                case STATES.STAND:
                    vel = Vector2.Zero;
                    // A hovering Scarab keeps the wing loop and flying animation while standing.
                    // Either way, readyUp is called on chargeTime, the timer that STAND later
                    // checks before a charge.
                    if (flying)
                    {
                        PlayFlySound();
                        PlayAnim((int)ANIMS.FLYING, blendTime, playSpeedDef);
                    }
                    else
                    {
                        PlayAnim((int)ANIMS.IDLE, blendTime, playSpeedDef);
                    }
                    chargeTime.readyUp();
                    break;
                case STATES.FLY_TAKEOFF:
                    // FLY_TAKEOFF sets flying here, so gravity stops from the next Update.
                    flying = true;
                    PlayAnim((int)ANIMS.FLY_PREP, AnimBlend.defaultBlendTime, playSpeedDef);
                    break;
                case STATES.FLY:
                    flying = true;
                    PlayFlySound();
                    PlayAnim((int)ANIMS.FLYING, AnimBlend.defaultBlendTime, playSpeedDef);
                    break;
                case STATES.FLY_INTRO:
                    flying = true;
                    PlayFlySound();
                    PlayAnim((int)ANIMS.FLYING, AnimBlend.defaultBlendTime, playSpeedDef);
                    // Example: a destination 300 units right and 400 up gives the normalized
                    // direction (0.6, 0.8) and vel (0.18, 0.24). The zero check avoids normalizing
                    // a zero vector when the Scarab is already at the destination.
                    vel = flyIntroDestVol.Pos - pos;
                    if (vel != Vector2.Zero)
                    {
                        vel.Normalize();
                        vel = flyIntroSpeed * vel;
                    }
                    if (objToAttack != null)
                    {
                        // The Scarab turns only when the target is on the side opposite its
                        // facing. An equal X keeps the current facing.
                        if (objToAttack.Pos.X < pos.X && facingDirX > 0)
                        {
                            FacingDirX = -1;
                        }
                        else if (objToAttack.Pos.X > pos.X && facingDirX < 0)
                        {
                            FacingDirX = 1;
                        }
                    }
                    break;
                case STATES.TAUNT_INTRO:
                    // Entry to the taunt stops the loop and stands the Scarab still. facePlayer
                    // then sets the final facing from the hero's PosSam.
                    StopSound(ref loopSound);  // only for non-flyers
                    PlayAnim((int)ANIMS.IDLE, blendTime, playSpeedDef);
                    vel = Vector2.Zero;
                    if (objToAttack != null)
                    {
                        if (objToAttack.Pos.X < pos.X && facingDirX > 0)
                        {
                            FacingDirX = -1;
                        }
                        else if (objToAttack.Pos.X > pos.X && facingDirX < 0)
                        {
                            FacingDirX = 1;
                        }
                    }
                    facePlayer();
                    break;
                case STATES.FLYBY_SPECIAL:
                    flying = true;
                    // Crosses towards the target's side at maxChargeVel while starting downward at
                    // flyBySpecialYSpeed. Update then bends the path upward.
                    if (objToAttack != null && objToAttack.Pos.X > pos.X)
                    {
                        vel = new Vector2(maxChargeVel, flyBySpecialYSpeed);
                    }
                    else
                    {
                        vel = new Vector2(-maxChargeVel, flyBySpecialYSpeed);
                    }

                    PlayFlySound();
                    PlayAnim((int)ANIMS.FLYING, AnimBlend.defaultBlendTime, playSpeedDef);
                    break;

                case STATES.FALLING:
                    // A dead Scarab falls with the dead animation; a live one plays the flying
                    // animation and the wing loop while it drops.
                    if (IsDead())
                    {
                        PlayAnim((int)ANIMS.DEAD_FALLING, AnimBlend.defaultBlendTime, playSpeedDef);
                    }
                    else
                    {
                        PlayFlySound();
                        PlayAnim((int)ANIMS.FLYING, AnimBlend.defaultBlendTime, playSpeedDef);
                    }
                    break;
                case STATES.FALL_RECOVER:
                    vel = Vector2.Zero;
                    // Plays the takeoff animation at negative speed, and zeroes vel so the landing
                    // recovery does not slide.
                    PlayAnim((int)ANIMS.FLY_PREP, AnimBlend.defaultBlendTime, -playSpeedDef);
                    break;
                case STATES.CHARGE_REV:
                    facePlayer();
                    if (flying)
                    {
                        // The flying wind-up plays at 1.5 times the playSpeed rate of the grounded
                        // one. Update moves on to CHARGE when the animation is done.
                        PlayAnim((int)ANIMS.FLY_CHARGE_REV, blendTime, playSpeed * 1.5f);
                    }
                    else
                    {
                        PlayAnim((int)ANIMS.CHARGE_REV, blendTime, playSpeed);
                    }
                    break;
                case STATES.CHARGE_END:
                    vel.X = 0;
                    // A flying Scarab drifts back towards the centre of flyRangeVol at 0.1 per
                    // step unit while the end animation plays. A grounded one just stops
                    // horizontally.
                    if (flying)
                    {
                        vel = flyRangeVol.Pos - Pos;
                        if (vel != Vector2.Zero)
                        {
                            vel.Normalize();
                            vel = 0.1f * vel;
                        }
                        PlayAnim((int)ANIMS.FLY_END_CHARGE, blendTime, recoverPlaySpeed);
                    }
                    else
                    {
                        PlayAnim((int)ANIMS.CHARGE_RECOVER, blendTime, recoverPlaySpeed);
                    }
                    break;
                case STATES.CHARGE:
                    // Restarts the charge duration; Update ends the charge when this timer is
                    // ready again.
                    chargeTime.reset();
                    if (flying)
                    {
                        PlayFlySound();
                        PlayAnim((int)ANIMS.FLYING, blendTime, playSpeed * 1.5f);
                    }
                    else
                    {
                        PlayChargeSound();
                        PlayAnim((int)ANIMS.RUN, blendTime, playSpeed * 1.5f);
                    }
                    break;
                case STATES.RUN:
                    PlayAnim((int)ANIMS.RUN, blendTime, playSpeed);
                    break;
                case STATES.SHOOT:
                    StopSound(ref shootSound);
                    facePlayer();
                    vel = Vector2.Zero;
                    if (flying)
                    {
                        PlayAnim((int)ANIMS.FLY_SHOOT, blendTime, shootPlaySpeed);
                    }
                    else
                    {
                        PlayAnim((int)ANIMS.SHOOT_FIRE, blendTime, shootPlaySpeed);
                    }
                    shotsFired = 0;
                    break;
                case STATES.SHOOT_UP:
                    StopSound(ref shootSound);
                    facePlayer();
                    vel = Vector2.Zero;
                    if (flying)
                    {
                        PlayAnim((int)ANIMS.FLY_SHOOT_UP, blendTime, shootPlaySpeed);
                    }
                    else
                    {
                        PlayAnim((int)ANIMS.SHOOT_UP, blendTime, shootPlaySpeed);
                    }
                    shotsFired = 0;
                    break;
                case STATES.JUMP_UP_PAD:
                    PlayAnim((int)ANIMS.FLYING, AnimBlend.defaultBlendTime, playSpeedDef);
                    break;
                case STATES.KNOCK_BACK:
                    StopSound(ref loopSound);
                    vel.X = 0;
                    // Resets the damage accumulated towards the next knockback, and calls readyUp
                    // on chargeTime, the timer STAND checks before a charge.
                    knockbackTracker.reset();
                    chargeTime.readyUp();
                    playWoundSound();
                    // Chooses the ground or air knockback animation from the ground state at the
                    // moment of the hit.
                    if (groundInfo.OnGround)
                    {
                        PlayAnim((int)ANIMS.KNOCKBACK_GROUND, AnimBlend.defaultBlendTime, playSpeed);
                    }
                    else
                    {
                        PlayAnim((int)ANIMS.KNOCKBACK_AIR, AnimBlend.defaultBlendTime, playSpeed);
                    }
                    break;

                case STATES.DIE_FALLING:
                    StopSound(ref loopSound); 
                    PlayAnim((int)ANIMS.DEAD_FALLING, AnimBlend.defaultBlendTime, playSpeedDef);
                    // Marks the Scarab dead and clears MidGame.BossCurrent. Update keeps applying
                    // gravity in this state.
                    health = 0;
                    dead = true;
                    MidGame.BossCurrent = null;
                    break;
                case STATES.DEAD_VISIBLE:
                    HitFlagsOverride = 128;  // general damage is unaffected by knockbacks and such, only shots and grenades and lightning, etc, can hurt it
                    break;
                case STATES.DIE:
                    StopSound(ref loopSound);
                    HitFlagsOverride = 128;  // general damage is unaffected by knockbacks and such, only shots and grenades and lightning, etc, can hurt it
                    // A random death animation rate between 0.5 and 0.75, started with no blend.
                    float animSpeed = 0.5f + (float)level.Rand.NextDouble() * 0.25f;
                    if (!groundInfo.OnGround)
                    {
                        PlayAnim((int)ANIMS.DIE_IN_AIR, 0, animSpeed);
                    }
                    else
                    {
                        showShadow();
                        PlayAnim((int)ANIMS.DIE_ON_GROUND, 0, animSpeed);
                    }


                    playDeathSound();

                    health = 0;
                    dead = true;
                    MidGame.BossCurrent = null;
                    vel = Vector2.Zero;
                    bodyTimer.reset();
                    // PostLoad sets fadesOnDeath to false, so collision normally stays on and the
                    // body remains solid after death.
                    if (fadesOnDeath)
                    {
                        CollOn = false;
                    }
                    break;
                case STATES.DEAD:
                    // DEAD hands over to Die, which stops both sounds before the base teardown.
                    Die();
                    break;
            }
        }
    }

    /// <summary>
    /// Reuses a pooled Scarab at newPos. It copies collision nodes from the static reference, which
    /// must already exist, starts in FALLING, and restores full health, alpha, angle and collision.
    /// </summary>
    public void SpawnInGameplay(ManyList newManyList, Vector2 newPos, Vector2 startVel,
        int newThreadIndex)
    {
        manyList = newManyList;
        Reset();
        HitFlagsOverride = 0;
        drawNode.CopyCollNodes(staticDrawNodeReference);

        CurrentState = STATES.FALLING;  // initialize
        groundInfo.GroundTimer = realFallTime;  // make sure it can charge (or do other over-ground actions) right away

        Pos = newPos;
        oldPos = Pos;
        vel = Vector2.Zero;
        health = healthMax;
        dead = false;
        Angle = 0;
        CollOn = true;
        RefreshSkel(newThreadIndex);
        Alpha = 1;
        objToAttack = GetHero();
    }


    /// <summary>
    /// Stops both cues when the Scarab leaves the update range, since Update no longer runs to
    /// manage them.
    /// </summary>
    public override void ExitedUpdateRange()
    {
        base.ExitedUpdateRange();
        StopSound(ref loopSound);
        StopSound(ref shootSound);
    }

    /// <summary>
    /// Plays the impact sound and a camera and controller shake when a grounded charge hits a wall.
    /// </summary>
    void SmashedWall()
    {
        PlaySound("ExplosionKamikaze");
        MidGameAccess.CamShakeAndControllerVibration(LevelAccess.Rand, 0.5f, 10, 800, 10, 10, 1000);
    }

    /// <summary>
    /// While the Scarab flies and is alive, every 60 step units it casts a ray straight down for
    /// solid ground. If the ray hits, it launches a dust puff at a random X offset around the hit
    /// point, faded by height.
    /// </summary>
    void CollTestDustFly(float timestep)
    {
        CollSharedInfo collShared = CollSharedInfo.collShared[updateThreadIndex];
        Vector2 posTest = Pos;

        collShared.generalCollHit.Reset();

       if (flying && !IsDead())
        {
            dustTimer.update(timestep);
            if (dustTimer.isReady())
            {
                dustTimer.reset();

                // The ray length is downTestDust times UniformScale, so 840 units at scale 0.7.
                Vector2 downTestPos = posTest - downTestDust * UniformScale * Vector2.UnitY;
                collShared.generalCollHit.Reset();
                debugDraw.DrawLine(posTest, downTestPos, Vector3.UnitY);
                if (level.LineCollFull(this, CollNode.SOLID, posTest, downTestPos, collShared.generalCollHit))
                {
                    float distSolid = posTest.Y - collShared.generalCollHit.pos.Y;
                    // Fade factor from height. Ground 600 below gives 0.5 * (1 - 600 / 1200) + 0.2
                    // = 0.45, and ground directly below gives 0.7.
                    float mul = 0.5f * (1 - distSolid / downTestDust) + 0.2f;
                    // Random horizontal offset between -150 and +150. Its normalized direction
                    // also tilts the puff's launch direction that way.
                    Vector2 xRange = new Vector2((float)level.Rand.NextDouble() * dustXRange - 0.5f * dustXRange, 0);
                    Vector2 refine = xRange;
                    if (refine != Vector2.Zero)
                    {
                        refine.Normalize();
                    }

                    DustPuff.LaunchGroupSpread(
                        2,
                        MidGameAccess,
                        FxSparkLists.thisObj,
                        collShared.generalCollHit.pos + xRange,
                        2,
                        0.1f * collShared.generalCollHit.normal + refine,
                        new Vector2(2.5f, 2.5f), 1, 0.5f, true,
                        Color.White, mul);

                }
            }
        }

    }

    /// <summary>
    /// Collision response in two parts. A vertical ray from oldPos to the probe end lands the
    /// Scarab, detects ground vanishing and handles jump pads. Horizontal rays then stop the Scarab
    /// at walls, turn it in RUN and end a charge.
    /// </summary>
    void CollTest(float timestep)
    {
        CollSharedInfo collShared = CollSharedInfo.collShared[updateThreadIndex];
        Vector2 oldPosTest = oldPos;

        // Positive Y is up: falling gives velVertDir -1, and the probe end lies below the centre
        // by footDownTestLen scaled.
        int velVertDir = vel.Y > 0 ? 1 : -1;
        Vector2 posTest = Pos + velVertDir * footDownTestLen * UniformScale * Vector2.UnitY;// position foot if moving down, head is up, subtract to offset before feet



        collShared.generalCollHit.Reset();

        debugDraw.DrawLine(oldPosTest, posTest, Vector3.UnitZ);
        touchingSticky = false;

        // The vertical probe only runs when the Scarab is dead, walking, or in the fly-in intro. A
        // flying Scarab does not land in any other state.
        if (IsDead() || !flying || state == STATES.FLY_INTRO)
        {
            {
                // On ground the ray uses a different flag mask from the plain SOLID mask used
                // while airborne.
                int barrierFlags = groundInfo.OnGround ? 16448 : CollNode.SOLID;
                if (level.LineCollFull(this, barrierFlags,
                    oldPosTest, posTest, collShared.generalCollHit))
                {
                    // checkForJumpPad handles a jump pad hit itself, and the rest of CollTest is
                    // skipped for this frame.
                    if (checkForJumpPad(collShared))
                    {
                        return;
                    }

                    // The && binds tighter than ||. A SOLID node always counts, while a one-sided
                    // node only counts when the ray did not start inside it and the Scarab is not
                    // rising.
                    if (collShared.generalCollHit.collNode != null &&
                        ( (collShared.generalCollHit.collNode.HitFlags & CollNode.SOLID) != 0 ||
                          (collShared.generalCollHit.collNode.HitFlags & CollNode.ONE_SIDED_PASSTHROUGH) != 0 &&
                                !collShared.generalCollHit.startInside && vel.Y <= 0)
                        )
                    {
                        collTestTimer = 0;

                        // answer the collision
                        Vector2 refine = collShared.generalCollHit.pos - posTest;
                        // Moves the Scarab by the gap between the probe end and the hit point,
                        // then one extra unit up so it sits just clear of the contact point.
                        Pos = pos + refine - Vector2.UnitY;// cancel last walk back, to not leave a leading line of contact point
                        if (collShared.generalCollHit.startInside)
                        {
                            oldPos = Pos;  // no backwards motion smear
                        }

                        vel.Y = 0;  // stop falling

                        bool wasOn = groundInfo.OnGround;
                        NewGround(collShared.generalCollHit.HitObj, collShared.generalCollHit.pos,
                            collShared.generalCollHit.normal, true, collShared.generalCollHit.collNode.HitFlags);
                        // Landing transitions only fire on the first contact after being airborne
                        // while moving down. The checks run in order: dead lands into DIE, a long
                        // fall into FALL_RECOVER, the intro into TAUNT_INTRO with a shake, and
                        // otherwise RUN or STAND depending on vel.X.
                        if (!wasOn)
                        {
                            if (velVertDir < 0)
                            {
                                if (IsDead())
                                {
                                    CurrentState = STATES.DIE;
                                }
                                else
                                    if (groundInfo.GroundTimer > realFallTime)
                                    {  // fell for a while, so play recovery
                                        CurrentState = STATES.FALL_RECOVER;
                                    }
                                    else
                                        if (state == STATES.FLY_INTRO)
                                        {
                                            MidGameAccess.CamShakeAndControllerVibration(LevelAccess.Rand, 7, 10, 500, 10, 10, 1000);
                                            CurrentState = STATES.TAUNT_INTRO;
                                            PlaySound("ExplosionKamikaze");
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
                                // A landing puff is launched only when the ground's hitMaterial is
                                // 0.
                                if ( groundInfo.hitMaterial == 0)
                                {
                                    DustPuff.LaunchGroupSpread(
                                        2,
                                        MidGameAccess,
                                        FxSparkLists.thisObj,
                                        collShared.generalCollHit.pos,
                                        2,
                                        Vector2.UnitY,
                                        new Vector2(0.6f, 0.6f), 1, 0.5f, true,
                                        Color.White);
                                }
                            }
                        }
                        else
                        {
                            // Already grounded and charging, so it kicks up paced dust along the
                            // floor.
                            if (state == STATES.CHARGE)
                            {
                                dustTimer.update(timestep);
                                if (dustTimer.isReady())
                                {
                                    dustTimer.reset();
                                    DustPuff.LaunchGroupSpread(
                                        2,
                                        MidGameAccess,
                                        FxSparkLists.thisObj,
                                        collShared.generalCollHit.pos,
                                        2,
                                        0.5f * collShared.generalCollHit.normal + 0.2f * Vector2.UnitY,
                                        new Vector2(2.5f, 2.5f), 1, 0.5f, true,
                                        Color.White, 0.4f);
                                }
                            }

                        }
                    }
                }
                else
                {
                    // No floor under the ray. The Scarab only counts as walking off after being on
                    // ground longer than realFallTime, and only when the ground object is gone or
                    // still updating; an existing ground object that has simply stopped updating
                    // keeps it grounded.
                    if (groundInfo.GroundTimer > realFallTime && groundInfo.OnGround)
                    {
                        if (groundInfo.groundObj != null && !groundInfo.groundObj.Updated && !groundInfo.groundObj.Deleted)
                        {
                            // ground obj still exists, it is just not being updated
                        }
                        else   // the ground beneath is gone!
                        {
                            ClearGround();
                            if (!IsDead())
                            {
                                if (state != STATES.FALLING && !flying)
                                {
                                    CurrentState = STATES.FALLING;
                                }
                            }
                        }

                    }
                }
            }
        }

        // horizontal test
        if (!IsDead())
        {
            oldPosTest = oldPos;


            // Probes in the direction of motion, or in the facing direction when vel.X is 0.
            int velHorizDir = vel.X > 0 ? 1 : -1;
            if (vel.X == 0)
            {
                velHorizDir = facingDirX;  // standing still, so test the facing direction
            }

            // if falling, check horizontal that way too
            if (state == STATES.FALLING)
            {
                // When falling, it also probes the opposite way, so a wall behind still stops a
                // Scarab being carried backwards. Velocity only stops if it points along the
                // facing.
                posTest = Pos - forwardTestLen * velHorizDir * UniformScale * Vector2.UnitX;
                collShared.generalCollHit.Reset();
                debugDraw.DrawLine(oldPosTest, posTest, Vector3.UnitZ);
                if (level.LineCollFull(this, Enemy.envSideCollFlags, oldPosTest, posTest, collShared.generalCollHit))
                {
                    if (!collShared.generalCollHit.startInside && collShared.generalCollHit.collNode != null
                               && (collShared.generalCollHit.collNode.HitFlags & CollNode.SOLID) != 0)
                    {
                        collTestTimer = 0;

                        // answer the collision
                        Vector2 refine = collShared.generalCollHit.pos - posTest;
                        Pos = pos + refine - Vector2.UnitX;  // cancel last walk back, to not leave a leading line of contact point

                        if (vel.X > 0 && facingDirX > 0 || vel.X < 0 && facingDirX < 0)
                        {
                            vel.X = 0;
                            if (state == STATES.RUN)
                            {
                                CalcWalkSpeed();
                            }
                        }
                    }
                }
            }

            // The forward probe runs every time CollTest runs while alive. A hit moves the Scarab
            // back by the gap and one extra unit.
            posTest = Pos + forwardTestLen * velHorizDir * UniformScale * Vector2.UnitX;
            collShared.generalCollHit.Reset();
            debugDraw.DrawLine(oldPosTest, posTest, Vector3.UnitZ);
            if (level.LineCollFull(this, Enemy.envSideCollFlags, oldPosTest, posTest, collShared.generalCollHit))
            {
                if (!collShared.generalCollHit.startInside && collShared.generalCollHit.collNode != null 
                    && (collShared.generalCollHit.collNode.HitFlags & CollNode.SOLID) != 0 )
                {
                    collTestTimer = 0;

                    // answer the collision
                    Vector2 refine = collShared.generalCollHit.pos - posTest;
                    Pos = pos + refine - Vector2.UnitX;  // cancel last walk back, to not leave a leading line of contact point

                    if (vel.X > 0 && facingDirX > 0 || vel.X < 0 && facingDirX < 0)
                    {
                        vel.X = 0;
                        // Hitting a wall while moving forward turns a runner around. A charge ends
                        // in CHARGE_END with two dust bursts, the second 100 units lower, and the
                        // wall-smash effects.
                        if (state == STATES.RUN)
                        {
                            FacingDirX = -FacingDirX;
                            CalcWalkSpeed();
                        }
                        else if (state == STATES.CHARGE)
                        {
                            CurrentState = STATES.CHARGE_END;
                            DustPuff.LaunchGroupSpread(
                                3,
                                MidGameAccess,
                                FxSparkLists.thisObj,
                                collShared.generalCollHit.pos,
                                2,
                                0.5f * collShared.generalCollHit.normal + 0.2f * Vector2.UnitY,
                                new Vector2(2.5f, 2.5f), 1, 0.5f, true,
                                Color.White, 0.4f);
                            DustPuff.LaunchGroupSpread(
                                3,
                                MidGameAccess,
                                FxSparkLists.thisObj,
                                collShared.generalCollHit.pos - new Vector2(0, 100),
                                2,
                                0.5f * collShared.generalCollHit.normal + 0.2f * Vector2.UnitY,
                                new Vector2(2.5f, 2.5f), 1, 0.5f, true,
                                Color.White, 0.4f);
                            SmashedWall();
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Only RUN calls this. On a countdown of playSpeed * checkAttackTime it refreshes sight of the
    /// hero, turns to face the hero outside turnAroundRangeX, and chooses among jumping up,
    /// stopping after chaseTime, and starting to run when far away.
    /// </summary>
    void CheckAttack(FrameTime frameTime)
    {
        checkAttackTimer -= frameTime.GetStep();
        if (checkAttackTimer <= 0)
        {
            // Example: at playSpeed 1.6 the next check is 1.6 * 200 = 320 step units away.
            checkAttackTimer = playSpeed * checkAttackTime;
            HeroObj hero = GetHero();
            if (hero != null && !hero.IsDead())
            {
                // The recent-damage timer or a line of sight counts as seeing the hero. The sight
                // sound plays only on the change from not seeing, and without sight the rest of
                // the check is skipped.
                if (attackAwareTimer.GreaterThanZero() || LineOfSight(hero.PosSam))
                {
                    if (!hasSight)
                    {
                        playSightSound();
                    }
                    hasSight = true;
                }
                else
                {
                    hasSight = false;
                    return;
                }
                float absPlayDistX = Math.Abs(hero.Pos.X - Pos.X);
                float playDistY = hero.Pos.Y - Pos.Y;
                float absPlayDistY = Math.Abs(playDistY);
                if (hero.Pos.X < pos.X - turnAroundRangeX && facingDirX > 0)
                {
                    FacingDirX = -1;
                }
                else if (hero.Pos.X > pos.X + turnAroundRangeX && facingDirX < 0)
                {
                    FacingDirX = 1;
                }
                // Jumps towards the hero when the hero stands more than belowJumpHeight above and
                // the Scarab is standing on another enemy or a jump-through platform.
                if (hero.Pos.Y > Enemy.belowJumpHeight + Pos.Y // too high above, needs to jump. 
                        && hero.groundInfo.OnGround && groundInfo.groundObj != null
                                && (groundInfo.OnEnemy() || groundInfo.OnJumpThrough() ))
                {
                    CurrentState = STATES.JUMP_UP_PAD;
                    ClearGround();
                    CalcJumpSpeed();
                }
                else if (state == STATES.RUN)
                {
                    if (stateTime > chaseTime)  // ran for a while, now stand and attack
                    {
                        CurrentState = STATES.STAND;
                    }
                }
                else
                    if (state != STATES.RUN && absPlayDistX > approachDist)
                {
                    CurrentState = STATES.RUN;
                }
                if (state == STATES.RUN)
                {
                    CalcWalkSpeed();
                }
            }

        }
    }


    /// <summary>
    /// Per-frame step. It returns early during unrelated movies and while waiting on the INIT
    /// trigger, advances timers, applies gravity and moves, runs the throttled CollTest and the
    /// flying dust, then runs the state switch and gathers collision extents.
    /// </summary>
    public override void Update(FrameTime frameTime, int newThreadIndex)
    {
        base.Update(frameTime, newThreadIndex);
        // The intro states keep running during a movie; any other state freezes while a movie
        // plays.
        if (state != STATES.FLY_INTRO && state != STATES.TAUNT_INTRO &&
            (MidGame.MoviePlaying || MidGame.NonHeroMoviePlaying))  // if this is "Intro" then ignore the MoviePlaying because this movie is on-screen only and follows this same boss.
        {
            return;
        }
        if (state == STATES.INIT && triggerObj != null)
        {
            if (!triggerObj.isActive())
            {
                return;
            }
        }
        float timestep = frameTime.GetStep();

        if (!IsDead())
        {
            SetVolume(ref loopSound);
            facePlayerTimer.update(frameTime);
            chargeTime.update(frameTime);
            betweenFlames.update(frameTime);

            // Jump-pad gravity applies while jumping, normal gravity while walking, and none while
            // flying. After death only DIE_FALLING and FALLING pull the Scarab down.
            if (state == STATES.JUMP_UP_PAD)
            {
                vel += timestep * jumpPadGravityVec;
            }
            else if (!flying)
            {
                vel += timestep * gravityVec;
            }
        }
        else
        {
            if (state == STATES.DIE_FALLING || state == STATES.FALLING)
            {
                vel += timestep * gravityVec;
            }
        }

        // oldPos is the start of this frame's move, so CollTest can sweep from it to the new Pos.
        oldPos = Pos;  // get the collision from here to here+vel (within a frame, to avoid tunneling if possible)
        Pos = pos + vel * timestep;

        if (state != STATES.FLYBY_SPECIAL && (!IsDead() || state == STATES.FALLING))
        {
            collTestTimer -= timestep;
            if (collTestTimer < 0)
            {
                // In FALLING and JUMP_UP_PAD the timer is left below zero, so CollTest runs every
                // frame there.
                if (state != STATES.FALLING && state != STATES.JUMP_UP_PAD)
                {
                    collTestTimer = collTestTime;
                }
                CollTest(timestep);
            }
        }
        CollTestDustFly(timestep);


        stateTime += timestep;
        groundInfo.GroundTimer += timestep;

        switch (state)
        {
            // A linked trigger plus an intro destination makes this Scarab wait for the trigger,
            // then fly in and become MidGame.BossCurrent. Otherwise it goes straight to STAND,
            // hiding joint 106 when flying.
            case STATES.INIT:
                if (triggerObj != null && flyIntroDestVol != null)
                {
                    if (triggerObj.isActive())
                    {
                        hideShadow();
                        CurrentState = STATES.FLY_INTRO;
                        MidGame.BossCurrent = this;
                    }
                }
                else if (flying)
                {
                    hideShadow();
                    CurrentState = STATES.STAND;
                    standTime.reset();
                }
                else
                {
                    CurrentState = STATES.STAND;
                    standTime.reset();
                }
                break;
            case STATES.FLY_INTRO:
                break;
            // After 500 units in the taunt, the CHARGE_REV animation plays at 0.6 speed. At frame
            // 28 a shake, dust and sound fire, and when it ends the fire animation plays at half
            // speed with spewFire until done, then STAND.
            case STATES.TAUNT_INTRO:
                if (stateTime > 500)
                {
                        if (CurrentAnimIndex() == (int)ANIMS.CHARGE_REV)
                        {
                            if (JustPastFrame(28))
                            {
                                MidGameAccess.CamShakeAndControllerVibration(LevelAccess.Rand, 7, 10, 500, 10, 10, 1000);
                                DustPuff.LaunchGroupSpread(
                                    2,
                                    MidGameAccess,
                                    FxSparkLists.thisObj,
                                    Pos - new Vector2(20, 100),
                                    2,
                                    Vector2.UnitY,
                                    new Vector2(2.5f, 2.5f), 1, 0.5f, true,
                                    Color.White, 1);

                                PlaySound("ExplosionKamikaze");
                            }
                            if (AnimDone())  // then roar with fire
                            {
                                PlayAnim((int)ANIMS.SHOOT_FIRE, AnimBlend.defaultBlendTime, playSpeedDef * 0.5f);
                            }
                        }
                        else if (CurrentAnimIndex() == (int)ANIMS.SHOOT_FIRE)
                        {
                            spewFire(newThreadIndex);
                            if (AnimDone())
                            {
                                StopSound(ref shootSound);
                                CurrentState = STATES.STAND;  // from here scarab can fly and attack normally
                            }
                        }
                        else
                        {
                            PlayAnim((int)ANIMS.CHARGE_REV, AnimBlend.defaultBlendTime, playSpeedDef * 0.6f);
                        }
                }
                break;
            // Example with the signed distance hero.X - pos.X: the hero 400 to the right gives
            // SHOOT. The hero 400 to the left gives -400, which is below 300, so the Scarab
            // charges if chargeTime is ready; otherwise it keeps standing.
            case STATES.STAND:
                standTime.update(timestep);
                if (standTime.isReady())
                {
                    standTime.reset();
                    HeroObj hero = GetHero();
                    float distx = hero.Pos.X - pos.X;
                    float disty = hero.Pos.Y - pos.Y;
                    if (disty > shootHighYTest && distx < shootDistXFar)
                    {
                        CurrentState = STATES.SHOOT_UP;
                    }
                    else
                    if (distx > shootDistXFar || distx < shootDistXNear)
                    {
                        if (chargeTime.isReady())
                        {
                            CurrentState = STATES.CHARGE_REV;
                        }
                    }
                    else
                    {
                        CurrentState = STATES.SHOOT;
                    }
                }
                break;
            // checkAttackTimer = 0 lets the next CheckAttack run without waiting.
            case STATES.POST_SWIPE:
                if (stateTime > postDiveRecoverTime)
                {
                    checkAttackTimer = 0;
                    CurrentState = STATES.STAND;
                }
                break;
            case STATES.KNOCK_BACK:
                if (AnimDone())
                {
                    CurrentState = STATES.STAND;
                }
                break;
            case STATES.FALL_RECOVER:
                if (AnimDone())
                {
                    CurrentState = STATES.STAND;
                }
                break;
            case STATES.FLYBY_SPECIAL:
                // Bends the fly-by upward; the flames start once the Scarab is rising.
                vel.Y += flyBySpecialYAcc * timestep;
                if (vel.Y > 0)  // light the jets when head begins to rise
                {
                    spewFire(newThreadIndex);
                }
                break;
            case STATES.CHARGE_REV:
                if (AnimDone())
                {
                    CurrentState = STATES.CHARGE;
                }
                break;
            case STATES.CHARGE:
                if (flying)
                {

                    // A flying charge ends when the Scarab leaves flyRangeVol or chargeTime runs
                    // out, whichever comes first.
                    if (!ObjInVolume(flyRangeVol, (GameObj)this))
                    {
                        CurrentState = STATES.CHARGE_END;
                        break;
                    }
                    if (chargeTime.isReady())
                    {
                        CurrentState = STATES.CHARGE_END;
                        break;
                    }
                }
                else
                {  // walking grounded version
                    // A grounded charge sweeps its hit box every frame. Hitting the hero's
                    // skeleton object ends the charge with a hard punch and a shake, while other
                    // hits keep it going.
                    didDamage = false;
                    GameObj hitObj = AttackDamageFull(pos +
                        new Vector2(chargeDamageOffset.X * FacingDirX, chargeDamageOffset.Y),
                        chargeDamageSize.X, chargeDamageSize.Y,
                        DamageAttackAmount(chargeDamage), 17, DamageInfo.Style.HEAVY_CONTACT, newThreadIndex);

                    if (hitObj != null)
                    {
                        if (hitObj is SamSkelObj)
                        {
                            CurrentState = STATES.CHARGE_END;

                            Vector2 punchVel = new Vector2(facingDirX * punchSpeedX, punchSpeedY);
                            GetHero().PunchedHard(punchVel, punchTime);
                            PlaySound("ExplosionKamikaze");
                            MidGameAccess.CamShakeAndControllerVibration(LevelAccess.Rand, 0.5f, 10, 800, 10, 10, 1000);
                            break;
                        }
                    }
                    if (chargeTime.isReady())
                    {
                        CurrentState = STATES.CHARGE_END;
                        break;
                    }
                }
                // Example with chargeTime at 3000: for the first 2700 units vel.X grows by 0.001
                // per unit until it is at least 0.4. It then brakes at 0.0009 per unit, and is
                // clamped at zero rather than reversing.
                if (chargeTime.percentDone() < 0.9f)
                {
                    if (Math.Abs(vel.X) < maxChargeVel)
                    {
                        vel.X += facingDirX * chargeAccel * timestep;
                    }
                }
                else
                {  // slow to a stop at end
                    if (Math.Abs(vel.X) > 0)
                    {
                        vel.X -= facingDirX * chargeAccel * timestep * 0.9f;
                        if (vel.X * facingDirX < 0)
                        {
                            vel.X = 0;
                        }
                    }
                }
                // Vertical steering towards yChargeSize below the hero, applied only while |vel.Y|
                // is under maxChargeVelY. In the last tenth of the charge, MathHelp.Decel is
                // called on vel.Y with chargeDecel.
                if (flying)
                {
                    HeroObj hero = GetHero();
                    float playDistY = hero.Pos.Y - pos.Y;
                    if (chargeTime.percentDone() < 0.9f)
                    {
                        if (Math.Abs(vel.Y) < maxChargeVelY)
                        {
                            if (playDistY > yChargeSize)
                            {
                                vel.Y += chargeAccel * timestep;
                            }
                            else if (playDistY < yChargeSize)
                            {
                                vel.Y -= chargeAccel * timestep;
                            }
                        }
                    }
                    else
                    {  // slow to a stop at end
                        vel.Y = MathHelp.Decel(vel.Y, timestep, chargeDecel);
                    }
                }
                break;
            case STATES.CHARGE_END:
                if (AnimDone())
                {
                    CurrentState = STATES.STAND;
                }
                break;
            case STATES.RUN:
                // The wound sound plays as the run animation passes frame 1.
                if (JustPastFrame(1))
                {
                    playWoundSound();
                }
                CheckAttack(frameTime);
                break;
            case STATES.SHOOT:
                spewFire(newThreadIndex);
                if (AnimDone())
                {
                    CurrentState = STATES.STAND;
                }
                break;
            case STATES.SHOOT_UP:
                spewFire(newThreadIndex);
                if (AnimDone())
                {
                    CurrentState = STATES.STAND;
                }
                break;
            case STATES.JUMP_UP_PAD:
                // Holds the pad's horizontal speed, then hands over to FALLING after
                // jumpPadLaunchTime.
                vel.X = jumpPadVel.X;
                if (stateTime > jumpPadLaunchTime)
                {
                    CurrentState = STATES.FALLING;
                }
                break;
            case STATES.DIE:
                if (AnimDone())
                {
                    // Once the death animation ends, a body in the air goes back to FALLING to
                    // land. On the ground it becomes DEAD_VISIBLE, because fadesOnDeath is false.
                    if (groundInfo.OnGround)
                    {  // fade on the ground
                        if (fadesOnDeath)
                        {

                            bodyTimer.update(timestep);
                            Alpha = 1 - bodyTimer.percentDone();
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
                    else  // fall to the ground
                    {
                        CurrentState = STATES.FALLING;
                    }
                }
                break;
        }

        GatherCollExtents(newThreadIndex);
    }

    /// <summary>
    /// Returns false for non-positive damage, while invincible, or when already dead. A hit that
    /// brings health to zero or below switches to DIE. Otherwise it updates the target, helper
    /// thresholds, hit effects and knockback.
    /// </summary>
    public override bool DamageHit(DamageInfo damage)
    {
        if (damage.amount <= 0)
            return false;
 
        // The hit direction runs from the struck collision part, or from the centre when there is
        // none. It is normalized for the hit effects.
        Vector2 refine = Vector2.UnitY;
        if (damage.hitColl != null)
        {
            refine = damage.hitPos - damage.hitColl.Pos;
        }
        else
        {
            refine = damage.hitPos - Pos;
        }
        refine.Normalize();

        if (Enemy.invincible)
        {
            return false;
        }

        base.DamageHit(damage);
        bool usedGraphic = false;
        // oldHealth is taken before DamageReduceBloodCheck so threshold crossings can be detected
        // afterwards.
        float oldHealth = health;
        if (MidGame.videoCaptureModeOn)
        {
        }
        else
            usedGraphic = DamageReduceBloodCheck(damage.amount);

        if (!dead)
        {
            if (health <= 0)
            {
                Enemy.StandardDamageEffects(this, damage.hitPos, refine, 1);
                CurrentState = STATES.DIE;
                return true;
            }
            SetObjToAttack(damage.damager);

            // see if it's time to call for help
            if (healthThresholdIndex < helpSpawnTriggerHealthPercentage.Length)
            {
                float threshold = helpSpawnTriggerHealthPercentage[healthThresholdIndex] * healthMax;
                if (oldHealth > threshold && health <= threshold)
                {
                    if (helpSpawnTriggerObj[healthThresholdIndex] != null)
                    {
                        helpSpawnTriggerObj[healthThresholdIndex].activate();
                    }
                    healthThresholdIndex++;
                }
            }

            // only add damage effects if it is not a bullet and the blood graphic was used
            if (!(damage.damager is Shot || !usedGraphic))
            {
                Enemy.StandardDamageEffects(this, damage.hitPos, refine, 1);
            }
            attackAwareTimer.reset();

            // Damage adds up towards knockback. Knockback is only entered on the ground and never
            // restarts while one is already playing.
            knockbackTracker.addDamage(damage.amount);
            if (knockbackTracker.isReady() && 
                groundInfo.OnGround && state != STATES.KNOCK_BACK  // already in knockback recovery
                )
            {
                PlaySound("ScarabHurt");
                CurrentState = STATES.KNOCK_BACK;
            }


            return true;
        }
        return false;
    }

    /// <summary>
    /// Emits one flame per call when the frame is in the firing window and betweenFlames is ready.
    /// The flame is placed at joint fireJoint and aimed along its draw angle at fireSpeed, and the
    /// flame cue stops after the window.
    /// </summary>
    protected void spewFire(int newThreadIndex)
    {
        float currentFrame = GetAnimFrame();
        if ((currentFrame >= shootFrameStart ||
            flying && currentFrame >= shootFrameStartFlying)
            && currentFrame <= shootFrameEnd && betweenFlames.isReady())
        {
             PlayShootSound();
             betweenFlames.reset();
             ManyList objList = ScarabFlame.ObjListAccess;
             // GetNew can return null when the pool has no free flame; that frame then emits
             // nothing.
             ScarabFlame fire = (ScarabFlame)objList.GetNew();
             if (fire != null)
             {
                 Joint toPlaceShotOn = GetJoint(fireJoint);
                 if (toPlaceShotOn == null)
                     return;

                 Vector2 refine = toPlaceShotOn.DrawPos;
                 float drawAngle = toPlaceShotOn.drawInfo.angle;
                 // Facing left mirrors the angle as π minus the joint angle. Example: 0.3 rad
                 // becomes about 2.84 rad.
                 if (facingDirX < 0)
                 {
                     drawAngle = -toPlaceShotOn.drawInfo.angle;
                     drawAngle += MathHelper.Pi;  // half rotation
                 }

                 Vector2 shotVel = fireSpeed * MathHelp.AngToVector(drawAngle);

                 fire.Fire(objList,
                            refine,
                            facingDirX,
                            1,
                            shotVel,
                            newThreadIndex);
                 shotsFired++;
             }
        }
        if (currentFrame > shootFrameEnd)
        {
            StopSound(ref shootSound);
        }
    }
    /// <summary>
    /// Distance to the hero's PosSam, or 0 when there is no hero.
    /// </summary>
    protected float heroDist()
    {
        HeroObj hero = GetHero();
        if (hero == null)
            return 0;

        Vector2 posSam = hero.PosSam;
        return (float)(Math.Abs((posSam - this.pos).Length()));
    }

    /// <summary>
    /// Faces right when the hero's PosSam is strictly to the right, otherwise left; an equal X
    /// faces left.
    /// </summary>
    protected void facePlayer()
    {
        HeroObj hero = GetHero();
        if (hero == null)
            return;

        if (hero.PosSam.X > pos.X)
        {
            FacingDirX = 1;
        }
        else
        {
            FacingDirX = -1;
        }

    }

    public override void playDeathSound()  // not the looped one, this one happens once
    {
        base.playDeathSound();
    }

    public override void playWalkSound()
    {
        base.playWalkSound();
    }

    public void playBiteSound()
    {
    }
    public override void playWoundSound()
    {

        base.playWoundSound();
    }
    public override void playFireSound()
    {

        base.playFireSound();
    }

    public override void playSightSound()
    {
        base.playSightSound();
    }

    /// <summary>
    /// Stops both cues before the base teardown.
    /// </summary>
    public override void Die()
    {
        StopSound(ref loopSound);
        StopSound(ref shootSound);
        base.Die();
    }

    /// <summary>
    /// Clears static state as well, so the next level rebuilds the pools and the shared draw-node
    /// reference. Nulling the helper slots drops references to level objects.
    /// </summary>
    public override void LevelDestroy()
    {
        base.LevelDestroy();   // get local references
        LevelDestroyStatic();  //  remove static 

        StopSound(ref loopSound);
        StopSound(ref shootSound);
        if (staticDrawNodeReference != null)
        {
            staticDrawNodeReference = null;
        }

        for (int i = 0; i < helpSpawnTriggerObj.Length; i++ )
        {
            helpSpawnTriggerObj[i] = null;
        }

    }

    /// <summary>
    /// Hides or shows joint 106 by setting its alpha to -1 or 1.
    /// </summary>
    protected void hideShadow()
    {
        GetJoint(106).Alpha = -1;
    }

    protected void showShadow()
    {
        GetJoint(106).Alpha = 1;
    }

    // ManyList

    static ManyList objList = null;
    /// <summary>
    /// Number of Scarabs made up front when the pool is first created.
    /// </summary>
    static int preMakeObjList = 5;

    /// <summary>
    /// Also clears the flame pool. destroyObjList nulls objList before calling back here, so the
    /// mutual calls end at its null check.
    /// </summary>
    public static void LevelDestroyStatic()
    {
        ScarabFlame.LevelDestroyStatic();
        destroyObjList();
    }

    public static ManyList ObjListAccess
    {
        get { return objList; }
    }

    /// <summary>
    /// Builds the pool once. It makes preMakeObjList instances, then DieAll marks them all free, so
    /// GetNew can hand them out later.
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
        // GetNew returns null when no free entry exists. A new Scarab is then spawned into the
        // given layer and added to the list.
        Scarab newObj = (Scarab)objList.GetNew();
        // check if table needs to spawn a new one
        if (newObj==null)
        {
            newObj = (Scarab)GameObj.SpawnObj("Scarab", obj, obj, obj.Pos, 0, obj.Scale, 1, 1, obj.LevelAccess, useLayer, GameObj.AddStyle.IN_SPECIFIC_LAYER);
            newObj.ManyNode = objList.AddNewObj(newObj);
            newObj.ManyListAccess = newManyList;

            obj.ASSERT(obj.DepthFull == 0, "DepthFull is not zero for this shot--probably an object in the wrong layer.");
        }
        // Every pooled Scarab, new or reused, records obj as its maker.
        newObj.Maker = obj;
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

    //---------------------- QUICKSAVE -------------
    public override void QuickSave(BinaryWriter fs)
    {
        // Writes after the base data: flying, then flyRangeLink, as text lines. QuickLoad must
        // read them back in this order.
        base.QuickSave(fs);
        AddTextLine(fs, flying.ToString());
        AddTextLine(fs, flyRangeLink.ToString());
    }

    /// <summary>
    /// Reads fields in the order QuickSave wrote them. It restores flying through the property,
    /// re-resolves the range volume and re-enters the saved state to replay its entry actions.
    /// loadVel is restored for the fly-by, whose entry would overwrite vel, and a triggered boss
    /// past INIT becomes BossCurrent again.
    /// </summary>
    public override void QuickLoad(BinaryReader sr)
    {
        base.QuickLoad(sr);
        STATES holdState = state;
        // The Flying setter can change the state when the base data left the Scarab in FALLING, so
        // the saved state is re-applied below.
        Flying = ReadBool(sr);
        flyRangeLink = ReadIntInternational(sr);
        flyRangeVol = ConnectVolume(flyRangeLink);
        CurrentState = holdState;
        if (state == STATES.FLYBY_SPECIAL)
        {
            vel = loadVel;
        }

        if (!IsDead() && triggerObj != null && flyIntroDestVol != null && state != STATES.INIT)
        {
            MidGame.BossCurrent = this;
        }
    }

}
