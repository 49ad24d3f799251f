/*
 * Drives a spider enemy as a state machine with simple physics. Each Update adds gravity, moves
 * the body and runs CollTest, which probes with line tests below and to the sides to find a
 * landing or a wall. It then runs the current state's logic. The CurrentState setter runs leave
 * actions for the old state and entry actions for the new one, mostly choosing an animation and
 * zeroing velocity. In a usual loop the spider stands, jumps toward the hero on a ballistic arc,
 * lands into FALL_RECOVER, then shoots. Shooting goes through fireGun, which returns false here.
 * DamageHit feeds knockback and death, and PostUpdate moves the body with any joint it is attached
 * to.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.IO;

public class SpiderBase : Enemy
{
    /// <summary>
    /// Each member is cast to int and passed to PlayAnim, so the member's position in this list is
    /// the value the animation calls use.
    /// </summary>
    protected enum ANIMS
    {
        IDLE,
        JUMP_START,
        JUMPING,
        GET_HIT,
        KNOCK_BACK,
        DIE,
        SHOOT
    }

    /// <summary>
    /// PostLoad offsets this by a random draw from LevelAccess.Rand.Next(-20, 20) to get each
    /// spider's maxDistToPlayer.
    /// </summary>
    protected static float maxDistToPlayerBase = 450;
    protected static int maxDistToPlayerVariant = 20;
    /// <summary>
    /// shotTimer advances by frame step times playSpeed, so with playSpeed 1.1 this delay passes
    /// after about 909 ms of frame time.
    /// </summary>
    protected static float shotDelay = 1000;

    /// <summary>
    /// Length of the downward probe while attached to a joint. CollTest turns the gap between this
    /// and footDownTestLen into footOffset: with UniformScale 0.5 and a length of 250, the offset
    /// is 0.5 * (350 - 250) = 50.
    /// </summary>
    static float footDownTestAttachedLen = 350;
    public static float footDownTestLenBase = 250;
    public static float forwardTestLen = 300;
    static float swipeTestDistanceX = 1;
    /// <summary>
    /// CollTest compares GroundTimer against this. At 0, one missed downward probe while grounded
    /// starts a fall as soon as any ground time has passed.
    /// </summary>
    static float realFallTime = 0;
    /// <summary>
    /// At 0 the random range in PostLoad is Next(0, 0), so footDownTestLen stays equal to
    /// footDownTestLenBase.
    /// </summary>
    public static int footDownTestLenVar = 0;

    /// <summary>
    /// Collision masks passed to LineCollFull for the vertical and backward probes. The jumpthrough
    /// mask is the default plus bit 128 and is chosen by SetForJumpthrough.
    /// </summary>
    protected static int envCollFlagsBioDefault = 64;
    protected static int envCollFlagsBioJumpthrough = 64 + 128;


    /// <summary>
    /// Reload value for collTestTimer. CollTest runs at most every 50 ms on the ground, but
    /// FALLING, DIE_FALLING and JUMP_UP_PAD leave the timer below zero, so it runs every frame.
    /// </summary>
    static float collTestTime = 50;
    /// <summary>
    /// CheckAttack reloads its timer with playSpeed times this value. For example, playSpeed 1.1
    /// gives a check every 1100 ms.
    /// </summary>
    static float checkAttackTime = 1000;

    /// <summary>
    /// PostLoad applies this as UniformScale, and every probe length in CollTest is multiplied by
    /// UniformScale.
    /// </summary>
    public static float biomechScale = 1.0f / 2.0f;

    /// <summary>
    /// A landing shakes the camera only when GroundTimer is above this many ms.
    /// </summary>
    protected static float shakeTime = 100;

    protected DelayTimer shotTimer;

    #region Accessors

    /// <summary>
    /// Exposed to the level editor. When false, NewGround, SetAttachInfo and PostUpdate ignore
    /// attachInfo.
    /// </summary>
    [LevEditBool]
    public bool UseAttachInfo
    {
        get { return useAttachInfo; }
        set { useAttachInfo = value; }

    }
    #endregion

    /// <summary>
    /// Setting the state first runs leave actions keyed on the old state, then stores the new
    /// state, then runs entry actions keyed on it. A caller that sets the state it is already in
    /// still replays the entry animation.
    /// </summary>
    public override Enemy.STATES CurrentState
    {
        get { return base.CurrentState; }
        set
        {
            Enemy.STATES oldState = CurrentState;
            float blendTime = AnimBlend.defaultBlendTime;

            // Leave actions. blendTime chosen here only matters to entry cases that pass blendTime
            // and not AnimBlend.defaultBlendTime.
            switch (CurrentState)
            {
                case STATES.FALLING:
                    blendTime = 50;
                    break;
                case STATES.TRIGGER_WAIT:                    
                    {
                        DrawOn = true;
                        CollOn = true;
                    }
                    break;
            }

            base.CurrentState = value;
            // Every state change restarts stateTime, which the JUMP_UP_PAD timeout reads.
            stateTime = 0;

            switch (CurrentState)
            {
                case STATES.TRIGGER_WAIT:

                    {
                        // A waiting spider is hidden, stationary and without collisions until its
                        // trigger volume activates in Update.
                        vel = Vector2.Zero;
                        DrawOn = false;
                        CollOn = false; PlayAnim((int)ANIMS.IDLE, blendTime, playSpeedDef);
                    }

                    break;
                case STATES.INIT:
                {
                    // The small positive X makes CollTest's side probes pick dirX 1 and not fall
                    // back to facingDirX.
                    vel.X = 0.01f;
                    vel.Y = 0;
                   
                    // Without an intro, Update leaves INIT for STAND on the next frame.
                    if (doIntro)
                    {                        
                        PlayAnim((int)ANIMS.IDLE, blendTime, playSpeedDef*initPlaySpeed);
                    }
                }
                    break;                                      
                case STATES.FLY_TAKEOFF:
                   
                    PlayAnim((int)ANIMS.JUMP_START, blendTime, playSpeedDef*0.5f);
                   
                    break;
                case STATES.STAND:        
                    vel = Vector2.Zero;
                    PlayAnim((int)ANIMS.IDLE, blendTime, playSpeedDef);
                    break;
                case STATES.SHOOT:
                    vel = Vector2.Zero;
                    PlayAnim((int)ANIMS.SHOOT, blendTime, playSpeedDef * 0.25f);
                    // Refills the shot count for this volley, and the aim vectors start pointing
                    // straight along the facing direction.
                    shotsLeft = shotsToShoot;

                    if (facingDirX > 0)
                    {
                        lastShotVec = Vector2.UnitX;
                        lastShotVecLerp = Vector2.UnitX;
                    }
                    else
                    {
                        lastShotVec = -Vector2.UnitX;
                        lastShotVecLerp = -Vector2.UnitX;
                    }
                    
                    break;
                case STATES.FALLING:
                    PlayAnim((int)ANIMS.JUMPING, AnimBlend.defaultBlendTime, playSpeedDef);
                    break;
                case STATES.FALL_RECOVER:

                    vel = Vector2.Zero;

                    // FALL_RECOVER plays the jump start clip with a negative speed, half of
                    // playSpeedDef, and Update waits for AnimDone before moving on.
                    PlayAnim((int)ANIMS.JUMP_START, AnimBlend.defaultBlendTime, -playSpeedDef*0.5f);                   
                    MidGameAccess.CamShakeAndControllerVibration(LevelAccess.Rand, 7, 10, 500, 10, 10, 600);
                    break;
                case STATES.JUMP_UP_PAD:

                    PlayAnim((int)ANIMS.JUMPING, AnimBlend.defaultBlendTime, playSpeedDef);
                    break;
                case STATES.KNOCK_BACK:


                    // Clearing the tracker means damage must build up again before a later hit can
                    // cause KNOCK_BACK.
                    knockbackTracker.reset();

                    playWoundSound();
                    vel = Vector2.Zero;
                    PlayAnim((int)ANIMS.GET_HIT, AnimBlend.defaultBlendTime, playSpeedDef*0.5f);
                    break;
                case STATES.DEAD_VISIBLE:

                    HitFlagsOverride = 128;
                    break;
                case STATES.DIE:


                    // A dying attached spider drops back to the default collision mask, which
                    // loses the jumpthrough bit.
                    if (useAttachInfo)
                    {
                        envCollFlagsCurrent = envCollFlagsBioDefault;
                    }


                    
                    PlayAnim((int)ANIMS.DIE, AnimBlend.defaultBlendTime, 0.75f);
                    playDeathSound();
                    

                    health = 0;

                    dead = true;
                    
                    vel = Vector2.Zero;
                    // bodyTimer drives the fade in Update's DIE case once the death animation is
                    // done.
                    bodyTimer.reset();



                    // Fading bodies lose collision; bodies that stay visible keep it with
                    // HitFlagsOverride set.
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
                    // Reached from the DIE case after a fading body's timer runs out.
                    Die();
                    break;
            }
        }


    }

    #region Accessors
    /// <summary>
    /// Editor link to a trigger object. PostLoad resolves it with ConnectObj, and a found object
    /// starts the spider in TRIGGER_WAIT.
    /// </summary>
    [LevEditGameObjLink]
    public int TriggerLink
    {
        get { return triggerLink; }
        set { triggerLink = value; }
    }
    #endregion
    #region Accessors
    /// <summary>
    /// The setter only stores the flag. The collision mask changes only when PostLoad or QuickLoad
    /// calls SetForJumpthrough.
    /// </summary>
    [LevEditBool]
    public bool HitsJumpthrough
    {
        get { return hitsJumpthrough; }
        set { hitsJumpthrough = value; }

    }
    #endregion

    /// <summary>
    /// PostLoad sets playSpeed = playSpeedBase + NextDouble() * playSpeedAdd, for example 1.0 + 0.5
    /// * 0.2 = 1.1. playSpeed paces shot and attack timers, while playSpeedDef paces animations.
    /// </summary>
    protected float playSpeedAdd = 0.2f;
    protected float playSpeedBase = 1.0f;
    protected float playSpeed = 1.3f;
    protected float playSpeedDef = 1.3f;
    protected float gunShootFrame = 0;

    protected float maxDistToPlayer = 500;
    protected bool doIntro = false;

    protected float footDownTestLen = 0;

    int envCollFlagsCurrent = envCollFlagsBioDefault;

    protected bool canMelee = false;
    private float collTestTimer = 0;
    /// <summary>
    /// Starts at 300 so the first attack check in STAND comes after 300 ms, not after a full
    /// period.
    /// </summary>
    private float checkAttackTimer = 300;
    public int shotsToShoot = 1;
    public int shotsLeft = 0;

    public SpiderBase()
    {
    }


    protected Vector2 lastShotVec = Vector2.Zero;
    protected Vector2 lastShotVecLerp = Vector2.Zero;
    protected Vector2 jumpVel = new Vector2(0.75f, 2.0f);
    /// <summary>
    /// In STAND, a hero closer than jumpBoundary or farther than jumpBoundaryFar makes the spider
    /// jump; between the two it runs CheckAttack.
    /// </summary>
    protected float jumpBoundary = 400;
    protected float jumpBoundaryFar = 1000;

    protected bool useAttachInfo = false;
    protected AttachInfo attachInfo = null;

    protected float initPlaySpeed = 1;

    GameObj triggerVol = null;

    protected int triggerLink = -1;

    bool hitsJumpthrough = false;

    /// <summary>
    /// Sets the draw and gameplay names and the health cap that PostLoad copies into health and the
    /// knockback tracker.
    /// </summary>
    public override void Initialize(Level newLevel, Vector2 startPos, string objName)
    {
        base.Initialize(newLevel, startPos, objName);
        drawNodeName = "monsters\\Spiderbig";

        gameplayName = "monsters" + "\\" + "Spiderbig";
        healthMax = 25;
    }

    /// <summary>
    /// Order matters: INIT is set first, then a found trigger link overrides it with TRIGGER_WAIT,
    /// and the jumpthrough mask is applied after the default mask is in place.
    /// </summary>
    public override void PostLoad()
    {
        base.PostLoad();

        UniformScale = biomechScale;

        health = healthMax;

        playSpeed = playSpeedBase + (float)level.Rand.NextDouble() * playSpeedAdd;
        CurrentState = STATES.INIT;

        attachInfo = new AttachInfo();
        ClearGround();
        CollOn = true;

        objToAttack = GetHero();

        jumpSpeedX = 0.3f;
        jumpSpeedY = 0.5f;
        walkSpeed = 0.2f;

        walkSpeedBase = 0.22f;
        walkSpeedAdd = 0.01f;

        // Gives each spider a walk speed in the range 0.22 to just under 0.23.
        walkSpeed = walkSpeedAdd * (float)level.Rand.NextDouble() + walkSpeedBase;

        shotTimer = new DelayTimer(shotDelay);
        maxDistToPlayer = maxDistToPlayerBase + LevelAccess.Rand.Next(-maxDistToPlayerVariant, maxDistToPlayerVariant);
        // With footDownTestLenVar 0 the draw is 0. A positive value would allow lengths from base
        // - var up to base + 4 * var.
        footDownTestLen = footDownTestLenBase + LevelAccess.Rand.Next(-footDownTestLenVar, footDownTestLenVar * 4);

        fadesOnDeath = false;
        // Built from healthMax 25, so the tracker gets 12.5 and about 8.33.
        knockbackTracker = new DamageTimeTracker(healthMax / 2.0f, healthMax / 3.0f);

        // CollTest probes from oldPos, so it must start at the spawn position.
        oldPos = Pos;

        triggerVol = ConnectObj(triggerLink);

        if (triggerVol != null)
        {
            CurrentState = STATES.TRIGGER_WAIT;
        }

        if (hitsJumpthrough)
        {
            SetForJumpthrough();
        }

        // The forward probe's reach, scaled by scale.X, is used as the turn-around range.
        turnAroundRangeX = Math.Abs(forwardTestLen * scale.X);
    }

    public override void LevelDestroy()
    {
        if (attachInfo != null)
        {
            attachInfo = null;
        }

        base.LevelDestroy();
    }

    /// <summary>
    /// Reinitialises a spider for reuse in a ManyList. Reset runs before fields are set, and the
    /// state goes to STAND before useAttachInfo is assigned. The mask returns to the default even
    /// if hitsJumpthrough is set.
    /// </summary>
    public virtual void SpawnInGameplay(ManyList newManyList, Vector2 newPos, Vector2 startVel, int newThreadIndex, bool newUseAttachInfo, bool newDoIntro)
    {
        doIntro = newDoIntro;
        manyList = newManyList;
        Reset();

        HitFlagsOverride = 0;        
        
        Alpha = 1;
        CurrentState = STATES.STAND;

        Pos = newPos;

        oldPos = Pos;

        vel = Vector2.Zero;

        health = healthMax;
        dead = false;

        Angle = 0;

        CollOn = true;

        RefreshSkel(newThreadIndex);
        envCollFlagsCurrent = envCollFlagsBioDefault;
        objToAttack = GetHero();

        useAttachInfo = newUseAttachInfo;
    }

    /// <summary>
    /// Sets the flag and switches CollTest's vertical and backward probes to the jumpthrough mask.
    /// </summary>
    public void SetForJumpthrough()  
    {
        hitsJumpthrough = true;
        envCollFlagsCurrent = envCollFlagsBioJumpthrough;
    }

    /// <summary>
    /// Called when the trigger volume activates, just before the spider starts falling in.
    /// </summary>
    public override void PlaySpawnEffect()
    {
        ElectricSpawnSparks.LaunchGroupSpread(8, MidGameAccess, FxSparkLists.thisObj, Pos, 400, (float)Math.PI * 2.0f, Vector2.UnitY, new Vector2(3, 3), Color.White);
        FlashObj.LaunchGroupSpread(1, MidGameAccess, FxSparkLists.thisObj, Pos, 8, 12, 400, Color.White);
        PlaySound("SpawnEffect");
    }

    #region CollisionResponse

    public override void NewGround(GameObj newGroundObj, Vector2 newGroundPos, Vector2 newGroundNormal, bool newOnGround, int newHitFlags)
    {
        base.NewGround(newGroundObj, newGroundPos, newGroundNormal, newOnGround, newHitFlags);

        if (useAttachInfo)
        {
            // Leaving the ground detaches from any joint by passing joint id -1.
            if (!groundInfo.OnGround)
            {
                attachInfo.NewAttachJointId(-1, null, Pos);
            }
        }        
    }

    /// <summary>
    /// Binds the spider to the collision node's bind joint on the hit object. It is skipped when
    /// attach info is off or the hit lacks a node or object.
    /// </summary>
    public void SetAttachInfo(CollHit collHit)
    {
        if (useAttachInfo)
        {
            if (collHit != null)
            {
                if (collHit.collNode != null && collHit.gameObj != null)
                {
                    attachInfo.NewAttachJointId(collHit.collNode.BindJointId, collHit.gameObj, Pos);
                }
            }
        }
    }

    #endregion

    /// <summary>
    /// Runs up to three line probes from oldPos using the per-thread shared hit record, which is
    /// reset before each test. One probe is vertical for landing and falling, one is backward and
    /// runs only while FALLING, and one is forward using envSideCollFlags for walls. Each hit
    /// pushes Pos so the probe's end lands on the hit point.
    /// </summary>
    protected void CollTest()
    {
        CollSharedInfo collInfo = CollSharedInfo.collShared[updateThreadIndex];
        Vector2 testStartPos = oldPos;

        // Gravity pulls vel.Y negative, so dirY is -1 when descending or still.
        int dirY = (vel.Y > 0) ? 1 : -1;
        Vector2 moveEnd = Pos;
        float footOffset = 0;

        if (dirY < 0)
        {
            //falling down
            if (attachInfo.UseAttachPos())
            {
                footOffset = UniformScale * (footDownTestAttachedLen - footDownTestLen);

                // Attached spiders probe farther down: 350 * 0.5 = 175 units below Pos, against
                // 125 for the normal length.
                moveEnd = Pos - footDownTestAttachedLen * UniformScale * Vector2.UnitY;
            }
            else 
            {
                moveEnd = Pos + dirY * footDownTestLen * UniformScale * Vector2.UnitY;
            }
        }
        else
        {
            moveEnd = Pos + dirY * footDownTestLen * UniformScale * Vector2.UnitY;
        }

        collInfo.generalCollHit.Reset();
        debugDraw.DrawLine(testStartPos, moveEnd, Vector3.UnitZ);



        if (level.LineCollFull(this, envCollFlagsCurrent, testStartPos, moveEnd, collInfo.generalCollHit))
        {
            // A jump pad hit is handled by checkForJumpPad, which ends the test.
            if ((checkForJumpPad(collInfo))) return;

            // Standing inside a one-sided platform while not rising keeps the old height so the
            // spider does not snap onto it from within.
            if ((collInfo.generalCollHit.collNode.HitFlags & CollNode.ONE_SIDED_PASSTHROUGH) != 0 && collInfo.generalCollHit.startInside && vel.Y <= 0 && groundInfo.OnGround)
            {
                vel.Y = 0;
                pos.Y = oldPos.Y;
            }
            


            else if (collInfo.generalCollHit.collNode != null &&
                ((collInfo.generalCollHit.collNode.HitFlags & CollNode.SOLID) != 0 || (collInfo.generalCollHit.collNode.HitFlags & CollNode.ONE_SIDED_PASSTHROUGH) != 0 && !collInfo.generalCollHit.startInside && vel.Y <= 0))
            {
                {
                    collTestTimer = 0;

                    // Shift that moves the probe's end onto the hit point. For example, Pos.Y
                    // 1000, probe end 875 and hit at 900 give +25, so Pos.Y becomes 1024 after the
                    // extra 1-unit lift.
                    Vector2 hitMoveVec = collInfo.generalCollHit.pos - moveEnd;

                    if (dirY < 0)
                    {
                        //basically take out the whole attach part
                        hitMoveVec.Y -= footOffset;
                    }

                    Pos = pos + hitMoveVec - Vector2.UnitY;
                    vel.Y = 0;

                    // A probe that began inside geometry cannot give a usable surface, so the
                    // spider returns to its previous position.
                    if (collInfo.generalCollHit.startInside)
                    {
                        Pos = oldPos;
                    }

                    // Landing logic runs only when arriving from the air or from a falling state,
                    // not on every grounded re-test.
                    if (!groundInfo.OnGround
                        || CurrentState == STATES.FALLING ||
                        CurrentState == STATES.FALLING_DEAD ||
                        CurrentState == STATES.DIE_FALLING)
                    {
                        if (dirY < 0)
                        {
                            //falling down

                            if (IsDead())
                            {
                                // A dead spider that lands enters DIE once; DIE and DEAD are left
                                // alone.
                                if (CurrentState != STATES.DIE && CurrentState != STATES.DEAD)
                                {
                                    CurrentState = STATES.DIE;
                                }
                            }
                            else
                            {
                                CurrentState = STATES.FALL_RECOVER;
                                PlaySound("SpiderLanding");

                                if (groundInfo.GroundTimer > shakeTime)
                                {
                                    MidGameAccess.CamShakeAndControllerVibration(LevelAccess.Rand, 7, 10, 500, 10, 10, 600);
                                }
                                
                                

                            }

                            // Registers the new ground before attaching, because NewGround
                            // detaches whenever OnGround is false.
                            NewGround(collInfo.generalCollHit.HitObj, collInfo.generalCollHit.pos, collInfo.generalCollHit.normal, true, collInfo.generalCollHit.collNode.HitFlags);
                            SetAttachInfo(collInfo.generalCollHit);
                        }

                        {
                            groundInfo.lastGroundPos = collInfo.generalCollHit.pos;
                        }
                        groundInfo.lastGroundNormal = collInfo.generalCollHit.normal;
                    }
                }
            }
        }
        else
        {
            // The vertical probe missed. A grounded spider becomes airborne, and a living one
            // enters FALLING.
            if (groundInfo.GroundTimer > realFallTime && groundInfo.OnGround)
            {
                ClearGround();
                if (!IsDead())
                {
                    if (CurrentState != STATES.FALLING)
                    {
                        CurrentState = STATES.FALLING;
                    }
                }
            }
        }


        //side

        testStartPos = oldPos;

        // With no horizontal speed the side probes follow the facing direction.
        int dirX = vel.X > 0 ? 1 : -1;
        if (vel.X == 0)
        {
            dirX = facingDirX;
        }
        // The backward probe runs from oldPos opposite to dirX.
        moveEnd = testStartPos - forwardTestLen * dirX * UniformScale * Vector2.UnitX;

        if (CurrentState == STATES.FALLING)
        {
            collInfo.generalCollHit.Reset();
            debugDraw.DrawLine(testStartPos, moveEnd, Vector3.UnitZ);
            if (level.LineCollFull(this, envCollFlagsCurrent, testStartPos, moveEnd, collInfo.generalCollHit))
            {

                if (collInfo.generalCollHit.startInside == false && collInfo.generalCollHit.collNode != null &&
                    (collInfo.generalCollHit.collNode.HitFlags & CollNode.SOLID) != 0)
                {
                    collTestTimer = 0;

                    Vector2 hitMoveVec = collInfo.generalCollHit.pos - moveEnd;

                    Pos = pos + hitMoveVec - Vector2.UnitX;

                    // Horizontal speed is zeroed only when it points the way the spider faces.
                    if ((vel.X > 0 && facingDirX > 0) || (vel.X < 0 && facingDirX < 0))
                    {
                        vel.X = 0;

                        if (CurrentState == STATES.RUN)
                        {
                            CalcWalkSpeed();
                        }
                    }
                }
            }
        }


        // The forward probe runs from oldPos to a point ahead of the new Pos.
        moveEnd = Pos + forwardTestLen * dirX * UniformScale * Vector2.UnitX;
        collInfo.generalCollHit.Reset();
        debugDraw.DrawLine(testStartPos, moveEnd, Vector3.UnitZ);
        if (level.LineCollFull(this, envSideCollFlags, testStartPos, moveEnd, collInfo.generalCollHit))
        {
            if (collInfo.generalCollHit.startInside == false && collInfo.generalCollHit.collNode != null &&
                (collInfo.generalCollHit.collNode.HitFlags & CollNode.SOLID) != 0)
            {
                collTestTimer = 0;

                Vector2 hitMoveVec = collInfo.generalCollHit.pos - moveEnd;

                Pos = pos + hitMoveVec - Vector2.UnitX;

                if ((vel.X > 0 && facingDirX > 0) || (vel.X < 0 && facingDirX < 0))
                {
                    vel.X = 0;

                    // A running spider that meets a wall turns around and stands.
                    if (CurrentState == STATES.RUN)
                    {
                        {
                            FacingDirX = -FacingDirX;
                            CurrentState = STATES.STAND;
                        }


                    }
                }
            }
        }
    }

    /// <summary>
    /// Called each STAND frame. The timer counts down even when there is no living hero, and a full
    /// check runs each playSpeed * checkAttackTime ms. The check updates sight, turns to face the
    /// hero and may start a SHOOT.
    /// </summary>
    private void CheckAttack(FrameTime frameTime)
    {
        checkAttackTimer -= frameTime.GetStep();
        objToAttack = GetHero();

        if (objToAttack == null || objToAttack.IsDead())
        {
            return;
        }
        

        if (checkAttackTimer <= 0)
        {
            checkAttackTimer = playSpeed * checkAttackTime;
            if (!objToAttack.IsDead())
            {
                // Sight is lost only when attackAwareTimer has run out and there is no line of
                // sight; regaining it plays the sight sound once.
                if (!attackAwareTimer.GreaterThanZero() && !LineOfSight(objToAttack.Pos))
                {
                    hasSight = false;
                }
                else
                {

                    if (hasSight == false)
                    {
                        playSightSound();
                    }
                    hasSight = true;
                }

                float distX = Math.Abs(objToAttack.Pos.X - Pos.X);
                float distY = Math.Abs(objToAttack.Pos.Y - Pos.Y);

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

                if ((CurrentState == STATES.RUN || CurrentState == STATES.STAND))
                {
                    // The horizontal distance must exceed swipeTestDistanceX (1), and the shot
                    // timer must be ready. Resetting the timer then spaces volleys by shotDelay.
                    if ((distX > swipeTestDistanceX) && shotTimer.isReady())
                    {

                        if (objToAttack == null)
                        {
                            return;
                        }
                        Vector2 toDir = objToAttack.Pos - Pos;
                        
                        shotTimer.reset();
                        CurrentState = STATES.SHOOT;


                    }
                }
            }
        }
    }


    /// <summary>
    /// Order each frame: base update, timers, then physics and a throttled CollTest except while
    /// waiting, dying or dead-visible, then clocks and state logic, then collision extents.
    /// </summary>
    public override void Update(FrameTime frameTime, int newThreadIndex)
    {
        base.Update(frameTime, newThreadIndex);

        float elapsedTime = frameTime.GetStep();


        collTestTimer -= elapsedTime;
        // Scaling by playSpeed makes faster spiders reload sooner.
        shotTimer.update(frameTime.GetStep() * playSpeed);
        if (CurrentState != STATES.TRIGGER_WAIT && 
            CurrentState != STATES.DEAD_VISIBLE && 
            CurrentState != STATES.DIE)
        {
            if (CurrentState == STATES.JUMP_UP_PAD)
            {
                vel += frameTime.GetStep() * jumpPadGravityVec;
            }
            else
            {
                vel += frameTime.GetStep() * gravityVec;
            }

            // maxFallSpeedY acts as a floor on the negative vertical speed, capping the fall rate.
            if (vel.Y < maxFallSpeedY)
            {
                vel.Y = maxFallSpeedY;
            }

            // oldPos is saved before moving so CollTest can sweep the frame's motion.
            oldPos = Pos;
            this.Pos = (pos + vel * frameTime.GetStep());

            if (collTestTimer < 0)
            {

                if (CurrentState != STATES.FALLING && CurrentState != STATES.DIE_FALLING && CurrentState != STATES.JUMP_UP_PAD)
                {
                    collTestTimer = collTestTime;
                }
                CollTest();
            }
        }

        stateTime += elapsedTime;
        groundInfo.GroundTimer += elapsedTime;
        switch (CurrentState)
        {
            case STATES.INIT:
                if (!doIntro)
                {
                    CurrentState = STATES.STAND;
                }

                break;
            case STATES.TRIGGER_WAIT:

                {
                    // PostLoad enters this state only after ConnectObj returned a trigger object.
                    if (triggerVol.isActive())
                    {
                        PlaySpawnEffect();
                        if (GetHero().Pos.X < pos.X)
                        {
                            FacingDirX = -1;
                        }
                        objToAttack = GetHero();
                        CurrentState = STATES.FALLING;
                    }
                }
                break;
            case STATES.STAND:

                {
                    // During movies the spider neither jumps nor attacks, and returning here also
                    // skips GatherCollExtents.
                    if (MidGame.MoviePlaying || MidGame.NonHeroMoviePlaying)
                    {
                        return;
                    }

                    HeroObj heroObj = GetHero();
                    Vector2 jumpCompVec = heroObj.PosSam - pos;

                    float dist = Math.Abs(jumpCompVec.Length());

                    // For example, a hero 300 units away triggers a jump toward them, while one
                    // 600 away leads to an attack check.
                    if (dist < jumpBoundary || dist > jumpBoundaryFar)
                    {
                        if (jumpCompVec.X < 0)
                        {
                            FacingDirX = -1;
                        }
                        else
                        {
                            FacingDirX = 1;
                        }

                        CurrentState = STATES.FLY_TAKEOFF;
                    }

                    else
                    CheckAttack(frameTime);
                    
                }
                break;
            case STATES.FLY_TAKEOFF:
                    if (AnimDone())                
                    {
                        PlaySound("SpiderJump");

                        Vector2 midGoalPos = GetHero().PosSam;
                        Vector2 startPos = Pos;
                        // Flight time in ms. X speed is dx / T. Y speed solves dy = vy*T +
                        // 0.5*g*T*T, so vy = (dy - 0.5*g*T*T) / T. For example, dx 800 gives 0.4
                        // per ms.
                        float spiderSpeed = 2000;
                        float mipX = (midGoalPos.X + startPos.X) / 2;
                        float mipY = (midGoalPos.Y + startPos.Y) / 2;

                        Vector2 mipPos = new Vector2(mipX, mipY + Math.Abs(startPos.X - mipX));

                        Vector2 velToGoal = midGoalPos - startPos;

                        Vector2 newVel = Vector2.Zero;

                        newVel.X = velToGoal.X / spiderSpeed;
                        newVel.Y = ((velToGoal.Y - 0.5f * gravityVec.Y * spiderSpeed * spiderSpeed) / spiderSpeed);

                        vel = newVel;
                        CurrentState = STATES.FALLING;
                    }
                
                break;
            case STATES.FALL_RECOVER:
                // After an intro landing the spider goes back to INIT, which now moves on to STAND
                // because doIntro is cleared. Otherwise it shoots.
                if (AnimDone())
                {
                    if (doIntro)
                    {
                        doIntro = false;
                        CurrentState = STATES.INIT;
                    }
                    else
                    {
                        CurrentState = STATES.SHOOT;

                    }
                }
                break;
            case STATES.KNOCK_BACK:
                if (AnimDone())
                {
                    CurrentState = STATES.STAND;
                }
                break;
            case STATES.JUMP_UP_PAD:


                {
                    // Horizontal speed is held at the pad's value until jumpPadLaunchTime has
                    // passed in this state.
                    vel.X = jumpPadVel.X;
                    if (stateTime > jumpPadLaunchTime)
                    {
                        CurrentState = STATES.FALLING;
                    }
                }

                break;
            case STATES.SHOOT:
                // Stays in SHOOT until shootState moves on.
                shootState(newThreadIndex);                
                break;
            case STATES.DIE:
                // Shakes the camera once as the death animation passes frame 20.
                if (JustPastFrame(20))
                {
                    MidGameAccess.CamShakeAndControllerVibration(LevelAccess.Rand, 4, 8, 800, 10, 10, 1000);
                }
                if (AnimDone())
                {
                    if (fadesOnDeath)
                    {
                        bodyTimer.update(frameTime.GetStep());
                        // Alpha falls from 1 toward 0 as bodyTimer runs; when it is ready the
                        // spider enters DEAD.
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
    /// Returns false here, so a spider of this class stays in SHOOT. shootState returns to STAND
    /// once a fireGun returns true.
    /// </summary>
    public virtual bool fireGun(int newThreadIndex)
    {
        return false;
    }

    public override void PostUpdate(FrameTime frameTime)
    {
        base.PostUpdate(frameTime);

        // Attached spiders follow the joint by adding the movement that attachInfo.Update reports.
        if (useAttachInfo && attachInfo != null)
        {
            Vector2 newPosLeft = attachInfo.Update(frameTime);

            if (attachInfo.UseAttachPos())
            {
                Pos = Pos + newPosLeft;
            }
        }
    }


    protected virtual void shootState(int newThreadIndex)
    {
        if (fireGun(newThreadIndex))
        {
            CurrentState = STATES.STAND;
        }
    }

    /// <summary>
    /// Returns false for non-positive damage or when Enemy.invincible is set. Otherwise the base
    /// hit runs and health drops, except in video capture mode. The spider then either dies or
    /// accrues knockback and returns true.
    /// </summary>
    public override bool DamageHit(DamageInfo damage)
    {
        if (damage.amount <= 0) return false;

        Vector2 moveVec = Vector2.UnitY;

        if (damage.hitColl != null)
        {
            // The knockback direction runs from the hit collider's position, or the body's, to the
            // hit point.
            moveVec = damage.hitPos - damage.hitColl.Pos;
        }
        else
        {
            moveVec = damage.hitPos - Pos;
        }
        moveVec.Normalize();

        if (Enemy.invincible == false)
        {
            base.DamageHit(damage);
            if (MidGame.videoCaptureModeOn)
            {
                //do nothing
            }
            else
            health -= DamageMod(damage.amount);
            // The dead check keeps a second lethal hit from replaying the death.
            if (health <= 0 && !dead)
            {
                StandardDamageEffects(this, damage.hitPos, moveVec, 1.0f);


                health = 0;

                PlaySound("SpiderDeath");

                // A spider killed in the air enters DIE_FALLING; CollTest moves it to DIE when it
                // lands.
                if (groundInfo.OnGround)
                {
                    CurrentState = STATES.DIE;
                }
                else
                {
                    CurrentState = STATES.DIE_FALLING;
                }

                return true;
            }
            else
            {
                SetObjToAttack(damage.damager);

                knockbackTracker.addDamage(damage.amount);

                // Knockback starts only on the ground, once the tracker is ready and not while
                // already knocked back.
                if (knockbackTracker.isReady() && CurrentState != STATES.KNOCK_BACK && groundInfo.OnGround)
                {
                    CurrentState = STATES.KNOCK_BACK;
                    PlaySound("SpiderHiss");
                }

                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Writes hitsJumpthrough as a text line after the base data, and QuickLoad reads it back in
    /// the same position.
    /// </summary>
    public override void QuickSave(BinaryWriter fs)
    {
        base.QuickSave(fs);

        AnimNode.AddTextLine(fs, hitsJumpthrough.ToString());
    }

    public override void QuickLoad(BinaryReader sr)
    {
        base.QuickLoad(sr);

        hitsJumpthrough = AnimNode.ReadBool(sr);
        // Reapplies the jumpthrough collision mask that the loaded flag implies.
        if (hitsJumpthrough)
        {
            SetForJumpthrough();
        }
    }

    public override void InstantDeath(GameObj damager, int newThreadIndex)
    {
        InstantDeathBase(damager, newThreadIndex);        
    }

}
