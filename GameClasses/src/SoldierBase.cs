/*
 * A ground-walking enemy driven by a state machine. Update applies gravity and moves the body,
 * runs CollTest against ground and walls, then does the work of the current state. In the states
 * that can attack, CheckAttack decides whether to turn, swipe, shoot or run at the hero. Every
 * CurrentState assignment picks an animation and resets per-state values. DamageHit and
 * AddVelocity push the soldier into its falling, dying or exploding states. PostLoad must run
 * before the first Update, because it creates shotTimer, attachInfo and the randomized ranges that
 * later calls read.
 */
using System;
using Microsoft.Xna.Framework;

using Microsoft.Xna.Framework.Graphics;

public class SoldierBase : Enemy
{

    // Variables

    protected GameObj specialAttackObj = null;
    /// <summary>
    /// -1 means no linked object; the setter resolves any other value through ConnectObj.
    /// </summary>
    protected int specialAttackObjLink = -1;

    /// <summary>
    /// Created in PostLoad and advanced in Update at playSpeed times the frame step, so a faster
    /// soldier is ready to shoot again sooner; only reset when a shot is started.
    /// </summary>
    protected DelayTimer shotTimer;
    /// <summary>
    /// playSpeed is replaced in PostLoad by playSpeedBase plus up to playSpeedAdd, giving 1.5 to
    /// 1.7; the initial 1.3 is only a default until then.
    /// </summary>
    protected float playSpeedAdd = 0.2f;
    protected float playSpeedBase = 1.5f;
    protected float playSpeed = 1.3f;
    /// <summary>
    /// Speed for the stand, fall, recover and hover animations, which stay constant between
    /// soldiers.
    /// </summary>
    protected float playSpeedDef = 1.3f;
    protected float playSpeedShoot = 1.3f;
    /// <summary>
    /// Frame of the SHOOT animation at which Update calls fireGun; at 0 the shot fires as soon as
    /// the clip passes its first frame.
    /// </summary>
    protected float gunShootFrame = 0.0f;

    /// <summary>
    /// PostLoad adds Rand.Next(-20, 20) to the base, and the upper bound is exclusive, so each
    /// soldier gets a range of 480 to 499.
    /// </summary>
    protected static float maxDistToPlayerBase = 500.0f;
    protected static int   maxDistToPlayerVariant = 20;

    /// <summary>
    /// Shot delay in shotTimer units; with playSpeed 1.6 the timer fills 1.6 times faster than the
    /// frame step, so 1000 units pass in 625 steps.
    /// </summary>
    protected static float shotDelay = 1000.0f;

    /// <summary>
    /// A soldier that sees the hero but is farther than this starts running toward him.
    /// </summary>
    protected float maxDistToPlayer = 500.0f;

    /// <summary>
    /// Ray length used while standing on an attached object; the difference from footDownTestLen is
    /// compensated in CollTest so both rays snap to the same height.
    /// </summary>
    public static float footDownTestAttachedLen = 300.0f;
    public static float footDownTestLenBase = 200.0f;
    /// <summary>
    /// PostLoad sets footDownTestLen to 200 plus Rand.Next(-5, 20), a range of 195 to 219, so
    /// soldiers in a group stand at slightly different heights.
    /// </summary>
    public static int footDownTestLenVar = 5;
    protected float     footDownTestLen = 0.0f;

    /// <summary>
    /// Horizontal wall-ray length, scaled by UniformScale; at bomberScale 0.22 it reaches 15.4
    /// units.
    /// </summary>
    public static float forwardTestLen = 70.0f;

    /// <summary>
    /// The soldier shoots only when the hero is more than this far away horizontally.
    /// </summary>
    private static float swipeTestDistanceX = 50.0f;

    /// <summary>
    /// When set, ground hits record the object and joint below, and PostUpdate carries the soldier
    /// along with that object.
    /// </summary>
    protected bool useAttachInfo = false;
    protected AttachInfo attachInfo = null;

    // Anims
    protected enum ANIMS
    {
        /// <summary>
        /// Each name is cast to int and passed to PlayAnim or PlayLayeredAnim as an animation
        /// index, so the declaration order decides which clip each name plays.
        /// </summary>
        STAND,
        FALL,
        FALL_RECOVER,
        RUN,
        SHOOT,
        DIE,
        KNOCKBACK,
        GETHIT_LAYER,
        MELEE,
        FALLING_DEAD,
        DIE2
    }

    /// <summary>
    /// When the ground ray misses, a soldier that is moving sideways is only made to fall once
    /// groundInfo.GroundTimer exceeds this; a soldier with zero horizontal speed falls at once.
    /// </summary>
    private static float realFallTime = 500.0f;

    /// <summary>
    /// The melee trigger range in CheckAttack is swipeOfsX + half of swipeWidth - 2 = 53
    /// horizontally and swipeHeight = 70 vertically. The damage box is centred at (facingDirX * 25,
    /// 50) from pos and deals swipeDamage at frame 9.
    /// </summary>
    private static float swipeWidth = 60.0f;
    private static float swipeHeight = 70.0f;
    private static float swipeOfsX = 25.0f;
    private static float swipeOfsY = 50.0f;
    private static float swipeFrame = 9.0f;
    private static float swipeDamage = 5.0f;

    /// <summary>
    /// False by default; the melee branch of CheckAttack is skipped unless this is set.
    /// </summary>
    protected bool  canMelee = false;

