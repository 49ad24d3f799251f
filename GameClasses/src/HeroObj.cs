using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.IO;


public class HeroObj : GameObj
{
    public static ControlConfig[] controlConfig = new ControlConfig[MidGame.PLAYER_MAX];

    public int playerPadIndex = 0;
    private bool oldMouseJumpPadButtonDown = false;

    private enum STATES : int
    {
        INIT = 0,
        TIME_WARP_START_INIT,
        TIME_WARP_START,
        STAND,
        RUN,
        JUMP_UP,
        JUMP_UP_PAD,
        PUNCHED_HARD,
        JUMP_DOWN,
        MOVIE_FALL,
        JUMP_THROUGH_DOWN,
        TRAMPOLINE_UP,
        SHOOT,
        DIE,
        DEAD,
    }

    private STATES currentState;

    //smooth the damage indicator when taking fast damage
    private static float maxHudDamage = 8;
    private static float minHudDamage = 5;

    private static float chilledDamageMod = 0.5f;
    private static float chilledDamageMax = 5;

    private DamageTimeTracker hudFuzz = new DamageTimeTracker(30, 10);

    private bool confusion = false;
    //helps with quickselection menu
    private DelayTimer quickSelectTimer = new DelayTimer(250f);

    //game logic time (no UpdateModifier, not affected by pause menu time stop)
    public float confusionTime = 0;
    public float maxConfusionTime = 8000; //8 seconds of confusion

    public bool Confused
    {
        get { return confusion; }
        set
        {
            confusion = value;
            if (confusion)
            {
                HudObj.staticHud.damageEdge.DrawColor = HudObj.loveColor;
                confusionTime = maxConfusionTime;
            }
            else
            {
                HudObj.staticHud.damageEdge.DrawColor = HudObj.hurtColor;
            }
        }
    }

    public static bool validLevelStart = false;
    public static bool timerNeedReset = false;
    private static float levelTimePlayed = 0;
    public static float LevelTimePlayed
    {
        get { return levelTimePlayed; }
        set { levelTimePlayed = value; }
    }

    //the current and previous skeleton objects in use
    private SamSkelObj walkShootSamObj;
    private SamSkelObj lastSamObj = null;
    private SamSkelObj currentSamObj = null;

    public override Vector2 Pos
    {
        get { return base.Pos; }
        set { base.Pos = value; }
    }

    public Vector2 PosSam
    {
        get { return currentSamObj.Pos; }
        set
        {
            currentSamObj.Pos = value;
            Pos = value;
        }
    }

    public override float UniformScale
    {
        get { return Math.Abs(Scale.X); }
        set { ScaleSam = new Vector2(value, value); }
    }

    private Vector2 ScaleSam
    {
        get { return currentSamObj.Scale; }
        set
        {
            currentSamObj.Scale = value;
            Scale = value;
        }
    }

    public override int FacingDirX
    {
        get { return currentSamObj.FacingDirX; }
        set
        {
            if (currentSamObj != null)
            {
                currentSamObj.FacingDirX = value;
                for (int i = 0; i < gunsPossible.Length; i++)
                {
                    if (gunsPossible[i] != null && heroPersist.gunsCollected[i])
                    {
                        gunsPossible[i].FacingDirX = value;
                    }
                }
                gunStackerObj.FacingDirX = value;
            }
            else
            {
                facingDirX = value;
            }
        }
    }

    private SamSkelObj CurrentSamObj
    {
        get { return currentSamObj; }
        set
        {
            if (currentSamObj != value)
            {
                if (currentSamObj != null)
                {
                    currentSamObj.StopLayeredAnim();
                }

                lastSamObj = currentSamObj;
                if (lastSamObj != null)
                {
                    lastSamObj.CollOn = false;
                    lastSamObj.Updated = false;
                }

                currentSamObj = value;
                currentSamObj.CollOn = true;

                if (lastSamObj != null)
                {
                    PosSam = lastSamObj.Pos;
                    FacingDirX = lastSamObj.FacingDirX;
                }

                currentSamObj.Updated = true;
                currentSamObj.UniformScale = UniformScale;

                if (CanShoot)
                {
                    wantsShooting = false;
                }

                if (currentSamObj == walkShootSamObj)
                {
                    samType = SAM_TYPES.RUN_SHOOT;
                }
            }
        }
    }

    private STATES CurrentState
    {
        get { return currentState; }
        set
        {
            STATES lastState = currentState;

            switch (lastState)
            {
                case STATES.TIME_WARP_START:
                    DrawOn = true;
                    break;
                case STATES.TIME_WARP_START_INIT:
                    DrawOn = true;
                    break;
            }

            currentStateTime = 0;
            currentState = value;

            switch (currentState)
            {
                case STATES.INIT:
                    CurrentSamObj = walkShootSamObj;
                    break;
                case STATES.TIME_WARP_START_INIT:
                    lastHurtTimer = 0;
                    sparkTimer = 0;
                    CurrentSamObj = walkShootSamObj;
                    PlayAnimSam((int)ANIMS_RUN_SHOOT.JUMP_DOWN, jumpDownBlendTime, playSpeed);
                    DrawOn = false;
                    break;
                case STATES.TIME_WARP_START:
                    DrawOn = false;
                    break;
                case STATES.STAND:
                    jumppadFastX = false;
                    noShootOrAimTimer = 0;
                    vel.X = 0;
                    CurrentSamObj = walkShootSamObj;
                    DecideStandAnimation();
                    break;
                case STATES.RUN:
                    CurrentSamObj = walkShootSamObj;
                    DecideRunAnimation();
                    if (lastState == STATES.STAND)
                    {
                        SetAnimFrameSam(24);
                    }
                    nonRunningTimer = 0;
                    break;
                case STATES.JUMP_UP:
                    jumppadFastX = false;
                    CurrentSamObj = walkShootSamObj;
                    PlayAnimSam((int)ANIMS_RUN_SHOOT.JUMP_UP, jumpUpBlendTime, playSpeed);
                    holdingJumpUp = true;
                    break;
                case STATES.JUMP_UP_PAD:
                    CurrentSamObj = walkShootSamObj;
                    PlayAnimSam((int)ANIMS_RUN_SHOOT.JUMP_UP, jumpUpBlendTime, playSpeed);
                    holdingJumpUp = true;
                    break;
                case STATES.PUNCHED_HARD:
                    CurrentSamObj = walkShootSamObj;
                    PlayAnimSam((int)ANIMS_RUN_SHOOT.JUMP_UP, jumpUpBlendTime, playSpeed);
                    holdingJumpUp = true;
                    break;
                case STATES.TRAMPOLINE_UP:
                    CurrentSamObj = walkShootSamObj;
                    PlayAnimSam((int)ANIMS_RUN_SHOOT.JUMP_UP, AnimBlend.defaultBlendTime, playSpeed);
                    break;
                case STATES.JUMP_THROUGH_DOWN:
                    CurrentSamObj = walkShootSamObj;
                    PlayAnimSam((int)ANIMS_RUN_SHOOT.JUMP_DOWN, jumpDownBlendTime, playSpeed);
                    break;
                case STATES.JUMP_DOWN:
                    CurrentSamObj = walkShootSamObj;
                    PlayAnimSam((int)ANIMS_RUN_SHOOT.JUMP_DOWN, jumpDownBlendTime, playSpeed);
                    break;
                case STATES.DIE:
                    vel = Vector2.Zero;
                    currentSamObj.StopLayeredAnim();
                    CurrentSamObj = walkShootSamObj;
                    PlayAnimSam((int)ANIMS_RUN_SHOOT.DIE_GROUND, AnimBlend.defaultBlendTime, playSpeed);
                    dead = true;
                    heroPersist.health = 0;
                    CurrentSamObj.CollOn = false;
                    heroPersist.registerDeath();
                    break;
                case STATES.DEAD:
                    CurrentSamObj = walkShootSamObj;
                    break;
            }
        }
    }

    //timers
    private float nonRunningTimer = 0;
    private float currentStateTime = 0;
    private float invincibleTimer = invincibleTime;	// If > 0 temporarily invincible
    public float invincEffectTimer = 0;
    private bool dead = false;
    private int lifeCurrentNum = lifeMax;

    //last Y pos of ground hit
    private Vector2 lastCollGroundHit = Vector2.Zero;

    private Vector2 oldPos = Vector2.Zero;

    private Vector2 lastSafePos = Vector2.Zero;

    public static bool cheatsOn = false;

    //for loading from another object like a MovieScript
    public float Health
    {
        get { return heroPersist.health; }
        set { heroPersist.health = value; }
    }

    private static bool invincible = false;
    private static float invincibleTime = 800;
    public float HealthMax
    {
        get { return heroPersist.healthMax; }
        set { heroPersist.healthMax = value; }
    }

    private float armorMax = 100;
    public float ArmorMax
    {
        get { return armorMax; }
        set { armorMax = value; }
    }

    public float Armor
    {
        get { return heroPersist.armor; }
        set { heroPersist.armor = value; }
    }

    //static because many other objects need a reference to it
    public static bool Invincible
    {
        get { return invincible; }
        set
        {
            if (invincible != value)
            {
                invincible = value;
            }
        }
    }
    public static float invincEffectTime = 100;

    public Vector2 padMoveInput = Vector2.Zero;

    //a way to let classes like MovingMovieModel 
    //control the hero instead of the gamepad
    protected bool exteriorControl = false;
    public bool ExteriorControl
    {
        get { return exteriorControl; }
        set { exteriorControl = value; }
    }

    protected AttachInfo attachInfo = null;
    protected GameObj attachedObj = null;
    public GameObj AttachedObj
    {
        get { return attachedObj; }
        set { attachedObj = value; }
    }

    private Vector2 vel = Vector2.Zero;

    private float jumpThroughLastY = 0;

    private bool realJumpPadMovement = true;
    private bool holdingJumpUp = false;
    private bool oldHoldingJumpButtonDown = false;
    private bool oldHoldingJumpDownButtonDown = false;
    private static float damageMaxEffect = 30;
    private static int damageEffectMin = 3;
    private static int damageEffectAdd = 8;
    private static float damageEffectSpan = 0.3f;
    private static float damageEffectSpanAdd = 2;
    private static float damageEffectScaleAddSpark = 0.5f;
    private static float damageEffectScaleAddBlood = 1;
    private float trampolineUpTime = 900;

    private static float deadWaitTime = 2000;

    private static int lifeMax = 9;

    private bool didJump = false;

    public static float gravity = -0.002f;
    private float walkSpeed = 0.43f;

    private bool jumppadStartedUp = false;
    private bool jumppadFastX = false;

    public GroundInfo groundInfo = new GroundInfo();

    private bool touchingSticky = false;
    private bool touchingLava = false;

    private float noShootOrAimTimer = 0;
    public float NoShootOrAimTimer { set { noShootOrAimTimer = value; } }

    private bool didDamage = false;

    private static float damageExplosionReduce = 0.5f;

    public static int envCamCollFlags = 2;

    public static int envCollFlags = 64;		// Bottom Left Type Sensors

    public static int jumpthroughCollFlags = 160;

    public static int downCollFlags =
        jumpthroughCollFlags |
        16448;

    public static int sideCollFlags = 32;

    private static float armorDeflectionPercent = 0.5f;

    private float punchedHardLaunchTime = 1200;

    //very short time between sparking effects
    private float sparkTimer = 0;

    private static Vector2 pickupHalfSize = new Vector2(25, 25);
    public static int pickupCollFlags = 4;

    public static float lastHurtTime = 1300;
    public static float lastHurtTimeShake = 500;

    //the box sent out in front of the camera to determine the pushdown of the camera
    private static float camYPlayerOffset = 39;
    private static float camYOffset = 200 + camYPlayerOffset;
    private static float camDownTestLen = 500;

    //right stick acceleration limits
    private static float camStickAddX = 200;
    private static float camStickAddYDown = 30;
    private static float camStickAddYUp = 80;
    private static float camStickAccX = 0.3f;
    private static float camStickAccY = 0.3f;
    private static float camStickDecelX = 0.05f;
    private static float camStickDecelY = 0.05f;

    private static float spawnEffectsTime = 80;

    public static float jumpUpSpeed = 0.6f;

    public static float jumpPadSpeedX = 0.7f;
    public static float jumpPadSpeedXSticky = 0.3f;
    public static float jumpPadSpeedY = 0.7f;
    public static float jumpPadSpeedYSticky = 0.35f;

    public static float jumpDownThroughSpeed = -0.01f;

    private static float jumpUpSpeedHold = 0.0013f;
    private static float trampUpSpeedHold = 0.007f;
    public static float jumpUpHoldTime = 635;
    private static float jumpDownThroughMaxTime = 800;

    public static float superSpeedWalk = 0.8f;
    public static float walkSpeedDef = 0.43f;
    private static float walkSpeedSticky = 0.17f;
    private static float airSideAcc = 0.007f;
    private static float jumpPadAcc = 0.0007f;
    private static float airDownDecel = 0.0015f;

    //the default collision tests
    private static float headUpTestLen = 150;
    private static float footDownTestLen = 300;
    private static float footDownTestAttachedLen = 450;
    private static float jumpthroughUpTest = 500;
    private static float forwardTestLen = 160;

    private HeroGun rightGun = null;

    private static float realFallTime = 150;
    private static float stillJumpTime = 150;

    private GameObj[] collTestList;

    private Cue samSound;

    private Vector2 padRightStickDir;
    private Vector2 lastReticuleAimDir;
    private Vector2 padRightStickDirOld;

    private AnimNode armRedrawNode;

    public static int neckJointId = 21;

    private static float jumpPadLaunchTime = 1200;

    #region GUN STACKER
    public static int maxGunsPerType = 8;
    private int maxGunTests = 64;

    public HeroGun[] gunsPossible;
    public HeroGun[] gunsStackedCurrent;
    private Jumppad oldJumpPad;

    public static int gunStackerConnecterMax = 24;
    #endregion

    //sprites to hide the disconnect between arms and body
    public static int leftShoulderJointId = 18;
    public static int rightShoulderJointId = 14;

    public static int rightGunExitJointId = 16;
    protected static int armRedrawJointId = 14;

    //reticule
    protected GameObj reticule = null;
    protected GameObj reticuleFar = null;
    public GameObj ReticuleAccess
    {
        get { return reticule; }
        set { reticule = value; }
    }

    private HeroPersist heroPersist = null;
    public HeroPersist HeroPersistAccess
    {
        get { return heroPersist; }
        set { heroPersist = value; }
    }

    private bool needsReloadAnim = false;

    protected Vector2 aimDir;
    protected Vector2 rawAimDir;
    protected Vector2 rawMoveDir;
    public Vector2 AimDir
    {
        get { return aimDir; }
        set { aimDir = value; }
    }
    public Vector2 RawMoveDir
    {
        get { return rawMoveDir; }
    }

    public int CurrentGunIndex
    {
        get
        {
            return heroPersist.currentGunIndex;
        }
    }

    private GameObj gunStackerObj;
    private static float gunStackerXOfs = 100;
    private static float gunStackerYOfs = 100;
    private static float gunStackerYMin = 0.1f;
    private static float gunStackerYFudge = 0.01f;		
    private float gunStackerYTarget = 1;
    private bool wantsShooting = false;
    public bool WantsShooting { set { wantsShooting = value; } }
    public bool CanShoot
    {
        get { return true; }
    }
    private float gunStackerYLerp = 0.1f;
    private float currentGunUseTimer = 0;

    private static float reticuleScale = 1;

    public static int gnarrCount = 0;
    public static int dinoSaveCount = 0;
    public static int gnarrCeilCount = 0;

    public float LastHurtTimer
    {
        get { return lastHurtTimer; }
    }

    public HeroGun RightGun
    {
        get { return rightGun; }
    }

    private float lastHurtTimer = 0;

    private static float shootTargetAngleRange = 0.9f;
    private static float shootTargetDistRange = 1000;

    private GameObj shootTarget = null;

    //the actual reticle position being used
    private Vector2 rightGunReticuleAimPos = Vector2.Zero;
    private Vector2 rightGunReticuleAimPosFar = Vector2.Zero;

    //where the reticule starts
    private float startReticuleDist = 2000;
    private float drawReticuleDist = 250;

    private float startBackArmAngle = 0;

    private float targetAimAngle = 0;

    private int hasAutoSaved = 0;

    private bool gunCheat = false;

    public bool NeedsAutoSave()
    {
        return hasAutoSaved != (int)AUTOSAVE.SAVE_COMPLETE;
    }

    #region SETUP
    public override void Initialize(Level newLevel, Vector2 startPos, string objName)
    {
        base.Initialize(newLevel, startPos, objName);

        drawNodeName = "rectVol";
        gameplayName = "";
    }

    public static void StaticInit()
    {
        for (int i = 0; i < controlConfig.Length; ++i)
        {
            controlConfig[i] = new ControlConfig();
        }
    }


    public override void PostLoad()
    {
        base.PostLoad();

        CamAccess.FirstGameZoom = true;

        HeroPersistAccess = MidGame.heroPersist;

        walkShootSamObj = (SamSkelObj)SpawnObj("SamSkelObj", this,
            this,
            walkShootDrawNodeStr,
            walkShootGameplayStr,
            pos, Angle, Scale, 1, 1, level, layer, AddStyle.DONT_ADD);
        walkShootSamObj.HeroOwner = this;

        reticule = SpawnObj("HeroReticule", this,
            this,
            "",	//drawNodeName
            "hero\\reticule",	//gameplayName
            Pos, Angle,
            reticuleScale * 0.5f * Scale, 1, 1, level, Layer, AddStyle.DONT_ADD);

        reticuleFar = SpawnObj("HeroReticule", this,
            this,
            "hero\\reticulefar",	//drawNodeName
            "hero\\reticule",	//gameplayName
            Pos, Angle,
            reticuleScale * Scale, 1, 1, level, Layer, AddStyle.DONT_ADD);

        // Set up gun arrays
        gunsStackedCurrent = new HeroGun[GunStack.stackMax];
        gunsPossible = new HeroGun[heroPersist.gunsQuickselect.Length * maxGunsPerType];

        int gunIndex = 0;
        for (int i = 0; i < maxGunsPerType; ++i)
        {
            AllocateWeapon(i, "GameClasses.MachinePistol",
                heroPersist.gunAmmos[HeroPersist.WEAPON_MACHINEPISTOL]);
        }

        gunIndex += maxGunsPerType;

        for (int i = 0; i < maxGunsPerType; ++i)
        {
            AllocateWeapon(i + gunIndex, "GameClasses.ShotGun",
                heroPersist.gunAmmos[HeroPersist.WEAPON_SHOTGUN]);
        }
        gunIndex += maxGunsPerType;

        for (int i = 0; i < maxGunsPerType; ++i)
        {
            AllocateWeapon(i + gunIndex, "TommyGun",
                heroPersist.gunAmmos[HeroPersist.WEAPON_TOMMYGUN]);
        }
        gunIndex += maxGunsPerType;

        for (int i = 0; i < maxGunsPerType; ++i)
        {
            AllocateWeapon(i + gunIndex, "GameClasses.LaserGun",
                heroPersist.gunAmmos[HeroPersist.WEAPON_LASERGUN]);
        }
        gunIndex += maxGunsPerType;

        for (int i = 0; i < maxGunsPerType; ++i)
        {
            AllocateWeapon(i + gunIndex, "RocketLauncher",
                heroPersist.gunAmmos[HeroPersist.WEAPON_ROCKETLAUNCHER]);
        }
        gunIndex += maxGunsPerType;

        for (int i = 0; i < maxGunsPerType; ++i)
        {
            AllocateWeapon(i + gunIndex, "Chainsaw",
                heroPersist.gunAmmos[HeroPersist.WEAPON_CHAINSAW]);
        }
        gunIndex += maxGunsPerType;

        for (int i = 0; i < maxGunsPerType; ++i)
        {
            AllocateWeapon(i + gunIndex, "GrenadeLauncher",
                heroPersist.gunAmmos[HeroPersist.WEAPON_GRENADELAUNCHER]);
        }
        gunIndex += maxGunsPerType;

        for (int i = 0; i < maxGunsPerType; ++i)
        {
            AllocateWeapon(i + gunIndex, "GameClasses.Flamethrower",
                heroPersist.gunAmmos[HeroPersist.WEAPON_FLAMETHROWER]);
        }
        gunIndex += maxGunsPerType;

        gunStackerObj = SpawnObj("GameObj", this,
            this,
            "hero\\gunstacker",		//drawNodeName
            "hero\\gunstacker",	//gameplayName
            pos, Angle, Scale, 1, 1, level, layer, AddStyle.DONT_ADD);
        gunStackerObj.A_U = true;
        gunStackerObj.PlayAnim(0, 0, 1);
        gunStackerObj.UniformScale = samScale;
        currentGunUseTimer = 0;

        Jumppad.SpawnShotList(this, layer);

        collTestList = new GameObj[4];

        CurrentState = STATES.INIT;

        attachInfo = new AttachInfo();

        dead = false;
        CollOn = false;
        CurrentSamObj.CollOn = true;

        lastSafePos = Pos;

        A_U = true;

        SetAlwaysUpdateLayers(true);

        // Point the correct quad by joint Id in the SAM skeleton
        AnimNode.RecurseFindQuadByJointId((AnimNode)currentSamObj.DrawNode.QuadMesh, armRedrawJointId, ref armRedrawNode);

        UniformScale = samScale;

        // set our gun stacking indices
        for (int i = 0; i < gunsPossible.Length; i++)
        {
            gunsPossible[i].GunStackIndex = -1;
        }
    }

