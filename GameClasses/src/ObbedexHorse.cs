/*
 * Drives a pooled skeletal horse enemy through a state machine. Each Update applies a
 * state-dependent gravity, moves, runs line-based ground and wall tests, and then acts on the
 * current state. Assigning CurrentState is the single place where animations, sounds, velocity
 * resets and per-state flags are set up, so Update, CollTest, CheckAttack and DamageHit all change
 * behaviour by assigning it. CheckAttack is polled on a timer while standing or running; it turns
 * toward the target and picks a close swipe, a leaping dive swipe or a run. A static ManyList
 * pre-creates instances that SpawnInGameplay resets and drops into the level, and an optional
 * AttachInfo lets a landed horse ride the object it stands on, applied in PostUpdate.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Design;

[LevEditClass]
public class ObbedexHorse : Enemy
{
    /// <summary>
    /// The int value of each entry is the animation index passed to PlayAnim or PlayLayeredAnim, so
    /// reordering entries changes which clip plays.
    /// </summary>
    private enum ANIMS
    {
        STAND,
        RUN,
        DIVESWIPE,
        SLOWDOWN_TURN,
        THROW_BALLS,
        GETHIT_LAYER,
        KNOCKBACK,
        BLADE_ATTACK,
        DIE
    }

    /// <summary>
    /// PostLoad sets playSpeed to playSpeedBase plus up to playSpeedAdd, so 1.9 to 2.1 per horse;
    /// it sets the RUN animation rate and scales the attack-check interval, while playSpeedDef is
    /// the fixed rate for the other animations.
    /// </summary>
    static float playSpeedAdd = 0.2f;
    static float playSpeedBase = 1.9f;
    static float playSpeedDef = 1.2f;
    float playSpeed = 1.0f;

    /// <summary>
    /// These lengths are unscaled and are multiplied by UniformScale (0.45) at test time: the
    /// downward ray normally reaches about 100 * 0.45 = 45 units, or 200 * 0.45 = 90 units while
    /// attached, and upTest is the reach when rising.
    /// </summary>
    static float footDownTestAttachedLen = 200.0f;
    static float footDownTestLenBase = 100.0f;
    protected float footDownTestLen = 0.0f;
    static float upTest = 35.0f;
    public static int footDownTestLenVar = 5;
    static float forwardTestLen = 100.0f;
    static float diveSwipeTestDistanceX = 350.0f;
    static float diveSwipeTestDistanceYAttached = 150.0f;
    /// <summary>
    /// Because realFallTime is zero, any positive GroundTimer lets a single missed floor test drop
    /// a grounded horse into FALLING.
    /// </summary>
    static float realFallTime = 0.0f;
    /// <summary>
    /// Replaces gravityVec only while in DIVE_SWIPE.
    /// </summary>
    protected Vector2 diveGravityVec = new Vector2(0, -0.00035f);

    /// <summary>
    /// Swipe hit box: swipeWidth by swipeHeight, centred swipeOfsX ahead in the facing direction
    /// and swipeOfsY up, applied when the animation passes swipeFrame. CheckAttack reuses these
    /// numbers for its swipe range, 50 + 0.5 * 60 - 2 = 78 units in X.
    /// </summary>
    static float swipeWidth = 60.0f;
    static float swipeHeight = 100.0f;
    static float swipeOfsX = 50.0f;
    static float swipeOfsY = 25;
    static float swipeFrame = 15.0f;
    static float swipeDamage = 10.0f;
    static float diveSwipeDamage = 20.0f;

    static float postDiveRecoverTime = 1000.0f;

    private float collTestTimer = 0.0f;
    /// <summary>
    /// The instance initializer reads the static checkAttackTime, which already holds 50 because
    /// static fields are initialized before any instance exists.
    /// </summary>
    private float checkAttackTimer = checkAttackTime;
    static float collTestTime = 50.0f;
    static float checkAttackTime = 50.0f;

    /// <summary>
    /// Applied as UniformScale in PostLoad, so it scales every collision test length.
    /// </summary>
    public static float obbedexScale = 0.45f;

    /// <summary>
    /// Setting the state always restarts stateTime; the old state is read first so FALLING or
    /// DIVE_SWIPE can shorten the blend and leaving RUN can stop its loop sound.
    /// </summary>
    public override Enemy.STATES CurrentState
    {
        get { return state; }
        set
        {
            Enemy.STATES oldState = state;
            float blendTime = AnimBlend.defaultBlendTime;
            switch (oldState)
            {
                case Enemy.STATES.FALLING:
                case Enemy.STATES.DIVE_SWIPE:
					blendTime = 50.0f;
                    break;
                case Enemy.STATES.RUN:
                    StopSound(ref runSound);
                    break;
            }
            state = value;
            stateTime = 0.0f;
            switch (state)
            {
                case Enemy.STATES.STAND:
                    vel = Vector2.Zero;
					// STAND and RUN zero checkAttackTimer so CheckAttack evaluates on its very
					// next call; POST_DIVE_STAND leaves the timer alone, and Update zeroes it when
					// the rest ends.
					checkAttackTimer = 0.0f;
                    PlayAnim((int)ANIMS.STAND, blendTime, playSpeedDef);
                    break;
                case Enemy.STATES.POST_DIVE_STAND:
                    vel = Vector2.Zero;
                    PlayAnim((int)ANIMS.STAND, blendTime, playSpeedDef);
                    break;
                case Enemy.STATES.JUMP_UP_PAD:
                    // Airborne states reuse the DIVESWIPE clip as the in-air pose and clear the
                    // ground, so CollTest's next floor hit counts as a landing.
                    ClearGround();
                    PlayAnim((int)ANIMS.DIVESWIPE, AnimBlend.defaultBlendTime, playSpeedDef);
                    break;
                case Enemy.STATES.KNOCK_BACK:
                    // Resetting the tracker makes damage accumulate from zero again toward the
                    // next knockback.
                    knockbackTracker.reset();
                    vel = Vector2.Zero;
                    PlaySound("ObbedexWound");
                    PlayAnim((int)ANIMS.KNOCKBACK, AnimBlend.defaultBlendTime, playSpeedDef);  
                    break;
                case Enemy.STATES.FALLING:
                    ClearGround();
                    PlayAnim((int)ANIMS.DIVESWIPE, AnimBlend.defaultBlendTime, playSpeedDef);
                    break;
                case Enemy.STATES.RUN:
                    checkAttackTimer = 0.0f;
                    CalcWalkSpeed();
                    StartRunSound();
                    PlayAnim((int)ANIMS.RUN, blendTime, playSpeed);
                    break;
                case Enemy.STATES.DIVE_SWIPE:
                    didDamage = false;
                    // Clearing closeRange lasts for the rest of this spawn: after its first dive
                    // the horse may run toward far targets like any other.
                    closeRange = false;
                    ClearGround();
                    CalcJumpSpeed();
                    PlaySound("ObbedexJump");
                    PlayAnim((int)ANIMS.DIVESWIPE, AnimBlend.defaultBlendTime, playSpeedDef);
                    break;
                case Enemy.STATES.SWIPE:
                    didDamage = false;
                    PlaySound("ObbedexKick");
                    // Only horizontal motion stops, so a swipe started in the air still falls.
                    vel.X = 0.0f;
                    PlayAnim((int)ANIMS.BLADE_ATTACK, AnimBlend.defaultBlendTime, playSpeedDef);
                    break;
                case Enemy.STATES.DIE:
                    StopSound(ref runSound);
                    PlayAnim((int)ANIMS.DIE, AnimBlend.defaultBlendTime, 3.0f);
                    health = 0.0f;
                    // The velocity at death aims the bone chunks: it is normalized to a unit
                    // direction, or set straight up when the horse was still; afterwards it is
                    // zeroed and collision turned off, so the corpse stays put while DIE plays at
                    // triple speed.
                    if (vel == Vector2.Zero)
                    {
                        vel = Vector2.UnitY;
                    }
                    else
                    {
                        vel.Normalize();
                    }
                    DustPuff.LaunchGroupSpread(3, MidGameAccess, FxSparkLists.thisObj, Pos, 6.0f, Vector2.UnitY, 
                        Vector2.One, 1.0f, 1.0f, true, Color.White);
                    BoneChunks.LaunchGroupSpread(6, this, MidGameAccess, FxSparkLists.thisObj, Pos, 3.0f, vel, new Vector2(0.6f, 0.6f),
                        1.0f, 0.5f, 0, 0.9f, Color.White);
                    PlaySound("ObbedexDeath");
                    dead = true;
                    CollOn = false;
                    vel = Vector2.Zero;
                    break;
                case Enemy.STATES.DEAD:
                    StopSound(ref runSound);
                    // Die also stops the run sound before the base class removes the object.
                    Die();
                    break;
            }
        }
    }

    /// <summary>
    /// Looping run cue; StartRunSound creates it only when null, and leaving RUN, the update range
    /// or the level calls StopSound on it.
    /// </summary>
    protected Cue runSound;

    protected bool useAttachInfo = false;
    public bool UseAttachInfo
    {
        get { return useAttachInfo; }
        set { useAttachInfo = value; }
    }
    /// <summary>
    /// Created in PostLoad; it records the joint of the object the horse landed on, and PostUpdate
    /// adds the offset it returns to Pos.
    /// </summary>
    protected AttachInfo attachInfo = null;

    /// <summary>
    /// When set, CheckAttack never starts a run and dives only at targets less than 150 units away
    /// vertically; entering DIVE_SWIPE clears it.
    /// </summary>
    private bool closeRange = false;
    [LevEditBool]
    public bool CloseRange
    {
        get { return closeRange; }
        set { closeRange = value; }
    }

    public override void Initialize(Level newLevel, Vector2 startPos, string objName)
    {
        base.Initialize(newLevel, startPos, objName);

        drawNodeName = "";
        gameplayName = "monsters\\obbedex_skel";
        // PostLoad and SpawnInGameplay both restore health to this maximum.
        healthMax = 12.0f;

    }

    public override void PostLoad()
    {
        base.PostLoad();
        UniformScale = obbedexScale;
        health = healthMax;
        playSpeed = playSpeedBase + (float)level.Rand.NextDouble() * playSpeedAdd;
        // INIT does nothing on entry; the first Update turns it into STAND.
        CurrentState = Enemy.STATES.INIT;
        ClearGround();
        CollOn = true;
        jumpSpeedX = 0.5f;
        jumpSpeedY = 0.15f;
        walkSpeed = 0.2f;
        // The final walkSpeed is HeroObj.walkSpeedDef + 0.05 plus a random amount up to 0.01, so
        // the horse is always a little faster than the hero's default walk.
        walkSpeedBase = HeroObj.walkSpeedDef + 0.05f;
        walkSpeedAdd = 0.01f;
        walkSpeed = walkSpeedAdd * (float)level.Rand.NextDouble() + walkSpeedBase;
        // 100 plus a random offset from -5 up to 10; since the floor snap places Pos
        // footDownTestLen * scale above the hit, each horse stands at a slightly different height.
        footDownTestLen = footDownTestLenBase + LevelAccess.Rand.Next(-footDownTestLenVar, footDownTestLenVar * 2);
        // Starting oldPos at Pos keeps the first collision sweep from running from a stale
        // position.
        oldPos = Pos;
        objToAttack = GetHero();
        attachInfo = new AttachInfo();
        // Dead zone for CheckAttack's turning: the target must be more than 20 units to one side
        // before the horse faces it.
        turnAroundRangeX = 20;
    }

    /// <summary>
    /// Reactivates a pooled horse: after Reset it enters FALLING, so its first floor hit lands it
    /// into STAND, and oldPos equals the new Pos so the first sweep does not start from where the
    /// object last was. The spawner's attach and close-range flags replace the instance's own
    /// values.
    /// </summary>
    public void SpawnInGameplay(ManyList newManyList, Vector2 newPos, Vector2 startVel, int newThreadIndex, bool newUseAttachInfo,
        bool newCloseRange)
    {
        manyList = newManyList;
        Reset();
        CurrentState = Enemy.STATES.FALLING;
        Pos = newPos;
        oldPos = Pos;
        vel = Vector2.Zero;
        health = healthMax;
        dead = false;

        Angle = 0;
        CollOn = true;
        RefreshSkel(newThreadIndex);

        objToAttack = GetHero();
        useAttachInfo = newUseAttachInfo;
        closeRange = newCloseRange;
    }

    /// <summary>
    /// When attaching is enabled and the horse has just left the ground, the attachment is cleared
    /// by passing joint -1 and no object.
    /// </summary>
    public override void NewGround(GameObj newGroundObj, Vector2 newGroundPos, Vector2 newGroundNormal, bool newOnGround,
        int newHitFlags)
    {
        base.NewGround(newGroundObj, newGroundPos, newGroundNormal, newOnGround, newHitFlags);
        if (useAttachInfo)
        {
            if (!groundInfo.OnGround)
            {
                attachInfo.NewAttachJointId(-1, null, Pos);
            }
        }
    }

    /// <summary>
    /// Binds to the hit node's BindJointId on the hit object; CollTest calls this just after a
    /// landing. It does nothing when attaching is off or when the hit lacks a node or an object.
    /// </summary>
    public void SetAttachInfo(CollHit collHit)
    {
        if (useAttachInfo)
        {
            if (collHit != null)
            {
                if (collHit.collNode != null &&
                    collHit.gameObj != null)
                {
                    attachInfo.NewAttachJointId(collHit.collNode.BindJointId, (GameObj)collHit.gameObj, Pos);
                }
            }
        }
    }

    /// <summary>
    /// Sweeps lines from oldPos to just beyond Pos against the level. A vertical ray (up when
    /// rising, down otherwise) lands the horse, holds it or starts a fall; horizontal rays then
    /// push it back off walls. It runs every Update after the move and may change state; only
    /// FLOOR-flagged surfaces stop it sideways.
    /// </summary>
    private void CollTest()
    {
        // Per-thread scratch hit record shared by all three line tests, so it is Reset before each
        // one.
        CollSharedInfo collShared = CollSharedInfo.collShared[updateThreadIndex];
        // First testing for hitting the floor with a downward test
        Vector2 startPos = oldPos;
        int downSign = (vel.Y > 0) ? 1 : -1;
        float downOfs = (vel.Y > 0) ? upTest : -footDownTestLen;
        Vector2 endPos = Pos;
        float attachMod = 0.0f;
        if (downSign < 0)
        {
            if (attachInfo.UseAttachPos())
            {
                // With scale 0.45 and footDownTestLen 100, the attached ray reaches 90 below Pos
                // instead of 45, and attachMod = 0.45 * (200 - 100) = 45 is later subtracted from
                // the snap, so Pos ends 44 above the hit point in either case.
                attachMod = UniformScale * (footDownTestAttachedLen - footDownTestLen);
                endPos = Pos - footDownTestAttachedLen*UniformScale*Vector2.UnitY;
            }
            else
            {
                endPos = Pos + downOfs*UniformScale*Vector2.UnitY;
            }
        }
        else
        {
            endPos = Pos + downOfs*UniformScale*Vector2.UnitY;
        }

        collShared.generalCollHit.Reset();
        debugDraw.DrawLine(startPos, endPos, Vector3.UnitZ);
        if (level.LineCollFull(this, envCollFlags, startPos, endPos, collShared.generalCollHit))
        {
            if (collShared.generalCollHit.HitObj is Jumppad && !IsDead())
            {
                // Returning here skips the sideways tests for this frame; StartJumpPad takes over
                // the motion.
                Jumppad pad = (Jumppad)collShared.generalCollHit.HitObj;
                pad.JumpedOn();
                StartJumpPad(collShared.generalCollHit.normal);
                return;
            }
            else if ((collShared.generalCollHit.collNode.HitFlags & (int)(CollNode.SURF_TYPES.PASS_THROUGH)) != 0 &&
                     collShared.generalCollHit.startInside && vel.Y <= 0.0f && groundInfo.OnGround)
            {
                // Starting inside a PASS_THROUGH surface while grounded and not rising: the
                // vertical move is undone instead of snapping onto that surface.
                vel.Y = 0.0f;
                pos.Y = oldPos.Y;
            }
            else if (collShared.generalCollHit.collNode != null &&
                ((collShared.generalCollHit.collNode.HitFlags & (int)(CollNode.SURF_TYPES.FLOOR)) != 0 ||
                ((collShared.generalCollHit.collNode.HitFlags & (int)(CollNode.SURF_TYPES.PASS_THROUGH)) != 0 
                && !collShared.generalCollHit.startInside && vel.Y <= 0.0f)))
            {
                collTestTimer = 0.0f;
                // move shifts Pos so the ray's end sits on the hit point, and the extra unit
                // leaves Pos slightly above it.
                Vector2 move = collShared.generalCollHit.pos - endPos;
                if (downSign < 0)
                {
                    move.Y -= attachMod;
                }
                Pos = pos + move - Vector2.UnitY * 1.0f;
                // A ray that began inside geometry gives no usable snap point, so the whole move
                // is reverted.
                if (collShared.generalCollHit.startInside)
                {
                    Pos = oldPos;
                }
                vel.Y = 0.0f;
                // The state changes only on the frame the horse goes from airborne to falling onto
                // a surface. A dead horse keeps its state, but NewGround still marks it on the
                // ground, which Update's FALLING_DEAD case uses to move to DIE.
                if (!groundInfo.OnGround)
                {
                    if (downSign < 0)
                    {
                        if (IsDead())
                        {
                        }
                        else
                        {
                            if (CurrentState == Enemy.STATES.DIVE_SWIPE)
                            {
                                CurrentState = Enemy.STATES.POST_DIVE_STAND;
                            }
                            else
                            {
                                CurrentState = Enemy.STATES.STAND;
                            }
                        }
                        NewGround(collShared.generalCollHit.HitObj, collShared.generalCollHit.pos,
                            collShared.generalCollHit.normal, true, collShared.generalCollHit.collNode.HitFlags);
                        SetAttachInfo(collShared.generalCollHit);
                    }
                }
            }
        }
        else
        {
            // No floor below a grounded horse: it loses the ground and falls, unless it is dead or
            // already diving or falling.
            if (groundInfo.GroundTimer > realFallTime && groundInfo.OnGround)
            {
                ClearGround();
                if (!IsDead())
                {
                    if (CurrentState != Enemy.STATES.DIVE_SWIPE && CurrentState != Enemy.STATES.FALLING)
                    {
                        CurrentState = Enemy.STATES.FALLING;
                    }
                }
            }
        }

        // Now one forward
        startPos = oldPos;
        // With no horizontal speed the facing direction picks which side is tested.
        int forwardSign = (vel.X > 0) ? 1 : -1;
        if (vel.X == 0)
        {
            forwardSign = facingDirX;
        }
        // A falling horse also tests behind itself. After a hit, Pos.X becomes hit.X + 45 *
        // forwardSign - 1, which keeps the body about 45 units clear of the wall behind it; the
        // 1-unit nudge is always toward -X.
        if (CurrentState == Enemy.STATES.FALLING)
        {
            endPos = Pos - forwardTestLen*forwardSign*UniformScale*Vector2.UnitX;
            collShared.generalCollHit.Reset();
            debugDraw.DrawLine(startPos, endPos, Vector3.UnitZ);
            if (level.LineCollFull(this, envSideCollFlags, startPos, endPos,
                collShared.generalCollHit))
            {
                if (!collShared.generalCollHit.startInside &&
                    (collShared.generalCollHit.collNode != null &&
                     ((collShared.generalCollHit.collNode.HitFlags & (int)(CollNode.SURF_TYPES.FLOOR)) != 0)))
                {
                    collTestTimer = 0.0f;
                    Vector2 move = collShared.generalCollHit.pos - endPos;
                    Pos = pos + move - Vector2.UnitX * 1.0f;
                    if (vel.X > 0 && facingDirX > 0 || vel.X < 0 && facingDirX < 0)
                    {
                        vel.X = 0.0f;
                        if (CurrentState == Enemy.STATES.RUN)
                        {
                            CalcWalkSpeed();
                        }
                    }
                }
            }
        }
        endPos = Pos + forwardTestLen*forwardSign*UniformScale*Vector2.UnitX;
        collShared.generalCollHit.Reset();
        debugDraw.DrawLine(startPos, endPos, Vector3.UnitZ);
        if (level.LineCollFull(this, envSideCollFlags, startPos, endPos,
            collShared.generalCollHit))
        {
            if (!collShared.generalCollHit.startInside &&
                (collShared.generalCollHit.collNode != null &&
                (collShared.generalCollHit.collNode.HitFlags & (int)(CollNode.SURF_TYPES.FLOOR)) != 0))
            {
                collTestTimer = 0.0f;
                Vector2 move = collShared.generalCollHit.pos - endPos;
                Pos = pos + move - Vector2.UnitX * 1.0f;
                // Moving into the wall it faces: the horse stops except in DIVE_SWIPE, which keeps
                // its momentum, and a running horse blocked this way leaps into DIVE_SWIPE.
                if (vel.X > 0 && facingDirX > 0 || vel.X < 0 && facingDirX < 0)
                {
                    if (CurrentState != Enemy.STATES.DIVE_SWIPE)
                    {
                        vel.X = 0.0f;
                    }
                    if (CurrentState == Enemy.STATES.RUN)
                    {
                        CurrentState = Enemy.STATES.DIVE_SWIPE;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Evaluates at most once per playSpeed * checkAttackTime, about 95 to 105 step units. For
    /// example, a target 60 to the right and 40 up gives 60 &lt; 78 and 40 &lt; 100, so SWIPE; a
    /// target 200 right and 200 up with closeRange set gets no dive (200 is not under 150) and no
    /// run, so the horse keeps its state.
    /// </summary>
    private void CheckAttack(FrameTime frameTime)
    {
        checkAttackTimer -= frameTime.GetStep();
        if (checkAttackTimer <= 0.0f)
        {
            checkAttackTimer = playSpeed * checkAttackTime;
            if (objToAttack != null && !objToAttack.IsDead())
            {
                float distanceX = (float)Math.Abs(objToAttack.Pos.X - Pos.X);
                float distanceY = (float)Math.Abs(objToAttack.Pos.Y - Pos.Y);
                if (objToAttack.Pos.X < pos.X - turnAroundRangeX)
                {
                    if (facingDirX > 0)
                    {
                        FacingDirX = -1;
                    }
                }
                else if (objToAttack.Pos.X > pos.X + turnAroundRangeX)
                {
                    if (facingDirX < 0)
                    {
                        FacingDirX = 1;
                    }
                }
                if (distanceX < swipeOfsX + 0.5f * swipeWidth - 2.0f &&
                    distanceY < swipeHeight)
                {
                    CurrentState = Enemy.STATES.SWIPE;
                }
                else if (distanceX < diveSwipeTestDistanceX)
                {
                    // Standing on a DinoBase counts like closeRange: dives need a vertical
                    // distance under 150, and the run branch below is never taken.
                    if (closeRange || (groundInfo.groundObj != null &&
                        groundInfo.groundObj is DinoBase))
                    {
                        if (distanceY < diveSwipeTestDistanceYAttached)
                        {
                            CurrentState = Enemy.STATES.DIVE_SWIPE;
                        } 
                    }
                    else
                    {
                        CurrentState = Enemy.STATES.DIVE_SWIPE;
                    }
                }
                else if (!closeRange && (groundInfo.groundObj == null || !(groundInfo.groundObj is DinoBase))) 
                {
                    // Assigning RUN again would restart its animation, sound and stateTime, so it
                    // is assigned only on a change.
                    if (CurrentState != Enemy.STATES.RUN)
                    {
                        CurrentState = Enemy.STATES.RUN;
                    }
                }
                if (CurrentState == Enemy.STATES.RUN)
                {
                    // Walk speed is refreshed after any turn made above.
                    CalcWalkSpeed();
                }
            }
        }
    }

    /// <summary>
    /// Per frame: base update, early exit during movies, gravity, fall-speed clamp, move, CollTest,
    /// timers, then the state switch; GatherCollExtents runs last so it sees the final position. A
    /// dead horse gets no gravity except in FALLING_DEAD.
    /// </summary>
    public override void Update(FrameTime frameTime, int newThreadIndex)
    {
        base.Update(frameTime, newThreadIndex);
		if(MidGame.MoviePlaying || MidGame.NonHeroMoviePlaying)
			return;
        float step = frameTime.GetStep();
        collTestTimer -= step;
        if (!IsDead() || CurrentState == Enemy.STATES.FALLING_DEAD)
        {
            if (CurrentState == Enemy.STATES.JUMP_UP_PAD)
            {
                vel += frameTime.GetStep() * jumpPadGravityVec;
            }
            else if (CurrentState == Enemy.STATES.DIVE_SWIPE)
            {
                vel += frameTime.GetStep() * diveGravityVec;
            }
            else
            {
                vel += frameTime.GetStep() * gravityVec;
            }
        }
        // vel.Y is clamped from below at maxFallSpeedY.
        if (vel.Y < maxFallSpeedY)
        {
            vel.Y = maxFallSpeedY;
        }
        // CollTest sweeps from this pre-move position.
        oldPos = Pos;
        Pos = pos + vel*frameTime.GetStep();
        if (CurrentState != Enemy.STATES.FALLING &&
            CurrentState != Enemy.STATES.DIVE_SWIPE &&
            CurrentState != Enemy.STATES.JUMP_UP_PAD)
        {
            collTestTimer = collTestTime;
        }
        CollTest();

        stateTime += step;
        groundInfo.GroundTimer += step;

        switch (CurrentState)
        {
            case Enemy.STATES.INIT:
                CurrentState = Enemy.STATES.STAND;
                break;
            case Enemy.STATES.STAND:
                CheckAttack(frameTime);
                break;
            case Enemy.STATES.POST_DIVE_STAND:
                // Lie there for a bit
                if (stateTime > postDiveRecoverTime)
                {
                    checkAttackTimer = 0.0f;
                    CurrentState = Enemy.STATES.STAND;
                }
                break;
            case Enemy.STATES.KNOCK_BACK:
                if (AnimDone())
                {
                    CurrentState = Enemy.STATES.STAND;
                }
                break;
            case Enemy.STATES.RUN:
                SetVolume(ref runSound);
                // Accumulated knockback is acted on only while running.
                if (knockbackTracker.isReady())
                {
                    CurrentState = Enemy.STATES.KNOCK_BACK;
                }
                else  CheckAttack(frameTime);
                break;
            case Enemy.STATES.JUMP_UP_PAD:
                // Horizontal speed is pinned to the pad's launch velocity until jumpPadLaunchTime
                // has passed, and then the horse falls normally.
                vel.X = jumpPadVel.X;
                if (stateTime > Enemy.jumpPadLaunchTime)
                {
                    CurrentState = Enemy.STATES.FALLING;
                }
                break;
            case Enemy.STATES.DIVE_SWIPE:
                // Contact damage is attempted on every frame of the dive.
                DamageHeroesByContact(DamageAttackAmount(diveSwipeDamage), newThreadIndex);
                break;
            case Enemy.STATES.FALLING_DEAD:
                if (groundInfo.OnGround)
                {
                    CurrentState = Enemy.STATES.DIE;
                }
                break;
            case Enemy.STATES.SWIPE:
                if (JustPastFrame(swipeFrame))
                {
                    // Facing left, for example, the box centre is pos + (-50, 25).
                    Vector2 swipePos = new Vector2(facingDirX*swipeOfsX, swipeOfsY) + pos;
                    AttackDamageFull(swipePos, swipeWidth, swipeHeight, DamageAttackAmount(swipeDamage), CollNode.ALL_HERO,
                        DamageInfo.Style.CONTACT, newThreadIndex);
                }
                if (AnimDone())
                {
                    CurrentState = Enemy.STATES.STAND;
                }
                break;
            case Enemy.STATES.DIE:
                if (AnimDone())
                {
                    CurrentState = Enemy.STATES.DEAD;
                }
                break;
        }

        GatherCollExtents(newThreadIndex);
    }

    public override void InstantDeath(GameObj damager, int newThreadIndex)
    {
        InstantDeathBase(damager, newThreadIndex);
    }

    /// <summary>
    /// Returns true when the hit is taken, including the killing one; zero or negative amounts and
    /// hits while invincible return false with no effect.
    /// </summary>
    public override bool DamageHit(DamageInfo damage)
    {
        if (damage.amount <= 0)
            return false;
        Vector2 incomingDir = Vector2.UnitY;
        if (damage.hitColl != null)
        {
            // The incoming direction runs from the hit collision node, or from the horse's own
            // position when there is none, to the hit point.
            incomingDir = damage.hitPos - ((AnimNode)damage.hitColl).Pos;
        }
        else
        {
            incomingDir = damage.hitPos - Pos;
        }
        incomingDir.Normalize();
        if (!invincible)
        {
            base.DamageHit(damage);
            // In video capture mode health is left unchanged, but hit reactions still play.
            if (MidGame.videoCaptureModeOn)
            {
            }
            else health -= DamageMod(damage.amount);
            // The !dead check keeps a second lethal hit from restarting the death sequence.
            if (health <= 0.0f && !dead)
            {
                StandardDamageEffects(this, damage.hitPos, incomingDir);
                health = 0.0f;
                // An airborne kill goes through FALLING_DEAD, which falls under gravity and moves
                // to DIE once it lands.
                if (!groundInfo.OnGround)
                {
                    CurrentState = Enemy.STATES.FALLING_DEAD;
                }
                else
                {
                    CurrentState = Enemy.STATES.DIE;
                }
                return true;
            }
            else
            {
                // A non-lethal hit retargets the damager, feeds the knockback tracker that RUN
                // checks, and plays a layered hit animation so the current action carries on.
                SetObjToAttack(damage.damager);
                knockbackTracker.addDamage(damage.amount);
                PlayLayeredAnim((int)ANIMS.GETHIT_LAYER, AnimBlend.defaultBlendTime, playSpeed);
                return true;
            }
        }
        return false;
    }

    public override void PostUpdate(FrameTime frameTime)
    {
        base.PostUpdate(frameTime);
        if (useAttachInfo && attachInfo != null)
        {
            // The attach offset is applied after the main update, moving the horse along with the
            // object it is bound to.
            Vector2 attachOfs = attachInfo.Update(frameTime);
            if (attachInfo.UseAttachPos())
            {
                Pos += attachOfs;
            }
        }
    }

    public override void Die()
    {
        StopSound(ref runSound);
        base.Die();
    }

    public override void LevelDestroy()
    {
        if (attachInfo != null)
        {
            attachInfo = null;
        }
        StopSound(ref runSound);
        base.LevelDestroy();
    }

    public override void ExitedUpdateRange()
    {
        base.ExitedUpdateRange();
        // The loop cue stops while out of range; EnteredUpdateRange restarts it if the horse is
        // still running.
        StopSound(ref runSound);
    }

    public override void EnteredUpdateRange()
    {
        base.EnteredUpdateRange();
        if (CurrentState == Enemy.STATES.RUN)
        {
            StartRunSound();
        }
    }

    private void StartRunSound()
    {
        if (runSound == null)
        {
            runSound = PlaySoundFull("ObbedexRun");
            // The cue starts silent; Update's RUN case calls SetVolume on it every frame.
            runSound.SetVariable("setVolume", 0.0f);
        }
    }

    public static void LevelDestroyStatic()
    {
        destroyObjList();
    }

    /// <summary>
    /// One pool shared by every horse and every SpawnerHorse, exposed through ObjListAccess.
    /// </summary>
    private static ManyList objList = null;
    public static ManyList ObjListAccess
    {
        get { return objList; }
    }
    static int preMakeObjList = 20;
    /// <summary>
    /// Builds the pool only when none exists, so the first caller creates 20 instances and later
    /// callers reuse them; DieAll leaves every instance idle for GetNew.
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

    /// <summary>
    /// Takes an idle horse from objList, and only when GetNew returns null spawns a new one and
    /// registers it in the list. Maker is set to the spawning object in both cases.
    /// </summary>
    private static void SpawnObjForList(ManyList newManyList, GameObj obj, GameLayer useLayer)
    {
        ObbedexHorse tempEnemy = (ObbedexHorse)objList.GetNew();
        if (tempEnemy == null)
        {
            tempEnemy = (ObbedexHorse)SpawnObj("ObbedexHorse", obj, obj, obj.Pos, 0.0f, obj.Scale, 1, 1, obj.LevelAccess, useLayer, AddStyle.IN_SPECIFIC_LAYER);
            tempEnemy.ManyNode = objList.AddNewObj(tempEnemy);
            tempEnemy.ManyListAccess = newManyList;
            // The pool is expected to be built from an object at depth zero.
            obj.ASSERT(obj.DepthFull == 0.0f, "DepthFull is not zero for this shot--probably an object in the wrong layer.");
        }
        tempEnemy.Maker = obj;
    }

    /// <summary>
    /// Nulling the list lets the next SpawnObjList build a fresh pool.
    /// </summary>
    public static void destroyObjList()
    {
        if (objList != null)
        {
            objList.DieAll();
            objList = null;
        }
    }
}