    /// <summary>
    /// Only feeds checkAttackTimer through the AttackDelayMS setter, so it delays just the next
    /// check; CheckAttack reloads the timer from playSpeed * checkAttackTime.
    /// </summary>
    protected float attackDelayMS = checkAttackTime;
    /// <summary>
    /// CollTest runs when this drops below zero; with collTestTime at 0 that happens every update.
    /// </summary>
    private float   collTestTimer = 0f;
    private float   checkAttackTimer = 100;
    /// <summary>
    /// Set by gotoStandByState; a dummy that lands goes back to HOVER instead of FALL_RECOVER.
    /// </summary>
    protected bool  beDummy = false;
    /// <summary>
    /// Cleared when a running soldier without sight hits a wall; a soldier without sight and
    /// without this flag does not start running again.
    /// </summary>
    private bool    active = true; // Dormat antil we see player

    private static float collTestTime = 0.0f;

    protected static float maxFallVel = 1.0f;     // const, max fall vel. Nothing falls faster. Or shouldn't.

    /// <summary>
    /// Base interval between attack checks; scaled by playSpeed, so a soldier with playSpeed 1.6
    /// checks every 160 step units.
    /// </summary>
    public static float checkAttackTime = 100f;
    /// <summary>
    /// Applied as UniformScale in PostLoad, which also scales all ray lengths in CollTest.
    /// </summary>
    public static float bomberScale = 0.22f;

    /// Properties

    public int SpecialAttackObjLink {
        get { return specialAttackObjLink; }
        set
        {
            // The link is stored first, then the object is resolved at once, so QuickLoad can read
            // specialAttackObj right after assigning it.
            specialAttackObjLink = value;
            if(specialAttackObjLink != -1)
                specialAttackObj = ConnectObj(specialAttackObjLink);
        }
    }

    /// <summary>
    /// Every assignment, even to the current state, restarts stateTime and replays the state's
    /// animation from the start.
    /// </summary>
    public override Enemy.STATES CurrentState
    {
        get { return base.CurrentState; }
        set
        {
            Enemy.STATES prevState = base.CurrentState;

            // Leaving FALLING uses a short 50 blend so the landing pose snaps in; only the STAND,
            // SHOOT and RUN cases use this blend.
            float animBlend = AnimBlend.defaultBlendTime;
            if(prevState == STATES.FALLING)
                animBlend = 50.0f;

            // Writes the state field directly, so the base class setter does not run.
            state = value;
            stateTime = 0f;
            switch (state)
            {
                case STATES.STAND:
                    vel = Vector2.Zero;
                    PlayAnim((int)ANIMS.STAND, animBlend, playSpeedDef);
                    break;
                case STATES.SHOOT:
                    vel = Vector2.Zero;
                    PlayAnim((int)ANIMS.SHOOT, animBlend, playSpeedShoot);
                    break;
                case STATES.FALLING:
                    PlayAnim((int)ANIMS.FALL, AnimBlend.defaultBlendTime, playSpeedDef);
                    break;
                case STATES.FALL_RECOVER:
                    vel = Vector2.Zero;
                    PlayAnim((int)ANIMS.FALL_RECOVER, AnimBlend.defaultBlendTime, playSpeedDef);
                    break;
                case STATES.RUN:
                    // Walk speed is recalculated before the run animation starts.
                    CalcWalkSpeed();
                    PlayAnim((int)ANIMS.RUN, animBlend, playSpeed);
                    break;
                case STATES.JUMP_UP_PAD:
                    PlayAnim((int)ANIMS.FALL, AnimBlend.defaultBlendTime, playSpeedDef);
                    break;
                case STATES.MELEE:
                    // Clears the flag so the new swipe can deal damage again.
                    didDamage = false;
                    vel.X = 0f;
                    PlayAnim((int)ANIMS.MELEE, AnimBlend.defaultBlendTime, playSpeed);
                    break;
                case STATES.KNOCK_BACK:
                    vel.X = 0f;
                    PlayAnim((int)ANIMS.KNOCKBACK, AnimBlend.defaultBlendTime, playSpeed);
                    // Restarting the knockback tracker keeps RUN from switching straight back into
                    // KNOCK_BACK.
                    knockbackTracker.reset();
                    playWoundSound();
                    break;
                case STATES.DIE_FALLING:
                    PlayAnim((int)ANIMS.FALLING_DEAD, AnimBlend.defaultBlendTime, playSpeedDef);
                    // The soldier is marked dead, but collision and velocity stay on, so CollTest
                    // can land the body and switch it to DIE.
                    health = 0f;
                    dead = true;
                    break;
                case STATES.DIE:
                    // Rand.Next(2) returns 0 or 1, so each death animation is chosen half of the
                    // time.
                    if(level.Rand.Next(2) == 0)
                        PlayAnim((int)ANIMS.DIE, AnimBlend.defaultBlendTime, 1f);
                    else
                        PlayAnim((int)ANIMS.DIE2, AnimBlend.defaultBlendTime, 1f);

                    playDeathSound();
                    health = 0f;
                    dead = true;
                    // Collision is turned off and bodyTimer restarted; Update waits for the
                    // animation to finish, then fades Alpha by this timer before going to DEAD.
                    CollOn = false;
                    vel = Vector2.Zero;
                    bodyTimer.reset();
                    break;
                case STATES.DEAD:
                    // DEAD hands the object to Die, which Update reaches from both the fade-out
                    // and the explode path.
                    Die();
                    break;
                case STATES.HOVER:
                    PlayAnim((int)ANIMS.STAND, AnimBlend.defaultBlendTime, playSpeedDef);
                    break;
            }
        }
    }