    public void NextLevelStart(bool doTimeWarpIntro)
    {
        int orgWeaponSwitchRule = controlConfig[playerPadIndex].weaponSwitchRule;
        controlConfig[playerPadIndex].weaponSwitchRule = 1;

        heroPersist.Reset(false);

        if (!MidGame.ChallengeMode && !MidGameAccess.isSecretLoad && !MidGame.quickLoadActive)
        {
            validLevelStart = true;
            timerNeedReset = true;
        }

        // reposition hero?
        if (MidGameAccess.HeroStartOverride != Vector2.Zero)
        {
            WarpToPos(MidGameAccess.HeroStartOverride, true);
            MidGameAccess.HeroStartOverride = Vector2.Zero;
        }

        if (!MidGame.ChallengeMode)
        {
            MidGameAccess.loadPersistData();

            if (heroPersist.health <= 0)
            {
                heroPersist.health = HealthMax;
            }
        }
        else
        {
            heroPersist.HealthArmorReset();
        }

        //level presetup
        LevelPresetPowerups(NewGameMenu.levelIndex);
        
        int activeGunsFound = 0;
        for (int i = 0; i < heroPersist.gunsQuickselect.Length; i++)
        {
            activeGunsFound += heroPersist.gunsQuickselect[i].activeNum;
        }
        if (!MidGame.ChallengeMode && !heroPersist.gunsCollected[0])
        {
            NewGunGet(null, HeroPersist.WEAPON_MACHINEPISTOL);
            heroPersist.currentGunIndex = HeroPersist.WEAPON_MACHINEPISTOL;
        }

        controlConfig[playerPadIndex].weaponSwitchRule = orgWeaponSwitchRule;

        // pull out weapon
        if (heroPersist.currentGunIndex != -1)
            GunStackPullOut(heroPersist.currentGunIndex);

        if (doTimeWarpIntro && MidGameAccess.SecretNumber == -1)
        {
            CurrentState = STATES.TIME_WARP_START_INIT;
        }
    }

    public void AddToGunStack(int stackIndex, int gunPossibleIndex)
    {
        int gunPossibleIndexRemoved = -1;
        heroPersist.gunsQuickselect[stackIndex].AddToGunStack(gunPossibleIndex, ref gunPossibleIndexRemoved);
        gunsPossible[gunPossibleIndex].GunStackIndex = stackIndex;
    }

    public void AddToGunStack(int stackIndex, int slotRequestedIndex, int gunPossibleIndex, ref int gunPossibleIndexRemoved)
    {
        heroPersist.gunsQuickselect[stackIndex].AddToGunStack(slotRequestedIndex, gunPossibleIndex, ref gunPossibleIndexRemoved);
        gunsPossible[gunPossibleIndex].GunStackIndex = stackIndex;
    }

    public void RemoveFromGunStack(int stackIndex, int gunPossibleIndex, ref int gunPossibleIndexRemoved)
    {
        heroPersist.gunsQuickselect[stackIndex].RemoveFromGunStack(gunPossibleIndex, ref gunPossibleIndexRemoved);
        gunsPossible[gunPossibleIndexRemoved].GunStackIndex = -1;
    }

    public void GunStackRefresh()
    {
        if (heroPersist.currentGunIndex == -1 ||
            heroPersist.gunsQuickselect[heroPersist.currentGunIndex].activeNum <= 0)
        {
            WeaponSwitchRight(false);
        }
        else
        {
            SetWeapon(heroPersist.currentGunIndex, true);
        }

        GunStackPullOut(heroPersist.currentGunIndex);
    }

    private void AllocateWeapon(int newIndex, string spawnStr, HeroAmmo newAmmo)
    {
        gunsPossible[newIndex] = (HeroGun)SpawnObj(spawnStr, this,
            this,
             pos, Angle, Scale, 1, 1, level, layer, AddStyle.DONT_ADD);
        gunsPossible[newIndex].Ammo = newAmmo;
        gunsPossible[newIndex].StartRefire(0);
        gunsPossible[newIndex].OwnerHero = this;
        gunsPossible[newIndex].AttachJointId = rightGunExitJointId;
        gunsPossible[newIndex].UniformScale = samScale;
    }

    public int GetGunPossibleIndex(int gunListIndex)
    {
        return gunListIndex * maxGunsPerType;
    }

    private void LevelPresetPowerupsChallenge(int levelIndex)
    {
        heroPersist.jumppadAvailable = true;

        int gunQueueIndex;
        int gunIndex;
        switch (ChallengeMenu.levelIndex)
        {
            case 0:
                if (heroPersist.gunStackerConnecterCount < 3)
                    heroPersist.gunStackerConnecterCount = 3;

                //pistol
                GunGetCheat(null, 0, 1);

                // second weapon plus 3 ammo
                gunQueueIndex = 1;
                gunIndex = GetGunPossibleIndex(gunQueueIndex);
                GunGetCheat(null, gunQueueIndex, 4);
                AddToGunStack(gunQueueIndex, gunIndex + 1);
                AddToGunStack(gunQueueIndex, gunIndex + 2);
                AddToGunStack(gunQueueIndex, gunIndex + 3);

                GunStackRefresh();

                heroPersist.jumppadAvailable = true;

                break;
            case 1:
                if (heroPersist.gunStackerConnecterCount < 3)
                    heroPersist.gunStackerConnecterCount = 3;

                //pistol
                GunGetCheat(null, 0, 1);

                // second weapon plus 3 ammo
                gunQueueIndex = 5;
                gunIndex = GetGunPossibleIndex(gunQueueIndex);
                GunGetCheat(null, gunQueueIndex, 4);
                AddToGunStack(gunQueueIndex, gunIndex + 1);
                AddToGunStack(gunQueueIndex, gunIndex + 2);
                AddToGunStack(gunQueueIndex, gunIndex + 3);

                GunStackRefresh();
                break;
            case 2:
                if (heroPersist.gunStackerConnecterCount < 10)
                    heroPersist.gunStackerConnecterCount = 10;

                //pistol
                GunGetCheat(null, 0, 1);

                gunQueueIndex = 5;
                gunIndex = GetGunPossibleIndex(gunQueueIndex);
                GunGetCheat(null, gunQueueIndex, 2);
                AddToGunStack(gunQueueIndex, gunIndex + 1);

                gunQueueIndex = 1;
                GunGetCheat(null, gunQueueIndex, 2);
                gunIndex = GetGunPossibleIndex(gunQueueIndex);
                AddToGunStack(gunQueueIndex, gunIndex + 1);

                gunQueueIndex = 2;
                GunGetCheat(null, gunQueueIndex, 4);
                gunIndex = GetGunPossibleIndex(gunQueueIndex);
                AddToGunStack(gunQueueIndex, gunIndex + 1);
                AddToGunStack(gunQueueIndex, gunIndex + 2);
                AddToGunStack(gunQueueIndex, gunIndex + 3);

                gunQueueIndex = 4;
                GunGetCheat(null, gunQueueIndex, 4);
                gunIndex = GetGunPossibleIndex(gunQueueIndex);
                AddToGunStack(gunQueueIndex, gunIndex + 1);
                AddToGunStack(gunQueueIndex, gunIndex + 2);
                AddToGunStack(gunQueueIndex, gunIndex + 3);

                GunStackRefresh();

                heroPersist.jumppadAvailable = true;
                break;
            case 3:
                if (heroPersist.gunStackerConnecterCount < 3)
                    heroPersist.gunStackerConnecterCount = 3;

                //pistol
                GunGetCheat(null, 0, 1);

                // second weapon plus 3 ammo
                gunQueueIndex = 3;
                gunIndex = GetGunPossibleIndex(gunQueueIndex);
                GunGetCheat(null, gunQueueIndex, 4);
                AddToGunStack(gunQueueIndex, gunIndex + 1);
                AddToGunStack(gunQueueIndex, gunIndex + 2);
                AddToGunStack(gunQueueIndex, gunIndex + 3);

                GunStackRefresh();
                break;

            case 4:
                if (heroPersist.gunStackerConnecterCount < 3)
                    heroPersist.gunStackerConnecterCount = 3;

                //pistol
                GunGetCheat(null, 0, 1);

                // second weapon plus 3 ammo
                gunQueueIndex = 7;
                gunIndex = GetGunPossibleIndex(gunQueueIndex);
                GunGetCheat(null, gunQueueIndex, 4);
                AddToGunStack(gunQueueIndex, gunIndex + 1);
                AddToGunStack(gunQueueIndex, gunIndex + 2);
                AddToGunStack(gunQueueIndex, gunIndex + 3);

                GunStackRefresh();
                break;

            case 5:
                if (heroPersist.gunStackerConnecterCount < 3)
                    heroPersist.gunStackerConnecterCount = 3;

                //pistol
                GunGetCheat(null, 0, 1);

                // second weapon plus 3 ammo
                gunQueueIndex = 6;
                gunIndex = GetGunPossibleIndex(gunQueueIndex);
                GunGetCheat(null, gunQueueIndex, 4);
                AddToGunStack(gunQueueIndex, gunIndex + 1);
                AddToGunStack(gunQueueIndex, gunIndex + 2);
                AddToGunStack(gunQueueIndex, gunIndex + 3);

                GunStackRefresh();
                break;

            case 6:
                if (heroPersist.gunStackerConnecterCount < 3)
                    heroPersist.gunStackerConnecterCount = 3;

                gunQueueIndex = 0;
                gunIndex = GetGunPossibleIndex(gunQueueIndex);
                GunGetCheat(null, gunQueueIndex, 4);
                AddToGunStack(gunQueueIndex, gunIndex + 1);
                AddToGunStack(gunQueueIndex, gunIndex + 2);
                AddToGunStack(gunQueueIndex, gunIndex + 3);

                GunStackRefresh();

                break;
            case 7:
                if (heroPersist.gunStackerConnecterCount < 3)
                    heroPersist.gunStackerConnecterCount = 3;

                //pistol
                GunGetCheat(null, 0, 1);

                // second weapon plus 3 ammo
                gunQueueIndex = 2;
                gunIndex = GetGunPossibleIndex(gunQueueIndex);
                GunGetCheat(null, gunQueueIndex, 4);
                AddToGunStack(gunQueueIndex, gunIndex + 1);
                AddToGunStack(gunQueueIndex, gunIndex + 2);
                AddToGunStack(gunQueueIndex, gunIndex + 3);

                GunStackRefresh();
                break;
            case 8:
                //pistol
                GunGetCheat(null, 0, 1);

                GunStackRefresh();

                heroPersist.jumppadAvailable = true;

                break;
            case 9:
                if (heroPersist.gunStackerConnecterCount < 12)
                    heroPersist.gunStackerConnecterCount = 12;

                //pistol
                GunGetCheat(null, 0, 1);

                gunQueueIndex = 1;
                GunGetCheat(null, gunQueueIndex, 4);
                gunIndex = GetGunPossibleIndex(gunQueueIndex);
                AddToGunStack(gunQueueIndex, gunIndex + 1);
                AddToGunStack(gunQueueIndex, gunIndex + 2);
                AddToGunStack(gunQueueIndex, gunIndex + 3);

                gunQueueIndex = 3;
                gunIndex = GetGunPossibleIndex(gunQueueIndex);
                GunGetCheat(null, gunQueueIndex, 2);
                AddToGunStack(gunQueueIndex, gunIndex + 1);

                gunQueueIndex = 2;
                gunIndex = GetGunPossibleIndex(gunQueueIndex);
                GunGetCheat(null, gunQueueIndex, 2);
                AddToGunStack(gunQueueIndex, gunIndex + 1);

                gunQueueIndex = 4;
                gunIndex = GetGunPossibleIndex(gunQueueIndex);
                GunGetCheat(null, gunQueueIndex, 2);
                AddToGunStack(gunQueueIndex, gunIndex + 1);

                GunStackRefresh();

                heroPersist.jumppadAvailable = true;

                break;
            case 10:
                if (heroPersist.gunStackerConnecterCount < 8)
                    heroPersist.gunStackerConnecterCount = 8;

                GunGetCheat(null, 0, 1);

                gunQueueIndex = 1;
                GunGetCheat(null, gunQueueIndex, 2);
                gunIndex = GetGunPossibleIndex(gunQueueIndex);
                AddToGunStack(gunQueueIndex, gunIndex + 1);

                gunQueueIndex = 3;
                gunIndex = GetGunPossibleIndex(gunQueueIndex);
                GunGetCheat(null, gunQueueIndex, 3);
                AddToGunStack(gunQueueIndex, gunIndex + 1);
                AddToGunStack(gunQueueIndex, gunIndex + 2);

                gunQueueIndex = 4;
                gunIndex = GetGunPossibleIndex(gunQueueIndex);
                GunGetCheat(null, gunQueueIndex, 2);
                AddToGunStack(gunQueueIndex, gunIndex + 1);

                GunStackRefresh();

                heroPersist.jumppadAvailable = true;

                break;
            case 11:
                if (heroPersist.gunStackerConnecterCount < 12)
                    heroPersist.gunStackerConnecterCount = 12;

                GunGetCheat(null, 0, 1);

                gunQueueIndex = 1;
                GunGetCheat(null, gunQueueIndex, 4);
                gunIndex = GetGunPossibleIndex(gunQueueIndex);
                AddToGunStack(gunQueueIndex, gunIndex + 1);
                AddToGunStack(gunQueueIndex, gunIndex + 2);
                AddToGunStack(gunQueueIndex, gunIndex + 3);

                gunQueueIndex = 3;
                gunIndex = GetGunPossibleIndex(gunQueueIndex);
                GunGetCheat(null, gunQueueIndex, 2);
                AddToGunStack(gunQueueIndex, gunIndex + 1);

                gunQueueIndex = 2;
                gunIndex = GetGunPossibleIndex(gunQueueIndex);
                GunGetCheat(null, gunQueueIndex, 2);
                AddToGunStack(gunQueueIndex, gunIndex + 1);

                gunQueueIndex = 4;
                gunIndex = GetGunPossibleIndex(gunQueueIndex);
                GunGetCheat(null, gunQueueIndex, 2);
                AddToGunStack(gunQueueIndex, gunIndex + 1);

                GunStackRefresh();

                heroPersist.jumppadAvailable = true;
                break;
            default:
                GunGetCheat(null, 0, 1);
                break;
        }
    }

    private void GunGetCheat(PowerupBase pobj, int gunType, int maxCount)
    {
        int gunIndex = GetGunPossibleIndex(gunType);
        int ctr = 0;
        for (int i = 0; i < maxGunsPerType; ++i)
        {
            if (heroPersist.gunsCollected[gunIndex + i])
            {
                ++ctr;
            }
        }

        for (int i = 0; i < (maxCount - ctr); ++i)
        {
            NewGunGet(pobj, gunType);
        }
    }

    public void LevelPresetPowerups(int levelIndex)
    {
        int prevGunWeaponRule = controlConfig[playerPadIndex].weaponSwitchRule;
        if (gunCheat)
        {
            controlConfig[playerPadIndex].weaponSwitchRule = 1;
        }

        if (MidGame.ChallengeMode)
        {
            controlConfig[playerPadIndex].weaponSwitchRule = 1;
            LevelPresetPowerupsChallenge(levelIndex);
            SetWeapon(heroPersist.currentGunIndex, true);
            controlConfig[playerPadIndex].weaponSwitchRule = prevGunWeaponRule;
        }
        else if (gunCheat)
        {
            //this is the preset weapons given to player, to let them test out
            //a new weapon earlier than they would normally get it, or to accelerate
            //a late game
            switch (levelIndex)
            {
                case 0:
                    GunGetCheat(null, HeroPersist.WEAPON_MACHINEPISTOL, 1);
                    break;
                case 1:
                    if (heroPersist.gunStackerConnecterCount < 2)
                        heroPersist.gunStackerConnecterCount = 2;

                    GunGetCheat(null, HeroPersist.WEAPON_MACHINEPISTOL, 1);
                    GunGetCheat(null, HeroPersist.WEAPON_SHOTGUN, 1);
                    GunGetCheat(null, HeroPersist.WEAPON_TOMMYGUN, 1);
                    break;
                case 2:
                    if (heroPersist.gunStackerConnecterCount < 2)
                        heroPersist.gunStackerConnecterCount = 2;

                    GunGetCheat(null, HeroPersist.WEAPON_MACHINEPISTOL, 1);
                    GunGetCheat(null, HeroPersist.WEAPON_SHOTGUN, 1);
                    GunGetCheat(null, HeroPersist.WEAPON_TOMMYGUN, 2);
                    break;
                case 3:
                    if (heroPersist.gunStackerConnecterCount < 2)
                        heroPersist.gunStackerConnecterCount = 2;

                    GunGetCheat(null, HeroPersist.WEAPON_MACHINEPISTOL, 1);
                    GunGetCheat(null, HeroPersist.WEAPON_SHOTGUN, 2);
                    GunGetCheat(null, HeroPersist.WEAPON_TOMMYGUN, 2);
                    break;
                case 4:
                    if (heroPersist.gunStackerConnecterCount < 2)
                        heroPersist.gunStackerConnecterCount = 2;

                    GunGetCheat(null, HeroPersist.WEAPON_MACHINEPISTOL, 1);
                    GunGetCheat(null, HeroPersist.WEAPON_SHOTGUN, 2);
                    GunGetCheat(null, HeroPersist.WEAPON_TOMMYGUN, 2);
                    GunGetCheat(null, HeroPersist.WEAPON_GRENADELAUNCHER, 1);

                    heroPersist.jumppadAvailable = true;
                    break;
                case 5:
                    if (heroPersist.gunStackerConnecterCount < 3)
                        heroPersist.gunStackerConnecterCount = 3;

                    GunGetCheat(null, HeroPersist.WEAPON_MACHINEPISTOL, 1);
                    GunGetCheat(null, HeroPersist.WEAPON_SHOTGUN, 2);
                    GunGetCheat(null, HeroPersist.WEAPON_TOMMYGUN, 2);
                    GunGetCheat(null, HeroPersist.WEAPON_GRENADELAUNCHER, 1);
                    GunGetCheat(null, HeroPersist.WEAPON_CHAINSAW, 1);

                    heroPersist.jumppadAvailable = true;
                    break;
                case 6:
                    if (heroPersist.gunStackerConnecterCount < 3)
                        heroPersist.gunStackerConnecterCount = 3;

                    GunGetCheat(null, HeroPersist.WEAPON_MACHINEPISTOL, 1);
                    GunGetCheat(null, HeroPersist.WEAPON_SHOTGUN, 2);
                    GunGetCheat(null, HeroPersist.WEAPON_TOMMYGUN, 2);
                    GunGetCheat(null, HeroPersist.WEAPON_GRENADELAUNCHER, 1);
                    GunGetCheat(null, HeroPersist.WEAPON_CHAINSAW, 1);

                    heroPersist.jumppadAvailable = true;
                    break;
                case 7:
                    if (heroPersist.gunStackerConnecterCount < 4)
                        heroPersist.gunStackerConnecterCount = 4;

                    GunGetCheat(null, HeroPersist.WEAPON_MACHINEPISTOL, 1);
                    GunGetCheat(null, HeroPersist.WEAPON_SHOTGUN, 2);
                    GunGetCheat(null, HeroPersist.WEAPON_TOMMYGUN, 2);
                    GunGetCheat(null, HeroPersist.WEAPON_GRENADELAUNCHER, 1);
                    GunGetCheat(null, HeroPersist.WEAPON_CHAINSAW, 1);
                    GunGetCheat(null, HeroPersist.WEAPON_ROCKETLAUNCHER, 1);

                    heroPersist.jumppadAvailable = true;
                    break;
                case 8:
                    if (heroPersist.gunStackerConnecterCount < 4)
                        heroPersist.gunStackerConnecterCount = 4;

                    GunGetCheat(null, HeroPersist.WEAPON_MACHINEPISTOL, 1);
                    GunGetCheat(null, HeroPersist.WEAPON_SHOTGUN, 2);
                    GunGetCheat(null, HeroPersist.WEAPON_TOMMYGUN, 2);
                    GunGetCheat(null, HeroPersist.WEAPON_GRENADELAUNCHER, 1);
                    GunGetCheat(null, HeroPersist.WEAPON_CHAINSAW, 1);
                    GunGetCheat(null, HeroPersist.WEAPON_ROCKETLAUNCHER, 1);

                    heroPersist.jumppadAvailable = true;
                    break;
                case 9:
                    if (heroPersist.gunStackerConnecterCount < 5)
                        heroPersist.gunStackerConnecterCount = 5;

                    GunGetCheat(null, HeroPersist.WEAPON_MACHINEPISTOL, 1);
                    GunGetCheat(null, HeroPersist.WEAPON_SHOTGUN, 2);
                    GunGetCheat(null, HeroPersist.WEAPON_TOMMYGUN, 2);
                    GunGetCheat(null, HeroPersist.WEAPON_GRENADELAUNCHER, 1);
                    GunGetCheat(null, HeroPersist.WEAPON_CHAINSAW, 1);
                    GunGetCheat(null, HeroPersist.WEAPON_ROCKETLAUNCHER, 2);

                    heroPersist.jumppadAvailable = true;
                    break;
                case 10:
                    if (heroPersist.gunStackerConnecterCount < 5)
                        heroPersist.gunStackerConnecterCount = 5;

                    GunGetCheat(null, HeroPersist.WEAPON_MACHINEPISTOL, 1);
                    GunGetCheat(null, HeroPersist.WEAPON_SHOTGUN, 2);
                    GunGetCheat(null, HeroPersist.WEAPON_TOMMYGUN, 2);
                    GunGetCheat(null, HeroPersist.WEAPON_GRENADELAUNCHER, 1);
                    GunGetCheat(null, HeroPersist.WEAPON_CHAINSAW, 1);
                    GunGetCheat(null, HeroPersist.WEAPON_ROCKETLAUNCHER, 2);

                    heroPersist.jumppadAvailable = true;
                    break;
                case 11:
                    if (heroPersist.gunStackerConnecterCount < 6)
                        heroPersist.gunStackerConnecterCount = 6;

                    GunGetCheat(null, HeroPersist.WEAPON_MACHINEPISTOL, 1);
                    GunGetCheat(null, HeroPersist.WEAPON_SHOTGUN, 2);
                    GunGetCheat(null, HeroPersist.WEAPON_TOMMYGUN, 2);
                    GunGetCheat(null, HeroPersist.WEAPON_GRENADELAUNCHER, 1);
                    GunGetCheat(null, HeroPersist.WEAPON_CHAINSAW, 1);
                    GunGetCheat(null, HeroPersist.WEAPON_ROCKETLAUNCHER, 2);

                    heroPersist.jumppadAvailable = true;
                    break;
                case 12:
                    if (heroPersist.gunStackerConnecterCount < 6)
                        heroPersist.gunStackerConnecterCount = 6;

                    GunGetCheat(null, HeroPersist.WEAPON_MACHINEPISTOL, 1);
                    GunGetCheat(null, HeroPersist.WEAPON_SHOTGUN, 2);
                    GunGetCheat(null, HeroPersist.WEAPON_TOMMYGUN, 2);
                    GunGetCheat(null, HeroPersist.WEAPON_GRENADELAUNCHER, 1);
                    GunGetCheat(null, HeroPersist.WEAPON_CHAINSAW, 1);
                    GunGetCheat(null, HeroPersist.WEAPON_ROCKETLAUNCHER, 2);
                    GunGetCheat(null, HeroPersist.WEAPON_FLAMETHROWER, 1);

                    heroPersist.jumppadAvailable = true;
                    break;
                case 13:
                    if (heroPersist.gunStackerConnecterCount < 7)
                        heroPersist.gunStackerConnecterCount = 7;

                    GunGetCheat(null, HeroPersist.WEAPON_MACHINEPISTOL, 1);
                    GunGetCheat(null, HeroPersist.WEAPON_SHOTGUN, 2);
                    GunGetCheat(null, HeroPersist.WEAPON_TOMMYGUN, 2);
                    GunGetCheat(null, HeroPersist.WEAPON_GRENADELAUNCHER, 1);
                    GunGetCheat(null, HeroPersist.WEAPON_CHAINSAW, 1);
                    GunGetCheat(null, HeroPersist.WEAPON_ROCKETLAUNCHER, 2);
                    GunGetCheat(null, HeroPersist.WEAPON_FLAMETHROWER, 1);
                    GunGetCheat(null, HeroPersist.WEAPON_LASERGUN, 1);

                    heroPersist.jumppadAvailable = true;
                    break;
                case 14:
                    if (heroPersist.gunStackerConnecterCount < 8)
                        heroPersist.gunStackerConnecterCount = 8;

                    GunGetCheat(null, HeroPersist.WEAPON_MACHINEPISTOL, 1);
                    GunGetCheat(null, HeroPersist.WEAPON_SHOTGUN, 2);
                    GunGetCheat(null, HeroPersist.WEAPON_TOMMYGUN, 2);
                    GunGetCheat(null, HeroPersist.WEAPON_GRENADELAUNCHER, 1);
                    GunGetCheat(null, HeroPersist.WEAPON_CHAINSAW, 1);
                    GunGetCheat(null, HeroPersist.WEAPON_ROCKETLAUNCHER, 2);
                    GunGetCheat(null, HeroPersist.WEAPON_FLAMETHROWER, 1);
                    GunGetCheat(null, HeroPersist.WEAPON_LASERGUN, 2);

                    heroPersist.jumppadAvailable = true;
                    break;
                case 15:
                    if (heroPersist.gunStackerConnecterCount < 8)
                        heroPersist.gunStackerConnecterCount = 8;

                    GunGetCheat(null, HeroPersist.WEAPON_MACHINEPISTOL, 1);
                    GunGetCheat(null, HeroPersist.WEAPON_SHOTGUN, 2);
                    GunGetCheat(null, HeroPersist.WEAPON_TOMMYGUN, 2);
                    GunGetCheat(null, HeroPersist.WEAPON_GRENADELAUNCHER, 1);
                    GunGetCheat(null, HeroPersist.WEAPON_CHAINSAW, 1);
                    GunGetCheat(null, HeroPersist.WEAPON_ROCKETLAUNCHER, 3);
                    GunGetCheat(null, HeroPersist.WEAPON_FLAMETHROWER, 1);
                    GunGetCheat(null, HeroPersist.WEAPON_LASERGUN, 2);

                    heroPersist.jumppadAvailable = true;
                    break;
                case 16:
                    if (heroPersist.gunStackerConnecterCount < 8)
                        heroPersist.gunStackerConnecterCount = 8;

                    GunGetCheat(null, HeroPersist.WEAPON_MACHINEPISTOL, 1);
                    GunGetCheat(null, HeroPersist.WEAPON_SHOTGUN, 2);
                    GunGetCheat(null, HeroPersist.WEAPON_TOMMYGUN, 2);
                    GunGetCheat(null, HeroPersist.WEAPON_GRENADELAUNCHER, 1);
                    GunGetCheat(null, HeroPersist.WEAPON_CHAINSAW, 1);
                    GunGetCheat(null, HeroPersist.WEAPON_ROCKETLAUNCHER, 3);
                    GunGetCheat(null, HeroPersist.WEAPON_FLAMETHROWER, 1);
                    GunGetCheat(null, HeroPersist.WEAPON_LASERGUN, 2);

                    heroPersist.jumppadAvailable = true;
                    break;
                case 17:
                    if (heroPersist.gunStackerConnecterCount < 9)
                        heroPersist.gunStackerConnecterCount = 9;

                    GunGetCheat(null, HeroPersist.WEAPON_MACHINEPISTOL, 1);
                    GunGetCheat(null, HeroPersist.WEAPON_SHOTGUN, 2);
                    GunGetCheat(null, HeroPersist.WEAPON_TOMMYGUN, 2);
                    GunGetCheat(null, HeroPersist.WEAPON_GRENADELAUNCHER, 2);
                    GunGetCheat(null, HeroPersist.WEAPON_CHAINSAW, 1);
                    GunGetCheat(null, HeroPersist.WEAPON_ROCKETLAUNCHER, 3);
                    GunGetCheat(null, HeroPersist.WEAPON_FLAMETHROWER, 1);
                    GunGetCheat(null, HeroPersist.WEAPON_LASERGUN, 2);

                    heroPersist.jumppadAvailable = true;
                    break;
                default:
                    heroPersist.jumppadAvailable = true;
                    GetAllConnectors();
                    GetAllGuns();
                    break;
            }

            SetWeapon(heroPersist.currentGunIndex, true);
            controlConfig[playerPadIndex].weaponSwitchRule = prevGunWeaponRule;
        }

    }

