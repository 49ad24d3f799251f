/*
 * Runs a large dinosaur enemy as a state machine. The CurrentState setter runs each state's entry
 * actions, such as velocity, animation and attack choice, and resets stateTime. Update applies
 * gravity and motion, runs CollTest's downward and forward line probes, refreshes the target, and
 * then steps the current state. Close targets lead to MELEE and distant ones to RUN. A target
 * outside the vertical reach band sends the creature to a linked safe volume (SAFE_WALK, then
 * SAFE_WAIT). DamageHit drains health and picks DIE or DIE_FALLING, a static ManyList pool
 * pre-spawns instances, and QuickSave/QuickLoad persist the volume link.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

[LevEditClass]
public class Spino : DinoBase
{
    /// <summary>
    /// Id of the linked level volume, -1 when none. It is resolved to safeVolObj through
    /// ConnectVolume in PostLoad, SafeVolLinkConnect and QuickLoad. While safeVolObj is null,
    /// OutsideRangeStateChange never starts a retreat.
    /// </summary>
    protected int safeVolLink = -1;
    protected Volume safeVolObj = null;

    /// <summary>
    /// The setter only stores the id and does not resolve it. At runtime, use SafeVolLinkConnect so
    /// that safeVolObj follows.
    /// </summary>
    [LevEditGameObjLink]
    public int SafeVolLink
    {
        set { safeVolLink = value; }
        get { return safeVolLink; }
    }

    /// <summary>
    /// Play speed shared by all four melee animations, separate from playSpeed.
    /// </summary>
    static float meleePlaySpeed = 1.0f;

    /// <summary>
    /// Horizontal distance used by checkPlayerDistance: a target closer than 400 units in X counts
    /// as within melee reach.
    /// </summary>
    float playerSafeDist = 400.0f;
    /// <summary>
    /// Applied as the uniform scale in PostLoad. The probe lengths are multiplied by UniformScale,
    /// so at 0.6 the down probe reaches 168 units and the forward probe 300.
    /// </summary>
    public static float spinoScale = 0.6f;
    /// <summary>
    /// Horizontal speed for RUN and SAFE_WALK, multiplied by the frame step when Update integrates
    /// position.
    /// </summary>
    float runningSpeed = 0.24f;
    public static int laserLimb = 191;
    protected float footDownTestLen = 280.0f;
    public static int footDownTestLenVar = 15;
    static float forwardTestLen = 500.0f;
    /// <summary>
    /// diffY is target Y minus own Y. A target at or below 100 and within 225 in X gets a kick.
    /// </summary>
    float kickHeightY = 100;
    /// <summary>
    /// Vertical reach band for melee: a diffY above 350 or below -300 counts as out of reach.
    /// OutsideRangeStateChange and SAFE_WAIT both test it.
    /// </summary>
    float meleeHeightYOutsideHigh = 350.0f;
    float meleeHeightYOutsideLow = -300.0f;

    /// <summary>
    /// Joints used as the attack origin: the mouth for the three bite types and the ankle for the
    /// kick.
    /// </summary>
    static int mouthJointId = 17;
    static int ankleJointId = 5;

    /// <summary>
    /// First animation frame tested for a hit. MELEE entry uses 13 for a kick and 20 otherwise, and
    /// rewrites swipeFrames from it.
    /// </summary>
    int swipeFrameStart = 20;
    /// <summary>
    /// Indexes swipeWidth, swipeHeight, swipeOfsX and swipeOfsY, so it must stay in SWIPE_TYPE
    /// order.
    /// </summary>
    SWIPE_TYPE swipeType = SWIPE_TYPE.LOW_FRONT;
    /// <summary>
    /// Next entry of swipeFrames to test. It advances once per tested frame, so each frame is tried
    /// at most once.
    /// </summary>
    int swipeFrameIndex = 0;
    float [] swipeFrames = { 20, 22, 24 };
    //  width, height, offset x, offset y - matched with SWIPE_TYPE enum
    static float [] swipeWidth = { 140, 140, 140, 150 };
    static float [] swipeHeight = { 190, 190, 190, 200 };

    /// <summary>
    /// Offsets added to the joint position. X is multiplied by facingDirX so the box mirrors with
    /// facing, while Y is not. The KICK entry has no offset.
    /// </summary>
    static float [] swipeOfsX = { -30, -30, -30, 0 };
    static float [] swipeOfsY = { -50, -50, -50, 0 };
    /// <summary>
    /// Base damage for every swipe, scaled through DamageAttackAmount.
    /// </summary>
    float swipeDamage = 20.0f;

    /// <summary>
    /// Same scale as stateTime, which sums frameTime.GetStep(). It is passed to PunchedHard as the
    /// duration of the hero push.
    /// </summary>
    static float punchTime = 1.0f * 1000;
    /// <summary>
    /// Push velocity for the hero on a landed kick or back bite. X takes the facing sign and is
    /// negated for a back bite.
    /// </summary>
    static float punchSpeedX = 0.6f;
    static float punchSpeedY = 0.2f;

    /// <summary>
    /// Time POST_SWIPE waits, measured against stateTime, before returning to STAND.
    /// </summary>
    static float postDiveRecoverTime = 1.0f * 1000;

    /// <summary>
    /// Records the state being left on each assignment.
    /// </summary>
    Enemy.STATES lastState = Enemy.STATES.INIT;
    public override Enemy.STATES CurrentState
    {
        get { return state; }
        set
        {
            // lastState keeps the state being left. Every assignment, even to the same state,
            // reruns the entry actions below and resets stateTime.
            lastState = state;
            state = value;
            // States with empty cases keep the current velocity and animation. Only stateTime is
            // reset for them.
            switch (state)
            {
                case STATES.INIT:
                    break;
                case STATES.IDLE:
                    vel = Vector2.Zero;
                    break;
                case STATES.STAND:
                    vel = Vector2.Zero;
                    PlayAnim((int)ANIMS.IDLE, AnimBlend.defaultBlendTime, playSpeedDef);
                    break;
                case STATES.RUN:
                    PlayAnim((int)ANIMS.WALK, AnimBlend.defaultBlendTime, playSpeedDef * 1.5f);
                    break;

                // Turns toward the safe volume's X before setting walking velocity. With no volume
                // linked, the current facing is kept.
                case STATES.SAFE_WALK:
                    if (safeVolObj != null)
                    {
                        FacingDirX = (safeVolObj.Pos.X > pos.X) ? 1 : -1;
                    }
                    vel.X = facingDirX * runningSpeed;
                    PlayAnim((int)ANIMS.WALK, AnimBlend.defaultBlendTime, playSpeedDef * 1.5f);
                    break;
                case STATES.SAFE_WAIT:
                    vel = Vector2.Zero;
                    PlayAnim((int)ANIMS.IDLE, AnimBlend.defaultBlendTime, playSpeedDef);
                    break;
                // Clearing eatingPlants here means the FALL_RECOVER that follows a pad jump
                // returns to STAND rather than IDLE.
                case STATES.JUMP_UP_PAD:
                    eatingPlants = false;
                    PlayAnim((int)ANIMS.FALLING, AnimBlend.defaultBlendTime, playSpeed);
                    break;
                case STATES.FALLING:
                    PlayAnim((int)ANIMS.FALLING, AnimBlend.defaultBlendTime, playSpeed);
                    break;
                case STATES.TAUNT_INTRO:
                    vel = Vector2.Zero;
                    PlayAnim((int)ANIMS.ROAR, AnimBlend.defaultBlendTime, playSpeed);
                    break;
                case STATES.FALL_RECOVER:
                    vel = Vector2.Zero;
                    PlayAnim((int)ANIMS.FALL_RECOVER, AnimBlend.defaultBlendTime, playSpeed);
                    break;
                // Entered only after a melee hit lands. Update returns to STAND once this idle
                // animation finishes.
                case STATES.MELEE_WAIT:
                    vel = Vector2.Zero;
                    PlayAnim((int)ANIMS.IDLE, AnimBlend.defaultBlendTime, playSpeedDef);
                    playFireSound();
                    break;
                // Chooses the attack from where the target sits. Target 150 away in X with diffY
                // 50 gives KICK (frames 13, 15, 17). Target 150 away with diffY 200 gives BACK,
                // and 300 away with diffY 200 gives MIDDLE. Target 300 away with diffY 50 stays
                // LOW_FRONT, and so does having no target.
                case STATES.MELEE:
                    didDamage = false;
                    vel = Vector2.Zero;
                    swipeType = SWIPE_TYPE.LOW_FRONT;
                    swipeFrameIndex = 0;
                    if (objToAttack != null)
                    {
                        float diffX = Math.Abs(objToAttack.Pos.X - Pos.X);
                        float diffY = objToAttack.Pos.Y - Pos.Y;
                        swipeFrameStart = 20;
                        if (diffY <= kickHeightY && diffX < 225)
                        {
                            swipeType = SWIPE_TYPE.KICK;
                            swipeFrameStart = 13;
                        }
                        else if (diffY > kickHeightY && diffX < 200)
                        {
                            swipeType = SWIPE_TYPE.BACK;
                        }
                        else if (diffY > kickHeightY)
                        {
                            swipeType = SWIPE_TYPE.MIDDLE;
                        }
                    }
                    // Rebuilds the three hit-test frames two apart, e.g. 20, 22, 24 for bites.
                    for (int i = 0; i < swipeFrames.Length; i++)
                    {
                        swipeFrames[i] = swipeFrameStart + i * 2;
                    }

                    if (swipeType == SWIPE_TYPE.BACK)
                    {
                        PlayAnim((int)ANIMS.BITE_BACK, AnimBlend.defaultBlendTime, meleePlaySpeed);
                    }
                    else if (swipeType == SWIPE_TYPE.MIDDLE)
                    {
                        PlayAnim((int)ANIMS.BITE_MID, AnimBlend.defaultBlendTime, meleePlaySpeed);
                    }
                    else if (swipeType == SWIPE_TYPE.KICK)
                    {
                        PlayAnim((int)ANIMS.KICK, AnimBlend.defaultBlendTime, meleePlaySpeed);
                    }
                    else
                    {
                        PlayAnim((int)ANIMS.BITE_DOWN, AnimBlend.defaultBlendTime, meleePlaySpeed);
                    }
                    break;
                case STATES.KNOCK_BACK:
                    vel = Vector2.Zero;
                    PlayAnim((int)ANIMS.KNOCK_BACK, AnimBlend.defaultBlendTime, playSpeedDef);
                    break;
                // Forces health to zero and sets dead so that CollTest's landing branch moves to
                // DIE. Gravity keeps running, since Update still integrates motion in DIE_FALLING.
                case STATES.DIE_FALLING:
                    PlayAnim((int)ANIMS.FALLING, AnimBlend.defaultBlendTime, playSpeedDef);
                    health = 0;
                    dead = true;
                    break;
                case STATES.DIE:
                    // Fixed slower playback for the death animation. One-sided passthrough
                    // collision is set so the body can be passed.
                    PlayAnim((int)ANIMS.DIE, AnimBlend.defaultBlendTime, 0.7f);
                    HitFlagsOverride = CollNode.ONE_SIDED_PASSTHROUGH;
                    break;
                case STATES.INTRO:
                    break;
                case STATES.TRIGGER_WAIT:
                    break;
                case STATES.STAND_NEW:
                    break;
                case STATES.SHOOT:
                    break;
                case STATES.DEAD:
                    break;
                case STATES.DEAD_DELETED:
                    break;
                case STATES.DEAD_VISIBLE:
                    break;
                case STATES.DEAD_VISIBLE_NO_COLLISION:
                    break;
                default:
                    break;
            }
            // Reset after the entry actions, so state timers always count from the latest
            // assignment.
            stateTime = 0.0f;
        }
    }


    /// <summary>
    /// Values are cast to int for PlayAnim, so the order sets which animation index each name
    /// selects.
    /// </summary>
    protected enum ANIMS
    {
        IDLE,
        WALK,
        KNOCK_BACK,
        SWIPE,
        BITE_MID,
        BITE_DOWN,
        DIE,
        BITE_BACK,
        FALLING,
        FALL_RECOVER,
        KICK,
        ROAR
    }

    /// <summary>
    /// Values index the four swipe arrays, so their order must match those arrays.
    /// </summary>
    enum SWIPE_TYPE
    {
        MIDDLE = 0,
        LOW_FRONT,
        BACK,
        KICK
    }



    /// <summary>
    /// Sets the fixed health pool of 550 and the joint the helmet attaches to.
    /// </summary>
    public override void Initialize(Level newLevel, Vector2 startPos, string objName)
    {
        base.Initialize(newLevel, startPos, objName);
        drawNodeName = "";
        gameplayName = "monsters\\spino";
        healthMax = 550.0f;
        health = healthMax;
        helmetAttachJoint = 5;
    }

    public override void PostLoad()
    {
		// Captured before UniformScale overwrites the scale: a negative editor X scale marks the
		// creature as placed facing left.
		float scaleX = this.scale.X;
        UniformScale = spinoScale;

        if (scaleX < 0.0f)
        {
            Scale = new Vector2(spinoScale, spinoScale);
            FacingDirX = -1;
        }
        else
            FacingDirX = 1;
        
        base.PostLoad();

        safeVolObj = ConnectVolume(safeVolLink);
        // INIT has no entry action. The first Update sets isEnemy and moves to STAND.
        CurrentState = STATES.INIT;
        CollOn = true;
        // Seeds oldPos so the first CollTest sweep starts at the spawn position.
        oldPos = Pos;
        playSpeed = 0.8f;
        playSpeedDef = 0.8f;
    }

    /// <summary>
    /// Relinks the safe volume at runtime, storing the id and resolving it at once.
    /// </summary>
    public void SafeVolLinkConnect(int newLink)
    {
        safeVolLink = newLink;
        safeVolObj = ConnectVolume(safeVolLink);
    }

    /// <summary>
    /// Sweeps two line probes from oldPos each frame. The vertical probe handles landing, platforms
    /// and the start of falls. The horizontal probe stops the creature at walls and turns it around
    /// while running.
    /// </summary>
    void CollTest()
    {
        // Indexed by updateThreadIndex, so each update thread uses its own hit record.
        CollSharedInfo collShared = CollSharedInfo.collShared[updateThreadIndex];
        Vector2 startPos;
        Vector2 endPos;
        int dir;
        CollHitGame downCollHit = collShared.generalCollHit;

        startPos = oldPos;
		dir = (vel.Y > 0) ? 1 : -1;
        endPos.X = Pos.X;
        // With footDownTestLen 280 and scale 0.6, the probe tip sits 168 units past Pos in the
        // direction of vertical velocity.
        endPos.Y = Pos.Y + (footDownTestLen * dir) * UniformScale;

        downCollHit.Reset();
        debugDraw.DrawLine(startPos, endPos, Vector3.UnitZ);
        if (level.LineCollFull(this, envCollFlags, startPos, endPos, downCollHit))
        {
            // A jump pad hit takes priority and skips the rest of the landing logic.
            if (checkForJumpPad(collShared)) return;

            // On a one-sided platform, starting inside it while not rising and already grounded,
            // vertical motion is cancelled back to oldPos.Y.
            if (((downCollHit.collNode.HitFlags & CollNode.ONE_SIDED_PASSTHROUGH) != 0) && downCollHit.startInside && vel.Y <= 0 && groundInfo.OnGround)
            {
                vel.Y = 0;
                pos.Y = oldPos.Y;
            }
            else
            if ((downCollHit.collNode != null) &&
                ((downCollHit.collNode.HitFlags & CollNode.SOLID) != 0 ||
                 ((downCollHit.collNode.HitFlags & CollNode.ONE_SIDED_PASSTHROUGH) != 0 && !downCollHit.startInside && (vel.Y <= 0))))
            {
                // Example: endPos.Y is Pos.Y - 168 and the hit is at Pos.Y - 100, so diff.Y is 68.
                // Pos.Y rises by 67, leaving the body 167 units from the surface.
                Vector2 diff = downCollHit.pos - endPos; // negative value to go back
                Pos = pos + diff - Vector2.UnitY;
                vel.Y = 0;
                // A probe that began inside geometry gives no usable contact, so the whole move is
                // undone.
                if (downCollHit.startInside)
                {
                    Pos = oldPos;
                }

                // TRIGGER_WAIT ignores landings entirely.
                if (CurrentState == STATES.TRIGGER_WAIT)
                {
                }
                else
                if (!groundInfo.OnGround ||
                    CurrentState == STATES.FALLING ||
                    CurrentState == STATES.FALLING_DEAD ||
                    CurrentState == STATES.DIE_FALLING
                )
                {
                    // Landing states and NewGround are applied only when dir is -1, i.e. vel.Y is
                    // not positive. The last ground point is recorded either way.
                    if (dir < 0)
                    {
                        // Landing dead starts the death animation unless it is already running.
                        // Landing alive triggers a recovery animation with a heavy shake.
                        if (IsDead())
                        {
                            if (CurrentState != STATES.DIE && CurrentState != STATES.DEAD)
                            {
                                PlaySound("SpinoDies");
                                CurrentState = STATES.DIE;
                            }
                        }
                        else
                        {
                            CurrentState = STATES.FALL_RECOVER;
                            CamShakeAndControllerVibration(LevelAccess.Rand, 7.0f, 10.0f, 500.0f, 10.0f, 10.0f, 600.0f);
                        }
                        NewGround(downCollHit.HitObj, downCollHit.pos, downCollHit.normal, true, downCollHit.collNode.HitFlags);
                    }
                    groundInfo.lastGroundPos = downCollHit.pos;
                    groundInfo.lastGroundNormal = downCollHit.normal;
                }
            }
        }
        else
        {
            // Falling starts only after the ground has been missing longer than realFallTime.
            // Short gaps are ignored.
            if (groundInfo.GroundTimer > realFallTime && groundInfo.OnGround)
            {
                ClearGround();
                if (!IsDead())
                {
                    if (CurrentState != STATES.FALLING && CurrentState != STATES.TRIGGER_WAIT )
                    {
                        CurrentState = STATES.FALLING;
                    }
                }
            }
        }



        // The horizontal probe extends 300 units (500 × 0.6) ahead in the direction of X velocity,
        // or of facing when standing still.
        startPos = oldPos;
        dir = vel.X > 0 ? 1 : -1;
        if (vel.X == 0)
            dir = facingDirX;
        endPos.X = Pos.X + dir * forwardTestLen * UniformScale;
        endPos.Y = Pos.Y;
        downCollHit.Reset();
        debugDraw.DrawLine(startPos, endPos, Vector3.UnitZ);
        if (level.LineCollFull(this, envCollFlags, startPos, endPos, downCollHit))
        {
            if (!downCollHit.startInside && (downCollHit.collNode != null) &&
                ((downCollHit.collNode.HitFlags & CollNode.SOLID) != 0))
            {
                Vector2 diff = downCollHit.pos - endPos; // negative value to go back
                // Same pull-back as the vertical probe, but along X. One unit is always subtracted
                // in X, whatever the direction.
                Pos = pos + diff - Vector2.UnitX;
                // Only movement toward the facing side is stopped.
                if ((vel.X > 0 && facingDirX > 0) ||
                   (vel.X < 0 && facingDirX < 0)
                  )
                {
                    vel.X = 0;
                    // The STAND entry zeroes velocity. The next STAND update re-aims at the target
                    // unless a movie is playing.
                    if (CurrentState == STATES.RUN) // force turning around when hitting a ledge at two feet, while running
                    {
                        if (groundInfo.OnGround)
                        {
                            CurrentState = STATES.STAND;
                            FacingDirX = -FacingDirX;
                        }
                    }
                }
                else if (vel.X != 0)
                {
                }
            }
        }
    }

    /// <summary>
    /// Refreshes the target each physics step. The frame and thread arguments are not used.
    /// </summary>
    void UpdateTargetAll(FrameTime frameTime, int newThreadIndex)
    {
        updateTarget();
    }

    /// <summary>
    /// Frames 14 and 29 of the walk cycle are footfalls, each giving a light shake and a step
    /// sound.
    /// </summary>
    void WalkUpdate() 
    {
        if (JustPastFrame(14.0f) || JustPastFrame(29.0f))
        {
            CamShakeAndControllerVibration(LevelAccess.Rand, 1.0f, 4.0f, 500.0f, 10.0f, 10.0f, 500.0f);
            PlaySound("TherizFootstep");
        }
    }

    /// <summary>
    /// Returns true after switching to SAFE_WALK, which happens only when a target exists, sits
    /// outside the vertical band, and a safe volume is linked. Otherwise it returns false and the
    /// caller goes on to MELEE.
    /// </summary>
    bool OutsideRangeStateChange()
    {
        if (objToAttack != null)
        {
            float diffY = objToAttack.Pos.Y - Pos.Y;

            // too high, too low outside of range
            if (diffY > meleeHeightYOutsideHigh || diffY < meleeHeightYOutsideLow)
            {
                if (safeVolObj != null)
                {
                    CurrentState = STATES.SAFE_WALK;
                    return true;
                }
            }
        }


        return false;
    }

    /// <summary>
    /// Per frame: advance stateTime, run base Update, then apply physics only while alive or in
    /// DIE_FALLING, then step the current state.
    /// </summary>
    public override void Update(FrameTime frameTime, int newThreadIndex)
    {
        // Added before the state switch. A state change later this frame resets it to zero.
        stateTime += frameTime.GetStep();
        
        base.Update(frameTime, newThreadIndex);

        if (!IsDead() || CurrentState == STATES.DIE_FALLING)
        {
            if (!IsDead() || CurrentState == STATES.DIE_FALLING)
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

            // Position is stored before moving so that CollTest sweeps the path covered this
            // frame.
            oldPos = Pos;
            Pos += vel * frameTime.GetStep();
            CollTest();
            GatherCollExtents(newThreadIndex);
            UpdateTargetAll(frameTime, newThreadIndex);
        }

        switch (CurrentState)
        {
            case STATES.INIT:
                isEnemy = true;
                CurrentState = STATES.STAND;
                break;
            case STATES.IDLE:
                break;
            // Faces the target, then checks a ready knockback first, then distance. Attack choices
            // are suppressed while any movie plays.
            case STATES.STAND:
                // turn around
                if (!MidGame.MoviePlaying && !MidGame.NonHeroMoviePlaying)
                {
                    FacingDirX = -awayFromPlayer();
                }

                if (knockbackTracker.isReady())
                {
                    CurrentState = STATES.KNOCK_BACK;
                    PlaySound("SpinoHurt");
                }
                else
                if (!checkPlayerDistance())
                {
                    // A creature friendly to the player attacks only when its current target is
                    // something other than the hero.
                    if (!isPlayerFriend || (currentTarget != null && !(currentTarget is HeroObj)))
                    {
                        if (!MidGame.MoviePlaying && !MidGame.NonHeroMoviePlaying)
                        {
                            if (OutsideRangeStateChange())
                            {
                                break;
                            }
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
                // Horizontal speed is forced from the pad every frame while rising.
                vel.X = jumpPadVel.X;
                break;
            // Walks until inside the safe volume. SAFE_WAIT then holds until the target returns to
            // the vertical band; with no target it stays put.
            case STATES.SAFE_WALK:
                WalkUpdate();
                if (ObjInVolume(safeVolObj, this))
                {
                    CurrentState = STATES.SAFE_WAIT;
                }
                break;
            case STATES.SAFE_WAIT:
                if (objToAttack != null)
                {
                    float diffY = objToAttack.Pos.Y - Pos.Y;

                    // too high, too low outside of range, dont change state
                    if (diffY > meleeHeightYOutsideHigh || diffY < meleeHeightYOutsideLow)
                    {

                    }
                    else
                    {
                        CurrentState = STATES.STAND;
                    }
                }
                break;
            // Chases until within 400 units in X, then attacks or retreats as in STAND.
            case STATES.RUN:
                WalkUpdate();
                if (!checkPlayerDistance())
                {
                    if (OutsideRangeStateChange())
                    {
                        break;
                    }
                    CurrentState = STATES.MELEE;
                }
                else
                {
                    // The RUN entry sets no velocity, so facing and speed are refreshed here every
                    // frame.
                    FacingDirX = -awayFromPlayer();
                    vel.X = facingDirX * runningSpeed;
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
            case STATES.POST_SWIPE:
                if (stateTime > postDiveRecoverTime)
                {
                    CurrentState = STATES.STAND;
                }
                break;
            // Tests up to three animation frames for a hit. The check right after AttackDamageFull
            // treats didDamage as the hit result, and once it is set no later frame is tested.
            case STATES.MELEE:
                if (!didDamage &&
                    swipeFrameIndex < swipeFrames.Length &&
                    JustPastFrame(swipeFrames[swipeFrameIndex]))
                {
                    swipeFrameIndex++;

                    Vector2 attackPos = Vector2.Zero;

                    if (swipeType == SWIPE_TYPE.KICK)
                    {
                        PlaySound("swishbig");
                        attackPos = GetJoint(ankleJointId).DrawPos;
                    }
                    else
                    {
                        PlaySound("SpinoSnapJaws");
                        attackPos = GetJoint(mouthJointId).DrawPos;
                    }

                    // Example: LOW_FRONT facing left moves the box +30 in X and -50 in Y from the
                    // mouth joint, with a 140×190 area.
                    int swipeOfs = (int)swipeType;
                    attackPos += new Vector2(facingDirX * swipeOfsX[swipeOfs], swipeOfsY[swipeOfs]);
                    GameObj gotHit = AttackDamageFull(attackPos, swipeWidth[swipeOfs], swipeHeight[swipeOfs],
                        DamageAttackAmount(swipeDamage),
                        attackHitFlags,
                        DamageInfo.Style.CONTACT,
                        newThreadIndex);

                    if (didDamage)
                    {
                        BloodHit.LaunchGroupSpread(2, MidGameAccess, FxSparkLists.thisObj, attackPos, 0.3f, Vector2.UnitY, Vector2.One, 0);
                        BloodSpew.LaunchGroupSpread(1, MidGameAccess, FxSparkLists.thisObj, attackPos, 0.5f, Vector2.UnitY, Vector2.One, 0.5f, 0);
                        BloodSpew.LaunchGroupSpread(1, MidGameAccess, FxSparkLists.thisObj, attackPos, 0.5f, -Vector2.UnitY, Vector2.One, 1.5f, 0);
                        PlaySound("Splat");

                        // Only kicks and back bites on a SamSkelObj hurl the hero. A back bite
                        // pushes the hero opposite to the facing direction.
                        if (gotHit != null && gotHit is SamSkelObj)
                        {
                            if (swipeType == SWIPE_TYPE.KICK || 
                                swipeType == SWIPE_TYPE.BACK)
                            {
                                // go the other direction
                                Vector2 pushVel = new Vector2(facingDirX * punchSpeedX, punchSpeedY);
                                if (swipeType == SWIPE_TYPE.BACK)
                                    pushVel.X = -pushVel.X;

                                GetHero().PunchedHard(pushVel, punchTime);
                                PlaySound("ExplosionKamikaze");
                                MidGameAccess.CamShakeAndControllerVibration(LevelAccess.Rand, 0.5f, 10.0f, 800.0f, 10.0f, 10.0f, 1000.0f);
                            }
                        }
                    }

                }
                // A landed hit leads to MELEE_WAIT, whose entry plays the fire sound. A miss
                // returns straight to STAND.
                if (AnimDone())
                {
                    if (didDamage)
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
                    CurrentState = STATES.STAND;
                break;
            
            // Shakes the camera at frame 21 of the death animation. When the animation ends, the
            // collision extents are gathered once more before DEAD.
            case STATES.DIE:
                if (JustPastFrame(21))
                {
                    CamShakeAndControllerVibration(LevelAccess.Rand, 7.0f, 10.0f, 500.0f, 10.0f, 10.0f, 600.0f);
                }
                if (AnimDone())
                {
                    GatherCollExtents(newThreadIndex);
                    CurrentState = STATES.DEAD;

                }
                break;
            case STATES.INTRO:
                break;
            case STATES.TRIGGER_WAIT:
                break;
            case STATES.STAND_NEW:
                break;
            case STATES.SHOOT:
                break;
            case STATES.SWIPE:
                break;
        }

    }

    /// <summary>
    /// The helmet is drawn after the body and only while it is not dead.
    /// </summary>
    public override void Draw(GraphicsDeviceManager graphics, DebugDraw ddraw, CamInfo camInfo)
    {
        base.Draw(graphics, ddraw, camInfo);
        
        if (helmet != null)
        {
            if (!helmet.IsDead())
            {
                helmet.Draw(graphics, ddraw, camInfo);
            }
        }
    }

    /// <summary>
    /// Zero or negative damage returns false without reaching the base class. Any other damager
    /// that is not a Spino becomes the target. In IDLE the first hit only wakes the creature, with
    /// no health loss. Otherwise health drops, and at zero it enters DIE_FALLING when airborne or
    /// DIE when grounded. A hit on an already dead creature makes sure the death animation starts.
    /// Every positive hit is passed on to base.DamageHit.
    /// </summary>
    public override bool DamageHit(DamageInfo damage)
    {
        if (damage.amount <= 0)
            return false;

        if (!IsDead())
        {
            if (damage.damager != null && !( damage.damager is Spino))
            {
                SetObjToAttack(damage.damager);
            }
            if (CurrentState == STATES.IDLE)
            {
                CurrentState = STATES.STAND;
            }
            else 
            {
                health -= damage.amount;

                if (health <= 0)
                {
                    if (!groundInfo.OnGround)
                    {
                        CurrentState = STATES.DIE_FALLING;
                    }
                    else
                    {
                        PlaySound("SpinoDies");
                        CurrentState = STATES.DIE;
                    }
                }
            }

        }
        else
        {
            if (CurrentState != STATES.DIE && CurrentState != STATES.DIE_FALLING && CurrentState != STATES.DEAD)
            {
                PlaySound("SpinoDies");
                CurrentState = STATES.DIE;
            }
        }

        return base.DamageHit(damage);
    }

    /// <summary>
    /// Returns false when the target is within 400 units in X. Example: self at X 1300 and target
    /// at 1000 give a gap of 300, so it returns false. A target position of Vector2.Zero is treated
    /// as no target and returns true.
    /// </summary>
    protected bool checkPlayerDistance()
    {
        Vector2 targetPos = getTarget();
        if (targetPos != Vector2.Zero)
        {
            // not safe from player

            if (Math.Abs(Pos.X - targetPos.X) < playerSafeDist)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Returns +1 when the creature is right of the target. Callers negate it to face the target,
    /// and with no target they face -1.
    /// </summary>
    protected int awayFromPlayer()
    {
        Vector2 targetPos = getTarget();
        if (targetPos != Vector2.Zero)
        {
            if (Pos.X > targetPos.X)
            {
                return 1;
            }
            else
            {
                return -1;
            }
        }
        return 1;
    }

    public override void DebugDraw(DebugDraw ddraw)
    {
        base.DebugDraw(ddraw);
        if (helmet != null)
        {
            helmet.DebugDraw(ddraw);
        }
    }

    /// <summary>
    /// Tearing down any one instance also clears the shared static pool.
    /// </summary>
    public override void LevelDestroy()
    {
        base.LevelDestroy();
        LevelDestroyStatic();
    }

    public static void LevelDestroyStatic()
    {
        destroyObjList();
    }

    /// <summary>
    /// Shared pool of Spino instances built by SpawnObjList.
    /// </summary>
    public static ManyList ObjListAccess
    {
        get { return objList; }
    }

    /// <summary>
    /// Builds the pool once, with 20 instances, then kills them all so they start inactive until
    /// reused. Later calls do nothing while the pool exists.
    /// </summary>
    public static void SpawnObjList(GameObj obj, GameLayer useLayer)
    {
        // only make for the first level,
        // save resources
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

    protected static ManyList objList = null;
    static int preMakeObjList = 20;

    /// <summary>
    /// Reuses an inactive pooled instance when GetNew returns one, otherwise spawns and registers a
    /// new one. Maker is set in both cases.
    /// </summary>
    static void SpawnObjForList(ManyList newManyList, GameObj obj, GameLayer useLayer)
    {
        Spino spawningObj = (Spino)objList.GetNew();
        if (spawningObj == null)
        {
            spawningObj = (Spino)GameObj.SpawnObj("Spino", obj, obj, obj.Pos, 0, obj.Scale, 1, 1,
                        obj.LevelAccess, useLayer, AddStyle.IN_SPECIFIC_LAYER);


            spawningObj.ManyNode = objList.AddNewObj(spawningObj);
            spawningObj.ManyListAccess = newManyList;

            obj.ASSERT(obj.DepthFull == 0, "DepthFull is not zero for this shot--probably an object in the wrong layer.");

        }
        spawningObj.Maker = obj;
    }

    /// <summary>
    /// Kills every pooled object and drops the list, so the next SpawnObjList rebuilds it.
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

    public static void DieAll()
    {
        if (objList != null)
        {
            objList.DieAll();
        }
    }

    /// <summary>
    /// Refreshes the link from the connected volume's id before writing it as a text line.
    /// QuickLoad reads it back in the same order, after the base data.
    /// </summary>
    public override void QuickSave(System.IO.BinaryWriter fs)
    {
        base.QuickSave(fs);
        if (safeVolObj != null)
        {
            safeVolLink = safeVolObj.id;
        }
        AnimNode.AddTextLine(fs, safeVolLink.ToString());
    }

    public override void QuickLoad(System.IO.BinaryReader sr)
    {
        base.QuickLoad(sr);
        // Read immediately after base.QuickLoad, matching the write order in QuickSave.
        safeVolLink = AnimNode.ReadIntInternational(sr);
        safeVolObj = ConnectVolume(safeVolLink);
        if (CurrentState == STATES.SAFE_WAIT || CurrentState == STATES.SAFE_WALK)
        {
            // Re-assigning the current state reruns its setter entry code. For SAFE_WALK this
            // re-aims at the freshly connected volume and restarts walking, and for SAFE_WAIT it
            // zeroes velocity and restarts the idle animation. It also resets stateTime to zero.
            CurrentState = CurrentState;
        }

    }



}
