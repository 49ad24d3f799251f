/*
 * Drives a biomech enemy through a state machine whose CurrentState setter does each state's entry
 * work (animation, velocity, flags), while Update adds gravity and per-state behaviour every
 * frame. CollTest sends line probes down or up and sideways from the previous position, snapping
 * the robot onto ground, landing it, making it fall or turning it at walls. CheckAttack runs on
 * its own timer to track sight of the target, face it and choose between shooting and running.
 * When useAttachInfo is set, landing records the joint that was hit and PostUpdate moves the robot
 * by the offset AttachInfo returns. QuickSave and QuickLoad keep the jumpthrough flag and the
 * dead-collision flag.
 */
using System;
using System.IO;
using Microsoft.Xna.Framework;

public class BiomechBase : Enemy
{
	/// <summary>
	/// Update advances it by the frame step times playSpeed, so a robot with a faster play speed
	/// gets its next shot sooner; CheckAttack resets it only when it really enters SHOOT.
	/// </summary>
	protected DelayTimer shotTimer;
	[LevEditBool]
	public bool UseAttachInfo
	{
		get
		{
			return useAttachInfo;
		}
		set
		{
			useAttachInfo = value;
		}
	}

	public override STATES CurrentState
	{
		get
		{
			return state;
		}
		set
		{
			// The first switch looks at the state being left: leaving FALLING gives the new
			// animation a 50 blend, and leaving TRIGGER_WAIT turns drawing and collision back on.
			Enemy.STATES sTATES = state;
			float blendTime = AnimBlend.defaultBlendTime;
			switch (sTATES)
			{
			case STATES.FALLING:
				blendTime = 50f;
				break;
			case STATES.TRIGGER_WAIT:
				DrawOn = true;
				CollOn = true;
				break;
			}
			state = value;
			// Every state change restarts stateTime, so timed states such as JUMP_UP_PAD count
			// from entry, even when a state is set again.
			stateTime = 0f;
			switch (state)
			{
			// The robot stays hidden and without collision here until Update finds the linked
			// trigger volume active.
			case STATES.TRIGGER_WAIT:
				vel = Vector2.Zero;
				DrawOn = false;
				CollOn = false;
				PlayAnim(0, blendTime, playSpeedDef);
				break;
			case STATES.INIT:
				vel = new Vector2(0.01f, 0f);
				if (doIntro)
				{
					PlayAnim(1, blendTime, playSpeedDef * initPlaySpeed);
				}
				break;
			case STATES.STAND:
				vel = Vector2.Zero;
				PlayAnim(0, blendTime, playSpeedDef);
				break;
			// Until a fireGun override sets lastShotVec, the arms aim straight along the facing
			// direction, because AimGuns(useLastShot: true) follows lastShotVec in this state.
			case STATES.SHOOT:
				vel = Vector2.Zero;
				PlayAnim(2, blendTime, playSpeedDef * 4f);
				shotsLeft = shotsToShoot;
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
			case STATES.FALLING:
				PlayAnim(4, AnimBlend.defaultBlendTime, playSpeedDef);
				break;
			case STATES.FALL_RECOVER:
				vel = Vector2.Zero;
				PlayAnim(5, AnimBlend.defaultBlendTime, playSpeedDef);
				break;
			case STATES.RUN:
				CalcWalkSpeed();
				PlayAnim(1, blendTime, playSpeed);
				break;
			case STATES.JUMP_UP_PAD:
				PlayAnim(4, AnimBlend.defaultBlendTime, playSpeedDef);
				break;
			case STATES.KNOCK_BACK:
				knockbackTracker.reset();
				playWoundSound();
				vel = Vector2.Zero;
				PlayAnim(3, AnimBlend.defaultBlendTime, playSpeedDef * 0.5f);
				break;
			case STATES.DEAD_VISIBLE:
				HitFlagsOverride = 128;
				break;
			// Collision falls back to the default mask, and bodyTimer restarts so a fading death
			// counts from here.
			case STATES.DIE:
				if (useAttachInfo)
				{
					envCollFlagsCurrent = envCollFlagsBioDefault;
				}
				PlayAnim(7, AnimBlend.defaultBlendTime, 0.75f);
				playDeathSound();
				health = 0f;
				dead = true;
				vel = Vector2.Zero;
				bodyTimer.reset();
				HitFlagsOverride = 128;
				break;
			case STATES.DEAD:
				CollOn = false;
				Die();
				break;
			}
		}
	}