    public void GetAllConnectors()
    {
        if (heroPersist.gunStackerConnecterCount < 24)
            heroPersist.gunStackerConnecterCount = 24;
    }

    public void GetAllGuns()
    {
        GunGetCheat(null, HeroPersist.WEAPON_MACHINEPISTOL, 4);
        GunGetCheat(null, HeroPersist.WEAPON_SHOTGUN, 4);
        GunGetCheat(null, HeroPersist.WEAPON_TOMMYGUN, 4);

        GunGetCheat(null, HeroPersist.WEAPON_ROCKETLAUNCHER, 4);
        GunGetCheat(null, HeroPersist.WEAPON_FLAMETHROWER, 4);
        GunGetCheat(null, HeroPersist.WEAPON_GRENADELAUNCHER, 4);
        GunGetCheat(null, HeroPersist.WEAPON_LASERGUN, 4);

        GunGetCheat(null, HeroPersist.WEAPON_CHAINSAW, 4);
    }

    public void CheatAllGunsGolden() {
        for (int i = 0; i < gunsPossible.Length; i++)
        {
            if (gunsPossible[i] != null)
            {
                gunsPossible[i].goGold();
            }
        }
    }

    public void TurnOnCheats()
    {
        heroPersist.backupWeaponsForCheats();
        heroPersist.usingCheatGuns = true;
        GetAllGuns();
        GetAllConnectors();
        SetWeapon(heroPersist.currentGunIndex, true);
        heroPersist.jumppadAvailable = true;
    }

    #endregion

    #region FRAME FUNCTIONS


    //===============================================================================
    //SAM SPECIFIC - keeps the two current sam objects the same
    private float GetAnimFrameSam()
    {
        return currentSamObj.GetAnimFrame();
    }
    private void SetAnimFrameSam(float newFrame)
    {
        currentSamObj.SetAnimFrame(newFrame);
    }
    private int CurrentAnimIndexSam()
    {
        return currentSamObj.CurrentAnimIndex();
    }
    private void PlayAnimSam(int index, float blendTime, float playSpeed)
    {
        currentSamObj.PlayAnim(index, blendTime, playSpeed);
    }
    private void PlayLayeredAnimSam(int index, float blendTime, float playSpeed)
    {
        currentSamObj.PlayLayeredAnim(index, blendTime, playSpeed);
    }
    //===============================================================================

    public override void AddVelocity(Vector2 newVelocity)
    {
        Vector2 direction = newVelocity;

        if (direction != Vector2.Zero)
        {
            direction.Normalize();
            Vector2 tempVel = vel;
            StartJumpPad(direction, false);

            vel = tempVel + newVelocity;
        }
    }

    public override Vector2 GetVelocity()
    {
        return vel;
    }

    public void RemoveAllVelocity()
    {
        vel = Vector2.Zero;
    }

    public void RemoveAllVelocityMovie()
    {
        vel.X = 0;
    }

    public void SetVelocity(Vector2 newVel)
    {
        vel = newVel;
    }

    public void DriveMovie(float movieSpeed)
    {
        if (movieSpeed > 0)
        {
            movieSpeed = walkSpeed;
        }
        else if (movieSpeed < 0)
        {
            movieSpeed = -walkSpeed;
        }

        if (movieSpeed != 0)
        {
            if (groundInfo.OnGround)
            {
                if (currentState != STATES.RUN)
                    CurrentState = STATES.RUN;
            }
            else
            {
                if (currentState != STATES.JUMP_DOWN && currentState != STATES.MOVIE_FALL)
                    CurrentState = STATES.JUMP_DOWN;
            }
        }

        if (FacingDirX > 0 && movieSpeed < 0)
        {
            FacingDirX = -1;
        }
        else if (FacingDirX < 0 && movieSpeed > 0)
        {
            FacingDirX = 1;
        }

        vel.X = movieSpeed;
    }

    private void RestartLevel()
    {
        if (null != MidGameAccess.frontMenuLevel && null != MidGameAccess.frontMenuLevel.MenuTitleAccess)
        {
            // in front menu level, no restart
        }
        else if (MidGameAccess.QuickLoadGameData())
        {
        }
        else
        {
            MidGameAccess.DebugRestartLevel();
        }
    }

    //sent by HeroPersist to let level destroy to occur
    public override void LevelDestroy()
    {
        //stop temp powerups for the menu between levels
        heroPersist.tempInvincible = 0;
        heroPersist.tempSpeedTime = 0;
        cheatsOn = false;

        if (attachInfo != null)
        {
            attachInfo = null;
        }

        if (reticule != null)
        {
            reticule.LevelDestroy();
            reticule = null;
        }
        if (reticuleFar != null)
        {
            reticuleFar.LevelDestroy();
            reticuleFar = null;
        }

        if (gunsPossible != null)
        {
            for (int i = 0; i < gunsPossible.Length; i++)
            {
                gunsPossible[i].LevelDestroy();
                gunsPossible[i] = null;
            }
        }
        rightGun = null;

        if (Jumppad.shotList != null)
        {
            Jumppad.shotList.DieAll();
            Jumppad.shotList = null;
        }

        if (gunStackerObj != null)
        {
            gunStackerObj.LevelDestroy();
            gunStackerObj = null;
        }

        if (walkShootSamObj != null)
        {
            walkShootSamObj.LevelDestroy();
            walkShootSamObj = null;
        }

        oldJumpPad = null;

        if (HudObj.staticHud != null)
        {
            HudObj.staticHud.LevelDestroy();
        }
        BomberExplosion.LevelDestroyStatic();

        base.LevelDestroy();
    }

    public bool CanLiveWarp()
    {
        return true;
    }

    public void WarpToPos(Vector2 newPos, bool setCamera)
    {
        PosSam = newPos;
        lastSafePos = newPos;
        MidGame.SetCamNoLowPriority();

        if (setCamera)
        {
            CamAccess.Pos = -newPos;
        }
    }

    public void GetControls()
    {
        GamePadState padState = MidGameAccess.currentGamePadStates[playerPadIndex];

        Vector2 moveDir = controlConfig[0].aimStickIndex == 0 ? padState.ThumbSticks.Left : padState.ThumbSticks.Right;

        if (exteriorControl)
        {
        }
        else if (MidGame.MoviePlaying || MidGame.MenuMoviePlaying || MidGame.NonHeroMoviePlaying)
        {
            moveDir = Vector2.Zero;
        }
        else
        {
            KeyboardState keyboardState = Keyboard.GetState();

            if (reticule != null)
            {
                if (controlConfig[playerPadIndex].usingMouse)
                {
                    if (!MidGame.MoviePlaying)
                    {
                        lastReticuleAimDir = reticule.Pos - PosSam;

                        Vector2 newAimDir = lastReticuleAimDir;
                        if (newAimDir == Vector2.Zero)
                        {
                            newAimDir = new Vector2(FacingDirX, 0);
                        }
                        else
                        {
                            newAimDir.Normalize();
                        }
                        moveDir = newAimDir;
                    }
                    else
                    {
                        moveDir = Vector2.Zero;
                    }
                }
                else
                {
                    float lastMag = lastReticuleAimDir.Length();
                    float moveMag = moveDir.Length();
                    if (moveMag > 0.6f || moveMag > lastMag + 0.01f)
                    {
                        lastReticuleAimDir = moveDir;
                    }
                    else
                    {
                        moveDir = lastReticuleAimDir;
                    }

                    if (moveDir != Vector2.Zero)
                    {
                        moveDir.Normalize();
                    }
                }
            }
        }

        padRightStickDirOld = padRightStickDir;
        padRightStickDir = moveDir;

        if (padRightStickDir.Length() < Controls.minStickMove)
        {
            if (FacingDirX > 0)
            {
                padRightStickDir.X = 1;
            }
            else
            {
                padRightStickDir.X = -1;
            }
        }
    }
   
    public override GroundInfo GetGroundInfo()
    {
        return groundInfo;
    }

    private void NewGround(GameObj newGroundObj, bool newOnGround)
    {
        //used for jump-through floors and jumping directly up from the "jumponce" in jump-throughs
        jumpThroughLastY = PosSam.Y;

        //if the sate is new
        if (newOnGround != groundInfo.OnGround)
        {
            //start the timer for the ground state 
            groundInfo.GroundTimer = 0;
            if (newOnGround)
            {
                groundInfo.OnGround = newOnGround;
            }
            else
            {
                groundInfo.OnGround = newOnGround;
            }
        }

        if (groundInfo.groundObj != newGroundObj)
        {
            if (groundInfo.groundObj != null)
            {
                groundInfo.groundObj.GroundForObjEnd(this);
            }

            groundInfo.groundObj = newGroundObj;

            if (newGroundObj != null)
            {
                newGroundObj.GroundForObjStart(this);
            }
        }

        if (groundInfo.OnGround)
        {
            didJump = false;
        }
        else
        {
            attachInfo.NewAttachJointId(-1, null, PosSam);
        }
    }

    public void SetAttachInfo(CollHit collHit)
    {
        if (null != collHit)
        {
            if (null != collHit.collNode && null != collHit.gameObj)
            {
                attachInfo.NewAttachJointId(collHit.collNode.BindJointId, collHit.gameObj, PosSam);
            }
        }
    }


    public Joint GetJointSam(int jointId)
    {
        return currentSamObj.DrawNode.Skel.GetJoint(jointId);
    }

    private void CamUpdate(float yDiff, float timeStep)
    {
        if (MidGame.MoviePlaying || MidGame.NonHeroMoviePlaying)
        {
            CamInfo.lookPos.X = MathHelp.Decel(CamInfo.lookPos.X, timeStep, camStickDecelX);
            CamInfo.lookPos.Y = MathHelp.Decel(CamInfo.lookPos.Y, timeStep, camStickDecelY);
        }
        else
        {
            if (controlConfig[playerPadIndex].usingMouse)
            {
                CamInfo.lookPos.X = MathHelp.Decel(CamInfo.lookPos.X, timeStep, camStickDecelX);
                CamInfo.lookPos.Y = MathHelp.Decel(CamInfo.lookPos.Y, timeStep, camStickDecelY);

                if (!IsDead())
                {
                    float distLen = lastReticuleAimDir.Length();
                    float distPerc = 1;
                    float halfWidth = level.midGame.graphics.GraphicsDevice.Viewport.Width * 0.5f;
                    if (distLen < halfWidth && distLen > 0)
                    {
                        distPerc = distLen / halfWidth;
                    }
                    if (padRightStickDir.Y < 0f)
                    {
                        CamInfo.lookPos = new Vector2(-camStickAddX * distPerc * padRightStickDir.X, -camStickAddYUp * distPerc * CamAccess.Zoom * padRightStickDir.Y);
                    }
                    else
                    {
                        CamInfo.lookPos = new Vector2(-camStickAddX * distPerc * padRightStickDir.X, -camStickAddYDown * distPerc * yDiff * CamAccess.Zoom * padRightStickDir.Y);
                    }
                }
            }
            else
            {
                CamInfo.lookPos.X = MathHelp.Decel(CamInfo.lookPos.X, timeStep, camStickDecelX);
                CamInfo.lookPos.Y = MathHelp.Decel(CamInfo.lookPos.Y, timeStep, camStickDecelY);

                if (!IsDead())
                {
                    if (yDiff < 1.0f && padRightStickDir.Y < 0)
                    {
                        CamInfo.lookPos -= new Vector2(padRightStickDir.X * camStickAccX * timeStep, yDiff * padRightStickDir.Y * camStickAccY * timeStep);
                    }
                    else
                    {
                        CamInfo.lookPos -= new Vector2(padRightStickDir.X * camStickAccX * timeStep, padRightStickDir.Y * camStickAccY * timeStep);
                    }
                }

                if (CamInfo.lookPos.X > camStickAddX)
                {
                    CamInfo.lookPos.X = camStickAddX;
                }

                if (CamInfo.lookPos.X < -camStickAddX)
                {
                    CamInfo.lookPos.X = -camStickAddX;
                }

                if (CamInfo.lookPos.Y > camStickAddYDown * yDiff * CamAccess.Zoom)
                {
                    CamInfo.lookPos.Y = camStickAddYDown * yDiff * CamAccess.Zoom;
                }

                if (CamInfo.lookPos.Y < -camStickAddYUp * CamAccess.Zoom)
                {
                    CamInfo.lookPos.Y = -camStickAddYUp * CamAccess.Zoom;
                }
            }
        }
    }

    private void SideCollTest(ref CollSharedInfo cInfo, int newThreadIndex, float timeStep, Vector2 addVec)
    {
        Vector2 oldSelfPos = new Vector2(oldPos.X, PosSam.Y);
        Vector2 newSelfPos = PosSam + addVec;

        cInfo.generalCollHit.Reset();

#if DEBUG
        debugDraw.DrawLine(oldSelfPos, newSelfPos, Vector3.UnitZ);
#endif
        if (level.LineCollFull(currentSamObj, sideCollFlags, oldSelfPos, newSelfPos, cInfo.generalCollHit))
        {
            if (cInfo.generalCollHit.collNode != null)
            {
                if (cInfo.generalCollHit.HitObj is Jumppad && !IsDead())
                {
                    Jumppad jumppad = (Jumppad)cInfo.generalCollHit.HitObj;
                    jumppad.JumpedOn();
                    StartJumpPad(cInfo.generalCollHit.normal);
                    return;
                }
                else
                {
                    if (currentState == STATES.JUMP_UP_PAD || currentState == STATES.PUNCHED_HARD)
                    {					
                        Vector2 cCollNormal = cInfo.generalCollHit.normal;
                        if (cCollNormal.X > 0 && vel.X < 0)
                        {
                            vel.X = 0;
                        }
                        else if (cCollNormal.X < 0 && vel.X > 0)
                        {
                            vel.X = 0;
                        }
                    }
                        
                    Vector2 deltaVec = cInfo.generalCollHit.pos - newSelfPos;

                    if (!cInfo.generalCollHit.startInside)
                    {
                        if (cInfo.generalCollHit.gameObj is Enemy)
                        {
                            //position by movement into the enemy
                            PosSam += deltaVec;
                        }
                        else if((cInfo.generalCollHit.collNode.HitFlags & sideCollFlags) != 0)
                        {
                            //move back
                            PosSam = cInfo.generalCollHit.pos - addVec - cInfo.generalCollHit.normal;
                        }
                    }

                    if (!groundInfo.OnGround && !IsDead())
                    {
                        if ((vel.X > 0 && FacingDirX > 0 && cInfo.generalCollHit.normal.X <= 0) ||
                            (vel.X < 0 && FacingDirX < 0 && cInfo.generalCollHit.normal.X >= 0))
                        {
                            vel.X = 0;
                        }
                    }
                }
            }
        }
    }

    private bool EnvCollTest(ref CollSharedInfo cInfo, int newThreadIndex, float timeStep, Vector2 addVec)
    {
        Vector2 oldSelfPos = oldPos;
        Vector2 newSelfPos = PosSam + addVec;

        cInfo.generalCollHit.Reset();

#if DEBUG
        debugDraw.DrawLine(oldSelfPos, newSelfPos, Vector3.UnitY);
#endif		

        // moving, so do the whole sweep test
        if (level.LineCollFull(currentSamObj, envCollFlags, oldSelfPos, newSelfPos, cInfo.generalCollHit))
        {
            if (cInfo.generalCollHit.collNode != null)
            {
                Vector2 deltaVec = cInfo.generalCollHit.pos - newSelfPos;
                if (cInfo.generalCollHit.startInside)
                {
                }
                else
                {
                    PosSam += deltaVec;
                    return true;
                }
            }
        }
        return false;
    }