    /// <summary>
    /// HOVER has no case in Update, so a soldier in standby never checks for attacks; with beDummy
    /// set, a landing returns it to HOVER.
    /// </summary>
    public void gotoStandByState()
    {
        CurrentState = STATES.HOVER;
        beDummy = true;
    }

    public bool UseAttachInfo
    {
        get { return useAttachInfo; }
        set { useAttachInfo = value; }
    }

    /// <summary>
    /// The setter also loads checkAttackTimer, so the new value delays the next attack check.
    /// </summary>
    public float AttackDelayMS
    {
        get { return attackDelayMS; }
        set
        {
            attackDelayMS = value;
            checkAttackTimer = attackDelayMS;
        }
    }

    /// Methods

	public override void Initialize (Level newLevel, Vector2 startPos, string objName)
	{
		base.Initialize (newLevel, startPos, objName);
		// No draw node name; the gameplay data path is fixed for this enemy type.
		drawNodeName = "";
		gameplayName = @"monsters\bomber";
	}

    public override void PostLoad()
    {
        // Let me go boom!
        base.PostLoad();

        // Scale must be set before any CollTest, because every ray length is multiplied by
        // UniformScale.
        UniformScale = SoldierBase.bomberScale;
        health = healthMax;
        playSpeed = playSpeedBase + (float)level.Rand.NextDouble() * playSpeedAdd;
        // INIT is left on the first Update, which sets STAND and resets collTestTimer.
        CurrentState = Enemy.STATES.INIT;
        ClearGround();
        CollOn = true;
        jumpSpeedX = 0.3f;
        jumpSpeedY = 0.5f;
        walkSpeed = 0.2f;
        walkSpeedBase = 0.2f;
        walkSpeedAdd = 0.01f;

        // The earlier walkSpeed assignment is replaced here by 0.2 plus up to 0.01 of random
        // spread.
        walkSpeed = walkSpeedAdd * (float)(level.Rand.NextDouble()) + walkSpeedBase;

        // Must exist before Update, which advances it every frame.
        shotTimer = new DelayTimer(shotDelay);

        maxDistToPlayer = maxDistToPlayerBase + LevelAccess.Rand.Next(-maxDistToPlayerVariant, maxDistToPlayerVariant);

        // The lower bound is -5 but the upper bound is 20, so the spread leans upward: 195 to 219.
        footDownTestLen = footDownTestLenBase + LevelAccess.Rand.Next(-footDownTestLenVar, footDownTestLenVar*4); 

        knockbackTracker = new DamageTimeTracker(1.0f, 1f);

        // Equal positions make the first CollTest rays start from where the soldier stands.
        oldPos = Pos;

        objToAttack = GetHero();

        // Created here, so CollTest and PostUpdate must not use attach info before PostLoad.
        attachInfo = new AttachInfo();

        // The hero must be more than 20 units behind the soldier before CheckAttack turns it
        // around.
        turnAroundRangeX = 20.0f;
    }

    public override void LevelDestroy()
    {
        // The reference is dropped before the base teardown.
        if (attachInfo != null)
            attachInfo = null;

        base.LevelDestroy();
    }

    /// <summary>
    /// Hook called at the end of SpawnInGameplay, after the body has been reset and placed.
    /// </summary>
    public virtual void SpawnInSetup()
    {
        // Nada
    }

    /// <summary>
    /// Reuses an existing soldier from a list. The order matters: Reset first, then position and
    /// health, then the state, then CollTest from the new position, then RefreshSkel. SpawnInSetup
    /// and the hero target come last.
    /// </summary>
    public void SpawnInGameplay(ManyList newManyList, Vector2 newPos, Vector2 startVel, int newThreadIndex)
    {
        manyList = newManyList;
        Reset();

        vel = Vector2.Zero;
        Pos = newPos;
        oldPos = Pos;
        health = healthMax;
        dead = false;
        Angle = 0.0f;
        CollOn = true;
		// While a movie plays the soldier stands in place; otherwise it spawns falling with no
		// ground, so CollTest below can land it.
		if( MidGame.MoviePlaying )
			CurrentState = STATES.STAND;
		else
		{
	        CurrentState = STATES.FALLING;
	        ClearGround();
		}
        // oldPos equals Pos here, so the ground ray runs straight down from the spawn point and
        // can snap the body to the floor at once.
        CollTest();
        Alpha = 1.0f;

        RefreshSkel(newThreadIndex);

        SpawnInSetup();

        objToAttack = GetHero();

        // Attachment is switched off after the spawn, whatever the previous use of this instance
        // was.
        useAttachInfo = false;

    }

    public override void NewGround(GameObj newGroundObj, Vector2 newGroundPos, Vector2 newGroundNormal, bool newOnGround, int newHitFlags)
    {
        // The base class updates groundInfo first; the check below reads its new OnGround value.
        base.NewGround(newGroundObj, newGroundPos, newGroundNormal, newOnGround, newHitFlags);

        if (useAttachInfo)
        {
            // Went off of attached thing
            if (!groundInfo.OnGround)
            {
                // A joint id of -1 with no object detaches, so PostUpdate stops carrying the
                // soldier.
                attachInfo.NewAttachJointId(-1, null, Pos);
            }
        }
    }