	[LevEditGameObjLink]
	public int TriggerLink
	{
		get
		{
			return triggerLink;
		}
		set
		{
			triggerLink = value;
		}
	}

	[LevEditBool]
	public bool HitsJumpthrough
	{
		get
		{
			return hitsJumpthrough;
		}
		set
		{
			hitsJumpthrough = value;
		}
	}

	protected float playSpeedAdd = 0.2f;
	protected float playSpeedBase = 1f;
	/// <summary>
	/// PostLoad sets playSpeed to playSpeedBase plus a random share of playSpeedAdd; playSpeedDef
	/// stays fixed for the animations that need no variation.
	/// </summary>
	protected float playSpeed = 1.3f;
	protected float playSpeedDef = 1.3f;
	protected float gunShootFrame;
	protected float maxDistToPlayer = 500f;
	protected bool doIntro;
	/// <summary>
	/// Length of the downward ground probe before UniformScale is applied; PostLoad randomises it a
	/// little for each robot.
	/// </summary>
	protected float footDownTestLen;
	private static float footDownTestAttachedLen = 800f;
	private int envCollFlagsCurrent = envCollFlagsBioDefault;
	protected bool canMelee;
	protected static float maxDistToPlayerBase = 450f;
	protected static int maxDistToPlayerVariant = 20;
	protected static float shotDelay = 1000f;
	/// <summary>
	/// CollTest runs only once this drops below zero; a hit resets it to 0, so the next frame tests
	/// again.
	/// </summary>
	private float collTestTimer;
	private static float collTestTime = 50f;
	/// <summary>
	/// Starts at 300 rather than a full interval, so the first attack check comes sooner than later
	/// ones.
	/// </summary>
	private float checkAttackTimer = 300f;
	private static float checkAttackTime = 1000f;
	public static float footDownTestLenBase = 580f;
	public static float forwardTestLen = 200f;
	private static float swipeTestDistanceX = 1f;
	/// <summary>
	/// At 0, any time on the ground counts, so a single frame with no ground under the probe starts
	/// a fall.
	/// </summary>
	private static float realFallTime = 0f;
	public static int footDownTestLenVar = 15;
	/// <summary>
	/// One of these two masks is copied into envCollFlagsCurrent, which the vertical probe and the
	/// FALLING side probe use; SetForJumpthrough switches to the second.
	/// </summary>
	protected static int envCollFlagsBioDefault = 16448;
	protected static int envCollFlagsBioJumpthrough = 16576;
	public static float biomechScale = 0.5f;
	/// <summary>
	/// Joint indices of the two gun arms that AimGuns rotates together.
	/// </summary>
	private static int armJointClose = 23;
	private static int armJointFar = 71;
	public int shotsToShoot = 1;
	public int shotsLeft;
	protected Vector2 lastShotVec = Vector2.Zero;
	protected Vector2 lastShotVecLerp = Vector2.Zero;
	protected bool useAttachInfo;
	protected AttachInfo attachInfo;
	protected float initPlaySpeed = 1f;
	private GameObj triggerVol;
	protected int triggerLink = -1;
	private bool hitsJumpthrough;
	/// <summary>
	/// Cleared when a running robot without sight hits a wall, so CheckAttack does not send it
	/// running again until sight comes back.
	/// </summary>
	private bool active = true;
	protected static float shakeTime = 100f;