    private void PowerupCollTest(int newThreadIndex)
    {
        CollSharedInfo cInfo = CollSharedInfo.collShared[updateThreadIndex];

        debugDraw.DrawRect(PosSam, pickupHalfSize.X, pickupHalfSize.Y, 0, Vector3.UnitY);
        if (level.RectColl(currentSamObj, pickupCollFlags, PosSam, pickupHalfSize, 0, cInfo.generalCollHit))
        {
            if (cInfo.generalCollHit.collNode != null)
            {
                GameObj pickup = cInfo.generalCollHit.HitObj;
                if (pickup != null && pickup is PowerupBase)
                {
                    PowerupBase pup = (PowerupBase)pickup;
                    HeroGun wpn;

                    switch (pup.PupType)
                    {
                        case PowerupBase.PUP_TYPE.HEALTH:

                            if (heroPersist.health < heroPersist.healthMax || pup.CanExceedMax)
                            {
                                pup.PickedUp();
                                heroPersist.health += pup.GiveAmount;
                                if (!pup.CanExceedMax && heroPersist.health > heroPersist.healthMax)
                                {
                                    heroPersist.health = heroPersist.healthMax;
                                }
                            }
                            else
                            {
                                pup.NoGrab();
                            }
                            break;
                        case PowerupBase.PUP_TYPE.HEALTH_MAX:
                            pup.PickedUp();
                            heroPersist.health += pup.GiveAmount;
                            heroPersist.healthMax += pup.GiveAmount;
                            break;
                        case PowerupBase.PUP_TYPE.ARMOR:

                            if (heroPersist.armor < armorMax || pup.CanExceedMax)
                            {
                                pup.PickedUp();
                                heroPersist.armor += pup.GiveAmount;
                                if (!pup.CanExceedMax && heroPersist.armor > armorMax)
                                {
                                    heroPersist.armor = armorMax;
                                }
                            }
                            else
                            {
                                pup.NoGrab();
                            }
                            break;
                        case PowerupBase.PUP_TYPE.AMMO:
                            wpn = null;

                            if (pup is MGunAmmoPup)
                            {
                                wpn = gunsPossible[GetGunPossibleIndex(HeroPersist.WEAPON_TOMMYGUN)];
                            }
                            else if (pup is ShotgunAmmoPup)
                            {
                                wpn = gunsPossible[GetGunPossibleIndex(HeroPersist.WEAPON_SHOTGUN)];
                            }
                            else if (pup is LaserAmmoPup)
                            {
                                wpn = gunsPossible[GetGunPossibleIndex(HeroPersist.WEAPON_LASERGUN)];
                            }
                            else if (pup is RocketAmmoPup)
                            {
                                wpn = gunsPossible[GetGunPossibleIndex(HeroPersist.WEAPON_ROCKETLAUNCHER)];
                            }
                            else if (pup is GrenadeAmmoPup)
                            {
                                wpn = gunsPossible[GetGunPossibleIndex(HeroPersist.WEAPON_GRENADELAUNCHER)];
                            }
                            else if (pup is FlameAmmoPup)
                            {
                                wpn = gunsPossible[GetGunPossibleIndex(HeroPersist.WEAPON_FLAMETHROWER)];
                            }

                            if (null != wpn)
                            {
                                if (!wpn.Ammo.FullClip() || pup.CanExceedMax)
                                {
                                    pup.PickedUp();
                                    wpn.AddAmmo(pup.GiveAmount);
                                }
                                else
                                {
                                    pup.NoGrab();
                                }
                            }
                            else
                            {
                                pup.NoGrab();
                            }

                            break;
                        case PowerupBase.PUP_TYPE.BACKPACK:
                            wpn = null;
                            bool grab = false;
                            bool ammoOnly = pup is BackpackSmall;
                            for (int n = 0; n <= HeroPersist.WEAPON_FLAMETHROWER; n++)
                            {
                                wpn = gunsPossible[GetGunPossibleIndex(n)];
                                if (null != wpn && !wpn.InifiniteAmmo)
                                {
                                    if (null != wpn)
                                    {
                                        if (!wpn.Ammo.FullClip())
                                        {

                                            grab = true;

                                            if (ammoOnly)
                                            {
                                                wpn.AddHalfMaxAmmo();
                                            }
                                            else
                                            {
                                                wpn.SetMaxAmmo();
                                            }
                                        }
                                    }
                                }
                            }

                            if (grab)
                            {
                                pup.PickedUp();
                            }
                            else
                            {
                                pup.NoGrab();
                            }
                            break;
                        case PowerupBase.PUP_TYPE.EQUIP:
                            if (pup is NewEquipPupBase)
                                if (heroPersist.collectedPowerups.Contains(((NewEquipPupBase)pup).PowerUpId))
                                    return;

                            if (pup is GunstackerPup)
                            {
                                pup.PickedUp();

                                if (heroPersist.gunStackerConnecterCount == 0)
                                {
                                    this.PlaySound("TalkSerious_firepower");
                                }

                                heroPersist.gunStackerConnecterCount++;
                                MidGameAccess.PerfectlyPerfectAchievementCheck();

                                GunstackerPup gPup = (GunstackerPup)pup;
                                if (gPup.TriggersTutorial)
                                {
                                    MenuPause.staticPauseMenu.gotoGunStacker(false);
                                }
                            }
                            else if (pup is JumppadPup)
                            {
                                pup.PickedUp();

                                if (!heroPersist.jumppadAvailable)
                                {
                                    heroPersist.jumppadAvailable = true;
                                    PlaySound("Talkhere_we_go");
                                    FireJumpPad(Vector2.Zero, newThreadIndex);
                                }
                            }
                            else if (pup is InvincPup) {
                                pup.PickedUp();
                                heroPersist.TempInvincibleTurnOn();
                                PlaySound("invincible");
                            }
                            else if (pup is SuperSpeedPup) {
                                pup.PickedUp();
                                heroPersist.TempSpeedTurnOn();
                                PlaySound("invincible");
                            }
                            else if (pup is GunPupMachinePistol)
                            {
                                if (NewGunGet(pup, HeroPersist.WEAPON_MACHINEPISTOL))
                                {
                                }
                            }
                            else if (pup is GunPupShotgun)
                            {
                                if (NewGunGet(pup, HeroPersist.WEAPON_SHOTGUN))
                                {
                                    PlaySound("Talkcool");
                                }
                            }
                            else if (pup is GunPupRocketgun)
                            {
                                if (NewGunGet(pup, HeroPersist.WEAPON_ROCKETLAUNCHER))
                                {
                                }
                            }
                            else if (pup is GunPupGrenadeGun)
                            {
                                if (NewGunGet(pup, HeroPersist.WEAPON_GRENADELAUNCHER))
                                {
                                }
                            }
                            else if (pup is GunPupChainsaw)
                            {
                                if (NewGunGet(pup, HeroPersist.WEAPON_CHAINSAW))
                                {
                                }
                            }
                            else if (pup is GunPupFlamethrower)
                            {
                                if (NewGunGet(pup, HeroPersist.WEAPON_FLAMETHROWER))
                                {
                                }
                            }
                            else if (pup is GunPupTommygun)
                            {
                                if (NewGunGet(pup, HeroPersist.WEAPON_TOMMYGUN))
                                {
                                }
                            }
                            else if (pup is GunPupLasergun)
                            {
                                if (NewGunGet(pup, HeroPersist.WEAPON_LASERGUN))
                                {
                                    PlaySound("Talklets_rock_and_roll");
                                }
                            }
                            else if (pup is PiePup)
                            {
                                pup.PickedUp();

                                MidGameAccess.unlockChallenge(((PiePup)pup).ChallengeUnlocked);

                                MidGameAccess.PerfectlyPerfectAchievementCheck();
                            }
                            break;
                    }
                }
            }
        }
    }

    #region COLLISION_VEC_TEST

    private void CollTest(int newThreadIndex, float timeStep)
    {
        CollSharedInfo cInfo = CollSharedInfo.collShared[updateThreadIndex];

        // Find our info
        Vector2 oldSelfPos = oldPos;

        int velSign = vel.Y >= 0 ? 1 : -1;

        Vector2 downDir = Vector2.Zero;
        float attachOffset = 0;
        if (velSign < 0)
        {
            if (attachInfo.UseAttachPos())
            {
                downDir = velSign * footDownTestAttachedLen * UniformScale * Vector2.UnitY;
                attachOffset = UniformScale * (footDownTestAttachedLen - footDownTestLen);
            }
            else
            {
                downDir = velSign * footDownTestLen * UniformScale * Vector2.UnitY;
            }
        }
        else
        {
            downDir = velSign * headUpTestLen * UniformScale * Vector2.UnitY;
        }

        Vector2 newSelfPos = PosSam + downDir;

        cInfo.generalCollHit.Reset();
#if DEBUG
        debugDraw.DrawLine(oldSelfPos, newSelfPos, Vector3.UnitZ);
#endif

        bool hitSomething = false;
        bool jumpFound = false;
        int testCount = 0;

        while (testCount < collTestList.Length && !jumpFound)
        {
            if (level.LineCollFull(currentSamObj, downCollFlags, oldSelfPos, newSelfPos, cInfo.generalCollHit))
            {
                if (null != cInfo.generalCollHit.collNode &&
                    cInfo.generalCollHit.startInside &&
                    (cInfo.generalCollHit.collNode.HitFlags & jumpthroughCollFlags) != 0)
                {
                    collTestList[testCount] = cInfo.generalCollHit.HitObj;
                    collTestList[testCount].CollOn = false;
                    cInfo.generalCollHit.Reset();

                    testCount++;
                }
                else
                {
                    hitSomething = true;
                    jumpFound = true;
                }
            }
            else
            {
                jumpFound = true;
            }
        }

        touchingSticky = false;
        touchingLava = false;

        bool didJumpPad = false;
        Vector2 jumpPadNormal = Vector2.Zero;
        if (hitSomething)
        {
            if (cInfo.generalCollHit.collNode != null)
            {
                if (cInfo.generalCollHit.HitObj is Jumppad && !IsDead())
                {
                    Jumppad jumppad = (Jumppad)cInfo.generalCollHit.HitObj;
                    jumppad.JumpedOn();
                    jumpPadNormal = jumppad.SurfaceNormal;
                    didJumpPad = true;
                }
                else
                {
                    int jumpThroughCheck = cInfo.generalCollHit.collNode.HitFlags & jumpthroughCollFlags;
                    bool testIfInJumpthrough = jumpThroughCheck != 0;

                    bool jumpthroughHit = false;
                    if (testIfInJumpthrough && !cInfo.generalCollHit.startInside && vel.Y < 0)
                    {
                        //make sure we are past the oneway before we start testing again
                        bool passedThrough = currentState == STATES.JUMP_THROUGH_DOWN &&
                            PosSam.Y > jumpThroughLastY - jumpthroughUpTest * UniformScale;
                        if (!cInfo.generalCollHit.startInside && !passedThrough)
                        {
                            jumpthroughHit = true;
                        }
                    }

                    //latch or jump through locked or in the middle of tile but jumping normally
                    if ((cInfo.generalCollHit.collNode.HitFlags & envCollFlags) != 0 || jumpthroughHit)
                    {
                        if (cInfo.generalCollHit.collNode.HitMaterial == CollNode.HitMaterialEnum.PLASTIC)
                        {
                            touchingSticky = true;

                            if (cInfo.generalCollHit.gameObj is Syrup && (vel.X != 0 || !groundInfo.OnGround))
                            {
                                Syrup syrup = (Syrup)cInfo.generalCollHit.gameObj;
                                syrup.MakeSplash(cInfo.generalCollHit.pos);
                            }
                        }
                        else if (cInfo.generalCollHit.collNode.HitMaterial == CollNode.HitMaterialEnum.LAVA)
                        {
                            touchingLava = true;
                        }
                        
                        groundInfo.groundHitFlags = cInfo.generalCollHit.collNode.HitFlags;
                        groundInfo.hitMaterial = cInfo.generalCollHit.collNode.HitMaterial;
                        Vector2 deltaVec = cInfo.generalCollHit.pos - newSelfPos;

                        //move extra for attached sam
                        if (velSign < 0)
                        {
                            deltaVec.Y -= attachOffset;
                        }

                        PosSam += deltaVec;
                        vel.Y = 0;
                        lastCollGroundHit = PosSam;

                        //land
                        if (!groundInfo.OnGround)
                        {
                            //fall downing
                            if (velSign < 0)
                            {
                                if (!IsDead())
                                {
                                    STATES lastState = currentState;

                                    if (vel.X == 0)
                                    {
                                        if (currentState != STATES.STAND)
                                            CurrentState = STATES.STAND;
                                    }
                                    else
                                    {
                                        if (currentState != STATES.RUN)
                                            CurrentState = STATES.RUN;
                                    }

                                    //only acts like a real fall if you drop for a little while
                                    if (groundInfo.GroundTimer > realFallTime)
                                    {
                                        
                                        //the dust effect and sound effect
                                        if (lastState == STATES.MOVIE_FALL)
                                        {
                                            DustPuff.LaunchGroupSpread(4, MidGameAccess, FxSparkLists.thisObj,
                                                PosSam + new Vector2(0, -camYPlayerOffset), 3, Vector2.UnitY, new Vector2(0.8f, 0.8f), 1, 0.5f, true, Color.White);
                                            PlaySamSound("Player_WoundWeak");
                                        }
                                        else
                                        {
                                            PlaySound("Player_Land");
                                        }

                                        if (cInfo.generalCollHit.collNode.HitMaterial == CollNode.HitMaterialEnum.CONCRETE ||
                                            !cInfo.generalCollHit.HitObj.IsDead())
                                        {
                                            DustPuff.LaunchGroupSpread(2, MidGameAccess, FxSparkLists.thisObj,
                                                cInfo.generalCollHit.pos, 2, cInfo.generalCollHit.normal, new Vector2(0.6f, 0.6f), 1, 0.5f, true, Color.White);
                                        }
                                        else if (cInfo.generalCollHit.collNode.HitMaterial == CollNode.HitMaterialEnum.ENEMY)
                                        {
                                            //make a splat effect
                                            BloodHit.LaunchGroupSpread(1, MidGameAccess, FxSparkLists.thisObj,
                                                cInfo.generalCollHit.pos, 0.3f, cInfo.generalCollHit.normal, Vector2.One, 0);
                                            PlaySound("Splat");
                                        }
                                    }
                                    InitNewSkelDuringGameplay(newThreadIndex);

                                }
                                else
                                {
                                    vel.X = 0;
                                }

                                SetAttachInfo(cInfo.generalCollHit);
                                NewGround(cInfo.generalCollHit.HitObj, true);
                                if (cInfo.generalCollHit.HitObj is Trampoline && !IsDead())
                                {
                                    ((Trampoline)cInfo.generalCollHit.HitObj).JumpedOn();
                                    StartTrampoline();
                                }
                            }
                        }
                        else if (cInfo.generalCollHit.HitObj != groundInfo.groundObj)
                        {
                            NewGround(cInfo.generalCollHit.HitObj, true);
                        }
                        else if (IsDead())
                        {
                            vel.X = 0;
                        }

                        if (MidGame.MoviePlaying || MidGame.NonHeroMoviePlaying)
                        {
                            if (cInfo.generalCollHit.HitObj is EnvObj)
                            {
                                cInfo.generalCollHit.HitObj.A_U = true;
                            }
                        }
                    }
                }
            }
        }

        for (int i = 0; i < collTestList.Length; i++)
        {
            if (collTestList[i] != null)
            {
                collTestList[i].CollOn = true;
                collTestList[i] = null;
            }
        }

        //CAMERA
        if (!MidGame.MoviePlaying && !MidGame.NonHeroMoviePlaying)
        {
            float camUpSafeDiff = 1;
            //Down needs to make it's own collision test
            oldSelfPos = oldPos + new Vector2(FacingDirX, 0);

            velSign = vel.Y >= 0 ? 1 : -1;

            downDir = -camDownTestLen * Vector2.UnitY;

            newSelfPos = PosSam + downDir;

            cInfo.generalCollHit.Reset();
#if DEBUG
            debugDraw.DrawLine(oldSelfPos, newSelfPos, Vector3.UnitY);
#endif

            if (level.LineCollFull(currentSamObj, envCamCollFlags, oldSelfPos, newSelfPos, cInfo.generalCollHit))
            {
                if (null != cInfo.generalCollHit.collNode)
                {
                    float camYOffsetTemp = cInfo.generalCollHit.collNode.Angle == 0 ? camYOffset : 140;
                    camUpSafeDiff = (oldSelfPos - cInfo.generalCollHit.pos).Y;

                    if (camUpSafeDiff > camYOffsetTemp)
                    {
                        camUpSafeDiff = 1;
                        CamAccess.SetYOffset(0);
                    }
                    else
                    {
                        CamAccess.SetYOffset(camYOffsetTemp - camUpSafeDiff);
                        camUpSafeDiff = (camUpSafeDiff - camYPlayerOffset) / camYOffsetTemp;
                    }
                }
            }
            else
            {
                CamAccess.SetYOffset(0);
            }
        }
        else
        {
            CamAccess.SetYOffset(0);
        }

        CamUpdate(1.0f, timeStep);
        
        //SIDES//
        downDir = forwardTestLen * UniformScale * Vector2.UnitX;
        SideCollTest(ref cInfo, newThreadIndex, timeStep, downDir);

        downDir = -forwardTestLen * UniformScale * Vector2.UnitX;
        SideCollTest(ref cInfo, newThreadIndex, timeStep, downDir);

        //FULL REBOUND COLLS//
        bool downHit = false;
        downDir = forwardTestLen * UniformScale * Vector2.UnitX;

        if (EnvCollTest(ref cInfo, newThreadIndex, timeStep, downDir))
        {
            vel.X = 0;
        }
        else
        {
            downDir = -forwardTestLen * UniformScale * Vector2.UnitX;
            if (EnvCollTest(ref cInfo, newThreadIndex, timeStep, downDir))
            {
                vel.X = 0;
            }
        }
        
        downDir = headUpTestLen * UniformScale * Vector2.UnitY;
        if (EnvCollTest(ref cInfo, newThreadIndex, timeStep, downDir))
        {
            if (vel.Y > 0)
            {
                vel.Y = 0;
            }
        }
        else
        {
            downDir = -footDownTestLen * UniformScale * Vector2.UnitY;
            if(EnvCollTest(ref cInfo, newThreadIndex, timeStep, downDir))
            {
                if (vel.Y < 0)
                {
                    downHit = true;
                    vel.Y = 0;
                    if (!hitSomething && !IsDead())
                    {
                        if (currentState == STATES.MOVIE_FALL)
                        {
                            CurrentState = STATES.STAND;
                            DustPuff.LaunchGroupSpread(4, MidGameAccess, FxSparkLists.thisObj,
                                PosSam + new Vector2(0, -camYPlayerOffset), 3, Vector2.UnitY, new Vector2(0.8f, 0.8f), 1, 0.5f, true, Color.White);
                            PlaySamSound("Player_WoundWeak");
                        }
                        else if (currentState == STATES.JUMP_DOWN || currentState == STATES.JUMP_THROUGH_DOWN)
                        {
                            CurrentState = STATES.STAND;
                        }
                    }
                }
            }
        }

        if (!downHit && !hitSomething)
        {
            if (!IsDead())
            {
                //ground state end
                if (groundInfo.OnGround)
                {
                    NewGround(null, false);
                }

                //go into a fall animation
                if (groundInfo.GroundTimer > realFallTime && !groundInfo.OnGround)
                {
                    if (currentState == STATES.STAND || currentState == STATES.RUN)
                    {
                        CurrentState = STATES.JUMP_DOWN;
                        InitNewSkelDuringGameplay(newThreadIndex);
                    }
                }
            }
        }

        cInfo.generalCollHit.Reset();

        if (!IsDead())
        {
            PowerupCollTest(newThreadIndex);
        }

        if (didJumpPad)
        {
            StartJumpPad(jumpPadNormal);
        }
    }

    private void UpdateReticuleHitInfo(GameObj retHitObj)
    {
        Enemy e = (Enemy)retHitObj;

        reticule.Tint = e.GetHealthColor();
        reticuleFar.Tint = e.GetHealthColor();
    }

    private void ReticuleCollTest(int newThreadIndex)
    {
        CollSharedInfo cInfo = CollSharedInfo.collShared[updateThreadIndex];
        Vector2 oldSelfPos = AimReticuleStartPos();
        Vector2 newSelfPos = rightGunReticuleAimPos;

        //figure out where the rightGunReticuleAimPos will be, depending on if we are using a mouse
        if (controlConfig[playerPadIndex].usingMouse)
        {
            Vector2 moveDir = newSelfPos - oldSelfPos;

            if (moveDir != Vector2.Zero)
            {
                float testAng = MathHelp.VectorToAng(moveDir);
                moveDir = startReticuleDist * MathHelp.AngToVector(testAng);

                //put our new pos at the end of the ray
                newSelfPos= oldSelfPos + moveDir;
            }
        }

        //set the far vector to the old vector temporarily.  If we don't find anyting on the line segment for close range
        //we will intersect with a longer line segment, and arrive at a whole new far pos
        rightGunReticuleAimPosFar = rightGunReticuleAimPos;

        // Prepare vars for the search
        cInfo.generalCollHit.Reset();

#if DEBUG
        debugDraw.DrawLine(oldSelfPos, newSelfPos, Vector3.UnitZ);
#endif

        reticule.Tint = Vector3.One;
        reticuleFar.Tint = Vector3.One;

        bool foundEnemy = false;
        if (level.LineCollFull(currentSamObj, Shot.defaultHitFlags, oldSelfPos, newSelfPos, cInfo.generalCollHit))
        {
            if (cInfo.generalCollHit.collNode != null)
            {
                newSelfPos = cInfo.generalCollHit.pos;
                rightGunReticuleAimPosFar = newSelfPos;

                if (null != cInfo.generalCollHit.HitObj && cInfo.generalCollHit.HitObj is Enemy &&
                    !cInfo.generalCollHit.HitObj.IsDead())
                {
                    Enemy enemy = (Enemy)cInfo.generalCollHit.HitObj;
                    UpdateReticuleHitInfo(enemy);
                    shootTarget = enemy;
                    foundEnemy = true;
                }
            }
        }

        if (!foundEnemy)
        {
            if (null != shootTarget && shootTarget.ViableTarget())
            {
                //can't target if using the mouse
                if (!controlConfig[playerPadIndex].usingMouse)
                {
                    Vector2 oldTargetDir = shootTarget.Pos - oldSelfPos;
                    Vector2 newTargetDir = newSelfPos - oldSelfPos;

                    if (oldTargetDir != Vector2.Zero && newTargetDir != Vector2.Zero
                        && oldTargetDir.Length() < shootTargetDistRange)
                    {
                        oldTargetDir.Normalize();
                        newTargetDir.Normalize();

                        float dot = Vector2.Dot(oldTargetDir, newTargetDir);

                        if (dot > shootTargetAngleRange)
                        {
                            rightGunReticuleAimPosFar = shootTarget.Pos;
                            UpdateReticuleHitInfo(shootTarget);
                        }
                    }
                }
            }
            else
            {
                shootTarget = null;
            }
        }

        Vector2 normalUnit = newSelfPos - oldSelfPos;
        if (normalUnit != Vector2.Zero)
        {
            float len = normalUnit.Length();
            normalUnit.Normalize();

            if (len > drawReticuleDist)
            {
                len = drawReticuleDist;
            }
            if (!controlConfig[playerPadIndex].usingMouse)
            {
                rightGunReticuleAimPos = normalUnit * len + oldSelfPos;
            }
        }
        else
        {
            normalUnit = rightGunReticuleAimPos - oldSelfPos;
            if (normalUnit != Vector2.Zero)
            {
                normalUnit.Normalize();
                rightGunReticuleAimPosFar = 10*normalUnit + oldSelfPos;
            }
        }
    }

