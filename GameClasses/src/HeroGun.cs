/*
 * Base class for the hero's weapons, driven by a small state machine. Update adds elapsed time,
 * records gun experience and may turn the gun gold, then dispatches on currentState to UpdateIdle,
 * UpdateFire, the PULLING_OUT timeout or UpdateCharging. The CurrentState setter resets state time
 * and starts the matching animation, so subclasses override it and call the base first. Fire input
 * comes from the static FireShotButtonDown, which also raises the shared heldDuringMovie flag.
 * ClearMovieHold lowers that flag only after release once no movie plays. The SHOOT and firing
 * paths use ammo without a null check.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

public class HeroGun : GameObj
{
    /// <summary>
    /// These values index MidGame.heroPersist.goldGuns and gunExperience throughout.
    /// </summary>
    public enum GUN_LIST
    {
        MACHINEPISTOL = 0,
        SHOTGUN,
        TOMMYGUN,
        LASERGUN,
        ROCKETLAUNCHER,
        CHAINSAW,
        GRENADELAUNCHER,
        FLAMETHROWER,
        MAX = 7
    }

    protected GUN_LIST gunType;

    /// <summary>
    /// Update dispatches on IDLE, SHOOT, PULLING_OUT and CHARGING; STOWED has no per-frame work.
    /// </summary>
    public enum STATES
    {
        IDLE = 0,
        SHOOT,
        PULLING_OUT,
        STOWED,
        CHARGING
    }

    public GUN_LIST GunType { get { return gunType; } }

    protected bool rightHand = true;
    public bool RightHand
    {
        get { return rightHand; }
        set { rightHand = value; }
    }

    protected STATES currentState;
    /// <summary>
    /// In CHARGING, the charge animation is stretched so that it lasts this long.
    /// </summary>
    protected float chargeTimeMax = 1500;
    protected float currentStateTime = 0;
    
    public virtual STATES CurrentState
    {
        get { return currentState; }
        set
        {
            currentState = value;
            // Resetting here means the PULLING_OUT timeout is measured from entering the state.
            currentStateTime = 0;

            switch (currentState)
            {
                case STATES.PULLING_OUT:
                    // The IDLE and PULLING_OUT cases show the empty pose through EmptyShot when
                    // the clip is empty, and the normal idle animation otherwise.
                    if (ammo != null && ammo.EmptyClip())
                    {
                        EmptyShot();
                    }
                    else
                    {
                        PlayAnim((int)ANIMS.IDLE, 0.0f, playSpeed);
                    }
                    firingNow = false;
                    break;
                case STATES.STOWED:
                    firingNow = false;
                    break;
                case STATES.IDLE:
                    if (ammo != null && ammo.EmptyClip())
                    {
                        EmptyShot();
                    }
                    else
                    {
                        PlayAnim((int)ANIMS.IDLE, 0.0f, playSpeed);
                    }
                    break;
                case STATES.CHARGING:
                    PlayAnim((int)ANIMS.CHARGING, 0, playSpeed);
                    SetAnimSpeedByTime(chargeTimeMax, false);
                    break;
                case STATES.SHOOT:
                    // randShootIndex is static, so all guns step through the same sequence. For
                    // example, index 7 advances to 8, reaches the length of 8 and wraps to 0.
                    randShootIndex++;
                    if (randShootIndex >= randShootList.Length)
                    {
                        randShootIndex = 0;
                    }

                    if (!ammo.EmptyClip())
                    {
                        PlayShootAnim();
                    }
                    break;
            }
        }
    }

    public enum CONTROL_STICK
    {
        LEFT = 0,
        RIGHT
    }
    public CONTROL_STICK controlStick = CONTROL_STICK.RIGHT;
    protected HeroObj ownerHero = null;
    public virtual HeroObj OwnerHero
    {
        get { return ownerHero; }
        // Setting the hero also sets the generic Owner.
        set { ownerHero = value; Owner = value; }
    }

    protected int attachJointId = -1;
    public int AttachJointId
    {
        get { return attachJointId; }
        set { attachJointId = value; }
    }

    protected int stackerJointId = -1;
    public int StackerJointId
    {
        get { return stackerJointId; }
        set { stackerJointId = value; }
    }

    protected int gunStackIndex = -1;
    public int GunStackIndex
    {
        get { return gunStackIndex; }
        set { gunStackIndex = value; }
    }

    protected int ownerExitJointId = -1;

    protected bool inifiniteAmmo = false;

    protected Vector2 aimDirRight = Vector2.Zero;
    protected bool aimDirRightSet = false;

    protected bool firingAllowed = true;

    protected  static float playSpeed = 1.0f;
    protected  static float playSpeedShoot = 2.0f;

    protected float refireTime = 150.0f;
    /// <summary>
    /// Counts down by hero-scaled time each update. Firing is allowed once it reaches zero or
    /// below.
    /// </summary>
    protected float refireTimer = 0.0f;
    protected float refirePerc = 0.0f;
    protected bool firingNow = false;

    private static float pullTime = 200.0f;


    protected enum SOUNDSTATE
    {
        NONE = 0,
        IDLE,
        BEGINFIRE,
        FIRING,
        ENDFIRE
    };

    //ANIMS
    protected enum ANIMS
    {
        IDLE = 0,
        SHOOT,
        SHOOT2,
        CHARGING,
        IDLE_EMPTY,
        SHOOT_EMPTY
    }

    
    protected static int randShootIndex = 0;
    /// <summary>
    /// Each entry, 0 or 1, is added to ANIMS.SHOOT, so it picks SHOOT or SHOOT2.
    /// </summary>
    protected static int[] randShootList = { 0, 1, 0, 1, 1, 0, 0, 1 };

    public float stackOffsetMod = 1.0f;

    public virtual Joint GetTipJoint()
    {
        return null;
    }

    public HeroAmmo Ammo { get { return ammo; } set { ammo = value; } }
    protected HeroAmmo ammo;
    /// <summary>
    /// True when the gun's own flag is set or its type has gone gold.
    /// </summary>
    public bool InifiniteAmmo { get { return (inifiniteAmmo || MidGame.heroPersist.goldGuns[(int)gunType]) ? true : false; } }

    public bool FiringNow { get { return firingNow; } }

    public static float goldenScale = 1.8f;

    public override void Initialize(Level newLevel, Vector2 startPos, string objName)
    {
        base.Initialize(newLevel, startPos, objName);
    }

    public virtual void PlayShootAnim()
    {
        if (!ammo.EmptyClip())
        {
            PlayAnim((int)ANIMS.SHOOT + randShootList[randShootIndex], 0.0f, playSpeedShoot);
        }
    }

    public override void PostLoad()
    {
        base.PostLoad();

        forceAnimUpdate = true;

        CurrentState = STATES.IDLE;
    }

    public virtual void StopAllSounds()
    {
    }

    public override Vector2 GetVelocity()
    {
        return ownerHero.GetVelocity();
    }

    public void StartRefire(float percentStart)
    {
        refirePerc = percentStart;
    }

    protected static bool heldDuringMovie = false;
    /// <summary>
    /// Called when fire is not down. The hold clears only if no hero or non-hero movie is playing,
    /// so a press made during a movie must be released after the movie ends.
    /// </summary>
    protected static void ClearMovieHold()
    {
        if (heldDuringMovie)
        {
            if (!(MidGame.MoviePlaying || MidGame.NonHeroMoviePlaying))
            {
                heldDuringMovie = false;
            }
        }
    }

    /// <summary>
    /// Checks the pad, then the keyboard, then the mouse, and the first match wins. A pad press
    /// sets usingMouse false, and a key or mouse press sets it true. A playerPadIndex of -1 or
    /// disallowed controls always yields false.
    /// </summary>
    public static bool FireShotButtonDown(GamePadState currentGamePadState, KeyboardState currentKeyboardState, GameMouse gameMouse, int playerPadIndex, bool controlsAllowed)
    {
        if (controlsAllowed && playerPadIndex != -1)
        {
            if (Controls.PadButtonDown(currentGamePadState, HeroObj.controlConfig[playerPadIndex].buttonShoot))
            {
                if (MidGame.MoviePlaying)
                {
                    heldDuringMovie = true;
                }
                HeroObj.controlConfig[playerPadIndex].usingMouse = false;
                return true;
            }

            if (MidGame.IsKeyDown(HeroObj.controlConfig[playerPadIndex].keyShoot, currentKeyboardState))
            {
                if (MidGame.MoviePlaying)
                {
                    heldDuringMovie = true;
                }
                HeroObj.controlConfig[playerPadIndex].usingMouse = true;
                return true;
            }

            if (gameMouse.ButtonDown(HeroObj.controlConfig[playerPadIndex].mouseShoot))
            {
                if (MidGame.MoviePlaying)
                {
                    heldDuringMovie = true;
                }
                HeroObj.controlConfig[playerPadIndex].usingMouse = true;
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Edge-triggered: true only when fire is down now and was up in the previous state. It neither
    /// touches heldDuringMovie nor usingMouse.
    /// </summary>
    public static bool FireShotButtonPressed(GamePadState currentGamePadState, GamePadState lastGamePadState, KeyboardState currentKeyboardState, KeyboardState lastKeyboardState, GameMouse gameMouse, int playerPadIndex, bool controlsAllowed)
    {
        if (controlsAllowed && playerPadIndex != -1)
        {
            if (Controls.PadButtonPressed(currentGamePadState, lastGamePadState, HeroObj.controlConfig[playerPadIndex].buttonShoot))
            {
                return true;
            }

            if (MidGame.IsKeyDown(HeroObj.controlConfig[playerPadIndex].keyShoot, currentKeyboardState) && lastKeyboardState.IsKeyUp(HeroObj.controlConfig[playerPadIndex].keyShoot))
            {
                return true;
            }

            if (gameMouse.ButtonPressed(HeroObj.controlConfig[playerPadIndex].mouseShoot))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Reads the mouse directly. The trigger and X button count only on the frame they cross into
    /// pressed, while the left mouse button counts every frame it is held. Any of them is rejected
    /// while a movie plays.
    /// </summary>
    public bool FireShotButtonPressed(Controls pad, Controls oldPad)
    {
        bool padEnabled = true;
        MouseState mState = Mouse.GetState();

        if (padEnabled &&
            ((pad.RightTrigger > Controls.triggerFudge && oldPad.RightTrigger <= Controls.triggerFudge) ||
            LowGame.ButtonPressed(pad.ButtonX, oldPad.ButtonX) ||
            mState.LeftButton == ButtonState.Pressed)
            && !MidGame.MoviePlaying)
        {
            return true;
        }

        return false;
    }

    public void Equip()
    {
        CurrentState = STATES.IDLE;
    }

    public void AddHalfMaxAmmo()
    {
        // Worked value: with Max of 25, this adds 12.
        AddAmmo((int)(ammo.Max / 2));
    }

    public void SetMaxAmmo()
    {
        // Only raises the amount; an amount already above Max is left as is.
        if (ammo.Amount < ammo.Max)
        {
            ammo.Amount = ammo.Max;
        }
    }

    public void AddAmmo(int addAmount)
    {
        ammo.Amount += addAmount;
        // Clamps at Max only; a negative addAmount is not clamped at zero.
        if (ammo.Amount > ammo.Max)
        {
            ammo.Amount = ammo.Max;
        }
    }

    protected Joint GetGunAttachJoint()
    {
        return ownerHero.GetJointSam(attachJointId);
    }

    public Joint GetGunStackerSpriteJoint()
    {
        return GetJoint(stackerJointId);
    }

    // test collision withs line between joint and locator and return endpoint
    public Vector2 GetFireShotStart()
    {
        // Uses the per-thread collision scratch for this object's update thread, cleared before
        // the test.
        CollSharedInfo collShared = CollSharedInfo.collShared[updateThreadIndex];

        collShared.generalCollHit.Reset();
        Vector2 startPos = Pos;
        // The base GetTipJoint returns null, so this needs a subclass that overrides it.
        Joint j = GetTipJoint();
        Vector2 endPos = j.DrawPos;
        if (level.LineColl(this, Shot.defaultHitFlags, startPos, endPos, collShared.generalCollHit))
        {
            // A blocked segment returns the gun's own position, so a shot never starts beyond a
            // wall.
            endPos = startPos;
        }


        return endPos;
    }

    public virtual void FireShot(int newThreadIndex)
    {
    }

    public virtual void EmptyShot()
    {
        PlayAnim((int)ANIMS.IDLE, 0.0f, playSpeed);
    }

    public void PullOut(float lastGunUseTime)
    {
        CurrentState = STATES.PULLING_OUT;
        if (MidGame.heroPersist.goldGuns[(int)gunType])
        {
            UniformScale = HeroGun.goldenScale * HeroObj.samScale;
        }
        else
        {
            UniformScale = HeroObj.samScale;
        }

        // Time away from the gun shortens the pending cooldown. For example, 500 left minus 200
        // gives 300, and minus 800 clamps to 0.
        refireTimer -= lastGunUseTime;
        if (refireTimer < 0)
        {
            refireTimer = 0;
        }
    }

    public void PutAway()
    {
        CurrentState = STATES.STOWED;
    }

    public virtual void PlayerDied()
    {
    }

    public virtual void UpdateIdle(FrameTime frameTime, int newThreadIndex)
    {
        refireTimer -= frameTime.GetStepHeroMod();
        firingNow = false;

        MidGame midGameAccess = MidGameAccess;
        bool controlsAllowed = !MidGame.MoviePlaying && !MidGame.MenuMoviePlaying && !MidGame.NonHeroMoviePlaying;
        if (FireShotButtonDown(midGameAccess.currentGamePadStates[ownerHero.playerPadIndex], midGameAccess.currentKeyboardState, midGameAccess.gameMouse, ownerHero.playerPadIndex, controlsAllowed))
        {
            // Entering SHOOT from here does not fire. UpdateFire fires on its next update, once
            // refireTimer is below zero.
            if (refireTimer <= 0.0f && !heldDuringMovie)
            {
                CurrentState = STATES.SHOOT;
            }
        }
        else
        {
            ClearMovieHold();
        }
    }

    public virtual void UpdateFire(FrameTime frameTime, int newThreadIndex)
    {
        refireTimer -= frameTime.GetStepHeroMod();
        firingNow = false;

        MidGame midGameAccess = MidGameAccess;
        bool controlsAllowed = !MidGame.MoviePlaying && !MidGame.MenuMoviePlaying && !MidGame.NonHeroMoviePlaying;
        if (FireShotButtonDown(midGameAccess.currentGamePadStates[ownerHero.playerPadIndex], midGameAccess.currentKeyboardState, midGameAccess.gameMouse, ownerHero.playerPadIndex, controlsAllowed))
        {
            if (ownerHero.CanShoot && !heldDuringMovie)
            {
                if (refireTimer < 0)
                {
                    CurrentState = STATES.SHOOT;
                    ownerHero.NoShootOrAimTimer = 0;
                    // Golden guns keep firing with an empty clip.
                    if (ammo.EmptyClip() && !MidGame.heroPersist.goldGuns[(int)gunType])
                    {
                        EmptyShot();
                    }
                    else
                    {
                        FireShot(newThreadIndex);
                        firingNow = true;
                    }
                    // The timer is set, not added to, so any time past zero is dropped and shots
                    // come at most once per refireTime.
                    refireTimer = refireTime;
                }
            }
            else
            {
                // The press is recorded on the hero when shooting is blocked.
                ownerHero.WantsShooting = true;
            }
        }
        else
        {
            ClearMovieHold();

            // Releasing fire leaves the gun in SHOOT until the cooldown ends, then it returns to
            // IDLE.
            if (refireTimer <= 0)
            {
                CurrentState = STATES.IDLE;
            }
        }
    }

    public virtual void UpdateCharging(FrameTime frameTime, int newThreadIndex)
    {
    }

    public override void Update(FrameTime frameTime, int newThreadIndex)
    {
        currentStateTime += frameTime.GetStepHeroMod();

        // Right-stick aim is sampled every frame, whatever the state.
        aimDirRight = MidGameAccess.currentGamePadStates[ownerHero.playerPadIndex].ThumbSticks.Right;

        base.Update(frameTime, newThreadIndex);

        if (CurrentState != STATES.STOWED)
        {
            // Play time uses the unscaled step, while state timers use the hero-scaled step.
            MidGame.heroPersist.gunExperience[(int)gunType].PlayTime += frameTime.GetStep();
            if (!MidGame.heroPersist.goldGuns[(int)gunType])
            {
                // Checked only while the gun is not yet gold, so goGold runs once per gun type.
                if ((MidGame.heroPersist.hasBeatGame) && (MidGame.heroPersist.gunExperience[(int)gunType].GoalMet))
                {
                    goGold();
                }
            }
        }

        switch (currentState)
        {
            case STATES.IDLE:
                UpdateIdle(frameTime, newThreadIndex);
                break;

            case STATES.SHOOT:
                UpdateFire(frameTime, newThreadIndex);
                break;

            case STATES.PULLING_OUT:
                if (currentStateTime > pullTime)
                {
                    CurrentState = STATES.IDLE;
                }
                break;

            case STATES.CHARGING:
                UpdateCharging(frameTime, newThreadIndex);
                break;
        }
    }

    public virtual void goGold()
    {
        MidGame.heroPersist.goldGuns[(int)gunType] = true;

        int goldGunCount = 0;
        for (int i = 0; i < MidGame.heroPersist.goldGuns.Length; i++)
        {
            if (MidGame.heroPersist.goldGuns[i])
            {
                goldGunCount++;
            }
        }
        // All gold unlocks one achievement, and exactly two gold unlocks another.
        if (goldGunCount == MidGame.heroPersist.goldGuns.Length)
        {
            MidGameAccess.unlockAchievement(DALSATIX.SteamFacade.ACH_INDEX.ACH_GOLDEN_BOY);
        }
        else if (goldGunCount == 2)
        {
            MidGameAccess.unlockAchievement(DALSATIX.SteamFacade.ACH_INDEX.ACH_MAN_WITH_GOLDEN_GUNS);
        }

        MidGame.goldGunsUnlockPending[(int)gunType] = true;

        HudObj.staticHud.refreshAmmoIcons();

        // The gold state is written to persistent data right away.
        MidGameAccess.SavePersistData();
    }

    public virtual void UpdatePosition(float newAngle, Vector2 ofs)
    {
        Joint j = GetGunAttachJoint();
        // Pins the gun to the owner's attach joint plus the given offset.
        Pos = j.DrawPos + ofs;

        if (facingDirX < 0)
        {
            // Mirrors the angle for a left-facing owner: 0.5 becomes Pi - 0.5, about 2.64.
            newAngle = MathHelper.Pi - newAngle;
        }
        Angle = newAngle;
    }
}
