/*
 * Drives a small gun-armed biomech enemy that walks along ground, falls, lands, turns at walls and
 * fires lasers at the hero. Each frame, Update applies gravity and velocity, runs the throttled
 * CollTest ray casts to snap to ground or walls, then steps a state machine whose transitions all
 * go through the CurrentState setter, which picks the animation, blend time and velocity for the
 * new state. CheckAttack refreshes line of sight on a timer, turns toward the target and switches
 * to SHOOT or RUN; in SHOOT, AimGuns eases the arm joints toward the aim and shootState spawns a
 * pooled BiomechLaser at gunShootFrame. When attach mode is on, AttachInfo records the joint the
 * boss landed on and PostUpdate adds its offset so the boss moves with that object. DamageHit
 * lowers health, builds up knockback and moves the boss to DIE at zero health.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

public class BiomechBaseBoss : BossBase
{
    protected float playSpeedAdd = 0.2f;
    protected float playSpeedBase = 1f;
    /// <summary>
    /// Overwritten in PostLoad with playSpeedBase plus a random share of playSpeedAdd, so it ends
    /// up between 1.0 and 1.2; it scales the run animation, the shot reload rate and the
    /// attack-check interval.
    /// </summary>
    protected float playSpeed = 1.3f;
    protected float playSpeedDef = 1.3f;
    /// <summary>
    /// Animation frame at which shootState fires; at 0 the shot goes out as soon as the shoot
    /// animation starts.
    /// </summary>
    protected float gunShootFrame = 0f;
    protected float maxDistToPlayer = 500f;
    /// <summary>
    /// Length of the vertical ground ray before scaling, randomized per boss in PostLoad.
    /// </summary>
    protected float footDownTestLen = 0f;
    /// <summary>
    /// Collision flag set used for the ground and falling ray casts; SetForJumpthrough switches it
    /// and SpawnInGameplay puts it back to the default.
    /// </summary>
    private int envCollFlagsCurrent = envCollFlagsBioDefault;
    protected bool canMelee = false;
    /// <summary>
    /// Counts down in Update, and CollTest runs only once it drops below zero; a ground or wall hit
    /// sets it to 0 so the next frame tests again.
    /// </summary>
    private float collTestTimer = 0f;
    /// <summary>
    /// Counts down in CheckAttack; starting at 300 rather than a full interval makes the first
    /// sight and attack check come soon after spawning.
    /// </summary>
    private float checkAttackTimer = 300f;

	public int shotsToShoot = 1;
	public int shotsLeft = 0;

	/// <summary>
	/// Aim that the SHOOT state eases toward, reset to a horizontal unit vector in the facing
	/// direction each time SHOOT is entered.
	/// </summary>
	protected Vector2 lastShotVec = Vector2.Zero;
	/// <summary>
	/// Smoothed aim used both for the arm joint angles and as the direction passed to each fired
	/// laser.
	/// </summary>
	protected Vector2 lastShotVecLerp = Vector2.Zero;

    protected bool useAttachInfo = false;
    protected AttachInfo attachInfo = null;

    /// <summary>
    /// Cleared when the boss runs into a wall without sight of its target, which stops CheckAttack
    /// from sending it running again until sight is regained.
    /// </summary>
    private bool active = true;
	
    protected DelayTimer shotTimer;
    protected static float maxDistToPlayerBase = 450f;
    protected static int maxDistToPlayerVariant = 20;
    protected static float shotDelay = 1000f;
    /// <summary>
    /// Ground ray length used while attached to another object, longer than footDownTestLen so the
    /// ray still reaches a surface that moves under the boss.
    /// </summary>
    private static float footDownTestAttachedLen = 350f;
    public static float footDownTestLenBase = 225f;
    public static float forwardTestLen = 200f;
    private static float swipeTestDistanceX = 1f;
    private static float realFallTime = 0f;
    public static int footDownTestLenVar = 15;
    protected static int envCollFlagsBioDefault = 16448;
    protected static int envCollFlagsBioJumpthrough = 16576;
    private static float collTestTime = 50f;
    /// <summary>
    /// Base attack-check interval, multiplied by playSpeed when the timer is reset, so the interval
    /// runs from 1000 to 1200 step units.
    /// </summary>
    private static float checkAttackTime = 1000f;
    public static float biomechScale = 0.5f;
    private static int armJointClose = 23;
    private static int armJointFar = 71;
    protected static float shakeTime = 100f;

    public bool UseAttachInfo
    {
        get
        {
            return this.useAttachInfo;
        }
        set
        {
            this.useAttachInfo = value;
        }
    }

    public override Enemy.STATES CurrentState
    {
        get
        {
            return this.state;
        }
        set
        {
            // The blend time is picked from the state being left, so it must be read before
            // state is overwritten below.
            Enemy.STATES prevState = this.state;
            // Only STAND, SHOOT and RUN use this blend time, so a boss leaving FALLING blends into
            // those states over 50 instead of the default.
            float newBlendTime = AnimBlend.defaultBlendTime;

            switch (prevState)
            {
                case Enemy.STATES.FALLING:
                    newBlendTime = 50f;
                    break;
            }

            this.state = value;
            this.stateTime = 0f;

            switch (this.state)
            {
                case Enemy.STATES.STAND:
                    this.vel = Vector2.Zero;
                    this.PlayAnim((int)(BiomechBaseBoss.ANIMS.STAND), newBlendTime, this.playSpeedDef);
                    break;
                case Enemy.STATES.SHOOT:
                    this.vel = Vector2.Zero;
                    // The shoot animation runs at four times the default speed, 1.3 * 4 = 5.2.
                    this.PlayAnim((int)(BiomechBaseBoss.ANIMS.SHOOT), newBlendTime,this.playSpeedDef * 4f);
			        shotsLeft = shotsToShoot;
			        // Starting the aim exactly horizontal means AimGuns(true) in SHOOT eases the
			        // arm from its last aim toward the facing direction.
			        if (facingDirX > 0)
			        {
				        this.lastShotVec = Vector2.UnitX;
				        this.lastShotVecLerp = this.lastShotVec;
			        }
			        else
			        {
				        this.lastShotVec = -Vector2.UnitX;
				        this.lastShotVecLerp = this.lastShotVec;
			        }
                    break;
                case Enemy.STATES.FALLING:
                    this.PlayAnim((int)(BiomechBaseBoss.ANIMS.FALL), AnimBlend.defaultBlendTime,this.playSpeedDef);
                    break;
                case Enemy.STATES.FALL_RECOVER:
                    this.vel = Vector2.Zero;
                    this.PlayAnim((int)(BiomechBaseBoss.ANIMS.FALL_RECOVER), AnimBlend.defaultBlendTime, this.playSpeedDef);
                    break;
                case Enemy.STATES.RUN:
                    CalcWalkSpeed();
                    this.PlayAnim((int)(BiomechBaseBoss.ANIMS.RUN), newBlendTime, this.playSpeed);
                    break;
                case Enemy.STATES.JUMP_UP_PAD:
                    this.PlayAnim((int)(BiomechBaseBoss.ANIMS.FALL), AnimBlend.defaultBlendTime, this.playSpeedDef);
                    break;
                case Enemy.STATES.KNOCK_BACK:
                    // Resetting the tracker makes knockback build up again from zero damage before
                    // it can trigger a second time.
                    this.knockbackTracker.reset();

                    this.playWoundSound();

                    this.vel = Vector2.Zero;
                    // Half the default speed, so knockback plays at 0.65.
                    this.PlayAnim((int)(BiomechBaseBoss.ANIMS.KNOCKBACK), AnimBlend.defaultBlendTime, this.playSpeedDef * 0.5f);
                    break;
                case Enemy.STATES.DEAD_VISIBLE:
                    this.HitFlagsOverride = 128;
                    break;
                case Enemy.STATES.DIE:
                    this.PlayAnim((int)(BiomechBaseBoss.ANIMS.DIE), AnimBlend.defaultBlendTime, 0.75f);

                    this.playDeathSound();

                    this.health = 0.0f;
                    this.dead = true;

                    this.vel = Vector2.Zero;
                    this.bodyTimer.reset();

                    // A fading body turns collision off now and fades out in Update, while a
                    // lasting body stays solid but takes the 128 hit flag override.
                    if (this.fadesOnDeath == true)
                    {
                        this.CollOn = false;
                    }
                    else
                    {
                        this.HitFlagsOverride = 128;
                    }

                    break;
                case Enemy.STATES.DEAD:
                    // Die is called every time DEAD is set, which happens once, after the fade in
                    // the DIE case of Update finishes.
                    this.Die();
                    break;
            }
        }
    }

    //--------------------------------------------------------------

    public override void Initialize(Level newLevel, Vector2 startPos, string objName)
    {
        base.Initialize(newLevel, startPos, objName);

        this.drawNodeName = "";
        this.gameplayName = "monsters\\biomechsmall";

        this.healthMax = 25.0f;
    }

    //--------------------------------------------------------------

    public override void PostLoad()
    {
        base.PostLoad();

        this.UniformScale = BiomechBaseBoss.biomechScale;

        // Health is filled before any state change so DamageHit and the DIE checks see a live
        // boss.
        this.health = this.healthMax;

        this.playSpeed = this.playSpeedBase + (float)(this.level.Rand.NextDouble()) * this.playSpeedAdd;
        // INIT has no case in the setter, so this only resets stateTime; the INIT case in Update
        // moves the boss to STAND on its first frame.
        this.CurrentState = Enemy.STATES.INIT;
        this.ClearGround();
        this.CollOn = true;

        // CheckAttack and AimGuns need a target, and AimGuns fetches the hero again if this is
        // still null.
        this.objToAttack = this.GetHero();

        this.jumpSpeedX = 0.3f;
        this.jumpSpeedY = 0.5f;

        this.walkSpeed = 0.20f;
        this.walkSpeedBase = 0.22f;
        this.walkSpeedAdd = 0.01f;

        // Overwrites the 0.20 set above; with base 0.22 and add 0.01 the result lies between 0.22
        // and 0.23.
        this.walkSpeed = this.walkSpeedAdd * (float)(this.level.Rand.NextDouble()) + this.walkSpeedBase;

        // Reload delay of 1000, counted down in Update at playSpeed times real time, so at
        // playSpeed 1.2 a shot is ready after about 833 step units.
        this.shotTimer = new DelayTimer(shotDelay);

        // Rand.Next excludes its upper bound, so the result is 450 + [-20, 19], that is 430 to
        // 469.
        this.maxDistToPlayer = BiomechBaseBoss.maxDistToPlayerBase + LevelAccess.Rand.Next(-BiomechBaseBoss.maxDistToPlayerVariant, BiomechBaseBoss.maxDistToPlayerVariant);
        // 225 + Rand.Next(-15, 60) gives 210 to 284; at biomechScale 0.5 the ray then reaches 105
        // to 142 units below the boss.
        this.footDownTestLen = BiomechBaseBoss.footDownTestLenBase + LevelAccess.Rand.Next(-BiomechBaseBoss.footDownTestLenVar, BiomechBaseBoss.footDownTestLenVar * 4);

        this.fadesOnDeath = false;

        // With healthMax 25 the tracker is built with 12.5 and about 8.33.
        this.knockbackTracker = new DamageTimeTracker(this.healthMax * 0.5f, this.healthMax / 3.0f);

        this.oldPos = this.Pos;
        this.attachInfo = new AttachInfo();
        // Fills the shared laser pool that fireGun takes shots from; LevelDestroy releases it with
        // LevelDestroyStatic.
        BiomechLaser.SpawnObjList(this, this.layer);
    }
    public override void LevelDestroy()
    {
        if (this.attachInfo != null)
        {
            this.attachInfo = null;
        }
        BiomechLaser.LevelDestroyStatic();

        base.LevelDestroy();
    }

    //--------------------------------------------------------------
    public virtual void SpawnInGameplay(ManyList newManyList, Vector2 newPos,Vector2 startVel,int newThreadIndex,bool newUseAttachInfo)
    {
        this.manyList = newManyList;
        this.Reset();

        // Clears the 128 override that DIE or DEAD_VISIBLE left, so the reused boss can be hit
        // again.
        this.HitFlagsOverride = 0;
        this.Alpha = 1.0f;

        this.CurrentState = Enemy.STATES.STAND;
        this.Pos = newPos;
        this.oldPos = this.Pos;
        this.vel = Vector2.Zero;

        this.health = this.healthMax;
        this.dead = false;
        this.Angle = 0.0f;

        this.CollOn = true;

        // Rebuilds the skeleton on the given thread so joints such as the arm joints used by
        // AimGuns match the new position.
        this.RefreshSkel(newThreadIndex);

        this.envCollFlagsCurrent = BiomechBaseBoss.envCollFlagsBioDefault;

        this.objToAttack = this.GetHero();

        this.useAttachInfo = newUseAttachInfo;
    }
    /// <summary>
    /// Switches the ground and falling rays to the jumpthrough flag set until the next
    /// SpawnInGameplay.
    /// </summary>
    public void SetForJumpthrough()
    {
        this.envCollFlagsCurrent = BiomechBaseBoss.envCollFlagsBioJumpthrough;
    }

    //--------------------------------------------------------------

    public override void PlaySpawnEffect()
    {
        // Eight sparks in a full circle plus one flash at the spawn point.
        ElectricSpawnSparks.LaunchGroupSpread(8, this.MidGameAccess, FxSparkLists.thisObj,
                                     this.Pos, 400.0f, 2.0f * (float)Math.PI,
                                     Vector2.UnitY, new Vector2(3, 3), Color.White);

        FlashObj.LaunchGroupSpread(1, this.MidGameAccess, FxSparkLists.thisObj, this.Pos, 8f, 12f, 400.0f, Color.White);

        this.PlaySound("SpawnEffect");
    }

    //-------------------------------------------------------------

    public override void NewGround(GameObj newGroundObj, Vector2 newGroundPos,Vector2 newGroundNormal,bool newOnGround,int newHitFlags)
    {
        base.NewGround(newGroundObj, newGroundPos, newGroundNormal, newOnGround, newHitFlags);

        // Leaving the ground clears the attach joint (id -1), so PostUpdate stops adding the
        // carrier's motion.
        if (this.useAttachInfo == true)
        {
            if (this.groundInfo.OnGround == false)
            {
                this.attachInfo.NewAttachJointId(-1, null, this.Pos);
            }
        }
    }
    /// <summary>
    /// Records which joint of the hit object the boss landed on, so AttachInfo can follow that
    /// joint; it does nothing when attach mode is off or the hit has no node or object.
    /// </summary>
    public void SetAttachInfo(CollHit collHit)
    {
        if (this.useAttachInfo == true)
        {
            if (collHit != null)
            {
                if ((collHit.collNode != null) && (collHit.gameObj != null))
                {
                    this.attachInfo.NewAttachJointId(collHit.collNode.BindJointId, (GameObj)collHit.gameObj, this.Pos);
                }
            }
        }
    }

    //--------------------------------------------------------------

    protected void CollTest()
    {
        // Per-thread scratch data, so CollTest must run on the thread that updateThreadIndex
        // names.
        CollSharedInfo csi = CollSharedInfo.collShared[this.updateThreadIndex];

        Vector2 startPos = this.oldPos;

        // Negative Y is downward here (Update clamps falling speed from below), so footDir is -1
        // when sinking or still and +1 when rising.
        int footDir = (this.vel.Y > 0) ? 1 : -1;

        Vector2 endPos = this.Pos;

        float attachOffset = 0;
        
        if (footDir < 0)
        {
            if (this.attachInfo.UseAttachPos() == true)
            {
                // While attached, the ray reaches the longer attached length; this offset is
                // subtracted on landing so the boss still sits footDownTestLen above the surface,
                // not the longer length.
                attachOffset = this.UniformScale * (BiomechBaseBoss.footDownTestAttachedLen - this.footDownTestLen);

                endPos = this.Pos - BiomechBaseBoss.footDownTestAttachedLen * this.UniformScale * Vector2.UnitY;
            }
            else
            {
                endPos = this.Pos + footDir * this.footDownTestLen * this.UniformScale * Vector2.UnitY;
            }
        }
        else
        {
            endPos = this.Pos + footDir * this.footDownTestLen * this.UniformScale * Vector2.UnitY;
        }

        csi.generalCollHit.Reset();

        this.debugDraw.DrawLine(startPos, endPos, Vector3.UnitZ);
        if (level.LineCollFull(this, this.envCollFlagsCurrent, startPos, endPos, csi.generalCollHit) == true)
        {
            if (this.checkForJumpPad(csi) == true)
            {
                return;
            }

            if (csi.generalCollHit.collNode != null)
            {
                // Solid surfaces always stop the ray; one-sided surfaces stop it only when the ray
                // starts outside them and the boss is not moving up, so it can jump through from
                // below.
                if (((csi.generalCollHit.collNode.HitFlags & CollNode.SOLID) != 0) ||
                    ((csi.generalCollHit.collNode.HitFlags & CollNode.ONE_SIDED_PASSTHROUGH) != 0 &&
                    csi.generalCollHit.startInside == false &&
                    this.vel.Y <= 0.0f))
                {
                    this.collTestTimer = 0.0f;
                    Vector2 trueDiff = csi.generalCollHit.pos - endPos;

                    if (footDir < 0)
                    {
                        trueDiff.Y = trueDiff.Y - attachOffset;
                    }
                    // Moving by trueDiff puts the ray's end on the hit point. Example, unattached
                    // with L = 225 and scale 0.5: endPos.Y = Pos.Y - 112.5, so the new Pos.Y =
                    // hit.Y + 112.5 - 1; the attached path gives the same result through
                    // attachOffset.
                    this.Pos = this.pos + trueDiff - Vector2.UnitY;
                    this.vel.Y = 0.0f;
                    
                    if (csi.generalCollHit.startInside == true)
                    {
                        // A ray that starts inside geometry gives no usable contact, so the boss
                        // goes back to last frame's position.
                        this.Pos = this.oldPos;
                    }

                    if (this.groundInfo.OnGround == false)
                    {
                        // Only a downward ray counts as landing; a rising boss that hits a ceiling
                        // just loses its vertical velocity.
                        if (footDir < 0)
                        {
                            if (this.IsDead() == true)
                            {
                            }
                            else
                            {
                                this.CurrentState = Enemy.STATES.FALL_RECOVER;

                                // The heavy landing shake plays only when GroundTimer has passed
                                // shakeTime (100).
                                if (this.groundInfo.GroundTimer > BiomechBaseBoss.shakeTime)
                                {
                                    this.MidGameAccess.CamShakeAndControllerVibration(this.LevelAccess.Rand, 7.0f, 10.0f, 500.0f, 10.0f, 10.0f, 600.0f);
                                }
                            }

                            this.NewGround(csi.generalCollHit.HitObj, csi.generalCollHit.pos,
                            csi.generalCollHit.normal,
                            true, csi.generalCollHit.collNode.HitFlags);

                            this.SetAttachInfo(csi.generalCollHit);
                        }
                    }
                }
            }
            
        }
        else
        {
            // realFallTime is 0, so any positive GroundTimer while on the ground counts as walking
            // off an edge once the ray finds nothing.
            if ((this.groundInfo.GroundTimer > BiomechBaseBoss.realFallTime) &&

                (this.groundInfo.OnGround == true))
            {
                this.ClearGround();
                if (this.IsDead() == false)
                {
                    if (this.state != Enemy.STATES.FALLING)
                    {
                        this.CurrentState = Enemy.STATES.FALLING;
                    }
                }
            }
        }

        startPos = this.oldPos;

        // With no horizontal velocity the facing direction decides which way the side rays point.
        int moveDir = (this.vel.X > 0) ? 1 : -1;
        if (this.vel.X == 0)
        {
            moveDir = this.facingDirX;
        }

        if (this.state == Enemy.STATES.FALLING)
        {
            // While falling, this ray runs from oldPos against moveDir, and a solid hit moves the
            // boss out of the wall on that side.
            endPos = startPos - BiomechBaseBoss.forwardTestLen * moveDir * this.UniformScale * Vector2.UnitX;

            csi.generalCollHit.Reset();

            this.debugDraw.DrawLine(startPos, endPos, Vector3.UnitZ);
            if (level.LineCollFull(this, this.envCollFlagsCurrent, startPos, endPos, csi.generalCollHit) == true)
            {
                if ((csi.generalCollHit.startInside == false) &&
                    (csi.generalCollHit.collNode != null) &&
                    ((csi.generalCollHit.collNode.HitFlags & CollNode.SOLID) != 0))
                {
                    this.collTestTimer = 0.0f;
                    Vector2 trueDiff = csi.generalCollHit.pos - endPos;

                    this.Pos = this.pos + trueDiff - Vector2.UnitX;

                    if (((this.vel.X > 0) && (this.facingDirX > 0)) ||
                        ((this.vel.X < 0) && (this.facingDirX < 0)))
                    {
                        this.vel.X = 0;

                        if (this.state == Enemy.STATES.RUN)
                        {
                            this.CalcWalkSpeed();
                        }
                    }

                }
            }
        }

        // This ray starts at oldPos but is measured from the new Pos, and it uses the side
        // collision flags rather than envCollFlagsCurrent.
        endPos = this.Pos + BiomechBaseBoss.forwardTestLen * moveDir * this.UniformScale * Vector2.UnitX;

        csi.generalCollHit.Reset();

        this.debugDraw.DrawLine(startPos, endPos, Vector3.UnitZ);
        if (level.LineCollFull(this, Enemy.envSideCollFlags, startPos, endPos, csi.generalCollHit) == true)
        {
            if ((csi.generalCollHit.startInside == false) &&
                (csi.generalCollHit.collNode != null) &&
                ((csi.generalCollHit.collNode.HitFlags & CollNode.SOLID) != 0))
            {
                this.collTestTimer = 0.0f;
                Vector2 trueDiff = csi.generalCollHit.pos - endPos;

                this.Pos = this.pos + trueDiff - Vector2.UnitX;

                if (((this.vel.X > 0) && (this.facingDirX > 0)) ||
                    ((this.vel.X < 0) && (this.facingDirX < 0)))
                {
                    this.vel.X = 0;

                    // A running boss that meets a wall turns around and stands; without sight it
                    // also goes inactive, so CheckAttack will not make it run into the wall again.
                    if (this.state == Enemy.STATES.RUN)
                    {
                        if (this.hasSight == false)
                        {
                            this.active = false;
                        }
                        this.FacingDirX = -this.FacingDirX;
                        this.CurrentState = Enemy.STATES.STAND;

                    }
                }

            }
        }
    }


    //--------------------------------------------------------------

    private void CheckAttack(FrameTime frameTime)
    {
        this.checkAttackTimer -= frameTime.GetStep();

        if (this.objToAttack == null)
        {
            return;
        }

        if (this.objToAttack.IsDead() == true)
        {
            return;
        }

        if (this.checkAttackTimer <= 0)
        {
            // Reset before the checks so the next check comes one scaled interval later, whether
            // or not a shot is taken.
            this.checkAttackTimer = this.playSpeed * BiomechBaseBoss.checkAttackTime;

            if (this.objToAttack.IsDead() == false)
            {
                // While attackAwareTimer is above zero the boss counts as having sight even with
                // no line of sight.
                if ((this.attackAwareTimer.GreaterThanZero() == false) &&
                    (this.LineOfSight(objToAttack.Pos) == false))
                {
                    this.hasSight = false;
                }
                else
                {
                    if (this.hasSight == false)
                    {
                        // The sight sound plays only when sight is gained, not on every check that
                        // keeps it.
                        this.playSightSound();
                    }

                    this.hasSight = true;
                    this.active = true;
                }

                float distX = Math.Abs(this.objToAttack.Pos.X - this.Pos.X);
                float distY = Math.Abs(this.objToAttack.Pos.Y - this.Pos.Y);


                if ((this.objToAttack.Pos.X < this.pos.X) && (this.facingDirX > 0))
                {
                    this.FacingDirX = -1;
                }
                else if ((this.objToAttack.Pos.X > this.pos.X) && (this.facingDirX < 0))
                {
                    this.FacingDirX = 1;
                }

                if ((this.state == Enemy.STATES.RUN) || (this.state == Enemy.STATES.STAND))
                {
                    // A shot needs more than 1 unit of horizontal distance, a ready shotTimer and
                    // sight; entering SHOOT resets the timer so the next shot waits a full delay.
                    if ((distX > BiomechBaseBoss.swipeTestDistanceX) && this.shotTimer.isReady() == true)
                    {
                        if (this.objToAttack == null)
                        {
                            return;
                        }

                        Vector2 distV = this.objToAttack.Pos - this.Pos;

                        if (this.hasSight == false)
                        {
                            return;
                        }
                        else
                        {
                            this.shotTimer.reset();
                            this.CurrentState = Enemy.STATES.SHOOT;
                        }
                    }
                }
            }
        }
        else
        {
            // objToAttack is known to be non-null here because of the checks at the top of the
            // method.
            if (this.state != Enemy.STATES.RUN)
            {                         
                // Starts running when the boss has lost sight but is still active, or has sight
                // but is farther than maxDistToPlayer (430 to 469) from the target.
                if ((this.hasSight == false && this.active == true)||
				(this.hasSight == true && ((this.Pos - this.objToAttack.Pos).Length() > this.maxDistToPlayer)))
                {
		            // A boss standing on a DinoBase never starts running from here.
		            if(this.groundInfo.groundObj == null || !(this.groundInfo.groundObj is DinoBase))
		            {
                    this.CurrentState = Enemy.STATES.RUN;
		            }
                }
            }
        }

        if (this.state == Enemy.STATES.RUN)
        {
            CalcWalkSpeed();
        }
    }

    //--------------------------------------------------------------

    public override void Update(FrameTime frameTime, int newThreadIndex)
    {
        base.Update(frameTime, newThreadIndex);

        float elapsedTime = frameTime.GetStep();

        // collTestTimer can go below zero between tests; the test at the bottom of this section
        // only checks for a negative value.
        this.collTestTimer -= elapsedTime;

        // Scaling by playSpeed makes faster bosses reload sooner.
        this.shotTimer.update(frameTime.GetStep() * this.playSpeed);

        if (this.state == Enemy.STATES.JUMP_UP_PAD)
        {
            this.vel += frameTime.GetStep() * this.jumpPadGravityVec;
        }
        else
        {
            this.vel += frameTime.GetStep() * this.gravityVec;
        }

        // Velocity is clamped from below, so maxFallSpeedY caps downward speed.
        if (this.vel.Y < Enemy.maxFallSpeedY)
        {
            this.vel.Y = Enemy.maxFallSpeedY;
        }

        // oldPos must be saved before moving because the CollTest rays start from it.
        this.oldPos = this.Pos;
        this.Pos = this.pos + this.vel * frameTime.GetStep();

        if (this.collTestTimer < 0)
        {
            // FALLING and JUMP_UP_PAD keep the timer negative, so CollTest runs every frame in the
            // air and every 50 step units otherwise.
            if (this.state != Enemy.STATES.FALLING)
            {
                // Give it a little extra time on the ground, so fall animations will have
                // a chance to play, and so the pair of feet going right off an edge will
                // have a chance to be checked.
                if (this.state != Enemy.STATES.JUMP_UP_PAD)
                {
                    this.collTestTimer = BiomechBaseBoss.collTestTime;
                }
            }

            this.CollTest();
        }

        this.stateTime += elapsedTime;

        this.groundInfo.GroundTimer += elapsedTime;


        switch (this.state)
        {
            case Enemy.STATES.INIT:
                this.CurrentState = Enemy.STATES.STAND;
                break;
            case Enemy.STATES.STAND:

                // Returning here also skips GatherCollExtents for this frame.
                if (MidGame.MoviePlaying == true ||
                    MidGame.NonHeroMoviePlaying == true)
                {
                    return;
                }

                this.AimGuns(false);
                this.CheckAttack(frameTime);
                break;
            case Enemy.STATES.FALL_RECOVER:
                if (this.AnimDone() == true)
                {
                    this.CurrentState = Enemy.STATES.STAND;
                }
                break;
            case Enemy.STATES.RUN:
                this.AimGuns(false);

				// Run speed is fixed at 0.3 in the facing direction, set every frame while
				// running.
				this.vel.X = .3f * this.facingDirX;

                // Frames 15 and 29 of the run animation are the footfalls, each giving a light
                // shake and a walk sound.
                if (this.JustPastFrame(15) || this.JustPastFrame(29))
                {
                    this.MidGameAccess.CamShakeAndControllerVibration(this.LevelAccess.Rand, 1.0f, 4.0f, 400.0f, 10.0f, 10.0f, 1000.0f);

                    this.playWalkSound();
                }

                this.CheckAttack(frameTime);
                break;
            case Enemy.STATES.KNOCK_BACK:
                if (this.AnimDone() == true)
                {
                    this.CurrentState = Enemy.STATES.STAND;
                }
                break;
            case Enemy.STATES.JUMP_UP_PAD:
                this.vel.X = this.jumpPadVel.X;

                // After the launch time the boss falls, and CollTest goes back to looking for
                // ground below.
                if (this.stateTime > Enemy.jumpPadLaunchTime)
                {
                    this.CurrentState = Enemy.STATES.FALLING;
                }
                break;
            case Enemy.STATES.SHOOT:
                this.AimGuns(true);
                this.shootState(newThreadIndex);
                break;
            case Enemy.STATES.DIE:
                if (this.JustPastFrame(20))
                {
                    this.MidGameAccess.CamShakeAndControllerVibration(this.LevelAccess.Rand, 4.0f, 8.0f, 800.0f, 10.0f, 10.0f, 1000.0f);
                }

                if (this.AnimDone() == true)
                {
                    if (this.fadesOnDeath == true)
                    {
                        this.bodyTimer.update(frameTime.GetStep());
                        // Alpha goes from 1 to 0 as bodyTimer, reset when DIE was entered, runs
                        // out.
                        this.Alpha = 1.0f - this.bodyTimer.percentDone();

                        if (this.bodyTimer.isReady() == true)
                        {
                            this.CurrentState = Enemy.STATES.DEAD;
                        }
                    }
                    else
                    {
                        this.CurrentState = Enemy.STATES.DEAD_VISIBLE;
                    }
                }
                break;
            case Enemy.STATES.INTRO:
                break;
            case Enemy.STATES.TRIGGER_WAIT:
                break;
            case Enemy.STATES.STAND_NEW:
                break;
        }

        this.GatherCollExtents(newThreadIndex);
    }

    /// <summary>
    /// Fires a laser from the shoot joint along the aim, called at gunShootFrame of the shoot
    /// animation.
    /// </summary>
    public virtual void fireGun(int newThreadIndex)
    { 
        ManyList shots = BiomechLaser.ObjListAccess;
        // GetNew returns null when the pool has no shot to give, and then nothing is fired.
        BiomechLaser shot = (BiomechLaser)shots.GetNew();

        if (shot != null)
        {
            shot.Maker = this;
            shot.UpdateDead = false;
            // Shots start at the arm joint that AimGuns turns and travel along the smoothed aim.
            shot.Fire(shots, this.GetJoint(armJointClose).DrawPos, this.facingDirX, 1, this.lastShotVecLerp, newThreadIndex);
        }
    }

    public override void PostUpdate(FrameTime frameTime)
    {
        base.PostUpdate(frameTime);
        
        // Runs after Update, so the carrier's movement this frame is added on top of the boss's
        // own movement and collision.
        if (this.useAttachInfo == true)
        {
            if (this.attachInfo != null)
            {
                Vector2 posOffset = this.attachInfo.Update(frameTime);

                if (this.attachInfo.UseAttachPos() == true)
                {
                    this.Pos = this.Pos + posOffset;
                }
            }
        }
    }

    /// <summary>
    /// Blends lastShotVecLerp halfway toward the target each call and turns both arm joints to it,
    /// but only when the target lies on the side the boss faces. With useLastShot the target is
    /// lastShotVec instead of the hero. Example: lerp (1,0) and target (0,1) gives (0.5,0.5), a 45
    /// degree aim.
    /// </summary>
    protected void AimGuns(bool useLastShot)
    {
        if (this.objToAttack == null)
        {
            // Without a target it fetches the hero and leaves the arms as they are for this frame.
            this.objToAttack = this.GetHero();
            return;
        }

        Joint shootJoint = this.GetJoint(armJointClose);
        Joint jointClose = this.GetJoint(armJointFar);

        Vector2 diffVec = this.objToAttack.Pos - shootJoint.DrawPos;
        Vector2 desiredVec;

        if (useLastShot == true)
        {
            desiredVec = this.lastShotVec;
        }
        else
        {
            desiredVec = diffVec;
        }

        this.lastShotVecLerp = Vector2.Lerp(this.lastShotVecLerp, desiredVec, 0.5f);

        if ((diffVec.X > 0) && (this.facingDirX > 0))
        {
            shootJoint.drawInfo.angle = MathHelp.VectorToAng(this.lastShotVecLerp);
            this.ReprocessJoint(shootJoint, this.updateThreadIndex);

            jointClose.drawInfo.angle = shootJoint.drawInfo.angle;
            this.ReprocessJoint(jointClose, this.updateThreadIndex);
        }
        else if ((diffVec.X < 0) && (this.facingDirX < 0))
        {
            // Facing left mirrors the angle as PI minus the aim angle, so the left-facing skeleton
            // points the arm the same way in world space.
            shootJoint.drawInfo.angle = -MathHelp.VectorToAng(this.lastShotVecLerp) + (float)(Math.PI);
            this.ReprocessJoint(shootJoint, this.updateThreadIndex);

            jointClose.drawInfo.angle = shootJoint.drawInfo.angle;
            this.ReprocessJoint(jointClose, this.updateThreadIndex);
        }
    }
    
    /// <summary>
    /// JustPastFrame makes the laser fire once as the animation passes gunShootFrame, and the boss
    /// stands again when the animation ends.
    /// </summary>
    protected virtual void shootState(int newThreadIndex)
    {
        if (this.JustPastFrame(this.gunShootFrame) == true)
        {
            this.fireGun(newThreadIndex);
            this.playFireSound();

        }
        if (this.AnimDone() == true)
        {
            this.CurrentState = Enemy.STATES.STAND;
        }
    }

    public override bool DamageHit(DamageInfo damage)
    {
        // Zero or negative damage is ignored and reports no hit.
        if (damage.amount <= 0.0f)
        {
            return false;
        }

        // Direction from the hit collision shape, or from the boss's position, to the hit point;
        // it is used only for the death effects.
        Vector2 damageDir = Vector2.UnitY;

        if (damage.hitColl != null)
        {
            damageDir = damage.hitPos - damage.hitColl.Pos;
        }
        else
        {
            damageDir = damage.hitPos - this.Pos;
        }
        damageDir.Normalize();
        if (Enemy.invincible == false)
        {
            base.DamageHit(damage);

            // In video capture mode the hit still registers but health does not drop.
            if (MidGame.videoCaptureModeOn == true)
            {
            }
            else
                this.health -= Enemy.DamageMod(damage.amount);

            // dead is checked so a boss already dying does not go through DIE again; later hits
            // still return true.
            if (this.health <= 0 && this.dead == false)
            {
                Enemy.StandardDamageEffects(this, damage.hitPos, damageDir, 1.0f);

                this.health = 0.0f;
                this.CurrentState = Enemy.STATES.DIE;
                return true;
            }
            else
            {
                if (this.dead == true)
                {
                    return true;
                }

                // Getting hit switches the target to the damager and plays the hit reaction as a
                // layer over the current animation.
                this.SetObjToAttack(damage.damager);
                this.PlayLayeredAnim((int)(BiomechBaseBoss.ANIMS.GETHIT_LAYER),
                                     AnimBlend.defaultBlendTime, this.playSpeed);

                this.knockbackTracker.addDamage(damage.amount);

                // Knockback starts only when the tracker is ready, the boss is not already knocked
                // back and it is on the ground, so airborne hits build it up without interrupting
                // the fall.
                if (this.knockbackTracker.isReady() == true &&
                    this.state != Enemy.STATES.KNOCK_BACK &&
                    this.groundInfo.OnGround == true)
                {
                    this.CurrentState = Enemy.STATES.KNOCK_BACK;
                }

                return true;
            }
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Values 0 to 8 are the animation indices passed to PlayAnim and PlayLayeredAnim, so their
    /// order must match the animation list.
    /// </summary>
    protected enum ANIMS 
    { 
        STAND = 0, 
        RUN, 
        SHOOT,
        KNOCKBACK,
        FALL,
        FALL_RECOVER,
        GETHIT_LAYER, 
        DIE, 
        KISS, 
    };
}