    #endregion

    //===============================================================
    // INPUT

    #region User Input Control

    public static bool TestMenusButtonPress(GamePadState currentGamePadState, GamePadState lastGamePadState,
            KeyboardState currentKeyboardState, GameMouse gameMouse, int playerPadIndex, bool controlsAllowed, MidGame midGame)
    {
        if (controlsAllowed && playerPadIndex != -1)
        {
            if (Controls.PadButtonPressed(currentGamePadState, lastGamePadState, controlConfig[playerPadIndex].buttonMenus))
            {
                controlConfig[playerPadIndex].usingMouse = false;
                return true;
            } 
            else if (midGame.NewKeyPressed(controlConfig[playerPadIndex].keyMenus))
            {
                controlConfig[playerPadIndex].usingMouse = true;
                return true;
            }
            else if (gameMouse.ButtonDown(controlConfig[playerPadIndex].mouseMenus))
            {
                controlConfig[playerPadIndex].usingMouse = true;
                return true;
            }
        }

        return false;
    }

    public static bool TestMenusCancelButtonPress(GamePadState currentGamePadState,
            KeyboardState currentKeyboardState, GameMouse gameMouse, int playerPadIndex, bool controlsAllowed)
    {
        if (controlsAllowed && playerPadIndex != -1)
        {
            if (Controls.PadButtonDown(currentGamePadState, controlConfig[playerPadIndex].buttonMenusCancel))
            {
                controlConfig[playerPadIndex].usingMouse = false;
                return true;
            }
            else if (MidGame.IsKeyDown(controlConfig[playerPadIndex].keyMenusCancel, currentKeyboardState))
            {
                controlConfig[playerPadIndex].usingMouse = true;
                return true;
            }
            else if (gameMouse.ButtonDown(controlConfig[playerPadIndex].mouseMenusCancel))
            {
                controlConfig[playerPadIndex].usingMouse = true;
                return true;
            }
        }

        return false;
    }

    public static bool TestJump(GamePadState currentGamePadState, KeyboardState currentKeyboardState, 
        GameMouse gameMouse, int playerPadIndex, bool controlsAllowed)
    {
        if (controlsAllowed && playerPadIndex != -1)
        {
            Vector2 moveDir = controlConfig[0].moveStickIndex == 0 ? currentGamePadState.ThumbSticks.Left : currentGamePadState.ThumbSticks.Right;

            if (controlConfig[playerPadIndex].moveStickUpIsJump &&
              (currentGamePadState.DPad.Up == ButtonState.Pressed || moveDir.Y > Controls.minStickMoveRestrained))
            {
                controlConfig[playerPadIndex].usingMouse = false;
                return true;
            }
            else if (Controls.PadButtonDown(currentGamePadState, controlConfig[playerPadIndex].buttonJump))
            {
                controlConfig[playerPadIndex].usingMouse = false;
                return true;
            }
            else if (Controls.PadButtonDown(currentGamePadState, controlConfig[playerPadIndex].buttonJump2))
            {
                controlConfig[playerPadIndex].usingMouse = false;
                return true;
            }
            else if (MidGame.IsKeyDown(controlConfig[playerPadIndex].keyJump, currentKeyboardState))
            {
                controlConfig[playerPadIndex].usingMouse = true;
                return true;
            }
            else if (MidGame.IsKeyDown(controlConfig[playerPadIndex].keyJump2, currentKeyboardState))
            {
                controlConfig[playerPadIndex].usingMouse = true;
                return true;
            }
            else if (gameMouse.ButtonDown(controlConfig[playerPadIndex].mouseJump))
            {
                controlConfig[playerPadIndex].usingMouse = true;
                return true;
            }
            else if (gameMouse.ButtonDown(controlConfig[playerPadIndex].mouseJump2))
            {
                controlConfig[playerPadIndex].usingMouse = true;
                return true;
            }
        }

        return false;
    }

    public static bool TestJumpDown(GamePadState currentGamePadState, KeyboardState currentKeyboardState, 
        GameMouse gameMouse, int playerPadIndex, bool controlsAllowed)
    {
        if (controlsAllowed && playerPadIndex != -1)
        {
            Vector2 moveDir = controlConfig[0].moveStickIndex == 0 ?
                currentGamePadState.ThumbSticks.Left :
                currentGamePadState.ThumbSticks.Right;

            if (controlConfig[playerPadIndex].moveStickDownIsJumpDown &&
                (currentGamePadState.DPad.Down == ButtonState.Pressed || moveDir.Y < -Controls.minStickMoveRestrained))
            {
                controlConfig[playerPadIndex].usingMouse = false;
                return true;
            }
            else if (Controls.PadButtonDown(currentGamePadState, controlConfig[playerPadIndex].buttonJump) &&
                        (currentGamePadState.DPad.Down == ButtonState.Pressed || moveDir.Y < -Controls.minStickMoveRestrained))
            {
                controlConfig[playerPadIndex].usingMouse = false;
                return true;
            }
            else if (MidGame.IsKeyDown(controlConfig[playerPadIndex].keyJumpDown, currentKeyboardState))
            {
                controlConfig[playerPadIndex].usingMouse = true;
                return true;
            }
            else if (gameMouse.ButtonDown(controlConfig[playerPadIndex].mouseJumpDown))
            {
                controlConfig[playerPadIndex].usingMouse = true;
                return true;
            }
        }

        return false;
    }

    public static bool TestQuickSave(MidGame midGame, GamePadState currentGamePadState, GamePadState oldGamePadState, KeyboardState currentKeyboardState,
        GameMouse gameMouse, int playerPadIndex, bool controlsAllowed)
    {
        if (controlsAllowed && !MidGame.MoviePlaying && !MidGame.NonHeroMoviePlaying && playerPadIndex != -1)
        {
            if (Controls.PadButtonPressed(currentGamePadState, oldGamePadState, controlConfig[playerPadIndex].buttonQuicksave))
            {
                controlConfig[playerPadIndex].usingMouse = false;
                return true;
            }
            else if (midGame.NewKeyPressed(controlConfig[playerPadIndex].keyQuicksave))
            {
                controlConfig[playerPadIndex].usingMouse = true;
                return true;
            }
            else if (gameMouse.ButtonPressed(controlConfig[playerPadIndex].mouseQuicksave))
            {
                controlConfig[playerPadIndex].usingMouse = true;
                return true;
            }
        }

        return false;
    }


    private void FireJumpPad(Vector2 paddir, int newThreadIndex)
    {
        if (heroPersist.jumppadAvailable)
        {
            Vector2 padDir = paddir;
            if (padDir == Vector2.Zero)
            {
                padDir = new Vector2(FacingDirX, 0);
            }

            PlayLayeredAnimSam((int)ANIMS_RUN_SHOOT.THROW_JUMPPAD, AnimBlend.defaultBlendTime, shootPlaySpeed);

            if (oldJumpPad != null)
            {
                oldJumpPad.CloseDown();
            }

            Jumppad jumppad = null;
            if (Jumppad.shotList == null) return;
            jumppad = (Jumppad)Jumppad.shotList.GetNew();
            if (jumppad != null)
            {
                PlaySamSound("Player_ThrowJumppad");
                jumppad.Fire(Jumppad.shotList, PosSam, padDir, newThreadIndex);
                oldJumpPad = jumppad;
            }
        }
    }

    public static bool TestJumpPadFire(GamePadState currentGamePadState, GamePadState lastGamePadState,
                KeyboardState currentKeyboardState, KeyboardState lastKeyboardState,
               GameMouse gameMouse, int playerPadIndex, bool controlsAllowed, bool mouseButtonOff)
    {
        if (controlsAllowed && playerPadIndex != -1)
        {
            if (Controls.PadButtonPressed(currentGamePadState, lastGamePadState, controlConfig[playerPadIndex].buttonJumpPad))
            {
                return true;
            }
            else if (MidGame.IsKeyDown(controlConfig[playerPadIndex].keyJumpPad, currentKeyboardState)
                    && lastKeyboardState.IsKeyUp(controlConfig[playerPadIndex].keyJumpPad))
            {
                return true;
            }
            else if (mouseButtonOff && gameMouse.ButtonDown(controlConfig[playerPadIndex].mouseJumpPad))
            {
                return true;
            }
        }

        return false;
    }
    #endregion

    //=========================================================
    // MOVEMENT (here its really just the state changes)
    private void StartTrampoline()
    {
        didJump = true;

        //break the stick with a bump
        if (groundInfo.OnGround)
        {
            Vector2 temp = PosSam;
            PosSam = new Vector2(temp.X, temp.Y + 1);
        }

        NewGround(null, false);
        vel.Y = jumpUpSpeed;
        CurrentState = STATES.TRAMPOLINE_UP;
    }

    public void StopAllSounds()
    {
        GunStack gs = heroPersist.gunsQuickselect[heroPersist.currentGunIndex];
        int[] someGuns = gs.gunArray;

        int j = -1;

        foreach (int i in someGuns)
        {
            j = i;
            if (j != -1)
            {
                if (gunsPossible[j] != null)
                {
                    gunsPossible[j].StopAllSounds();
                }
            }

        }
    }

    private void PlaySamSound(string soundName)
    {
        // stop the last sound
        if (null != samSound && samSound.IsPlaying)
        {
            samSound.Stop(AudioStopOptions.Immediate);
        }

        // start the next sound
        samSound = PlaySoundFull(soundName);
    }

    private void StartJumpDown()
    {
        StartJump(true);
    }

    private void StartJump(bool jumpDown)
    {
        if (!didJump)
        {
            didJump = true;
            bool jumpthroughUsed = false;

            //chip it into the stick breaking up
            if (groundInfo.OnGround)
            {
                Vector2 temp = PosSam;
                PosSam = new Vector2(temp.X, temp.Y + 1);

                if((groundInfo.groundHitFlags & jumpthroughCollFlags) != 0 && jumpDown)
                {
                    CurrentState = STATES.JUMP_THROUGH_DOWN;
                    jumpthroughUsed = true;
                    vel.Y = jumpDownThroughSpeed;
                }
                else if(groundInfo.hitMaterial  == CollNode.HitMaterialEnum.CONCRETE)
                {
                    //puff of dust
                    DustPuff.LaunchGroupSpread(2, MidGameAccess, FxSparkLists.thisObj, 
                        PosSam + new Vector2(0, -camYPlayerOffset), 2, Vector2.UnitY, new Vector2(0.6f, 0.6f), 1, 0.5f, true, Color.White);
                }
            }

            NewGround(null, false);
            if (!jumpthroughUsed)
            {
                PlaySamSound("Player_Jump");
                CurrentState = STATES.JUMP_UP;
                vel.Y = jumpUpSpeed;
            }
        }

    }

    private void StartJumpPad(Vector2 hitNormal)
    {
        StartJumpPad(hitNormal, true);
    }

    public void PunchedHard(Vector2 punchHardVel, float punchTime)
    {
        punchedHardLaunchTime = punchTime;

        didJump = true;

        //chip it into the stick breaking up
        if (groundInfo.OnGround)
        {
            Vector2 temp = PosSam;
            PosSam = new Vector2(temp.X, temp.Y + 1);
        }

        NewGround(null, false);
        if (!IsDead())
        {
            CurrentState = STATES.PUNCHED_HARD;
        }

        vel = punchHardVel;

        if (vel.X > jumpPadSpeedX * 0.5f || vel.X < -jumpPadSpeedX * 0.5f)
        {
            jumppadFastX = true;
        }
        else
        {
            jumppadFastX = false;
        }   
    }

    private void StartJumpPad(Vector2 hitNormal, bool realJumppad)
    {
        if (currentState != STATES.JUMP_UP_PAD && !IsDead())
        {
            didJump = true;

            //chip it into the stick breaking up
            if (groundInfo.OnGround)
            {
                Vector2 temp = PosSam;
                PosSam = new Vector2(temp.X, temp.Y + 1);
            }

            NewGround(null, false);
            CurrentState = STATES.JUMP_UP_PAD;

            realJumpPadMovement = realJumppad;

            if (realJumppad)
            {
                PlaySamSound("Player_JumppadJump");
            }

            vel.X = (touchingSticky ? jumpPadSpeedXSticky : jumpPadSpeedX) * hitNormal.X;

            if (hitNormal.Y > -0.3f)
            {
                vel.Y = (hitNormal.Y + 1) * 0.5f;
            }
            else
            {
                vel.Y = -(hitNormal.Y + 1) * 0.5f;
            }
            vel.Y = vel.Y * (touchingSticky ? jumpPadSpeedYSticky : jumpPadSpeedY);

            jumppadStartedUp = vel.Y > 0;

            if (vel.X > jumpPadSpeedX * 0.5f || vel.X < -jumpPadSpeedX * 0.5f)
            {
                jumppadFastX = true;
            }
            else
            {
                jumppadFastX = false;
            }
        }
    }

    //====================================================================
    // GUN GEAR

    private HeroGun GetGunFromStack(int stackIndex, int gunIndex)
    {
        return gunsPossible[heroPersist.gunsQuickselect[stackIndex].gunArray[gunIndex]];
    }

    public void GunStackPutAway(int stackIndex)
    {
        GunStack gs = heroPersist.gunsQuickselect[stackIndex];
        int[] someGuns = gs.gunArray;

        int j = -1;

        foreach (int i in someGuns)
        {
            j = i;
            if (j != -1)
            {
                if (gunsPossible[j] != null)
                {
                    gunsPossible[j].PutAway();
                }
            }

        }
    }

    private void GunStackPullOut(int stackIndex)
    {
        GunStack gs = heroPersist.gunsQuickselect[stackIndex];
        int[] someGuns = gs.gunArray;

        int j = -1;

        for (int n = 0; n < someGuns.Length; n++) {
            j = someGuns[n];
            if (j != -1 && gunsPossible[j] != null)
            {
                gunsStackedCurrent[n] = gunsPossible[j];
                gunsStackedCurrent[n].PullOut(currentGunUseTimer);
            }
            else
            {
                gunsStackedCurrent[n] = null;
            }


        }

        currentGunUseTimer = 0;

        rightGun = GetGunFromStack(heroPersist.currentGunIndex, 0);
    }

    private bool GunStackEmptyClip(int stackIndex)
    {
        bool rv = false;

        GunStack gs = heroPersist.gunsQuickselect[stackIndex];
        int[] someGuns = gs.gunArray;

        int j = -1;
        foreach (int i in someGuns)
        {
            j = i;
            if (j != -1)
            {
                if (gunsPossible[j] != null)
                {

                    rv |= !gunsPossible[j].Ammo.EmptyClip();
                }
            }

        }

        return !rv;
    }

    public void SetWeapon(int gunType, bool forceChange)
    {
        // test against the possible indices
        if (gunType != heroPersist.currentGunIndex || forceChange)
        {
            // test against the index of active weapons
            if (heroPersist.gunsQuickselect[gunType].activeNum > 0)
            {
                if (heroPersist.currentGunIndex > -1 && heroPersist.gunsQuickselect[heroPersist.currentGunIndex] != null)
                {
                    // put away the currently shown weapon
                    GunStackPutAway(heroPersist.currentGunIndex);
                }

                heroPersist.currentGunIndex = (gunType);
                GunStackPullOut(heroPersist.currentGunIndex);

                if (currentSamObj != null)
                {
                    if (null != rightGun)
                    {
                        rightGun.FacingDirX = FacingDirX;
                        PlayLayeredAnimSam((int)ANIMS_RUN_SHOOT.WEAPON_SWAP, AnimBlend.defaultBlendTime, weaponSwapPlaySpeed);
                    }
                    PlaySound("gunSwitch");
                }
            }
        }

    }

    private bool NewGunGet(PowerupBase pobj, int gunType)
    {
        if (pobj != null)
        {
            pobj.PickedUp();
        }

        bool weaponFound = false;
        bool needsFiringGun = false;

        int weaponStackIndex = GetGunPossibleIndex(gunType);
        int ammoSlotIndex = 0;

        //this determines which ammo clip to test against. (each gun has a stats array as 
        //well as a available,.activeNum
        for (int i = 0; i < maxGunsPerType; i++)
        {

            //if there is an open slot, or the one to come (the numAvail)
            if (!heroPersist.gunsCollected[weaponStackIndex + i])
            {
                heroPersist.gunsCollected[weaponStackIndex + i] = true;
                gunsPossible[weaponStackIndex + i].FacingDirX = currentSamObj.FacingDirX;

                if (i > 0)
                {
                    gunsPossible[weaponStackIndex + i].Ammo.AddNewClip();
                    needsFiringGun = true;
                    ammoSlotIndex = i;
                }

                break;
            }
        }

        // fill the ammo for the current gunstack
        gunsPossible[weaponStackIndex].Ammo.SetToFull();

        if (heroPersist.gunsQuickselect[gunType].activeNum == 0)
        {
            AddToGunStack(gunType, weaponStackIndex + ammoSlotIndex);
            if (controlConfig[playerPadIndex].weaponSwitchRule == 1 || (controlConfig[playerPadIndex].weaponSwitchRule == 2 && !needsFiringGun))
            {
                SetWeapon(gunType, true);
            }
        }

        weaponFound = true;

        if (true != MidGame.heroPersist.usingCheatGuns && !MidGame.ChallengeMode)
        {
            if (MidGame.GunsCollected > 15)
            {
                MidGameAccess.unlockAchievement(DALSATIX.SteamFacade.ACH_INDEX.ACH_GUN_COLLECTOR);
            }
            if (MidGame.GunsCollected == MidGame.totalGuns)
            {
                MidGameAccess.unlockAchievement(DALSATIX.SteamFacade.ACH_INDEX.ACH_GUN_AFICIONADO);
            }

            if (ammoSlotIndex == 3)
            {
                MidGameAccess.unlockAchievement(DALSATIX.SteamFacade.ACH_INDEX.ACH_QUAD_POWER);
            }
            MidGameAccess.PerfectlyPerfectAchievementCheck();
        }

        return weaponFound;
    }

    private void ActivateGunStacker()
    {
    }

    private void DeactivateGunStacker()
    {
    }


    private void WeaponSwitchRight(bool dontChooseStacker)
    {
        int currentIndex = heroPersist.currentGunIndex;

        currentIndex++;

        bool foundNew = false;

        for (int j = 0; j < maxGunTests; j++)
        {
            if (currentIndex >= heroPersist.gunsQuickselect.Length)
            {
                currentIndex = 0;
            }

            if (GunStackEmptyClip(currentIndex) && j < heroPersist.gunsQuickselect.Length)
            {
                currentIndex++;
            }
            else
            {
                if (heroPersist.gunsQuickselect[currentIndex].activeNum > 0)
                {
                    foundNew = true;
                    break;
                }
                else
                {
                    currentIndex++;
                }
            }

        }

        if (foundNew)
        {
            SetWeapon(currentIndex, false);
        }
    }

    private void WeaponSwitchLeft(bool dontChooseStacker)
    {
        int currentIndex = heroPersist.currentGunIndex;

        currentIndex--;

        for (int j = 0; j < heroPersist.gunsQuickselect.Length; j++)
        {
            if (currentIndex < 0)
            {
                currentIndex = heroPersist.gunsQuickselect.Length - 1;
            }

            if (GunStackEmptyClip(currentIndex))
            {
                currentIndex--;
            }
            else
            {
                break;
            }
        }

        SetWeapon(currentIndex, false);
    }


    public static bool TestWeaponForward(GamePadState currentGamePadState, GamePadState lastGamePadState,
                KeyboardState currentKeyboardState, KeyboardState lastKeyboardState,
               GameMouse gameMouse, int playerPadIndex, bool controlsAllowed, bool holding)
    {
        if (controlsAllowed && playerPadIndex != -1)
        {
            if (holding)
            {
                if (Controls.PadButtonDown(currentGamePadState, controlConfig[playerPadIndex].buttonSwapGuns))
                {
                    controlConfig[playerPadIndex].usingMouse = false;
                    return true;
                }
                else if (MidGame.IsKeyDown(controlConfig[playerPadIndex].keySwapGuns, currentKeyboardState))
                {
                    controlConfig[playerPadIndex].usingMouse = true;
                    return true;
                }
                else if (gameMouse.ButtonDown(controlConfig[playerPadIndex].mouseSwapGuns))
                {
                    controlConfig[playerPadIndex].usingMouse = true;
                    return true;
                }
            }
            else
            {
                if (Controls.PadButtonPressed(currentGamePadState, lastGamePadState, controlConfig[playerPadIndex].buttonSwapGuns))
                {
                    return true;
                }
                else if (MidGame.IsKeyDown(controlConfig[playerPadIndex].keySwapGuns, currentKeyboardState)
                        && lastKeyboardState.IsKeyUp(controlConfig[playerPadIndex].keySwapGuns))
                {
                    return true;
                }
                else if (gameMouse.ButtonPressed(controlConfig[playerPadIndex].mouseSwapGuns))
                {
                    return true;
                }
            }
        }

        return false;
    }