    /// <summary>
    /// Records the object and joint the soldier stands on, but only when attaching is enabled and
    /// the hit has both a node and an object.
    /// </summary>
    public void SetAttachInfo(CollHit collHit)
    {
        if (useAttachInfo)
        {
            if (collHit != null)
            {
                // Record the attach info for moving with an attached object
                if ((collHit.collNode != null) && (collHit.gameObj != null))
                {
                    // collNode is cast to AnimNode to read the bound joint the soldier will
                    // follow.
                    attachInfo.NewAttachJointId(((AnimNode)collHit.collNode).BindJointId, (GameObj)collHit.gameObj, Pos);
                }
            }
        }
    }

    /// <summary>
    /// Casts a vertical ray for ground or ceiling. While falling it casts a backward wall ray, then
    /// it always casts a forward one. Each hit snaps Pos and may change state. Rays start at
    /// oldPos, so Update must set oldPos before moving the body.
    /// </summary>
    protected void CollTest() 
    {
        // A hit record per update thread lets soldiers on different threads test at the same time
        // without sharing a buffer.
        CollSharedInfo collShared = CollSharedInfo.collShared[updateThreadIndex];

        Vector2 up_ray_start = oldPos;

        // Y grows upward here: a rising soldier casts its ray up, anything else casts down, and
        // the landing logic treats facing < 0 as going down.
        int facing;
        if (vel.Y > 0.0f)
        {
            facing = 1;
        }
        else
        {
            facing = -1;
        }

        Vector2 down_ray_end = Pos;
        float attachOfsY = 0.0f;
        if (useAttachInfo && attachInfo.UseAttachPos())
        {
            // Attached soldiers cast a longer 300 ray so they keep contact with moving ground.
            // attachOfsY removes the extra length: with footDownTestLen 200 and scale 0.22 it is
            // 0.22 * 100 = 22.
            down_ray_end = Pos + facing * SoldierBase.footDownTestAttachedLen * UniformScale * Vector2.UnitY;
            attachOfsY = UniformScale * (footDownTestAttachedLen - footDownTestLen);
        }
        else
        {
            down_ray_end = Pos + facing * footDownTestLen * UniformScale * Vector2.UnitY;
        }

        // Test for ground
        collShared.generalCollHit.Reset();
        debugDraw.DrawLine(up_ray_start, down_ray_end, Vector3.UnitZ);
        if (level.LineCollFull(this, Enemy.envCollFlags, up_ray_start, down_ray_end, collShared.generalCollHit)) {
			// A jump pad takes over the soldier, so the rest of the test is skipped for this
			// frame.
			if( checkForJumpPad( collShared ) ) return;

			// Inside a one-sided platform while standing and not rising: vertical motion is
			// cancelled and Y held, so the soldier is not snapped up through the platform.
			if ((collShared.generalCollHit.collNode.HitFlags & CollNode.ONE_SIDED_PASSTHROUGH) != 0 && collShared.generalCollHit.startInside && vel.Y <= 0.0f && groundInfo.OnGround)
            {
                vel.Y = 0.0f;
                pos.Y = oldPos.Y;
            }
            else
            {
                //hit something
                if (collShared.generalCollHit.collNode != null && ((collShared.generalCollHit.collNode.HitFlags & CollNode.SOLID) != 0 || ((collShared.generalCollHit.collNode.HitFlags & CollNode.ONE_SIDED_PASSTHROUGH) != 0 && !collShared.generalCollHit.startInside && vel.Y <= 0.0f)))
                {
                    collTestTimer = 0.0f;
                    // The ray end is moved onto the hit point, keeping the body footDownTestLen *
                    // scale above ground, minus one unit. Example: Pos.Y 100, ray end 56, hit at
                    // 80 gives a diff of 24 and a new Pos.Y of 123.
                    Vector2 down_diff = collShared.generalCollHit.pos - down_ray_end;
                    down_diff.Y -= attachOfsY;

                    Pos = pos + down_diff - Vector2.UnitY;

                    // if start in, don't trust it, put us back
                    if (collShared.generalCollHit.startInside)
                    {
                        // A ray that began inside geometry gives an unreliable hit point, so the
                        // move is undone instead.
                        Pos = oldPos;
                    }

                    vel.Y = 0.0f;
                    // Landing logic runs only when arriving from the air or from a falling state,
                    // so a soldier already on the ground does not restart its state every frame.
                    if (!groundInfo.OnGround || state == STATES.FALLING || state == STATES.FALLING_DEAD || state == STATES.DIE_FALLING)
                    {
                        if (facing < 0) //going down, ground hit
                        {
                            if (IsDead())
                            {
                                // Guards against restarting the death animation or calling Die
                                // again.
                                if (CurrentState != STATES.DIE && CurrentState != STATES.DEAD)
                                {
                                    CurrentState = STATES.DIE;
                                }
                            }
                            else
                            {
                                if (beDummy)
                                    CurrentState = STATES.HOVER;
                                else
                                    CurrentState = STATES.FALL_RECOVER;
                            }

                            // The dust puff is shown only when the ground's hit material is
                            // UNKNOWN.
                            if (groundInfo.hitMaterial == CollNode.HitMaterialEnum.UNKNOWN)
                            {
                                //fall puff
                                DustPuff.LaunchGroupSpread(2, MidGameAccess, FxSparkLists.thisObj, collShared.generalCollHit.pos, 2.0f, Vector2.UnitY, new Vector2(0.6f,0.6f), 1.0f, 0.5f,true,Color.White);
                            }

                            // The ground is registered before SetAttachInfo, because NewGround
                            // detaches when groundInfo reports no ground.
                            NewGround(collShared.generalCollHit.HitObj, collShared.generalCollHit.pos, collShared.generalCollHit.normal, true, collShared.generalCollHit.collNode.HitFlags);
                            SetAttachInfo(collShared.generalCollHit);
                        }
                    }

                    if (groundInfo.OnGround)
                    {
                        // Last ground point and normal are kept while grounded.
                        groundInfo.lastGroundPos = collShared.generalCollHit.pos;
                        groundInfo.lastGroundNormal = collShared.generalCollHit.normal;
                    }
                }
            }
        }
        else
        {
            //nothing below, we are falling
            if (groundInfo.OnGround && (groundInfo.GroundTimer > realFallTime || vel.X == 0f))
            {
                // Leaving the ground on every path, then making both live and dead soldiers fall;
                // a dead soldier re-enters FALLING even if it is already falling.
                ClearGround();
                if (!IsDead())
                {
                    if(state != STATES.FALLING)
                        CurrentState = STATES.FALLING;
                }
                else
                {
                    CurrentState = STATES.FALLING;
                }
            }
        }

        // Now test for sides, these are always up

        // Sides

        up_ray_start = oldPos;

        // Horizontal direction follows velocity; a soldier with zero X speed uses the direction it
        // faces.
        if (vel.X > 0.0f)
        {
            facing = 1;
        }
        else
        {
            facing = -1;
        }
        if (vel.X == 0f)
        {
            facing = facingDirX;
        }

        // Joust if we are running off something
        if (state == STATES.FALLING)
        {
            // While falling, a ray behind the soldier pushes it out of walls it is sliding past.
            Vector2 back_ray_end = Pos - facing * forwardTestLen * UniformScale * Vector2.UnitX;

            collShared.generalCollHit.Reset();
            debugDraw.DrawLine(up_ray_start, back_ray_end, Vector3.UnitZ);
            if (level.LineCollFull(this, Enemy.envSideCollFlags, up_ray_start, back_ray_end, collShared.generalCollHit))
            {
                if (!collShared.generalCollHit.startInside && collShared.generalCollHit.collNode != null && (collShared.generalCollHit.collNode.HitFlags & CollNode.SOLID) != 0)
                {
                    collTestTimer = 0.0f;
                    Vector2 down_diff = collShared.generalCollHit.pos - back_ray_end;

                    // Same snap as for ground, on the X axis, leaving the soldier one unit off the
                    // wall.
                    Pos = pos + down_diff - Vector2.UnitX;

                    // if running, stop us
                    if (vel.X > 0 && facingDirX > 0)
                    {
                        vel.X = 0;
                    } else if (vel.X < 0 && facingDirX < 0)
                    {
                        vel.X = 0;
                    }
                }
            }
        }

        // Whether we are moving up or down, we need to be under our feet
        Vector2 up_ray_end = Pos + forwardTestLen * facing * UniformScale * Vector2.UnitX;

        // Test for side of ground
        collShared.generalCollHit.Reset();
        // The forward ray detects walls ahead, whether the soldier is rising, falling or walking.
        debugDraw.DrawLine(up_ray_start, up_ray_end, Vector3.UnitZ);
        if (level.LineCollFull(this, Enemy.envSideCollFlags, up_ray_start, up_ray_end, collShared.generalCollHit))
        {
            //hit something static
            if (!collShared.generalCollHit.startInside && collShared.generalCollHit.collNode != null && (collShared.generalCollHit.collNode.HitFlags & CollNode.SOLID) != 0)
            {
                collTestTimer = 0.0f;
                Vector2 down_diff = collShared.generalCollHit.pos - up_ray_end;

                // Snaps back off the wall, then stops only movement that is heading into it.
                Pos = pos + down_diff - Vector2.UnitX;

                //if running, stop us
                if (vel.X > 0 && facingDirX > 0)
                {
                    // A running soldier that hits a wall turns around and stands; without sight it
                    // also goes inactive, so CheckAttack will not send it running again until it
                    // regains sight.
                    vel.X = 0;
                    if (state == STATES.RUN)
                    {
                        // Lost him
                        if (!hasSight)
                            active = false;

                        FacingDirX = -FacingDirX;
                        CurrentState = STATES.STAND;
                    }
                }
                else if (vel.X < 0 && facingDirX < 0)
                {
                    vel.X = 0;
                    if (state == STATES.RUN)
                    {
                        // Lost him
                        if(!hasSight)
                        active = false;

                        FacingDirX = -FacingDirX;
                        CurrentState = STATES.STAND;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Runs in STAND and RUN. Every checkAttackTimer period it updates sight and facing, then
    /// starts a swipe or a shot. Between periods it only decides whether to start running. State
    /// changes go through CurrentState, which restarts the chosen animation.
    /// </summary>
    private void CheckAttack(FrameTime frameTime)
    {
            checkAttackTimer -= frameTime.GetStep();

            HeroObj player = GetHero();
            // With the hero dead nothing changes, and lostSightTimer stops advancing.
            if (player.IsDead()) return;
            if (checkAttackTimer <= 0f)
            {
                // Reloaded from playSpeed, not from attackDelayMS: playSpeed 1.6 gives the next
                // check in 160 units.
                checkAttackTimer = playSpeed * SoldierBase.checkAttackTime;
                if (!(player.IsDead()))
                {
                    // A running attackAwareTimer counts as sight even without a clear line to the
                    // hero.
                    if (attackAwareTimer.GreaterThanZero() || LineOfSight(player.Pos))
                    {
                        if (!hasSight)
                        {
                            // The sight sound plays only when sight returns after being lost for
                            // more than lostSightTime.
                            if (lostSightTimer > lostSightTime)
                                playSightSound();
                        }
                        hasSight = true;
                        active = true;
                    }
                    else if (hasSight)
                    {
                        hasSight = false;
                        lostSightTimer = 0;
                    }

                    // Absolute distances, so the range tests below ignore which side the hero is
                    // on.
                    float deltaX = System.Math.Abs(player.Pos.X - Pos.X);
                    float deltaY = System.Math.Abs(player.Pos.Y - Pos.Y);

                    // Ok so he turns around if too close
                    if (player.Pos.X < pos.X - turnAroundRangeX && facingDirX > 0)
                    {
                        FacingDirX = -1;
                    }
                    else if (player.Pos.X > pos.X + turnAroundRangeX && facingDirX < 0)
                    {
                        FacingDirX = 1;
                    }

                    // Melee attack if close
                    if (canMelee && deltaX < (swipeOfsX + .5f * swipeWidth) - 2 && deltaY < swipeHeight)
                    {
                        CurrentState = STATES.MELEE;
                        return;
                    }

                    // Shoot the player!
                    if (state == STATES.RUN || state == STATES.STAND)
                    {
                        // Maybe do gun here
                        if (deltaX > SoldierBase.swipeTestDistanceX && shotTimer.isReady())
                        {
                            if (player == null)
                                return;

                            Vector2 dirToHero = player.Pos - Pos;

                            if (!hasSight)
                                return;
                            
                            shotTimer.reset();

                            CurrentState = SoldierBase.STATES.SHOOT;
                            return;
                        }
                    }
                }
            }
            else // Standup and attack
            {
                // Runs on every frame without a check: a soldier that is active but has no sight,
                // or sees the hero beyond maxDistToPlayer, starts running, unless it stands on a
                // DinoBase.
                if (state != STATES.RUN)
                {
                    if ((!hasSight && active) || (hasSight && (Pos - player.Pos).Length() > maxDistToPlayer))
                    {
                        // Run toward player
                        if (groundInfo.groundObj == null || !(groundInfo.groundObj is DinoBase))
                        {
                            CurrentState = STATES.RUN;
                        }
                    }
                }
            }

            // Counts time without sight, so the sight sound test above can tell a short loss from
            // a long one.
            if (!hasSight)
                lostSightTimer += frameTime.GetStep();
        
    }

    public override void Update(FrameTime frameTime, int newThreadIndex)
    {
        // An exploding soldier requests blood splats before the base update runs.
        if(state == STATES.EXPLODE_DEAD)
        {
            BloodSplatRequestPool();
            makeBlood = true;
        }

        base.Update(frameTime, newThreadIndex);

        float dt = frameTime.GetStep();

        shotTimer.update(frameTime.GetStep() * playSpeed);
        // Gravity
        if (state != STATES.DIE && state != STATES.EXPLODE_DEAD)
        {
            if (state == STATES.JUMP_UP_PAD && !IsDead())
                vel += frameTime.GetStep() * jumpPadGravityVec;
            else if (!IsDead() || CurrentState == STATES.JUMP_UP_PAD ||
                                (state == STATES.FALLING || state == STATES.DIE_FALLING))
                vel += frameTime.GetStep() * gravityVec;

            // vel.Y is clamped from below at maxFallSpeedY, limiting how fast the body can move
            // downward.
            if (vel.Y < maxFallSpeedY)
                vel.Y = maxFallSpeedY;

            // oldPos is saved before the move, so CollTest rays sweep the whole step just taken.
            oldPos = Pos;

            Pos = pos + vel * frameTime.GetStep();

            collTestTimer -= dt;
            if (collTestTimer < 0.0f)
            {
                // In falling and jump-pad states the timer is not reloaded, so collision is tested
                // every frame while airborne.
                if (state != STATES.FALLING && state != STATES.DIE_FALLING && state != STATES.JUMP_UP_PAD)
                    collTestTimer = SoldierBase.collTestTime;

                CollTest();
            }
        }

        stateTime += dt;
        groundInfo.GroundTimer += dt;

        switch (state)
        {
            case STATES.INIT:
                collTestTimer = 0.0f;
                // INIT exists only to enter STAND on the first update.
                CurrentState = STATES.STAND;
                CurrentState = Enemy.STATES.STAND;
                break;
            case STATES.STAND:
                vel.X = 0f;
                // During movies the soldier stands idle; the return also skips sliding ground and
                // GatherCollExtents for this frame.
                if (MidGame.MoviePlaying || MidGame.NonHeroMoviePlaying)
                    return;
                CheckAttack(frameTime);
                break;
            case STATES.FALL_RECOVER:
                {
                    vel.X = 0f;
                    if (AnimDone())
                    {
                        CurrentState = STATES.STAND;
                    }
                }

                break;
            case STATES.RUN:

                CalcWalkSpeedX();

                // Ok, no walk if knockback
                if (knockbackTracker.isReady())
                {
                    CurrentState = STATES.KNOCK_BACK;
                    break;
                }

                // Footstep sound at run frame 1.
                if (JustPastFrame(1))
                    playWalkSound();

                CheckAttack(frameTime);
                break;
            case STATES.JUMP_UP_PAD:

                // Horizontal speed is forced to the launch velocity until jumpPadLaunchTime runs
                // out or the soldier dies, then it falls.
                vel.X = jumpPadVel.X;

                // Time to end
                if (stateTime > SoldierBase.jumpPadLaunchTime)
                {
                    CurrentState = SoldierBase.STATES.FALLING;
                    break;
                }

                // Check for death
                if (IsDead())
                {
                    CurrentState = SoldierBase.STATES.FALLING;
                }

                break;
            case STATES.KNOCK_BACK:
                vel.X = 0f;
                if (AnimDone())
                {
                    CurrentState = SoldierBase.STATES.STAND;
                }
                break;

            case STATES.SHOOT:
                vel.X = 0f;
                // fireGun is a hook; the empty version here fires nothing.
                if (JustPastFrame(gunShootFrame))
                {
                    fireGun(newThreadIndex);
                }

                if (AnimDone())
                {
                    CurrentState = SoldierBase.STATES.STAND;
                    break;
                }
                break;
            case STATES.MELEE:
                vel.X = 0;

                if (JustPastFrame(SoldierBase.swipeFrame))
                {
                    // The damage box sits swipeOfsX in front of the soldier and swipeOfsY up:
                    // facing right from pos (0,0) it centres at (25, 50).
                    Vector2 attackPos = new Vector2(facingDirX*swipeOfsX, swipeOfsY) + pos;
                    AttackDamageFull(attackPos, swipeWidth, swipeHeight, DamageAttackAmount(swipeDamage), CollNode.ALL_HERO, DamageInfo.Style.CONTACT, newThreadIndex);
                }

                if (AnimDone())
                {
                    CurrentState = SoldierBase.STATES.STAND;
                }


                break;
            case STATES.DIE:

                // The body stays opaque until the death animation ends, then fades as bodyTimer
                // runs, and becomes DEAD when the timer is ready.
                vel.X = 0f;
                if (AnimDone())
                {
                    bodyTimer.update(frameTime.GetStep());
                    Alpha = 1.0f - bodyTimer.percentDone();
                    if (bodyTimer.isReady())
                        CurrentState = SoldierBase.STATES.DEAD;
                }
                break;
            case SoldierBase.STATES.EXPLODE_DEAD:


                playDeathSound();

                // DEAD calls Die right away; the velocity is then reshaped for the gore launch.
                CurrentState = SoldierBase.STATES.DEAD;

                if( vel == Vector2.Zero )
                    vel = Vector2.UnitY;	// vel is zero if we died before we even fell (explosive barrels)

                vel = new Vector2(vel.X * .5f, vel.Y * .5f + 1);
                GoreBodyExplode();
                break;
        }

        // Sliding ground adds its TravelSpeed along the direction of its angle on every frame the
        // soldier stands on it.
        if(groundInfo.groundObj != null && groundInfo.groundObj is SlidingGround)
        {
            SlidingGround sg = (SlidingGround)(groundInfo.groundObj);
            Vector2 upDir = MathHelp.AngToVector(groundInfo.groundObj.Angle);
            vel += sg.TravelSpeed*upDir;
        }

        GatherCollExtents(newThreadIndex);
    }

    public override void PostUpdate(FrameTime frameTime)
    {
        base.PostUpdate(frameTime);
        if (useAttachInfo && attachInfo != null)
        {
            // Update attachment
            Vector2 moveVec = attachInfo.Update(frameTime);
            // Applies the attached object's motion after all updates, only while attachInfo says
            // to follow it.
            if (attachInfo.UseAttachPos())
                Pos = Pos + moveVec;
        }
    }

    /// <summary>
    /// Hook called from the SHOOT state.
    /// </summary>
    public virtual void fireGun(int newThreadIndex)
    {
        // Bang bang bang!
    }

    protected void GoreBodyExplode()
    {
        BloodHit.LaunchGroupSpread(2, MidGameAccess, FxSparkLists.thisObj, Pos, 0.3f, Vector2.UnitY, Vector2.One, 0);
        BloodSpew.LaunchGroupSpread(6, MidGameAccess, FxSparkLists.thisObj, Pos, (float)Math.PI * 2, Vector2.UnitY, new Vector2(1.4f), 1.0f, 0);

        // Bone chunks are thrown only when gore chunks are allowed; blood is always launched.
        if (MidGame.allowGoreChunks)
        {
            BoneChunks.LaunchGroupSpread(2, this, MidGameAccess, FxSparkLists.thisObj, Pos, 3f, vel + Vector2.UnitY, new Vector2(0.6f, 0.6f), 1.0f, 0.5f, 2, 0.5f, Color.White);
            BoneChunks.LaunchGroupSpread(2, this, MidGameAccess, FxSparkLists.thisObj, Pos, 3f, vel + Vector2.UnitY, new Vector2(0.6f, 0.6f), 1.0f, 0.5f, 4, 0.4f, Color.White);
        }
    }

    public override void AddVelocity(Vector2 newVelocity)
    {
        // DIE_FALLING
        if (CurrentState != STATES.DEAD_VISIBLE && CurrentState != STATES.EXPLODE_DEAD && newVelocity != Vector2.Zero)
        {
            // Only a grounded soldier is launched; it is set to fall (or die-fall if dead) and
            // loses its ground before the push is added.
            if (groundInfo.OnGround)
            {
                if (IsDead())
                {
                    CurrentState = STATES.DIE_FALLING;
                }
                else
                {
                    CurrentState = STATES.FALLING;
                }

                ClearGround();

                vel += newVelocity;
            }
            else
            {
                // In the air the push is dropped; a dead soldier that is still FALLING only
                // switches to DIE_FALLING.
                if (IsDead() && CurrentState == STATES.FALLING)
                {
                    CurrentState = STATES.DIE_FALLING;
                }
            }
        }
    }

    public virtual void ChainsawDie(int newThreadIndex)
    {
    }

    public override bool DamageHit(DamageInfo damage)
    {
        // Zero or negative damage is rejected and reported as not applied.
        if (damage.amount <= 0f)
            return false;

        Vector2 hitNormal = Vector2.UnitY;
        // The hit direction is measured from the struck collider when there is one, otherwise from
        // the soldier's centre.
        if (damage.hitColl != null)
            hitNormal = damage.hitPos - ((AnimNode)damage.hitColl).Pos;
        else
            hitNormal = damage.hitPos - Pos;

        hitNormal.Normalize();

        // An invincible soldier takes no damage and returns false.
        if (!invincible)
        {
            // notify base
            base.DamageHit(damage);

            // Decrement health
            if (MidGame.videoCaptureModeOn == true)
            {
                // Captures Video clips without shooting myself
            }
            else
                health -= DamageMod(damage.amount);

            // The dead flag makes the death effects and state change happen once.
            if (health <= 0 && !dead)
            {
                StandardDamageEffects(this, damage.hitPos, hitNormal);
                health = 0f; // Apocalypse death!

                // Damage from a DamageVolume adds an extra blood splat and sound.
                bool isDamageVolume = false;
                if (damage.damager is DamageVolume) isDamageVolume = true;
                if (isDamageVolume)
                {
                    //splat
                    DamageVolume bs = (DamageVolume)damage.damager;
                    BloodSpew.LaunchGroupSpread(4, MidGameAccess, FxSparkLists.thisObj, Pos, 0.5f, Vector2.UnitY, new Vector2(1.0f), 0.3f, 0);
                    BloodHit.LaunchGroupSpread(4, MidGameAccess, FxSparkLists.thisObj, Pos, 0.8f, Vector2.UnitY, Vector2.One, 0);

                    PlaySound("Splat");
                }

                // Damager is NOT always a DamageVolume, can also be BulletVolume’s damage object
                // This sucks since it's hard to determine distance.
                // There should be a way to pass damager upward into the hit system
                // so we know how far it was away from the Zombie.

                if (damage.style == DamageInfo.Style.EXPLOSION && Vector2.Distance(damage.hitPos, Pos) < gibExplodeDistance)
                {
                    CurrentState = STATES.EXPLODE_DEAD;
                }
                else if (damage.style == DamageInfo.Style.CHAINSAW)
                {
                    // ChainsawDie is a hook run before the body is gibbed.
                    ChainsawDie(updateThreadIndex);
                    CurrentState = Enemy.STATES.EXPLODE_DEAD;
                }
                else
                {
                    // Start death anim
                    if (groundInfo.OnGround)
                        CurrentState = STATES.DIE;
                    else
                        CurrentState = STATES.DIE_FALLING;
                }
            }
            else
            {
                // A surviving soldier targets whatever hit it and plays a layered hit reaction
                // over its current animation.
                SetObjToAttack(damage.damager);
                PlayLayeredAnim((int)(ANIMS.GETHIT_LAYER), AnimBlend.defaultBlendTime, playSpeed);
                BloodSplatRequestDrips();
            }

            // Player shoot give us a little push, perhaps
            if (damage.damager is ShotgunShot)
            {
                Vector2 velnorm = damage.damager.GetVelocity();
                if (velnorm != Vector2.Zero)
                {
                    velnorm.Normalize();
                    AddVelocity(0.7f * velnorm + new Vector2(0, 0.3f));
                }
            }

            return true;
        }

        // No different than player damageHit

        return false;
    }

    public override void playDeathSound()
    {
        base.playDeathSound();
        // Each sound hook calls the base version, then plays this enemy's own sound.
        PlaySound("BeheadedDeath");
    }

    public override void playWalkSound()
    {
        base.playWalkSound();
    }

    public override void playWoundSound()
    {
        base.playWoundSound();
        PlaySound("BeheadedWound");
    }

    public override void playFireSound()
    {
        base.playFireSound();
        PlaySound("BeheadedFire");
    }

    public override void playSightSound()
    {
        base.playSightSound();
        PlaySound("BeheadedSight");
    }

    public override void InstantDeath(GameObj damager, int newThreadIndex)
    {
        // Instant death is handled entirely by InstantDeathBase.
        InstantDeathBase(damager, newThreadIndex);
    }

    public override void QuickLoad(System.IO.BinaryReader sr)
    {
        base.QuickLoad(sr);

        // Read in the same place QuickSave writes it, right after the base data; the attack target
        // is restored only if the linked object still exists and is alive.
        SpecialAttackObjLink = AnimNode.ReadIntInternational(sr);
        if (specialAttackObj != null && !specialAttackObj.Deleted && !specialAttackObj.IsDead())
            ObjToAttack = specialAttackObj;
    }

    public override void QuickSave(System.IO.BinaryWriter fs)
    {
        base.QuickSave(fs);

        // Written as a text line after the base data; QuickLoad must read in the same order.
        AnimNode.AddTextLine(fs, specialAttackObjLink.ToString());
    }

}