	/// <summary>
	/// Values match the animation indices passed to PlayAnim and PlayLayeredAnim.
	/// </summary>
	protected enum ANIMS
	{
		STAND = 0,
		RUN = 1,
		SHOOT = 2,
		KNOCKBACK = 3,
		FALL = 4,
		FALL_RECOVER = 5,
		GETHIT_LAYER = 6,
		DIE = 7,
		KISS = 8
	}

	public override void Initialize(Level newLevel, Vector2 startPos, string objName)
	{
		base.Initialize(newLevel, startPos, objName);
		drawNodeName = "";
		gameplayName = "monsters\\biomechsmall";
		healthMax = 25f;
	}

	public override void PostLoad()
	{
		base.PostLoad();
		UniformScale = biomechScale;
		health = healthMax;
		// For example, NextDouble 0.5 gives 1 + 0.5 * 0.2 = 1.1.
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
		walkSpeed = walkSpeedAdd * (float)level.Rand.NextDouble() + walkSpeedBase;
		shotTimer = new DelayTimer(shotDelay);
		// 450 plus an offset of about ±20, so each robot keeps a slightly different distance from
		// its target.
		maxDistToPlayer = maxDistToPlayerBase + (float)LevelAccess.Rand.Next(-maxDistToPlayerVariant, maxDistToPlayerVariant);
		// 580 plus an offset from -15 to about 60; the range is uneven, so most robots probe
		// longer than the base.
		footDownTestLen = footDownTestLenBase + (float)LevelAccess.Rand.Next(-footDownTestLenVar, footDownTestLenVar * 4);
		fadesOnDeath = false;
		knockbackTracker = new DamageTimeTracker(healthMax / 2f, healthMax / 3f);
		oldPos = Pos;
		// With a linked trigger volume the robot waits hidden in TRIGGER_WAIT instead of starting
		// in INIT.
		triggerVol = ConnectObj(triggerLink);
		if (triggerVol != null)
		{
			CurrentState = STATES.TRIGGER_WAIT;
		}
		if (hitsJumpthrough)
		{
			SetForJumpthrough();
		}
		// With scale.X 0.5 this gives 200 * 0.5 = 100.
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
	/// Brings a pooled robot back to life at newPos: the robot is reset, its health and dead flags
	/// cleared, and it drops in FALLING, or stands still while a movie plays.
	/// </summary>
	public virtual void SpawnInGameplay(ManyList newManyList, Vector2 newPos, Vector2 startVel, int newThreadIndex, bool newUseAttachInfo, bool newDoIntro)
	{
		doIntro = newDoIntro;
		manyList = newManyList;
		Reset();
		HitFlagsOverride = 0;
		Alpha = 1f;
		if (!MidGame.MoviePlaying)
		{
			CurrentState = STATES.FALLING;
			ClearGround();
		}
		else
		{
			CurrentState = STATES.STAND;
		}
		Pos = newPos;
		oldPos = Pos;
		vel = Vector2.Zero;
		health = healthMax;
		dead = false;
		Angle = 0f;
		deadCollSet = false;
		CollOn = true;
		RefreshSkel(newThreadIndex);
		envCollFlagsCurrent = envCollFlagsBioDefault;
		objToAttack = GetHero();
		useAttachInfo = newUseAttachInfo;
	}

	public void SetForJumpthrough()
	{
		hitsJumpthrough = true;
		envCollFlagsCurrent = envCollFlagsBioJumpthrough;
	}

	public override void PlaySpawnEffect()
	{
		ElectricSpawnSparks.LaunchGroupSpread(8, MidGameAccess, FxSparkLists.thisObj, Pos, 400f, (float)Math.PI * 2f, Vector2.UnitY, new Vector2(3f, 3f), Color.White);
		FlashObj.LaunchGroupSpread(1, MidGameAccess, FxSparkLists.thisObj, Pos, 8f, 12f, 400f, Color.White);
		PlaySound("SpawnEffect");
	}

	/// <summary>
	/// Leaving the ground clears the attached joint, so PostUpdate stops carrying the robot.
	/// </summary>
	public override void NewGround(GameObj newGroundObj, Vector2 newGroundPos, Vector2 newGroundNormal, bool newOnGround, int newHitFlags)
	{
		base.NewGround(newGroundObj, newGroundPos, newGroundNormal, newOnGround, newHitFlags);
		if (useAttachInfo && !groundInfo.OnGround)
		{
			attachInfo.NewAttachJointId(-1, null, Pos);
		}
	}

	public void SetAttachInfo(CollHit collHit)
	{
		if (useAttachInfo && collHit != null && collHit.collNode != null && collHit.gameObj != null)
		{
			attachInfo.NewAttachJointId(collHit.collNode.BindJointId, collHit.gameObj, Pos);
		}
	}

	/// <summary>
	/// Every probe starts at oldPos, so Update must move Pos before this runs.
	/// </summary>
	protected void CollTest()
	{
		CollSharedInfo collSharedInfo = CollSharedInfo.collShared[updateThreadIndex];
		Vector2 currentPos = oldPos;
		// Zero vertical speed counts as downward, so a standing robot keeps probing for ground
		// below.
		int dirMult = ((vel.Y > 0f) ? 1 : (-1));
		Vector2 desiredPos = Pos;
		float attachedExtraLen = 0f;
		if (dirMult < 0)
		{
			if (attachInfo.UseAttachPos())
			{
				// The attached probe is longer than footDownTestLen; attachedExtraLen is the extra
				// length, removed again when snapping so the robot lands at the same height as an
				// unattached probe.
				attachedExtraLen = UniformScale * (footDownTestAttachedLen - footDownTestLen);
				desiredPos = Pos - footDownTestAttachedLen * UniformScale * Vector2.UnitY;
			}
			else
			{
				desiredPos = Pos + dirMult * footDownTestLen * UniformScale * Vector2.UnitY;
			}
		}
		else
		{
			desiredPos = Pos + dirMult * footDownTestLen * UniformScale * Vector2.UnitY;
		}
		collSharedInfo.generalCollHit.Reset();
		debugDraw.DrawLine(currentPos, desiredPos, Vector3.UnitZ);
		// The returned hit data sits in a per-thread shared object; each probe resets it first.
		if (level.LineCollFull(this, envCollFlagsCurrent, currentPos, desiredPos, collSharedInfo.generalCollHit))
		{
			if (checkForJumpPad(collSharedInfo))
			{
				return;
			}
			// When the robot starts inside a one-sided platform while grounded and not rising, it
			// keeps its old height instead of being pushed through.
			if ((collSharedInfo.generalCollHit.collNode.HitFlags & CollNode.ONE_SIDED_PASSTHROUGH) != 0 && collSharedInfo.generalCollHit.startInside && vel.Y <= 0f && groundInfo.OnGround)
			{
				vel.Y = 0f;
				pos.Y = oldPos.Y;
			}
			else if (collSharedInfo.generalCollHit.collNode != null && ((collSharedInfo.generalCollHit.collNode.HitFlags & CollNode.SOLID) != 0 || ((collSharedInfo.generalCollHit.collNode.HitFlags & CollNode.ONE_SIDED_PASSTHROUGH) != 0 && !collSharedInfo.generalCollHit.startInside && vel.Y <= 0f)))
			{
				collTestTimer = 0f;
				// For example, Pos.Y 1000, scale 0.5, probe 580 gives desired 710; a hit at 700
				// moves the robot by -10 and then 1 more, to 989. An attached probe reaches 600,
				// moves +100 and removes 110, with the same result.
				Vector2 amountToMove = collSharedInfo.generalCollHit.pos - desiredPos;
				if (dirMult < 0)
				{
					amountToMove.Y -= attachedExtraLen;
				}
				Pos = pos + amountToMove - Vector2.UnitY;
				vel.Y = 0f;
				if (collSharedInfo.generalCollHit.startInside)
				{
					Pos = oldPos;
				}
				// Landing work happens only on the frame the robot comes from the air, and only
				// when it was moving down.
				if (!groundInfo.OnGround)
				{
					if (dirMult < 0)
					{
						if (!IsDead())
						{
							CurrentState = STATES.FALL_RECOVER;
							if (groundInfo.GroundTimer > shakeTime)
							{
								MidGameAccess.CamShakeAndControllerVibration(LevelAccess.Rand, 7f, 10f, 500f, 10f, 10f, 600f);
							}
						}
						NewGround(collSharedInfo.generalCollHit.HitObj, collSharedInfo.generalCollHit.pos, collSharedInfo.generalCollHit.normal, newOnGround: true, collSharedInfo.generalCollHit.collNode.HitFlags);
						SetAttachInfo(collSharedInfo.generalCollHit);
					}
					groundInfo.lastGroundPos = collSharedInfo.generalCollHit.pos;
					groundInfo.lastGroundNormal = collSharedInfo.generalCollHit.normal;
				}
			}
		}
		else if (groundInfo.GroundTimer > realFallTime && groundInfo.OnGround)
		{
			// No ground under the probe: the robot loses its ground and enters FALLING unless it
			// is dead or already falling.
			ClearGround();
			if (!IsDead() && state != STATES.FALLING)
			{
				CurrentState = STATES.FALLING;
			}
		}
		currentPos = oldPos;
		// Zero horizontal speed uses the facing direction, so the side probe still points
		// somewhere.
		dirMult = ((vel.X > 0f) ? 1 : (-1));
		if (vel.X == 0f)
		{
			dirMult = facingDirX;
		}
		// While falling, an extra probe behind the robot pushes it out of walls on that side.
		if (state == STATES.FALLING)
		{
			desiredPos = currentPos - dirMult * forwardTestLen * UniformScale * Vector2.UnitX;
			collSharedInfo.generalCollHit.Reset();
			debugDraw.DrawLine(currentPos, desiredPos, Vector3.UnitZ);
			if (level.LineCollFull(this, envCollFlagsCurrent, currentPos, desiredPos, collSharedInfo.generalCollHit) && !collSharedInfo.generalCollHit.startInside && collSharedInfo.generalCollHit.collNode != null && (collSharedInfo.generalCollHit.collNode.HitFlags & CollNode.SOLID) != 0)
			{
				collTestTimer = 0f;
				Vector2 amountToMove = collSharedInfo.generalCollHit.pos - desiredPos;
				Pos = pos + amountToMove - Vector2.UnitX;
				if ((vel.X > 0f && facingDirX > 0) || (vel.X < 0f && facingDirX < 0))
				{
					vel.X = 0f;
					if (state == STATES.RUN)
					{
						CalcWalkSpeed();
					}
				}
			}
		}
		desiredPos = Pos + dirMult * forwardTestLen * UniformScale * Vector2.UnitX;
		collSharedInfo.generalCollHit.Reset();
		debugDraw.DrawLine(currentPos, desiredPos, Vector3.UnitZ);
		// This forward probe uses envSideCollFlags, not the current ground mask.
		if (level.LineCollFull(this, envSideCollFlags, currentPos, desiredPos, collSharedInfo.generalCollHit) && !collSharedInfo.generalCollHit.startInside && collSharedInfo.generalCollHit.collNode != null && (collSharedInfo.generalCollHit.collNode.HitFlags & CollNode.SOLID) != 0)
		{
			collTestTimer = 0f;
			Vector2 amountToMove = collSharedInfo.generalCollHit.pos - desiredPos;
			Pos = pos + amountToMove - Vector2.UnitX;
			if ((vel.X > 0f && facingDirX > 0) || (vel.X < 0f && facingDirX < 0))
			{
				vel.X = 0f;
				if (state == STATES.RUN)
				{
					// Running into a wall turns the robot around into STAND; without sight it is
					// also marked inactive.
					if (!hasSight)
					{
						active = false;
					}
					FacingDirX = -FacingDirX;
					CurrentState = STATES.STAND;
				}
			}
		}
	}

	/// <summary>
	/// Called from STAND and RUN. Sight, facing and the shoot decision are refreshed only when
	/// checkAttackTimer runs out; the choice to start running is made on the frames in between.
	/// </summary>
	private void CheckAttack(FrameTime frameTime)
	{
		checkAttackTimer -= frameTime.GetStep();
		// A missing or dead target makes the robot pick up the hero again and skip the rest of
		// this frame.
		if (objToAttack == null || objToAttack.IsDead())
		{
			objToAttack = GetHero();
			return;
		}
		if (checkAttackTimer <= 0f)
		{
			// Each robot gets its own rhythm: play speed 1.1 means a check every 1100.
			checkAttackTimer = playSpeed * checkAttackTime;
			if (!objToAttack.IsDead())
			{
				// An active attackAwareTimer counts as sight even when the line of sight is
				// blocked.
				if (!attackAwareTimer.GreaterThanZero() && !LineOfSight(objToAttack.Pos))
				{
					hasSight = false;
				}
				else
				{
					if (!hasSight)
					{
						playSightSound();
					}
					hasSight = true;
					active = true;
				}
				float value = Math.Abs(objToAttack.Pos.X - Pos.X);
				if (objToAttack.Pos.X < pos.X && facingDirX > 0)
				{
					FacingDirX = -1;
				}
				else if (objToAttack.Pos.X > pos.X && facingDirX < 0)
				{
					FacingDirX = 1;
				}
				// Shooting needs more than 1 unit of horizontal gap and a ready shot timer;
				// without sight the shot is not taken and the timer keeps its state.
				if ((state == STATES.RUN || state == STATES.STAND) && value > swipeTestDistanceX && shotTimer.isReady())
				{
					if (objToAttack == null)
					{
						objToAttack = GetHero();
						return;
					}
					if (hasSight)
					{
						shotTimer.reset();
						CurrentState = STATES.SHOOT;
					}
					return;
				}
			}
		}
		else if (state != STATES.RUN && ((!hasSight && active) || (hasSight && (Pos - objToAttack.Pos).Length() > maxDistToPlayer)) && (groundInfo.groundObj == null || !(groundInfo.groundObj is DinoBase)))
		{
			// The robot runs when it has no sight but is still active, or when it sees the target
			// but is farther than maxDistToPlayer; standing on a DinoBase stops this.
			CurrentState = STATES.RUN;
		}
		if (state == STATES.RUN)
		{
			CalcWalkSpeed();
		}
	}

	/// <summary>
	/// Order: physics and CollTest first, then timers, then the state switch, then collision
	/// extents.
	/// </summary>
	public override void Update(FrameTime frameTime, int newThreadIndex)
	{
		base.Update(frameTime, newThreadIndex);
		float step = frameTime.GetStep();
		collTestTimer -= step;
		shotTimer.update(frameTime.GetStep() * playSpeed);
		// Dead robots keep falling until they land; a waiting robot gets no physics.
		if (state != STATES.TRIGGER_WAIT && (!IsDead() || !groundInfo.OnGround))
		{
			if (state == STATES.JUMP_UP_PAD)
			{
				vel += frameTime.GetStep() * jumpPadGravityVec;
			}
			else
			{
				vel += frameTime.GetStep() * gravityVec;
			}
			// Y points up, so maxFallSpeedY works as a floor on downward speed.
			if (vel.Y < maxFallSpeedY)
			{
				vel.Y = maxFallSpeedY;
			}
			oldPos = Pos;
			Pos = pos + vel * frameTime.GetStep();
			// While falling or jump-padding the timer is left negative, so CollTest runs every
			// frame.
			if (collTestTimer < 0f)
			{
				if (state != STATES.FALLING && state != STATES.JUMP_UP_PAD)
				{
					collTestTimer = collTestTime;
				}
				CollTest();
			}
		}
		stateTime += step;
		groundInfo.GroundTimer += step;
		switch (state)
		{
		case STATES.INIT:
			if (!doIntro)
			{
				CurrentState = STATES.STAND;
			}
			else if (CurrentAnimIndex() == 1 && (JustPastFrame(15f) || JustPastFrame(29f)))
			{
				MidGameAccess.CamShakeAndControllerVibration(LevelAccess.Rand, 1f, 4f, 400f, 10f, 10f, 1000f);
				playWalkSound();
			}
			break;
		case STATES.TRIGGER_WAIT:
			// Once the trigger fires, the robot sparks in, faces the hero and drops; leaving
			// TRIGGER_WAIT makes it visible and solid again.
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
			break;
		case STATES.STAND:
			if (MidGame.MoviePlaying || MidGame.NonHeroMoviePlaying)
			{
				// The early return also skips GatherCollExtents at the end of Update.
				return;
			}
			AimGuns(useLastShot: false);
			CheckAttack(frameTime);
			break;
		case STATES.FALL_RECOVER:
			// With doIntro, landing leads to the INIT intro walk.
			if (AnimDone())
			{
				if (doIntro)
				{
					CurrentState = STATES.INIT;
				}
				else
				{
					CurrentState = STATES.STAND;
				}
			}
			break;
		case STATES.RUN:
			AimGuns(useLastShot: false);
			// Recomputes the walk speed with CalcWalkSpeed every frame.
			CalcWalkSpeed();
			if (JustPastFrame(15f) || JustPastFrame(29f))
			{
				MidGameAccess.CamShakeAndControllerVibration(LevelAccess.Rand, 1f, 4f, 400f, 10f, 10f, 1000f);
				playWalkSound();
			}
			CheckAttack(frameTime);
			break;
		case STATES.KNOCK_BACK:
			if (AnimDone())
			{
				CurrentState = STATES.STAND;
			}
			break;
		// The horizontal speed is held at the jump pad's value until jumpPadLaunchTime passes.
		case STATES.JUMP_UP_PAD:
			vel.X = jumpPadVel.X;
			if (stateTime > jumpPadLaunchTime)
			{
				CurrentState = STATES.FALLING;
			}
			break;
		case STATES.SHOOT:
			AimGuns(useLastShot: true);
			shootState(newThreadIndex);
			break;
		case STATES.DIE:
			if (JustPastFrame(20f))
			{
				MidGameAccess.CamShakeAndControllerVibration(LevelAccess.Rand, 4f, 8f, 800f, 10f, 10f, 1000f);
			}
			// Dead hit flags are set once, on the first DIE frame.
			if (!deadCollSet)
			{
				deadCollSet = true;
				SetDeadHitFlags();
			}
			if (!AnimDone())
			{
				break;
			}
			// PostLoad clears fadesOnDeath, so unless it is set again the robot ends in
			// DEAD_VISIBLE and stays on screen.
			if (fadesOnDeath)
			{
				bodyTimer.update(frameTime.GetStep());
				Alpha = 1f - bodyTimer.percentDone();
				if (bodyTimer.isReady())
				{
					CurrentState = STATES.DEAD;
				}
			}
			else
			{
				CurrentState = STATES.DEAD_VISIBLE;
			}
			break;
		}
		GatherCollExtents(newThreadIndex);
	}

	public virtual void fireGun(int newThreadIndex)
	{
	}

	/// <summary>
	/// Runs after Update, so the attach offset is added after collision.
	/// </summary>
	public override void PostUpdate(FrameTime frameTime)
	{
		base.PostUpdate(frameTime);
		if (useAttachInfo && attachInfo != null)
		{
			Vector2 accumOffset = attachInfo.Update(frameTime);
			if (attachInfo.UseAttachPos())
			{
				Pos += accumOffset;
			}
		}
	}

	/// <summary>
	/// The arms turn only when the target is on the side the robot faces; otherwise they keep their
	/// pose.
	/// </summary>
	protected void AimGuns(bool useLastShot)
	{
		if (objToAttack == null)
		{
			objToAttack = GetHero();
			return;
		}
		Joint armClose = GetJoint(armJointClose);
		Joint armFar = GetJoint(armJointFar);
		Vector2 toTarget = objToAttack.Pos - armClose.DrawPos;
		Vector2 aimVec;
		if (useLastShot)
		{
			aimVec = lastShotVec;
		}
		else
		{
			aimVec = toTarget;
		}
		// Lerping by 0.5 each call halves the remaining aim gap every frame.
		lastShotVecLerp = Vector2.Lerp(lastShotVecLerp, aimVec, 0.5f);
		if (toTarget.X > 0f && facingDirX > 0)
		{
			armClose.drawInfo.angle = MathHelp.VectorToAng(lastShotVecLerp);
			ReprocessJoint(armClose, updateThreadIndex);
			armFar.drawInfo.angle = armClose.drawInfo.angle;
			ReprocessJoint(armFar, updateThreadIndex);
		}
		else if (toTarget.X < 0f && facingDirX < 0)
		{
			// Facing left mirrors the angle: the negated angle plus pi.
			armClose.drawInfo.angle = -MathHelp.VectorToAng(lastShotVecLerp) + MathHelper.Pi;
			ReprocessJoint(armClose, updateThreadIndex);
			armFar.drawInfo.angle = armClose.drawInfo.angle;
			ReprocessJoint(armFar, updateThreadIndex);
		}
	}

	/// <summary>
	/// Fires once, on the frame the animation passes gunShootFrame, and returns to STAND when the
	/// animation ends.
	/// </summary>
	protected virtual void shootState(int newThreadIndex)
	{
		if (JustPastFrame(gunShootFrame))
		{
			fireGun(newThreadIndex);
			playFireSound();
		}
		if (AnimDone())
		{
			CurrentState = STATES.STAND;
		}
	}

	public override void InstantDeath(GameObj damager, int newThreadIndex)
	{
		InstantDeathBase(damager, newThreadIndex);
	}

	/// <summary>
	/// Returns true when damage was taken; non-positive amounts, dead robots and invincible robots
	/// return false.
	/// </summary>
	public override bool DamageHit(DamageInfo damage)
	{
		if (damage.amount <= 0f || IsDead())
		{
			return false;
		}
		// The hit direction is measured from the hit collider when there is one, otherwise from
		// the robot.
		Vector2 hitDir = (damage.hitColl == null) ? (damage.hitPos - Pos) : (damage.hitPos - damage.hitColl.Pos);
		hitDir.Normalize();
		if (!invincible)
		{
			base.DamageHit(damage);
			if (!MidGame.videoCaptureModeOn)
			{
				health -= DamageMod(damage.amount);
			}
			// A killing hit skips knockback and retargeting.
			if (health <= 0f && !dead)
			{
				Enemy.StandardDamageEffects(this, damage.hitPos, hitDir, 1f);
				health = 0f;
				CurrentState = STATES.DIE;
				return true;
			}
			SetObjToAttack(damage.damager);
			PlayLayeredAnim(6, AnimBlend.defaultBlendTime, playSpeed);
			knockbackTracker.addDamage(damage.amount);
			// Knockback happens only once enough damage has gathered in the tracker, and only on
			// the ground.
			if (knockbackTracker.isReady() && CurrentState != STATES.KNOCK_BACK && groundInfo.OnGround)
			{
				CurrentState = STATES.KNOCK_BACK;
			}
			return true;
		}
		return false;
	}

	protected void SetDeadHitFlags()
	{
		HitFlagsOverride = 128;
	}

	/// <summary>
	/// QuickLoad must read these two values in the same order.
	/// </summary>
	public override void QuickSave(BinaryWriter fs)
	{
		base.QuickSave(fs);
		AddTextLine(fs, hitsJumpthrough.ToString());
		AddTextLine(fs, deadCollSet.ToString());
	}

	public override void QuickLoad(BinaryReader sr)
	{
		base.QuickLoad(sr);
		hitsJumpthrough = ReadBool(sr);
		deadCollSet = ReadBool(sr);
		// The mask itself is not saved, so the jumpthrough mask is applied again from the loaded
		// flag.
		if (hitsJumpthrough)
		{
			SetForJumpthrough();
		}
	}
}