    public static bool TestWeaponBackwards(GamePadState currentGamePadState, GamePadState lastGamePadState,
                KeyboardState currentKeyboardState, KeyboardState lastKeyboardState,
               GameMouse gameMouse, int playerPadIndex, bool controlsAllowed)
    {
        if (controlsAllowed && playerPadIndex != -1)
        {
            if (Controls.PadButtonPressed(currentGamePadState, lastGamePadState, controlConfig[playerPadIndex].buttonSwapGunsBack))
            {
                return true;
            }
            else if (MidGame.IsKeyDown(controlConfig[playerPadIndex].keySwapGunsBack, currentKeyboardState)
                    && lastKeyboardState.IsKeyUp(controlConfig[playerPadIndex].keySwapGunsBack))
            {
                return true;
            }
            else if (gameMouse.ButtonPressed(controlConfig[playerPadIndex].mouseSwapGunsBack))
            {
                return true;
            }
        }

        return false;
    }



    private void CheckWeaponSwitch()
    {
        MidGame midGame = MidGameAccess;
        bool controlsAllowed = !MidGame.MoviePlaying && !MidGame.MenuMoviePlaying && !MidGame.NonHeroMoviePlaying;

        #region OLD CONTROLS
        // gun hot keys
        if (controlConfig[playerPadIndex].allowGunHotkeys && controlsAllowed)
        {
            // gun 1
            if (midGame.NewKeyPressed(Keys.NumPad1) || midGame.NewKeyPressed(Keys.D1))
            {
                int gunIndex = 0;
                if (!GunStackEmptyClip(gunIndex))
                {
                    SetWeapon(gunIndex, true);
                }
            }
            // gun 2
            else if (midGame.NewKeyPressed(Keys.NumPad2) || midGame.NewKeyPressed(Keys.D2))
            {
                int gunIndex = 1;
                if (!GunStackEmptyClip(gunIndex))
                {
                    SetWeapon(gunIndex, true);
                }
            }
            // gun 3
            else if (midGame.NewKeyPressed(Keys.NumPad3) || midGame.NewKeyPressed(Keys.D3))
            {
                int gunIndex = 2;
                if (!GunStackEmptyClip(gunIndex))
                {
                    SetWeapon(gunIndex, true);
                }
            }
            // gun 4
            else if (midGame.NewKeyPressed(Keys.NumPad4) || midGame.NewKeyPressed(Keys.D4))
            {
                int gunIndex = 3;
                if (!GunStackEmptyClip(gunIndex))
                {
                    SetWeapon(gunIndex, true);
                }
            }
            // gun 5
            else if (midGame.NewKeyPressed(Keys.NumPad5) || midGame.NewKeyPressed(Keys.D5))
            {
                int gunIndex = 4;
                if (!GunStackEmptyClip(gunIndex))
                {
                    SetWeapon(gunIndex, true);
                }
            }
            // gun 6
            else if (midGame.NewKeyPressed(Keys.NumPad6) || midGame.NewKeyPressed(Keys.D6))
            {
                int gunIndex = 5;
                if (!GunStackEmptyClip(gunIndex))
                {
                    SetWeapon(gunIndex, true);
                }
            }
            // gun 7
            else if (midGame.NewKeyPressed(Keys.NumPad7) || midGame.NewKeyPressed(Keys.D7))
            {
                int gunIndex = 6;
                if (!GunStackEmptyClip(gunIndex))
                {
                    SetWeapon(gunIndex, true);
                }
            }
            // gun 8
            else if (midGame.NewKeyPressed(Keys.NumPad8) || midGame.NewKeyPressed(Keys.D8))
            {
                int gunIndex = 7;
                if (!GunStackEmptyClip(gunIndex))
                {
                    SetWeapon(gunIndex, true);
                }
            }
        }
        #endregion

        MidGame midGameAccess = MidGameAccess;
        GamePadState padState = midGameAccess.currentGamePadStates[playerPadIndex];
        GamePadState oldPadState = midGameAccess.lastGamePadStates[playerPadIndex];
        KeyboardState keyboardState = midGameAccess.currentKeyboardState;
        KeyboardState oldKeyboardState = midGameAccess.lastKeyboardState;
        GameMouse gameMouse = midGameAccess.gameMouse;
        bool testPad = TestWeaponForward(padState, oldPadState, keyboardState, oldKeyboardState, gameMouse, playerPadIndex, controlsAllowed, false);
        bool testReveresePad = TestWeaponBackwards(padState, oldPadState, keyboardState, oldKeyboardState,
                gameMouse, playerPadIndex, controlsAllowed);

        if (controlsAllowed)
        {
            if (testPad || (controlConfig[playerPadIndex].allowMouseWheel &&
                        midGame.gameMouse.ScrollWheel() > 0))
            {
                WeaponSwitchRight(false);
            }
            else if (testReveresePad || (controlConfig[playerPadIndex].allowMouseWheel &&
                        midGame.gameMouse.ScrollWheel() < 0))
            {
                WeaponSwitchLeft(false);
            }
        }
    }


    //===============================================================
    // ANIM UPDATE
    private void ShotgunMatchBackHand()
    {
        if (null != rightGun)
        {
            if (startBackArmAngle == 0)
            {
                Joint rightGunTipJoint = rightGun.GetTipJoint();
                Joint leftShoulder = GetJointSam(leftShoulderJointId);
                Vector2 baseGun = -leftShoulder.DrawPos + rightGunTipJoint.DrawPos;

                startBackArmAngle = 0.14f;
            }
            else
            {
                Joint rightShoulder = GetJointSam(rightShoulderJointId);
                Joint rightGunTipJoint = rightGun.GetTipJoint();
                if (rightShoulder.drawInfo.angle != 0)
                {
                    Joint leftShoulder = GetJointSam(leftShoulderJointId);

                    float bendAngle = rightShoulder.drawInfo.angle;
                    if (FacingDirX > 0)
                    {
                        bendAngle += 0.2f;

                        //clean up the intersection
                        if (bendAngle > MathHelper.Pi)
                        {
                            bendAngle = -(MathHelper.TwoPi - bendAngle);
                            bendAngle += 0.2f;
                            bendAngle *= 0.4f;
                        }
                    }
                    else
                    {
                        bendAngle += MathHelper.TwoPi * 0.35f;
                    }

                    leftShoulder.drawInfo.angle = MathHelper.Pi * 0.5f * (bendAngle + startBackArmAngle);

                    currentSamObj.ReprocessJoint(leftShoulder, updateThreadIndex);
                }
            }
        }
    }

    private void AimGun(HeroGun checkGun, int jointId, bool rightArm, ref bool tryingAim, ref bool positionArm)
    {
        if (null != checkGun)
        {
            Joint checkGunJoint = GetJointSam(jointId);
            Vector2 deltaVec = rightGunReticuleAimPosFar - AimReticuleStartPos();
            float testAng = MathHelp.VectorToAng(deltaVec);

            if (deltaVec.Length() < 15)
            {
                positionArm = false;
            }

            if (positionArm)
            {
                bool aiming = false;

                if (!controlConfig[playerPadIndex].usingMouse && padRightStickDir.Length() < Controls.minStickMove
                        && !aiming)
                {
                    testAng = FacingDirX > 0 ? 0 : MathHelper.Pi;
                    checkGunJoint.drawInfo.angle = testAng;
                }
                else
                {
                    if (aiming)
                    {
                        if (padRightStickDir.Length() < Controls.minStickMove)
                        {
                            testAng = FacingDirX > 0 ? 0 : MathHelper.Pi;
                        }
                    }

                    tryingAim = true;
                    noShootOrAimTimer = 0;
                }

                if (FacingDirX > 0)
                {
                    checkGunJoint.drawInfo.angle = testAng;
                }
                else
                {
                    checkGunJoint.drawInfo.angle = -testAng - MathHelper.Pi;
                }

                currentSamObj.ReprocessJoint(checkGunJoint, updateThreadIndex);

                if (rightArm)
                {
                    targetAimAngle = testAng;
                }
            }
            else
            {
                if (FacingDirX > 0)
                {
                    testAng = checkGunJoint.drawInfo.angle;
                }
                else
                {
                    testAng = -checkGunJoint.drawInfo.angle - MathHelper.Pi;
                }
            }

            checkGun.UpdatePosition(testAng, Vector2.Zero);

            if (rightArm)
            {
                targetAimAngle = testAng;
            }
        }
    }

    private void AimHead(int jointId)
    {
        Joint headJoint = GetJointSam(jointId);
         
        // test if aiming with pad first
        Vector2 deltaVec = new Vector2(FacingDirX, padRightStickDir.Y);

        float testAng = MathHelp.VectorToAng(deltaVec);

        if (!controlConfig[playerPadIndex].usingMouse && padRightStickDir.Length() < Controls.minStickMove)
        {
            testAng = FacingDirX > 0 ? 0 : MathHelper.Pi;
        }
        else
        {
            if (padRightStickDir.Length() < Controls.minStickMove)
            {
                testAng = FacingDirX > 0 ? 0 : MathHelper.Pi;
            }

            if (FacingDirX > 0)
            {
                headJoint.drawInfo.angle = testAng;
            }
            else
            {
                headJoint.drawInfo.angle = -testAng - MathHelper.Pi;
            }

            currentSamObj.ReprocessJoint(headJoint, updateThreadIndex);
        }

    }


    private Vector2 AimReticuleStartPos()
    {
        Vector2 temp = PosSam;
        temp += new Vector2(0, scale.Y * 80);

        return temp;
    }

    private void AimReticule(int jointId)
    {
        // put the reticle either on the next angle, or dead ahead	to start with
        float padAngle = MathHelp.VectorToAng(padRightStickDir);
        Vector2 padDir;
        // something wrong if this is on the first frame, angle won't be set up
        if (padRightStickDir.Length() < Controls.minStickMove)
        {
            //position it right out front
            if (FacingDirX > 0)
            {
                padDir = new Vector2(startReticuleDist, 0);
            }
            else
            {
                padDir = new Vector2(-startReticuleDist, 0);
            }
        }
        else
        {
            padDir = startReticuleDist * MathHelp.AngToVector(padAngle);
        }

        if (controlConfig[playerPadIndex].usingMouse)
        {
            Vector2 mouseDir = GameMouse.MouseScreenPosGame(MidGameAccess.graphics);

            rightGunReticuleAimPos = AimReticuleStartPos() + mouseDir;

            CamAccess.ScreenPos(mouseDir);
        }
        else
        {
            rightGunReticuleAimPos = AimReticuleStartPos() + padDir;
        }
    }

    #region HAS COLLIDED WITH OBJ
    public override void HasCollHitAnotherObj(CollInfo collInfo, CollHit collHit)
    {
        CollSharedInfo cInfo = CollSharedInfo.collShared[updateThreadIndex];

        cInfo.damageInfo.Setup(cInfo.damageInfo.amount, cInfo.generalCollHit.pos,
            cInfo.generalCollHit.normal, cInfo.generalCollHit.collNode, cInfo.damageInfo.style, this);

        GameObj gameObj = cInfo.generalCollHit.gameObj;
        cInfo.damageInfo.hitNormal = PosSam - gameObj.Pos;

        if (cInfo.damageInfo.hitNormal != Vector2.Zero)
        {
            cInfo.damageInfo.hitNormal.Normalize();
        }
        Vector2 halfPushVec = new Vector2(
            cInfo.generalCollInfo.halfSize.X / 2, cInfo.generalCollInfo.halfSize.Y / 2);
        cInfo.damageInfo.hitPos = - halfPushVec.Length() * cInfo.damageInfo.hitNormal + PosSam;

        if (gameObj.DamageHit(cInfo.damageInfo))
        {
            didDamage = true;
        }
    }

    public void killPlayer()
    {
        heroPersist.health = 0;
        PlaySamSound("Player_Death");
        CurrentState = STATES.DIE;

        int gunSize = heroPersist.gunsQuickselect[heroPersist.currentGunIndex].activeNum;
        int[] guns = heroPersist.gunsQuickselect[heroPersist.currentGunIndex].gunArray;

        for (int i = 0; i < gunSize; i++)
        {
            if (gunsStackedCurrent[i] != null)
            {
                gunsStackedCurrent[i].PlayerDied();
            }
        }
    }

    protected void AttackDamageFull(Vector2 attackPos, float width, float height, float damageAmount,
                int collFlags, DamageInfo.Style damageStyle,
                int newThreadIndex, int hitOperationId)
    {
        //this one only does damage once per update
        if (!didDamage)
        {
            // Prepare for the test
            CollSharedInfo cInfo = CollSharedInfo.collShared[newThreadIndex];

            cInfo.generalCollHit.Reset();

            cInfo.damageInfo.amount = damageAmount;
            cInfo.damageInfo.style = damageStyle;

            //because this is our own colls, we do not want to hit ourselves
            bool oldCollVal = CurrentSamObj.CollOn;
            CurrentSamObj.CollOn = false;

            Vector2 damageActive = attackPos;

#if DEBUG
            debugDraw.DrawRect( damageActive, width * 0.5f, height * 0.5f, 0, Vector3.UnitX);
#endif
            Vector2 sam = new Vector2(width * 0.5f, height * 0.5f);

            level.RectCollEverything(this, collFlags,
                    damageActive, sam, 0,
                    cInfo.generalCollHit, false, hitOperationId);

            if (oldCollVal)
            {
                CurrentSamObj.CollOn = true;
            }

        }
    }
    #endregion

    private void DecideFacingDir()
    {
        // only modify the direction if we are outside of the deadzone
        if (padRightStickDir.X > Controls.minStickMoveRun)
        {
            FacingDirX = 1;
        }
        else if (padRightStickDir.X < -Controls.minStickMoveRun)
        {
            FacingDirX = -1;
        }
    }

    private void DecideStandAnimation()
    {
        int currentAnimIndex = CurrentAnimIndexSam();

        // for transitions out of the punchdown anim
        float blendTime = groundInfo.OnGround ? AnimBlend.defaultBlendTime : runBlendTime;

        float oldAnimFrame = GetAnimFrameSam();
        float endFrame;

        endFrame = oldAnimFrame;
        // frozen hit ground arm
        if (currentAnimIndex == (int) ANIMS_RUN_SHOOT.STAND_HIT_GROUND)
        {
            endFrame = 1;
        }

        if (currentAnimIndex != (int) ANIMS_RUN_SHOOT.STAND_HIT_GROUND || oldAnimFrame > runHitGroundEndFrame)
        {
            if (!groundInfo.OnGround)
            {
                if (groundInfo.GroundTimer > 100)
                {
                    PlayAnimSam((int) ANIMS_RUN_SHOOT.STAND_HIT_GROUND, blendTime, hitGroundMovePlaySpeed);
                }
            }
            else if (targetAimAngle > MathHelper.Pi * 1.3f && targetAimAngle < MathHelper.Pi * 1.8f)
            {
                if (currentAnimIndex != (int) ANIMS_RUN_SHOOT.STAND_AIM_DOWN)
                {
                    PlayAnimSam((int) ANIMS_RUN_SHOOT.STAND_AIM_DOWN, AnimBlend.defaultBlendTime, playSpeed);
                }
            }
            else if (targetAimAngle > MathHelper.Pi * 0.3f && targetAimAngle < MathHelper.Pi * 0.8f)
            {
                if (currentAnimIndex != (int) ANIMS_RUN_SHOOT.STAND_AIM_UP)
                {
                    PlayAnimSam((int) ANIMS_RUN_SHOOT.STAND_AIM_UP, AnimBlend.defaultBlendTime, playSpeed);
                }
            }
            else if (currentAnimIndex != (int) ANIMS_RUN_SHOOT.STAND)
            {

                PlayAnimSam((int) ANIMS_RUN_SHOOT.STAND, AnimBlend.defaultBlendTime, playSpeed);
            }
        }
    }

    private void DecideRunAnimation()
    {
        int currentAnimIndex = CurrentAnimIndexSam();

        // for transitions out of the punchdown anim
        float blendTime = groundInfo.OnGround ? AnimBlend.defaultBlendTime : runBlendTime;

        float oldAnimFrame = GetAnimFrameSam();
        float endFrame;
        

        endFrame = oldAnimFrame;
        if (currentAnimIndex == (int) ANIMS_RUN_SHOOT.RUN_HIT_GROUND)
        {
            endFrame = 1;
        }

        if ((vel.X < 0 && FacingDirX > 0) ||
                (vel.X > 0 && FacingDirX < 0))
        {
            if (targetAimAngle > MathHelper.Pi * 1.3f && targetAimAngle < MathHelper.Pi * 1.8f)
            {
                if (currentAnimIndex != (int) ANIMS_RUN_SHOOT.RUN_BACK_DOWN)
                {

                    PlayAnimSam((int) ANIMS_RUN_SHOOT.RUN_BACK_DOWN, blendTime, walkBackwardsPlaySpeed);

                    if (currentAnimIndex == (int) ANIMS_RUN_SHOOT.RUN_BACKWARDS
                        || currentAnimIndex == (int)ANIMS_RUN_SHOOT.RUN_BACK_UP
                        || currentAnimIndex == (int)ANIMS_RUN_SHOOT.RUN_BACK_DOWN)
                    {
                        SetAnimFrameSam(endFrame);
                    }
                }
            }
            else if (targetAimAngle > MathHelper.Pi * 0.3f && targetAimAngle < MathHelper.Pi * 0.8f)
            {
                if (CurrentAnimIndexSam() != (int) ANIMS_RUN_SHOOT.RUN_BACK_UP)
                {
                    PlayAnimSam((int) ANIMS_RUN_SHOOT.RUN_BACK_UP, blendTime, walkBackwardsPlaySpeed);

                    if (currentAnimIndex == (int) ANIMS_RUN_SHOOT.RUN_BACKWARDS
                        || currentAnimIndex == (int)ANIMS_RUN_SHOOT.RUN_BACK_UP
                        || currentAnimIndex == (int)ANIMS_RUN_SHOOT.RUN_BACK_DOWN)
                    {
                        SetAnimFrameSam(endFrame);
                    }
                }
            }
            else if (currentAnimIndex != (int) ANIMS_RUN_SHOOT.RUN_BACKWARDS)
            {

                PlayAnimSam((int) ANIMS_RUN_SHOOT.RUN_BACKWARDS, blendTime, walkBackwardsPlaySpeed);

                if (currentAnimIndex == (int) ANIMS_RUN_SHOOT.RUN_BACKWARDS
                        || currentAnimIndex == (int)ANIMS_RUN_SHOOT.RUN_BACK_DOWN
                        || currentAnimIndex == (int)ANIMS_RUN_SHOOT.RUN_BACK_UP)
                {
                    SetAnimFrameSam(endFrame);
                }
            }
        }
        if ((vel.X >= 0 && FacingDirX > 0) ||
            (vel.X <= 0 && FacingDirX < 0))
        {
            if (currentAnimIndex != (int) ANIMS_RUN_SHOOT.RUN_HIT_GROUND ||
                    oldAnimFrame > runHitGroundEndFrame)
            {
                if (!groundInfo.OnGround && groundInfo.GroundTimer > realFallTime)
                {
                    PlayAnimSam((int) ANIMS_RUN_SHOOT.RUN_HIT_GROUND, blendTime, hitGroundMovePlaySpeed);
                }
                else if (targetAimAngle > MathHelper.Pi * 1.3f && targetAimAngle < MathHelper.Pi * 1.8f)
                {
                    if (currentAnimIndex != (int) ANIMS_RUN_SHOOT.RUN_DOWN)
                    {
                        PlayAnimSam((int) ANIMS_RUN_SHOOT.RUN_DOWN, blendTime, walkForwardPlaySpeed);

                        if (currentAnimIndex == (int) ANIMS_RUN_SHOOT.RUN 
                           || currentAnimIndex == (int)ANIMS_RUN_SHOOT.RUN_UP
                           || currentAnimIndex == (int)ANIMS_RUN_SHOOT.RUN_DOWN)
                        {
                            SetAnimFrameSam(endFrame);
                        }
                    }
                }
                else if (targetAimAngle > MathHelper.Pi * 0.3f && targetAimAngle < MathHelper.Pi * 0.8f)
                {
                    if (CurrentAnimIndexSam() != (int) ANIMS_RUN_SHOOT.RUN_UP)
                    {
                        PlayAnimSam((int) ANIMS_RUN_SHOOT.RUN_UP, blendTime, walkForwardPlaySpeed);

                        if (currentAnimIndex == (int) ANIMS_RUN_SHOOT.RUN 
                           || currentAnimIndex == (int)ANIMS_RUN_SHOOT.RUN_UP
                           || currentAnimIndex == (int)ANIMS_RUN_SHOOT.RUN_DOWN)
                        {
                            SetAnimFrameSam(endFrame);
                        }
                    }
                }
                else if (currentAnimIndex != (int) ANIMS_RUN_SHOOT.RUN)
                {
                    PlayAnimSam((int) ANIMS_RUN_SHOOT.RUN, blendTime, walkForwardPlaySpeed);

                    if (currentAnimIndex == (int) ANIMS_RUN_SHOOT.RUN
                        || currentAnimIndex == (int)ANIMS_RUN_SHOOT.RUN_DOWN
                        || currentAnimIndex == (int)ANIMS_RUN_SHOOT.RUN_UP)
                    {
                        SetAnimFrameSam(endFrame);
                    }
                }
            }
        }
    }

    private void InitNewSkelDuringGameplay(int newThreadIndex)
    {
        CurrentSamObj.RefreshSkel(newThreadIndex);
    }

    private void JumpUpState(float timeStep, bool holdingJumpButton, float holdTime)
    {
        DecideFacingDir();

        if (holdingJumpUp)
        {
            if (holdingJumpButton && currentStateTime < holdTime)
            {
                float holdJumpStrength = jumpUpSpeedHold;
                vel.Y += holdJumpStrength * timeStep;
            }
            else
            {
                holdingJumpUp = false;
            }
        }

        if (padMoveInput.X > Controls.minStickMove)
        {
            vel.X += airSideAcc * timeStep;
            if (vel.X > walkSpeed)
            {
                vel.X = walkSpeed;
            }
        }
        else if (padMoveInput.X < -Controls.minStickMove)
        {
            vel.X -= airSideAcc * timeStep;
            if (vel.X < -walkSpeed)
            {
                vel.X = -walkSpeed;
            }
        }
        else
        {
            vel.X = MathHelp.Decel(vel.X, timeStep, airDownDecel);
        }

        if (vel.Y < 0)
        {
            vel.Y = 0;
            CurrentState = STATES.JUMP_DOWN;
        }
    }

    private void JumppadUpState(float timeStep, float holdTime)
    {
        DecideFacingDir();

        if (holdingJumpUp)
        {
            if (currentStateTime < holdTime && realJumpPadMovement)
            {
                float holdJumpStrength = jumpUpSpeedHold;
                vel.Y += holdJumpStrength * timeStep;
            }
            else
            {
                holdingJumpUp = false;
            }
        }

        if (padMoveInput.X > Controls.minStickMove)
        {
            if (jumppadFastX)
            {
                vel.X += jumpPadAcc * timeStep;
                if (vel.X > jumpPadSpeedX)
                {
                    vel.X = jumpPadSpeedX;
                }
            }
            else
            {
                vel.X += jumpPadAcc * timeStep;
                if (vel.X > walkSpeed)
                {
                    vel.X = walkSpeed;
                }
            }
        }
        else if (padMoveInput.X < -Controls.minStickMove)
        {
            if (jumppadFastX)
            {
                vel.X -= jumpPadAcc * timeStep;
                if (vel.X < -jumpPadSpeedX)
                {
                    vel.X = -jumpPadSpeedX;
                }
            }
            else
            {
                vel.X -= jumpPadAcc * timeStep;
                if (vel.X < -walkSpeed)
                {
                    vel.X = -walkSpeed;
                }
            }
        }

        if (currentStateTime > holdTime)
        {
            CurrentState = STATES.JUMP_DOWN;
        }
        else if (jumppadStartedUp && vel.Y < 0)
        {
            CurrentState = STATES.JUMP_DOWN;
        }

    }

    private void UpdateGunStack(FrameTime frameTime, ref bool someAmmo, Vector2 baseOfs, Vector2 forwardOfs, int newThreadIndex)
    {
        Vector2 currentPos = baseOfs;
        Vector2 currentForward = forwardOfs;

        int size = heroPersist.gunsQuickselect[heroPersist.currentGunIndex].activeNum;
        int[] guns = heroPersist.gunsQuickselect[heroPersist.currentGunIndex].gunArray;

        //one off spacing
        if (gunsStackedCurrent[0] != null)
        {
            currentPos = gunsStackedCurrent[0].stackOffsetMod * baseOfs;
        }

        for (int i = 0; i < size; i++)
        {
            if (gunsStackedCurrent[i] != null)
            {
                if (gunsStackedCurrent[i] != rightGun)
                {
                    if (FacingDirX > 0)
                    {
                        gunsStackedCurrent[i].UpdatePosition(rightGun.Angle,
                            gunStackerYTarget * currentPos + currentForward);
                    }
                    else
                    {
                        gunsStackedCurrent[i].UpdatePosition(-rightGun.Angle - MathHelper.Pi,
                            -gunStackerYTarget * currentPos - currentForward);
                    }

                    currentPos += gunsStackedCurrent[i].stackOffsetMod * baseOfs;

                    currentForward += forwardOfs;
                }

                gunsStackedCurrent[i].Update(frameTime, newThreadIndex);

                someAmmo = someAmmo | (!gunsStackedCurrent[i].Ammo.EmptyClip());
            }
        }
    }

    public void teleportEffect()
    {
        ElectricSpawnSparks.LaunchGroupSpread(4, MidGameAccess, FxSparkLists.thisObj, this.Pos, 0, MathHelper.TwoPi,
                Vector2.UnitY, Vector2.One, Color.White);

        FlashObj.LaunchGroupSpread(1, MidGameAccess, FxSparkLists.thisObj, this.Pos, 2, 4, 300, Color.White);

        PlaySound("SpawnEffect");
        DrawOn = false;
        CurrentState = STATES.TIME_WARP_START_INIT;
    }

    private void UpdateAutoSave()
    {
        if (hasAutoSaved < 2 && !MidGame.ChallengeMode)
        {
            //black out immediately
            HudObj.staticHud.FadeAlpha = 1;

            hasAutoSaved++;

            if(2== hasAutoSaved)
            {
                MidGameAccess.AutoSaveGameDataStart();
            }
        }
        else
        {
            hasAutoSaved++;
            if (hasAutoSaved > (int)AUTOSAVE.SAVING)
            {
                if (!MidGame.MoviePlaying && !MidGame.NonHeroMoviePlaying)
                {
                    HudObj.staticHud.FadeAlpha = 0;
                }
            }
        }
    }

    private void UpdateQuickSelection(FrameTime frameTime, int newThreadIndex)
    {
        MidGame midGame = MidGameAccess;
        GamePadState padState = midGame.currentGamePadStates[playerPadIndex];
        GamePadState oldPadState = midGame.lastGamePadStates[playerPadIndex];
        KeyboardState keyboardState = midGame.currentKeyboardState;
        KeyboardState oldKeyboardState = midGame.lastKeyboardState;
        GameMouse gameMouse = midGame.gameMouse;
        bool controlsAllowed = !MidGame.MoviePlaying && !MidGame.MenuMoviePlaying && !MidGame.NonHeroMoviePlaying;
        if (!IsDead() && !frameTime.Paused)
        {
            if (TestWeaponForward(padState, oldPadState, keyboardState, oldKeyboardState, gameMouse,
                    playerPadIndex, controlsAllowed, false))
            {
                quickSelectTimer.reset();
            }
            else if (TestWeaponForward(padState, oldPadState, keyboardState, oldKeyboardState, gameMouse,
                    playerPadIndex, controlsAllowed, true))
            {
                quickSelectTimer.update(frameTime.GetStepNoMod());
                if (quickSelectTimer.isReady())
                {
                    MenuPause.staticPauseMenu.gotoQuickSelect();
                }
            }

            if (TestGotoGunstacker(padState, oldPadState, keyboardState, oldKeyboardState,
                    gameMouse, playerPadIndex, controlsAllowed))
            {
                MenuPause.staticPauseMenu.gotoGunStacker(false);
            }

            if (!frameTime.Paused && TestQuickSave(MidGameAccess, padState, oldPadState, keyboardState,
                    gameMouse, playerPadIndex, controlsAllowed && !MidGame.ChallengeMode))
            {
                MidGameAccess.QuickSaveGameDataStart();
            }

            CheckWeaponSwitch();

            if (TestJumpPadFire(padState, oldPadState, keyboardState, oldKeyboardState,
                gameMouse, playerPadIndex, controlsAllowed, !oldMouseJumpPadButtonDown))
            {
                FireJumpPad(padRightStickDir, newThreadIndex);
            }

            oldMouseJumpPadButtonDown = gameMouse.ButtonDown(controlConfig[playerPadIndex].mouseJumpPad);
        }
    }

    public override void Update(FrameTime frameTime, int newThreadIndex)
    {
        UpdateAutoSave();

        if (validLevelStart && timerNeedReset)
        {
            levelTimePlayed = 0;

            heroPersist.levelDeaths = 0;

            if (heroPersist.healthMax < 100)
            {
                heroPersist.healthMax = 100;
            }
            if (heroPersist.health < heroPersist.healthMax)
            {
                heroPersist.health = heroPersist.healthMax;
            }

            timerNeedReset = false;

            gnarrCount = 0;
            dinoSaveCount = 0;
            gnarrCeilCount = 0;

            heroPersist.wasHurt = false;
        }
        hudFuzz.update(frameTime);

        float timeStep = frameTime.GetStepHeroMod();
        currentStateTime += timeStep;
        noShootOrAimTimer += timeStep;
        lastHurtTimer -= timeStep;

        if (invincibleTimer > 0)
        {
            invincibleTimer -= timeStep;
        }

        if (heroPersist.tempSpeedTime > 0)
        {
            heroPersist.tempSpeedTime -= timeStep;
            invincEffectTimer -= timeStep;
            if (invincEffectTimer <= 0)
            {
                DustPuff.LaunchSparkle(MidGameAccess, this, Pos,
                            MathHelp.RandVector2(level.Rand, 1) + Vector2.UnitY, new Vector2(0.8f, 0.8f), 1);
                invincEffectTimer = invincEffectTime;

                SparkNormal.LaunchGroupSpread(2, MidGameAccess, this, Pos, 5, MathHelp.RandVector2(level.Rand, 1) 
                    + Vector2.UnitY, new Vector2(0.8f, 0.8f), true, Color.Red);
                invincEffectTimer = invincEffectTime;
            }

            walkSpeed = superSpeedWalk;
        }
        else
        {
            walkSpeed = walkSpeedDef;
        }

        if (heroPersist.tempInvincible > 0)
        {
            heroPersist.tempInvincible -= timeStep;
            invincEffectTimer -= timeStep;
            if (invincEffectTimer <= 0)
            {
                DustPuff.LaunchSparkle(MidGameAccess, this, Pos,
                            MathHelp.RandVector2(level.Rand, 1) + Vector2.UnitY, new Vector2(0.8f, 0.8f), 1);
                invincEffectTimer = invincEffectTime;

                SparkNormal.LaunchGroupSpread(2, MidGameAccess, this, Pos, 5, MathHelp.RandVector2(level.Rand, 1) 
                    + Vector2.UnitY, new Vector2(0.8f, 0.8f), true, Color.White);
                invincEffectTimer = invincEffectTime;
            }
        }
        
        if (Confused)
        {
            confusionTime -= frameTime.GetStep();
            if (confusionTime <= 0)
            {
                confusionTime = 0;
                Confused = false;
            }
        }

        groundInfo.Update(timeStep);

        ConsiderForViewNormal(PosSam);

        CamAccess.SetOffsetAngle(0);

        MidGame midGame = MidGameAccess;
        GamePadState padState = midGame.currentGamePadStates[playerPadIndex];
        GamePadState oldPadState = midGame.lastGamePadStates[playerPadIndex];
        KeyboardState keyboardState = midGame.currentKeyboardState;
        KeyboardState oldKeyboardState = midGame.lastKeyboardState;
        GameMouse gameMouse = midGame.gameMouse;
        bool controlsAllowed = !MidGame.MoviePlaying && !MidGame.MenuMoviePlaying && !MidGame.NonHeroMoviePlaying;
        GetControls();

        padMoveInput = MidGame.GetPadMoveInput(midGame, playerPadIndex, controlsAllowed);

        UpdateQuickSelection(frameTime, newThreadIndex);

        if (controlsAllowed)
        {
            levelTimePlayed += frameTime.GetStep();
        }

        if (null != reticule && !MidGame.MenuMoviePlaying && !MidGame.MoviePlaying && !MidGame.NonHeroMoviePlaying)
        {
            reticule.Update(frameTime, newThreadIndex);
            reticuleFar.Update(frameTime, newThreadIndex);
        }

        //used by CollTest
        oldPos = PosSam;

        if (null != groundInfo.groundObj)
        {
            if (touchingSticky)
            {
                if (groundInfo.groundObj is Tar)
                {
                    Tar.HurtThing(updateThreadIndex, PosSam, Vector2.UnitY, this,
                        groundInfo.groundObj, timeStep);
                }
            }
            else if (touchingLava)
            {
                if (groundInfo.groundObj is Lava)
                {
                    Lava.HurtThing(updateThreadIndex, PosSam, Vector2.UnitY, this,
                        groundInfo.groundObj, timeStep);
                }
            }
        }

        vel.Y += gravity * timeStep;
        PosSam += vel * timeStep;

        base.Update(frameTime, newThreadIndex);

        CollTest(newThreadIndex, timeStep);

        currentSamObj.Update(frameTime, newThreadIndex);

        //===========================================
        // PLAYER INPUT START
        bool holdingJumpButton = TestJump(padState, keyboardState, gameMouse, playerPadIndex, controlsAllowed);
        bool holdingJumpDownButton = TestJumpDown(padState, keyboardState, gameMouse, playerPadIndex, controlsAllowed);

        switch ((STATES)currentState)
        {
            #region INIT
            case STATES.INIT:
                CurrentState = STATES.STAND;
                break;
            #endregion
            #region TIME_WARP_START_INIT
            case STATES.TIME_WARP_START_INIT:
                PlaySound("ExplosionBomb");
                PlaySound("TimeWarpLong");
                CurrentState = STATES.TIME_WARP_START;
                break;
            #endregion
            #region TIME_WARP_START
            case STATES.TIME_WARP_START:
                Health = 100;
                Armor = 0;

                vel = Vector2.Zero;

                if (currentStateTime > 1500)
                {
                    PlaySound("SpawnEffect");

                    //the frame that the draw is turned on
                    DrawOn = true;
                    CollOn = true;

                    PlaySamSound("Player_WoundHard");
                    CurrentState = STATES.MOVIE_FALL;
                }
                else
                {
                    sparkTimer -= timeStep;
                    if (sparkTimer < 0)
                    {
                        sparkTimer = spawnEffectsTime;

                        ElectricSpawnSparks.LaunchGroupSpread(2, MidGameAccess, FxSparkLists.thisObj, Pos, 150, MathHelper.TwoPi,
                                Vector2.UnitY, new Vector2(1.5f), Color.White);

                        FlashObj.LaunchGroupSpread(1, MidGameAccess, FxSparkLists.thisObj, Pos, 2, 4, 100, Color.White);
                    }
                }
                break;
            #endregion
            #region STAND

            case STATES.STAND:
                DecideStandAnimation();

                //used to facilitate falling off of a latch
                lastSafePos = PosSam;

                DecideFacingDir();

                if (holdingJumpDownButton && !oldHoldingJumpDownButtonDown)
                {
                    StartJumpDown();
                }
                else if (holdingJumpButton && !oldHoldingJumpButtonDown)
                {
                    StartJump(false);
                }
                else if (padMoveInput.X > Controls.minStickMoveRun)
                {
                    vel.X = 0.01f;
                    CurrentState = STATES.RUN;
                }
                else if (padMoveInput.X < -Controls.minStickMoveRun)
                {
                    vel.X = -0.01f;
                    CurrentState = STATES.RUN;
                }
                else
                {
                    vel.X = 0;
                }

                break;
            #endregion
            #region RUN

            case STATES.RUN:
                DecideFacingDir();
                DecideRunAnimation();

                //used to facilitate falling off of a latch
                lastSafePos = PosSam;

                if (holdingJumpDownButton && !oldHoldingJumpDownButtonDown)
                {
                    StartJumpDown();
                }
                else if (holdingJumpButton && !oldHoldingJumpButtonDown)
                {
                    StartJump(false);
                }
                else if (padMoveInput.X > Controls.minStickMove)
                {
                    vel.X = touchingSticky ? walkSpeedSticky : walkSpeed;
                    nonRunningTimer = 0;
                }
                else if (padMoveInput.X < -Controls.minStickMove)
                {
                    vel.X = touchingSticky ? -walkSpeedSticky : -walkSpeed;
                    nonRunningTimer = 0;
                }
                else if (!MidGame.MoviePlaying && !MidGame.NonHeroMoviePlaying)
                {
                    nonRunningTimer += timeStep;
                    vel.X = 0;
                    //wait for the small time before going into STAND
                    if (nonRunningTimer > nonRunningMaxTime)
                    {
                        CurrentState = STATES.STAND;
                    }
                }
                else
                {
                    if (vel.X == 0)
                    {
                        CurrentState = STATES.STAND;
                    }
                }

                break;
            #endregion
            #region JUMP_THROUGH_DOWN STATE
            case STATES.JUMP_THROUGH_DOWN:
                DecideFacingDir();


                if (padMoveInput.X > Controls.minStickMove)
                {
                    vel.X += airSideAcc * timeStep;
                    if (vel.X > walkSpeed)
                    {
                        vel.X = walkSpeed;
                    }
                }
                else if (padMoveInput.X < -Controls.minStickMove)
                {
                    vel.X -= airSideAcc * timeStep;
                    if (vel.X < -walkSpeed)
                    {
                        vel.X = -walkSpeed;
                    }
                }
                else
                {
                    vel.X = MathHelp.Decel(vel.X, timeStep, airDownDecel);
                }

                if (PosSam.Y < jumpThroughLastY - jumpthroughUpTest * UniformScale || 
                        currentStateTime > jumpDownThroughMaxTime)
                {
                    CurrentState = STATES.JUMP_DOWN;
                }
                break;
            #endregion
            #region JUMP_UP
            case STATES.JUMP_UP:
                JumpUpState(timeStep, holdingJumpButton, jumpUpHoldTime);
                break;
            #endregion
            #region JUMP_UP_PAD
            case STATES.JUMP_UP_PAD:
                JumppadUpState(timeStep, jumpPadLaunchTime);
                break;
            #endregion
            #region PUNCHED_HARD
            case STATES.PUNCHED_HARD:
                JumppadUpState(timeStep, punchedHardLaunchTime);
                break;
            #endregion
            #region JUMP_DOWN
            case STATES.JUMP_DOWN:
                DecideFacingDir();

                if (holdingJumpButton && !oldHoldingJumpButtonDown
                    && groundInfo.GroundTimer < stillJumpTime)
                {
                    StartJump(false);
                }
                else if (padMoveInput.X > Controls.minStickMove)
                {
                    if (jumppadFastX)
                    {
                        vel.X += jumpPadAcc * timeStep;
                        if (vel.X > jumpPadSpeedX)
                        {
                            vel.X = jumpPadSpeedX;
                        }
                    }
                    else
                    {
                        vel.X += airSideAcc * timeStep;
                        if (vel.X > walkSpeed)
                        {
                            vel.X = walkSpeed;
                        }
                    }
                }
                else if (padMoveInput.X < -Controls.minStickMove)
                {
                    if (jumppadFastX)
                    {
                        vel.X -= jumpPadAcc * timeStep;
                        if (vel.X < -jumpPadSpeedX)
                        {
                            vel.X = -jumpPadSpeedX;
                        }
                    }
                    else
                    {
                        vel.X -= airSideAcc * timeStep;
                        if (vel.X < -walkSpeed)
                        {
                            vel.X = -walkSpeed;
                        }
                    }
                }
                else
                {
                    vel.X = MathHelp.Decel(vel.X, timeStep, airDownDecel);
                }



                break;
            #endregion
            #region TRAMPOLINE_UP
            case STATES.TRAMPOLINE_UP:
                DecideFacingDir();

                if (currentStateTime < trampolineUpTime)
                {
                    float trampUpDelt = trampUpSpeedHold * (1 - currentStateTime / trampolineUpTime);

                    vel.Y += trampUpDelt * frameTime.GetStep();
                }

                if (padMoveInput.X > Controls.minStickMove)
                {
                    vel.X += airSideAcc * timeStep;
                    if (vel.X > walkSpeed)
                    {
                        vel.X = walkSpeed;
                    }
                }
                else if (padMoveInput.X < -Controls.minStickMove)
                {
                    vel.X -= airSideAcc * timeStep;
                    if (vel.X < -walkSpeed)
                    {
                        vel.X = -walkSpeed;
                    }
                }
                else
                {
                    vel.X = MathHelp.Decel(vel.X, timeStep, airDownDecel);
                }

                if (vel.Y < 0)
                {
                    CurrentState = STATES.JUMP_DOWN;
                }

                break;
            #endregion
            #region DIE
            case STATES.DIE:
                CurrentState = STATES.DEAD;

                break;
            #endregion

            #region DEAD STATE
            case STATES.DEAD:
                if (currentStateTime > deadWaitTime)
                {
                    RestartLevel();
                }
                break;
            #endregion
        }

        // in some cases you need to gather all the valid collision extends
        GatherCollExtents(updateThreadIndex);

        //SLIDING GROUND
        if (null != groundInfo.groundObj && groundInfo.groundObj is SlidingGround)
        {
            SlidingGround movingGround = (SlidingGround)groundInfo.groundObj;
            Vector2 moveDir = MathHelp.AngToVector(groundInfo.groundObj.Angle);

            vel += movingGround.TravelSpeed * moveDir;
        }

        if (!IsDead())
        {
            // weapons!
            bool tryingAim = false;

            int newAnimIndex = currentSamObj.CurrentLayeredAnimIndex();

            //weapon swap complete
            if (newAnimIndex == (int) ANIMS_RUN_SHOOT.WEAPON_SWAP && currentSamObj.AnimDoneLayered())
            {
                newAnimIndex = -1;
            }
            //the reloading anim - complete
            else if (needsReloadAnim && currentSamObj.AnimDoneLayered() &&
                    newAnimIndex == (int) ANIMS_RUN_SHOOT.SHOOT_RECOIL)
            {
                needsReloadAnim = false;
                PlayLayeredAnimSam((int) ANIMS_RUN_SHOOT.SHOOT_RELOAD, AnimBlend.defaultBlendTime, shootPlaySpeed);
                newAnimIndex = currentSamObj.CurrentLayeredAnimIndex();
            }

            //allow shooting depends on no other anims on top
            bool allowNewShots = controlsAllowed;

            bool realAnimEnd = false;
            if (!currentSamObj.AnimDoneLayered())
            {
                realAnimEnd = newAnimIndex != (int) ANIMS_RUN_SHOOT.SHOOT_RELOAD
                    && newAnimIndex != (int) ANIMS_RUN_SHOOT.THROW_JUMPPAD
                    && newAnimIndex != (int) ANIMS_RUN_SHOOT.WEAPON_SWAP;
            }
            else
            {
                realAnimEnd = true;
            }
            allowNewShots = allowNewShots && realAnimEnd;
            AimGun(rightGun, rightShoulderJointId, true, ref tryingAim, ref allowNewShots);
            if (realAnimEnd)
            {
                ShotgunMatchBackHand();
            }

            AimHead(neckJointId);
            AimReticule(rightShoulderJointId);
            ReticuleCollTest(newThreadIndex);

            if (null != rightGun)
            {
                currentGunUseTimer += timeStep;

                gunStackerObj.Update(frameTime, newThreadIndex);

                Vector2 sideAdjustY = new Vector2(0, scale.X * gunStackerYOfs);
                Vector2 sideAdjustX = new Vector2(scale.X * gunStackerXOfs, 0);
                if (FacingDirX > 0)
                {
                    sideAdjustY = MathHelp.RotateVector(sideAdjustY, rightGun.Angle);
                    sideAdjustX = MathHelp.RotateVector(sideAdjustX, rightGun.Angle);
                }
                else
                {
                    sideAdjustY = MathHelp.RotateVector(sideAdjustY, -rightGun.Angle - MathHelper.Pi);
                    sideAdjustX = MathHelp.RotateVector(-sideAdjustX, -rightGun.Angle - MathHelper.Pi);
                }
                float padGunStackerCheckDir = padRightStickDir.Y - padRightStickDirOld.Y;
                //test rotating stack angle (handling this is a bit hacky right now - if gun is above 
                //head, force it down after a certain change. Might be better to handle this with the anims
                if (newAnimIndex != (int) ANIMS_RUN_SHOOT.WEAPON_SWAP)
                {
                    if (padGunStackerCheckDir > gunStackerYFudge)
                    {
                        gunStackerYTarget -= padGunStackerCheckDir;
                        if (gunStackerYTarget < gunStackerYMin)
                        {
                            gunStackerYTarget = gunStackerYMin;
                        }
                    }
                    else if (padGunStackerCheckDir < -gunStackerYFudge)
                    {
                        gunStackerYTarget -= padGunStackerCheckDir;
                        if (gunStackerYTarget > 1.0f)
                        {
                            gunStackerYTarget = 1.0f;
                        }
                    }
                }
                else
                {
                    gunStackerYTarget = 0;
                }

                gunStackerYTarget = MathHelper.Lerp(gunStackerYTarget, 1, gunStackerYLerp);

                bool someAmmo = false;
                UpdateGunStack(frameTime, ref someAmmo, sideAdjustY,sideAdjustX, newThreadIndex);

                if (!someAmmo)
                {
                    WeaponSwitchRight(false);
                }

                //fire only when you arent doing another layered anim
                if (rightGun.FiringNow && newAnimIndex != (int) ANIMS_RUN_SHOOT.THROW_JUMPPAD
                        && newAnimIndex != (int) ANIMS_RUN_SHOOT.WEAPON_SWAP)
                {
                    switch (samType)
                    {
                        //these two have strange code paths
                        case SAM_TYPES.RUN_SHOOT:
                            tryingAim = false;
                            PlayLayeredAnimSam((int) ANIMS_RUN_SHOOT.SHOOT_RECOIL, AnimBlend.defaultBlendTime, shootPlaySpeed);
                            break;
                        case SAM_TYPES.ALL_FOURS:
                            tryingAim = false;
                            PlayLayeredAnimSam((int) ANIMS_ALLFOURS.SHOOT_RT, AnimBlend.defaultBlendTime, shootPlaySpeed);
                            break;
                        default:
                            break;
                    }

                    if (heroPersist.gunsQuickselect[heroPersist.currentGunIndex].activeNum == 1)
                    {
                        if (rightGun as ShotGun != null)		// "as" faster than "is"
                        {
                            needsReloadAnim = true;
                        }
                    }
                }
            }

            if (tryingAim && !CurrentSamObj.LayeredAnimLooping())
            {
                if (!needsReloadAnim
                        && (CurrentSamObj.AnimDoneLayered() || CurrentSamObj.JustBeforeEndLayered()))
                {
                    switch (samType)
                    {
                        //these two have strange code paths
                        case SAM_TYPES.RUN_SHOOT:
                            PlayLayeredAnimSam((int) ANIMS_RUN_SHOOT.SHOOT_READY, AnimBlend.defaultBlendTime, shootPlaySpeed);
                            break;
                        case SAM_TYPES.ALL_FOURS:
                            PlayLayeredAnimSam((int) ANIMS_ALLFOURS.SHOOT_READY, AnimBlend.defaultBlendTime, shootPlaySpeed);
                            break;
                        default:
                            break;
                    }

                }
            }
        }

        oldHoldingJumpButtonDown = holdingJumpButton;
        oldHoldingJumpDownButtonDown = holdingJumpDownButton;
    }

    public override void PostUpdate(FrameTime frameTime)
    {
        base.PostUpdate(frameTime);

        // adjust position, if attach off
        if (attachInfo != null)
        {
            Vector2 deltaPos = attachInfo.Update(frameTime);
            if (attachInfo.UseAttachPos())
            {
                PosSam += deltaPos;
            }
        }

        if (null != reticule)
        {
            reticule.PostUpdate(frameTime);
            reticuleFar.PostUpdate(frameTime);
        }
    }
    #endregion

    public static bool TestGotoGunstacker(GamePadState currentGamePadState, GamePadState lastGamePadState,
                KeyboardState currentKeyboardState, KeyboardState lastKeyboardState,
               GameMouse gameMouse, int playerPadIndex, bool controlsAllowed)
    {
        if (controlsAllowed && playerPadIndex != -1)
        {
            if (Controls.PadButtonPressed(currentGamePadState, lastGamePadState, controlConfig[playerPadIndex].buttonShowGuns))
            {
                controlConfig[playerPadIndex].usingMouse = false;
                return true;
            }
            else if (MidGame.IsKeyDown(controlConfig[playerPadIndex].keyShowGuns, currentKeyboardState)
                    && lastKeyboardState.IsKeyUp(controlConfig[playerPadIndex].keyShowGuns))
            {
                controlConfig[playerPadIndex].usingMouse = true;
                return true;
            }
            else if (gameMouse.ButtonPressed(controlConfig[playerPadIndex].mouseShowGuns))
            {
                controlConfig[playerPadIndex].usingMouse = true;
                return true;
            }
        }

        return false;
    }

    public void DrawReticule(GraphicsDeviceManager graphics, DebugDraw ddraw, CamInfo camInfo,
            FrameTime frameTime)
    {
        if (!IsDead() && !MidGame.MoviePlaying && !MidGame.NonHeroMoviePlaying && HudObj.staticHud.FadeAlpha == 0)
        {
            reticule.Pos = rightGunReticuleAimPos;

            float camZoomClampFactor = MathHelper.Lerp(camInfo.Zoom, 1, 0.2f);
            reticule.Scale = reticuleScale * Vector2.One / camZoomClampFactor;

            if (reticule.Tint != Vector3.One)
            {
                float scaleFluc = 0.25f;
                float reticleScaleTemp = reticule.Scale.X + scaleFluc * (float)Math.Sin(10 * frameTime.totalSeconds) + scaleFluc;
                reticule.Scale = new Vector2(reticleScaleTemp);
            }

            if (MidGame.reticuleType == MidGame.RETICULE_TYPE.STANDARD)
            {
                if (!frameTime.Paused)
                {
                    reticule.Angle = MathHelp.VectorToAng(reticule.Pos - PosSam);
                    reticule.Draw(graphics, ddraw, camInfo);

                    reticuleFar.Pos = rightGunReticuleAimPosFar;
                    reticuleFar.Scale = reticule.Scale;
                    reticuleFar.Angle = reticule.Angle;
                    reticuleFar.Draw(graphics, ddraw, camInfo);
                }
            }
        }
    }

    public override void DebugDraw(DebugDraw ddraw)
    {
        base.DebugDraw(ddraw);

        CurrentSamObj.DebugDraw(ddraw);
    }

    public override void Draw(GraphicsDeviceManager graphics, DebugDraw ddraw, CamInfo camInfo)
    {
        if (!confusion)
        {
            HudObj.staticHud.damageEdge.DrawAlpha = (byte)(255f * hudFuzz.percentDone() * .7f);
        }
        else
        {
            float flashVal = 100;
            HudObj.staticHud.damageEdge.DrawAlpha = (byte)(((255f - Math.Abs(flashVal * (float)Math.Sin(MathHelper.Pi*10 * confusionTime / maxConfusionTime)))) 
                * confusionTime / maxConfusionTime);
        }
        //Draw the base
        Quad.staticDepth = Depth;
        Quad.staticDepthY = DepthY;
        currentSamObj.DrawNode.QuadMesh.Draw(currentSamObj.DrawNode.QuadMesh.QuadStart, 
            (Quad)armRedrawNode,  graphics, camInfo);

        if (!IsDead() && (heroPersist.currentGunIndex != -1) && !MidGameAccess.GunStackMenuTurnedOn())
        {
            int gunSize = heroPersist.gunsQuickselect[heroPersist.currentGunIndex].activeNum;
            for (int i = 0; i < gunSize; i++)
            {
                if (gunsStackedCurrent[i] != null)
                {
                    gunsStackedCurrent[i].Draw(graphics, ddraw, camInfo);
                }
            }

            Vector2 firstPos = ((AnimNode)gunsStackedCurrent[0].GetGunStackerSpriteJoint()).DrawPos;
            Vector2 lastPos = firstPos;

            //Draw the rest
            float wingAngle = 0;
            for (int i = 0; i < gunSize-1; i++)
            {
                if (gunsStackedCurrent[i] != null)
                {

                    gunStackerObj.Pos = firstPos;

                    if (i < gunSize - 1)
                    {
                        lastPos = ((AnimNode)gunsStackedCurrent[i + 1].GetGunStackerSpriteJoint()).DrawPos;

                        if (FacingDirX > 0)
                        {
                            wingAngle = MathHelp.VectorToAng(firstPos - lastPos) - MathHelper.Pi;
                        }
                        else
                        {
                            wingAngle = -MathHelp.VectorToAng(firstPos - lastPos);
                        }

                        gunStackerObj.Angle = wingAngle;
                    }
                    else
                    {
                        gunStackerObj.Angle = wingAngle;
                    }

                    gunStackerObj.RefreshSkel(updateThreadIndex);

                    gunStackerObj.Draw(graphics, ddraw, camInfo);
                }

                firstPos = lastPos;
            }

        }

        //Draw the final arm
        Quad.staticDepth = Depth;
        Quad.staticDepthY = DepthY;
        currentSamObj.DrawNode.QuadMesh.Draw( (Quad)armRedrawNode, graphics, camInfo);

        Quad.staticDepth = 1;
        Quad.staticDepthY = 1;

        LowGame.spriteBatch.End();
        LowGame.SpriteBatchBegin();
    }

    #region ENCOMPASS TEST METHODS
    #region DMG TEST
    private float HeroDamageMod(DamageInfo damageInfo)
    {
        //nightmare - extra damage on attacks
        if ((MidGameAccess.Difficulty & 4) != 0)
        {
            if (damageInfo.damager is HeroExplosion)
            {
                damageInfo.amount = damageExplosionReduce * damageInfo.amount;
            }

            float chilDmg = chilledDamageMod * damageInfo.amount;
            if ((damageInfo.damager as DamageVolume) != null)
            {
                chilDmg = 1;
            }
            else if (chilDmg > chilledDamageMax)
            {
                chilDmg = chilledDamageMax;
            }
            return chilDmg;
        }
        else if ((MidGameAccess.Difficulty & 1) != 0)
        {
            if (damageInfo.damager is HeroExplosion)
            {
                damageInfo.amount = damageExplosionReduce * damageInfo.amount;
            }
        }
        return damageInfo.amount;
    }

    public override bool IsDead()
    {
        return dead;
    }

    public override bool DamageHit(DamageInfo damage)
    {
        if (damage.amount <= 0 || MidGame.MoviePlaying || MidGame.MenuMoviePlaying || MidGame.NonHeroMoviePlaying)
            return false;

        HeroPersistAccess.wasHurt = true;

		Vector2 deltaVAngle = Vector2.UnitY;

        if (damage.hitColl != null)
        {
            deltaVAngle = damage.hitPos - damage.hitColl.Pos;
        }
        else
        {
            deltaVAngle = damage.hitPos - PosSam;
        }

        deltaVAngle.Normalize();


        if (heroPersist.tempInvincible > 0)
        {
            const int sparkAmount = 3;
            const float sparkSpan = 2;
            SparkNormal.LaunchGroupSpread(sparkAmount, MidGameAccess, FxSparkLists.thisObj, damage.hitPos, sparkSpan, deltaVAngle,
                new Vector2(0.5f), true, Color.White);
            return true;
        }

        if (!invincible && invincibleTimer <= 0)
        {
            base.DamageHit(damage);

            //remember how much damage(before armor reduction) for wound sounds
            float sparkAmount = 0;

            if (MidGame.videoCaptureModeOn)
            {
            }
            else
            {
                // handle dmg + sparky when hero has NOT died this attack
                if (!dead)
                {
                    float damageAmount = HeroDamageMod(damage);

                    sparkAmount = damageAmount;

                    float hudFuzzMod = damageAmount;

                    if (hudFuzzMod > 0)
                    {
                        if (hudFuzzMod > maxHudDamage)
                        {
                            hudFuzzMod = maxHudDamage;
                        }
                        else if (hudFuzzMod < minHudDamage)
                        {
                            hudFuzzMod = minHudDamage;
                        }

                        hudFuzz.addDamage(hudFuzzMod);
                    }


                    //reduce armor first
                    float armorReduction = 0;
                    if (damageAmount > heroPersist.armor)
                    {
                        armorReduction = heroPersist.armor;
                    }
                    else
                    {
                        armorReduction = damageAmount;
                    }

                    float armorReducePerc = armorReduction / damageAmount;
                    float deflectedDam = armorReducePerc * armorDeflectionPercent * damageAmount;
                    damageAmount -= deflectedDam;

                    int armorRoundNumOld = (int)Math.Round(heroPersist.armor);
                    heroPersist.armor -= armorReduction;
                    int armorRoundNum = (int)Math.Round(heroPersist.armor);

                    //change spark effect based on armor damage
                    if (armorRoundNumOld >= armorRoundNum + 1)
                    {
                        float sparkAmountSpread;
                        sparkAmountSpread = armorReduction / damageMaxEffect;
                        int sparkCount = 2 * (int)(damageEffectMin + sparkAmountSpread * damageEffectAdd);
                        float sparkSpanTemp = damageEffectSpan + sparkAmountSpread * damageEffectSpanAdd;
                        SparkNormal.LaunchGroupSpread(sparkCount, MidGameAccess, FxSparkLists.thisObj, damage.hitPos, sparkSpanTemp, deltaVAngle, new Vector2(0.5f
                            + sparkAmountSpread * damageEffectScaleAddSpark), true, Color.White);
                    }

                    if (damageAmount < 1 && heroPersist.health <= 2)
                    {
                        damageAmount = 1;
                    }

                    int oldHealthNum = (int)Math.Round(heroPersist.health);
                    heroPersist.health -= damageAmount;
                    int healthNum = (int)Math.Round(heroPersist.health);

                    //change blood spray effect based on health damage
                    if (oldHealthNum >= healthNum + 1)
                    {
                        if (null != damage.damager && damage.damager is Lava)
                        {
                            BurnFire.LaunchGroupSpread(1, null, MidGameAccess, FxSparkLists.thisObj, damage.hitPos + new Vector2(0,-25),
                                MathHelper.TwoPi, Vector2.UnitY, Vector2.One, false, 1000);
                        }

                        float damageNum;
                        damageNum = damageAmount / damageMaxEffect;
                        Vector2 spawnPos = PosSam;
                        //blood
                        int sparkCount = (int)(damageEffectMin + damageNum * damageEffectAdd);
                        float sparkSpanTemp = damageEffectSpan + damageNum * damageEffectSpanAdd;
                        BloodHit.LaunchGroupSpread(sparkCount / 2, MidGameAccess, FxSparkLists.thisObj, spawnPos, sparkSpanTemp, deltaVAngle,
                            new Vector2(1.0f + damageNum * damageEffectScaleAddBlood), 0);
                        BloodSpew.LaunchGroupSpread(sparkCount, MidGameAccess, FxSparkLists.thisObj, spawnPos, sparkSpanTemp, deltaVAngle,
                            new Vector2(0.7f + damageNum * damageEffectScaleAddBlood, 0.7f + damageNum * damageEffectScaleAddBlood * 1.3f),
                                0.8f + damageNum, 0);
                    }
                }
            }

            if (MidGame.oneHitKillMode)
            {
                heroPersist.health = 0;
            }
            if (heroPersist.health <= 0 && !dead)
            {
                killPlayer();
                return true;
            }
            else
            {
                if (!dead)
                {
                    if (lastHurtTimer <= 0)
                    {
                        if (sparkAmount < 11)
                        {
                            PlaySamSound("Player_WoundWeak");
                        }
                        else if (sparkAmount < 31)
                        {
                            PlaySamSound("Player_WoundMedium");
                        }
                        else
                        {
                            PlaySamSound("Player_WoundHard");
                        }
                        lastHurtTimer = lastHurtTime;
                    }

                    CurrentSamObj.PlayLayeredAnim((int) ANIMS_RUN_SHOOT.GETHIT_LAYER, AnimBlend.defaultBlendTime, playSpeed);

                    return true;
                }
            }
        }

        return false;
    }
    #endregion
    #endregion

	#region QUICKSAVE/LOAD
    public override void QuickSave(BinaryWriter fs)
    {
        saveId(fs);

        GameObj.write(fs, (int)CurrentState);

        saveDataForQuickloadNoDraw(fs);

        GameObj.write(fs, CamAccess.Zoom);
        GameObj.write(fs, CamAccess.UpdateModifier);
        GameObj.write(fs, MusicObjVolume.actionMusicActive);

        GameObj.saveVector2(PosSam, fs);
        GameObj.write(fs, hasAutoSaved);
        GameObj.write(fs, confusion);
        GameObj.write(fs, confusionTime);
        GameObj.write(fs, HeroPersistAccess.wasHurt);

        heroPersist.SaveGameData(fs, MidGameAccess);
    }

	public override void QuickLoad(BinaryReader sr)
    {
        base.QuickLoad(sr);

        int lastRegion = 0;
        GameObj.read(sr, ref lastRegion);
        CurrentState = (STATES)lastRegion;

        Vector2 oldPos = pos;
        loadDataForQuickloadNoDraw(sr);
        if ((oldPos - pos).Length() > 20)
            timerNeedReset = false;

        float lastZoom = 0;
        GameObj.read(sr, ref lastZoom);
        CamAccess.LockGameZoom(lastZoom);

        if (lastZoom < CamAccess.levelZoomMin)
        {
            CamAccess.ForceZoomMin(lastZoom);
        }

        GameObj.read(sr, ref lastZoom);
        CamAccess.UpdateModifier = lastZoom;
        GameObj.read(sr, ref MusicObjVolume.actionMusicActive);

        PosSam = GameObj.loadVector2(sr);
        oldPos = PosSam;

        GameObj.read(sr, ref hasAutoSaved);
        GameObj.read(sr, ref confusion);
        GameObj.read(sr, ref confusionTime);
        GameObj.read(sr, ref HeroPersistAccess.wasHurt);

        heroPersist.LoadGameData(sr, MidGameAccess);

        SetWeapon(heroPersist.currentGunIndex, true);

        //Set all stack indexes
        for (int i = 0; i < heroPersist.gunsQuickselect.Length; i++)
        {
            int[] stackArr = heroPersist.gunsQuickselect[i].gunArray;

            for (int j = 0; j < stackArr.Length; j++)
            {
                if (stackArr[j] != -1)
                {
                    int gunIndex = stackArr[j];
                    gunsPossible[gunIndex].GunStackIndex = i;
                }
            }
        }

        CamAccess.Pos = -PosSam;

    }
	#endregion

    public static float samScale = 0.13f;

    #region ANIM IDs
    private enum ANIMS_ALLFOURS : int
    {
        STAND = 0,
        RUN = 1,//normal speed
        EAT_BABY = 2,//very slow
        DIE = 3,
        POUNCE_SWIPE = 4,
        POUNCE_IDLE = 5,
        POUNCE_START = 6,
        POUNCE_SWIPE2 = 7,
        POUNCE_SWIPE3 = 8,
        POUNCE_SWIPE4 = 9,
        RUN_NEW = 10,
        SHOOT_LT = 11,
        SHOOT_RT = 12,
        SWIPE_RT = 13,
        SWIPE_LT = 14,
		SHOOT_READY = 15,
    }

    private enum ANIMS_BALL : int
    {
        SPINNING = 0,
    }

    private enum ANIMS_RUN_SHOOT : int
    {
        STAND = 0,
        RUN,
        JUMP_UP,
        JUMP_DOWN,
        SHOOT_READY,
        SHOOT_RECOIL,
        GETHIT_LAYER,
        RUN_BACKWARDS,
        DIE_AIR,
        DIE_AIR_FALL,
        DIE_AIR_HIT,
        DIE_GROUND,
        STAND_AIM_DOWN,
        STAND_AIM_UP,
        RUN_DOWN,
        RUN_UP,
        RUN_BACK_DOWN,
        RUN_BACK_UP,
        RUN_HIT_GROUND,
        STAND_HIT_GROUND,
        SHOOT_RELOAD,
        THROW_JUMPPAD,
        WEAPON_SWAP,
    }

    //for autosave, to give the player one extra free step
    public enum AUTOSAVE
    {
        INIT,
        FIRST_FRAME,
        SAVING,
        SAVE_COMPLETE,
    };

    private enum SAM_TYPES
    {
        RUN_SHOOT = 0,
        SPINBALL,
        ALL_FOURS,
    }

    #endregion
            private string walkShootGameplayStr = "hero\\sam";
          private  string walkShootDrawNodeStr = "hero\\sam__2";

           private  HeroObj.SAM_TYPES samType = HeroObj.SAM_TYPES.RUN_SHOOT;

    #region MISC
            private static float weaponSwapPlaySpeed = 1.8f;
            private static float runBlendTime = 50;
            private static float nonRunningMaxTime = 100;

            private static float jumpUpBlendTime = 50;
            private static float jumpDownBlendTime = 200;

            private static float shootPlaySpeed = 1;
            private static float hitGroundMovePlaySpeed = 2.8f;
            private static float walkForwardPlaySpeed = 2.5f;
            private static float walkBackwardsPlaySpeed = 2.8f;
            private static float playSpeed = 1;
            private static int runHitGroundEndFrame = 10;


        #endregion
}
