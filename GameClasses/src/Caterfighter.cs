/*
 * Runs a large enemy made of three body sections. Each time its health drops below set fractions,
 * it loses a section and its attack changes from a bomb volley to aimed lasers to flame jets. Each
 * frame Update applies gravity, runs a throttled pair of ray tests in CollTest for landing,
 * falling and walls, moves the separately spawned head onto the head joint, then acts on the
 * current state; CheckAttack chooses between running and shooting. The CurrentState setter is the
 * one place where entering a state starts its animation and resets stateTime, so states are
 * switched by assigning it. Instances live in a shared static pool that SpawnInGameplay re-arms,
 * and the static pools and a shared collision template are torn down together on level change.
 */
using System;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;

[LevEditClass]
public class Caterfighter : Enemy
{		
	/// <summary>
	/// Base of the per-instance sight range. PostLoad adds Random.Next(-20, 20), which gives -20 to
	/// 19, so maxDistToPlayer ends up between 930 and 969.
	/// </summary>
	protected static float maxDistToPlayerBase = 950;
	protected static int maxDistToPlayerVariant = 20;
	/// <summary>
	/// Delay of shotTimer between attacks. Update advances that timer by the step times playSpeed,
	/// so a faster individual attacks sooner.
	/// </summary>
	protected static float shotDelay = 1000;
	protected float playSpeedAdd = 0.2f;//+(0...1)
	protected float playSpeedBase = 1f;
	protected float playSpeed = 1f;
	protected float playSpeedDef = 1f;
	/// <summary>
	/// Animation frame that shootState watches with JustPastFrame before calling fireGun and
	/// playing the fire sound.
	/// </summary>
	protected float gunShootFrame = 0;
	protected float maxDistToPlayer = 1000;
	protected bool doIntro = false;
	/// <summary>
	/// Ray lengths for CollTest before scaling by UniformScale. The forward ray uses forwardTestLen
	/// directly, which gives 450 at the 0.5 caterpillarScale; the downward ray uses footDownTestLen
	/// built from the base.
	/// </summary>
	public static float footDownTestLenBase = 150, forwardTestLen = 900;
	/// <summary>
	/// With realFallTime at 0, a missed ground ray drops an on-ground creature into FALLING as soon
	/// as GroundTimer is positive.
	/// </summary>
	private static float swipeTestDistanceX = 1, realFallTime = 0;
	/// <summary>
	/// PostLoad adds Random.Next(-15, 60), so footDownTestLen is 135 to 209 before the 0.5 scale,
	/// about 67 to 105 after it.
	/// </summary>
	public static int footDownTestLenVar = 15;
	/// <summary>
	/// Flags for the downward ray. SetForJumpthrough switches envCollFlagsCurrent to the
	/// jumpthrough set, and SpawnInGameplay puts the default back.
	/// </summary>
	protected static int envCollFlagsBioDefault = 0x40;
	protected static int envCollFlagsBioJumpthrough = 0x40;
	int envCollFlagsCurrent = envCollFlagsBioDefault;
	protected float footDownTestLen = 0;
	/// <summary>
	/// While walking, CollTest runs at most once per collTestTime. checkAttackTime, scaled by
	/// playSpeed, spaces out the full evaluations in CheckAttack.
	/// </summary>
	private static float collTestTime = 50, checkAttackTime = 1000;
	/// <summary>
	/// Applied as UniformScale in PostLoad and SpawnInGameplay, and it scales the length of both
	/// collision rays.
	/// </summary>
	public static float caterpillarScale = 0.5f;
	/// <summary>
	/// A landing only shakes the camera when groundInfo.GroundTimer is above this value at the
	/// moment of impact.
	/// </summary>
	protected static float shakeTime = 100;

	protected DelayTimer shotTimer;
	/// <summary>
	/// Throttles goreExplosion, which launches nothing until this timer is ready. Update advances
	/// it once per frame.
	/// </summary>
	protected DelayTimer goreTimer = new DelayTimer(100);
	protected bool canMelee = false;
	
	/// <summary>
	/// Animation indices passed to PlayAnim. The order matters because SHOOT1 plus
	/// currentBodySection selects SHOOT1, SHOOT2 or SHOOT3.
	/// </summary>
	new protected enum ANIMS
	{
		STAND,
		RUN,
		SHOOT1,
		SHOOT2,
		SHOOT3,
		KNOCKBACK,
		FALL,
		FALL_RECOVER,
		GETHIT_LAYER,
		DIE,
		IDLE_MIDDLE,
		IDLE_BOTTOM,
	}

	/// <summary>
	/// Every state change passes through this setter. It first handles the state being left, then
	/// resets stateTime and sets up the new state's animation and velocity, so assigning the same
	/// state again restarts it.
	/// </summary>
	public override Enemy.STATES CurrentState
	{
		get
		{
			return state;
		}
		set
		{
			Enemy.STATES current_old_state = state;

			// Leaving FALLING blends the next animation in over 50 instead of the default. Leaving
			// TRIGGER_WAIT makes the hidden body visible and collidable again.
			float blendTimeDef = AnimBlend.defaultBlendTime;
			switch( current_old_state )
			{
			case STATES.FALLING:
				blendTimeDef = 50;
				break;
				
			case STATES.TRIGGER_WAIT:
				DrawOn = true;
				CollOn = true;	
				break;
			}

			state = value;
			stateTime = 0;

			switch( state )
			{
			// The creature waits hidden and without collision until Update sees the linked trigger
			// volume become active.
			case STATES.TRIGGER_WAIT:
				vel = Vector2.Zero;
				DrawOn = false;
				CollOn = false;	
				
				PlayAnim( (int)ANIMS.STAND, blendTimeDef, playSpeedDef );
				break;
				
			case STATES.INIT:
				vel = new Vector2( 0.01f, 0 );
				if( doIntro )
				{
					PlayAnim( (int)ANIMS.RUN, blendTimeDef, playSpeedDef*initPlaySpeed );
				}

				break;
			case STATES.STAND:
			{
				vel = Vector2.Zero;
				
				// The idle pose depends on how many sections are lost: 0 uses STAND, 1 uses
				// IDLE_MIDDLE and 2 uses IDLE_BOTTOM.
				if( currentBodySection == 1 )
				{
					PlayAnim( (int)ANIMS.IDLE_MIDDLE, blendTimeDef, playSpeedDef );
				}
				else if( currentBodySection == 2 )
				{
					PlayAnim( (int)ANIMS.IDLE_BOTTOM, blendTimeDef, playSpeedDef );
				}
				else
				{
					PlayAnim( (int)ANIMS.STAND, blendTimeDef, playSpeedDef );
				}

				break;
			}
			case STATES.SHOOT:
				vel = Vector2.Zero;
				
				// Indexed by currentBodySection, so the bomb animation plays at 4x, the laser at
				// 2x and the flame at 0.25x of playSpeedDef. A blend time of 0 starts the shot at
				// once.
				float [] playSpeedMods = { 4.0f, 2.0f, 0.25f };
				
				PlayAnim(currentBodySection + (int)ANIMS.SHOOT1, 0, playSpeedDef * playSpeedMods[currentBodySection] );
				
				// The starting aim points straight along the facing direction.
				shotsLeft = shotsToShoot;
				if( facingDirX > 0 )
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
				PlayAnim( (int)ANIMS.FALL, AnimBlend.defaultBlendTime, playSpeedDef );
				break;
			case STATES.FALL_RECOVER:
				vel = Vector2.Zero;
				PlayAnim( (int)ANIMS.FALL_RECOVER, AnimBlend.defaultBlendTime, playSpeedDef );
				break;
			case STATES.RUN:
				CalcWalkSpeed();
				PlayAnim( (int)ANIMS.RUN, blendTimeDef, playSpeed );
				break;
			case STATES.JUMP_UP_PAD:
				PlayAnim( (int)ANIMS.FALL, AnimBlend.defaultBlendTime, playSpeedDef );
				break;

			// Resets knockbackTracker so it starts accumulating afresh. The animation plays at
			// half speed, and Update returns to STAND when it finishes.
			case STATES.KNOCK_BACK:
				knockbackTracker.reset();
				playWoundSound();
				vel = Vector2.Zero;

				PlayAnim( (int)ANIMS.KNOCKBACK, AnimBlend.defaultBlendTime, playSpeedDef*0.5f );
				break;
				
			// Starts the section-loss sequence. It bursts gore at the current section's joint,
			// sets that joint's Alpha to -1 and restarts shrinkRate at 0.006, so Update can grow
			// and then collapse that joint's scale.
			case STATES.HIT:
				PlayAnim( (int)ANIMS.KNOCKBACK, AnimBlend.defaultBlendTime, playSpeedDef*0.5f );
				
				{
					Joint j = GetJoint(bodySectionJoints[currentBodySection]);
					goreExplosion(j.DrawPos, MathHelp.AngToVector(j.drawInfo.angle+MathHelper.PiOver2));
					j.Alpha = -1;
				
					shrinkDir = 1;
					shrinkRate = 0.006f;
					vel.X = 0;
				}
				break;
				
			// The corpse stays drawn and can be hit by all flags.
			case STATES.DEAD_VISIBLE:
				HitFlagsOverride = CollNode.ALL_HIT_FLAGS;
				break;

			// Marks the creature dead with zero health and stops it. It restarts bodyTimer for an
			// optional fade and sets the head exploding without collision.
			case STATES.DIE:
				PlayAnim( (int)ANIMS.DIE, AnimBlend.defaultBlendTime, 0.75f );
				// Death
				playDeathSound();
				health = 0;
				dead = true;
				vel = Vector2.Zero;
				
				bodyTimer.reset();
				
				HitFlagsOverride = CollNode.ALL_HIT_FLAGS;
				
				caterHead.Exploding = true;
				caterHead.CollOn = false;
				goreExplosion(caterHead.Pos, MathHelp.AngToVector(caterHead.Angle+MathHelper.Pi));
				break;
				
			// Within this class DEAD is reached only from a fade in the DIE state; the head is
			// hidden and Die is called.
			case STATES.DEAD:
				CollOn = false;
				caterHead.DrawOn = false;
				Die();
				break;
			}
		}
	}
	
	/// <summary>
	/// Counts down in each Update, and CollTest runs once it is below zero. CollTest zeroes it
	/// after any blocking hit, so the next frame tests again.
	/// </summary>
	float collTestTimer = 0;
	/// <summary>
	/// Joint ids for the three body sections, indexed by currentBodySection. Within this class HIT
	/// is entered only while that index is below 2, so the index stops at 2.
	/// </summary>
	protected int[] bodySectionJoints = { 18, 17, 16 };
	protected int currentBodySection = 0;
	
	int headJointId = 19;
	
	/// <summary>
	/// Health fractions that trigger the HIT state. With healthMax at 1300 they are 858 and 429.
	/// </summary>
	protected float[] bodyDamageThreshes = {0.66f, 0.33f };
	/// <summary>
	/// Holds the last threshold crossed, so each threshold fires once. DamageHit enters HIT only
	/// when health drops from above the next threshold to below it.
	/// </summary>
	float lastHealth = 0;
	
	/// <summary>
	/// Added to shrinkRate every step during HIT, so the joint scale first grows and then shrinks.
	/// Starting from scale 1 and rate 0.006, the rate reaches zero after 600 step units with the
	/// scale near 2.8, and the scale returns to zero after about 1350.
	/// </summary>
	protected float shrinkRated = -0.00001f;
	protected float shrinkRate = 0.0003f;
	protected float headSpinRate = 0.009f;
	
	protected float shrinkDir = 1;
	
	protected float maxExplodeScale = 4.5f;
	
	/// <summary>
	/// Number of CatTopShot bombs per volley from section 0. Fewer are fired if the pool runs out.
	/// </summary>
	protected float bombsToShoot = 3;
	
	/// <summary>
	/// Cleared when a running creature without sight hits a wall. While sight is lost and this is
	/// false, CheckAttack does not start a new run.
	/// </summary>
	bool active = true;
	/// <summary>
	/// The first full evaluation in CheckAttack comes after 300 steps; later ones come every
	/// playSpeed times checkAttackTime.
	/// </summary>
	float checkAttackTimer = 300;
	
	public int shotsToShoot = 1;
	public int shotsLeft = 0;
	
	protected Vector2 lastShotVec = Vector2.Zero;
	protected Vector2 lastShotVecLerp = Vector2.Zero;
	
	/// <summary>
	/// Laser fire interval while section 1 shoots. flameTime plays the same role for section 2.
	/// </summary>
	DelayTimer shootTimer = new DelayTimer(50);
	DelayTimer flameTime = new DelayTimer(200);
	
	protected float initPlaySpeed = 1;
	
	/// <summary>
	/// Resolved from triggerLink in PostLoad. When it is present, the creature starts in
	/// TRIGGER_WAIT.
	/// </summary>
	GameObj triggerVol = null;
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
	
	/// <summary>
	/// PostLoad passes this to ConnectObj, and the creature waits for a trigger only if that call
	/// returns an object.
	/// </summary>
	protected int triggerLink = -1;
	
	bool hitsJumpthrough = false;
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
	
	/// <summary>
	/// The head is spawned without being added to the level. This body updates it in UpdateHead,
	/// draws it in Draw and saves it in QuickSave.
	/// </summary>
	CaterfighterHead caterHead = null;

	/// <summary>
	/// Copies every facing change onto the head so both turn together.
	/// </summary>
	public override int FacingDirX
	{
		get
		{
			return base.FacingDirX;
		}
		set
		{
			base.FacingDirX = value;
			
			if( caterHead != null )
			{
				caterHead.FacingDirX = value;
			}
		}
	}

	
	/// <summary>
	/// Links a head to this body and copies scale and facing so the head matches before its first
	/// UpdateHead.
	/// </summary>
	public void SetHead( CaterfighterHead newHead )
	{
		caterHead = newHead;
		caterHead.UniformScale = UniformScale;
		caterHead.FacingDirX = FacingDirX;
		caterHead.CaterOwner = this;
	}
	
	/// <summary>
	/// Sets fixed identity values. PostLoad relies on the healthMax set here.
	/// </summary>
	public override void Initialize( Level newLevel, Vector2 startPos, string objName )
	{
		base.Initialize( newLevel, startPos, objName );
		
		drawNodeName = "";
		
		gameplayName = @"monsters\caterpillar";
		healthMax = 1300;
		
		bloodMakeType = MidGame.BLOOD_TYPE.GREEN;
	}
	
	/// <summary>
	/// One-time setup after load. It randomizes play speed, walk speed and the ray and sight ranges
	/// per instance, builds the knockback tracker, resolves the trigger, fills the projectile pools
	/// and spawns the head.
	/// </summary>
	public override void PostLoad()
	{
		base.PostLoad();
		
		UniformScale = caterpillarScale;
		
		health = healthMax;
		// playSpeed falls between 1 and 1.2. For example, 1.1 spaces attack checks 1100 apart and
		// readies shotTimer after about 909 steps.
		playSpeed = playSpeedBase + ( (float)level.Rand.NextDouble() * playSpeedAdd );
		CurrentState = STATES.INIT;
		
		ClearGround();
		
		CollOn = true;
		
		objToAttack = GetHero();

		jumpSpeedX = 0.3f;
		jumpSpeedY = 0.5f;

		walkSpeed = 0.2f;
		walkSpeedBase = 0.22f;
		walkSpeedAdd = 0.01f;
		// Replaces the 0.2 assigned just above, so walkSpeed ends up between 0.22 and 0.23.
		walkSpeed = (walkSpeedAdd * (float)level.Rand.NextDouble()) + walkSpeedBase;
		
		shotTimer = new 	DelayTimer(shotDelay);
		
		maxDistToPlayer = maxDistToPlayerBase + LevelAccess.Rand.Next(-maxDistToPlayerVariant, maxDistToPlayerVariant);
		
		
		footDownTestLen = footDownTestLenBase + LevelAccess.Rand.Next(-footDownTestLenVar, footDownTestLenVar*4);
		
		fadesOnDeath = false;
		
		knockbackTracker = new DamageTimeTracker(healthMax/2, healthMax / 3);
		
		oldPos = Pos;
		
		triggerVol = ConnectObj(triggerLink);
		
		if ( triggerVol != null )
		{
			CurrentState = STATES.TRIGGER_WAIT;
		}
		
		if( hitsJumpthrough )
		{
			SetForJumpthrough();
		}
		
		turnAroundRangeX = Math.Abs(forwardTestLen*scale.X);
		
		// The first instance to load copies its draw node into a static template. SpawnInGameplay
		// later copies collision nodes from it, so a PostLoad must run before any pooled spawn.
		if( staticDrawNodeReference == null )
		{
			staticDrawNodeReference = new ObjScene( (LowGame)MidGameAccess, @"drawNode" );
			staticDrawNodeReference.Copy( drawNode, level.ContentMan, LowGame.loadingThreadIndex );
		}
		
		lastHealth = healthMax;
	
		// The three projectile pools are created once and shared by all instances.
		CatTopShot.SpawnObjList( this, layer );
		CatLaser.SpawnObjList( this, layer );
		
		ScarabFlame.SpawnObjList( this, layer );
		
		//create head shooter
		SetHead( (CaterfighterHead)GameObj.SpawnObj( "GameClasses.CaterfighterHead", this, this, Pos, 0, Scale, 1, 1, LevelAccess, Layer, AddStyle.DONT_ADD ) );
	}
	
	/// <summary>
	/// Re-arms a pooled instance by resetting health, state, section index and joint scales. Unless
	/// a movie is playing it starts in FALLING with no ground, so CollTest finds the floor.
	/// </summary>
	public virtual void SpawnInGameplay( ManyList newManyList, Vector2 newPos, Vector2 startVel, int newThreadIndex, bool newDoIntro )
	{
		doIntro = newDoIntro;
		manyList = newManyList;
		
		Reset();
		HitFlagsOverride = 0;
		Alpha = 1;
		
		if( MidGame.MoviePlaying )
		{
			CurrentState = STATES.STAND;
		}
		else
		{
			CurrentState = STATES.FALLING;
			ClearGround();
		}

		Pos = newPos;
		oldPos = Pos;
		vel = Vector2.Zero;
		
		health = healthMax;
		
		dead = false;
		
		Angle = 0;
		deadCollSet = false;
		
		CollOn = true;
		caterHead.DrawOn = true;
		caterHead.Alpha = 1;
		
		//scale
		UniformScale = caterpillarScale;
		caterHead.UniformScale = caterpillarScale;
		
		shrinkRate = 0.006f;
		
		currentBodySection = 0;
		lastHealth = healthMax;
		
		fadesOnDeath = false;
		
		// Every section joint goes back to full scale with Alpha 0, undoing the scale and the -1
		// alpha left by the HIT sequence.
		for( int i = 0; i < bodySectionJoints.Length; ++i )
		{
			Joint j = GetJoint(bodySectionJoints[i]);
			j.Scale = Vector2.One;
			j.Alpha = 0;
		}
		
		RefreshSkel(newThreadIndex);
		
		//set coll here
		envCollFlagsCurrent = envCollFlagsBioDefault;

		objToAttack = GetHero();
		
		//by itself this drawnode just has the coll nodes.  Copy those over.  Don't bother to do a full copy with draw nodes
		drawNode.CopyCollNodes( staticDrawNodeReference );
	}
	
	/// <summary>
	/// QuickLoad also calls this, so a loaded creature gets the jumpthrough flags again.
	/// </summary>
	public void SetForJumpthrough()
	{
		hitsJumpthrough = true;
		
		envCollFlagsCurrent = envCollFlagsBioJumpthrough;
	}
	
	/// <summary>
	/// Played when a trigger releases the creature from TRIGGER_WAIT.
	/// </summary>
	public override void PlaySpawnEffect()
	{
		ElectricSpawnSparks.LaunchGroupSpread( 8, MidGameAccess, FxSparkLists.thisObj, Pos, 400, MathHelper.TwoPi, Vector2.UnitY, new Vector2( 3, 3 ), Color.White );
		
		FlashObj.LaunchGroupSpread( 1, MidGameAccess, FxSparkLists.thisObj, Pos, 8, 12, 400, Color.White );

		PlaySound("SpawnEffect");
	}
	
	public override void NewGround( GameObj newGroundObj, Vector2 newGroundPos, Vector2 newGroundNormal, bool newOnGround, int newHitFlags )
	{
		base.NewGround( newGroundObj, newGroundPos, newGroundNormal, newOnGround, newHitFlags );
	}
	
	// A single collision test to assist in movement (since bad Virtual Nodes can cause strange collision results)
	protected void CollTest()
	{
		// Uses the shared hit record for updateThreadIndex, which is reset before each of the two
		// rays.
		CollSharedInfo ms = CollSharedInfo.collShared[updateThreadIndex];
		
		Vector2 startPos = oldPos;
		
		// Positive Y is up here. A downward velocity gives dir -1, the falldown case, and the ray
		// then reaches below Pos by footDownTestLen times UniformScale.
		int dir = vel.Y > 0 ? 1 : -1;
		
		Vector2 endPos = Pos;
		
		float offset = 0;
		
		if (dir < 0)
		{
			endPos = Pos + (dir * footDownTestLen * UniformScale * Vector2.UnitY);
		}
		else
		{
			endPos = Pos + (dir * footDownTestLen * UniformScale * Vector2.UnitY);
		}

		ms.generalCollHit.Reset();
		
		debugDraw.DrawLine(startPos, endPos, Vector3.UnitZ);

		if ( level.LineCollFull( this, envCollFlagsCurrent, startPos, endPos, ms.generalCollHit ) )
		{
			// Another Caterfighter is not treated as ground. Vertical motion stops and Y goes back
			// to oldPos, with no landing and no state change.
			if (ms.generalCollHit.gameObj is Caterfighter)
			{
				vel.Y = 0;
				pos.Y = oldPos.Y;
				
				collTestTimer = 0;
				
				return;
			}
			
			// We use collTestTimer because we don't want pass-through objects 
			// (like the bomber's bomb) to keep pushing us up each frame
			if (ms.generalCollHit.collNode != null && ((ms.generalCollHit.collNode.HitFlags & CollNode.SOLID) != 0 || 
				(ms.generalCollHit.collNode.HitFlags & CollNode.ONE_SIDED_PASSTHROUGH) != 0 && !ms.generalCollHit.startInside && vel.Y <= 0))
			{
				// The body shifts by the gap between the ray's end and the hit point, less one
				// unit in Y, and vertical speed stops. A ray that started inside a surface
				// restores oldPos instead.
				collTestTimer = 0;
				
				Vector2 collOffset = ms.generalCollHit.pos - endPos;
				if (dir < 0) collOffset.Y -= offset;
				Pos = pos + collOffset - Vector2.UnitY;
				vel.Y = 0;
				if (ms.generalCollHit.startInside)
					Pos = oldPos;
				// An airborne creature moving down that lands switches to FALL_RECOVER unless
				// dead. It shakes the camera if GroundTimer is above shakeTime and records the new
				// ground.
				if (!groundInfo.OnGround)
				{
					if (dir < 0)//falldown
					{
						if( !IsDead() )
						{
							CurrentState = STATES.FALL_RECOVER;
							PlaySound("CaterfighterStepEnd");
							
							if( groundInfo.GroundTimer > shakeTime )
							{
								MidGameAccess.CamShakeAndControllerVibration( LevelAccess.Rand, 7, 10, 500, 10, 10, 600 );
							}
						}
						
						NewGround( ms.generalCollHit.HitObj, ms.generalCollHit.pos, ms.generalCollHit.normal, true, ms.generalCollHit.collNode.HitFlags );
					}
				}
			}
		}
		else
		{
			//and falling here
			if ( groundInfo.GroundTimer > realFallTime && groundInfo.OnGround && CurrentState != STATES.KNOCK_BACK )
			{
				ClearGround();
				
				if( !IsDead() )
				{
					if( state != STATES.FALLING )
					{
						CurrentState = STATES.FALLING;	
					}
				}
			}
		}
		
		// The forward ray follows the X velocity, or the facing when stopped, and is 450 units
		// long at the default scale.
		startPos = oldPos;
		dir = vel.X > 0 ? 1 : -1;
		if (vel.X == 0)
			dir = facingDirX;
		endPos = Pos + (forwardTestLen * dir * UniformScale * Vector2.UnitX);
		
		ms.generalCollHit.Reset();
		debugDraw.DrawLine(startPos, endPos, Vector3.UnitZ);

		if ( level.LineCollFull( this, envSideCollFlags, startPos, endPos, ms.generalCollHit ) )
		{
			// Only solid nodes of other objects block this ray. Hits that start inside and hits on
			// other Caterfighters are ignored.
			if (!ms.generalCollHit.startInside && ms.generalCollHit.collNode != null && !(ms.generalCollHit.gameObj is Caterfighter) && (ms.generalCollHit.collNode.HitFlags & CollNode.SOLID) != 0)
			{
				collTestTimer = 0;
				
				Vector2 collOffset = ms.generalCollHit.pos - endPos;
				Pos = pos + collOffset - Vector2.UnitX;
				
				
				// Only motion toward the facing side is stopped. A running creature that hits a
				// wall stands, and goes inactive as well if it has no sight.
				if ((vel.X > 0 && facingDirX > 0) || (vel.X < 0 && facingDirX < 0))
				{
					vel.X = 0;
					
					if( state == STATES.RUN )
					{
						if( !hasSight )
						{
							active = false;
						}
						
						CurrentState = STATES.STAND;
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Called from STAND and RUN. A full evaluation each checkAttackTimer period updates sight
	/// against maxDistToPlayer, turns toward the target and enters SHOOT when standing or running
	/// with sight and shotTimer ready. Between evaluations it only decides whether to start
	/// running.
	/// </summary>
	private void CheckAttack( FrameTime frameTime )
	{
		checkAttackTimer -= frameTime.GetStep();

		if( objToAttack == null || objToAttack.IsDead() )
		{
			return;
		}

		if( checkAttackTimer <= 0 )
		{
			checkAttackTimer = playSpeed * checkAttackTime;
			
			if( objToAttack.IsDead() )
			{
				return;
			}
			
			float distX = Math.Abs( objToAttack.Pos.X - Pos.X );
			float sameLvlY = Math.Abs( objToAttack.Pos.Y - Pos.Y );
			
			// Sight is lost only when the target is beyond maxDistToPlayer horizontally and
			// attackAwareTimer is not running. Otherwise sight is restored, with the sight sound
			// only on the change.
			if( !attackAwareTimer.GreaterThanZero() && distX > maxDistToPlayer )
			{
				hasSight = false;
			}
			else
			{
				if( !hasSight )
				{
					playSightSound();
				}
				
				hasSight = true;
				active = true;
			}
			
			// Facing hero
			if( objToAttack.Pos.X < pos.X && facingDirX > 0 )
			{
				FacingDirX = -1;
			}
			else if( objToAttack.Pos.X > pos.X && facingDirX < 0 )
			{
				FacingDirX = 1;
			}
			
			// Initiate attack if enough time has passed from last attack
			if( 	state == STATES.RUN || state == STATES.STAND )
			{
				// swipeTestDistanceX is 1, so any target more than one unit away horizontally can
				// be shot at.
				if( distX > swipeTestDistanceX
					&& shotTimer.isReady() )
				{
					if ( null == objToAttack )
						return;
						
					Vector2 toHero = objToAttack.Pos - Pos;
					
					if( !hasSight )
					{
						return;//not aware of enemy
					}
					
					
					shotTimer.reset();
					CurrentState = STATES.SHOOT;
				}
			}
		}
		else
		{
			if ( state != STATES.RUN )
			{
				// Starts a run when sight is lost but the creature is still active, or when the
				// target is farther than maxDistToPlayer in full 2D distance, unless it is
				// standing on a DinoBase.
				if( ( !hasSight && active) || (hasSight && ( (pos - objToAttack.Pos).Length() > maxDistToPlayer) ) )
				{
					if( groundInfo.groundObj == null || !(groundInfo.groundObj is DinoBase) )
					{
						CurrentState = STATES.RUN;
					}
				}
			}
		}
		
		if ( CurrentState == STATES.RUN )	
		{
			CalcWalkSpeed();
		}
	}
	
	public override void Draw( GraphicsDeviceManager graphics, DebugDraw ddraw, CamInfo camInfo )
	{
		base.Draw( graphics, ddraw, camInfo );
		
		caterHead.Draw( graphics, ddraw, camInfo );
	}
	
	/// <summary>
	/// Places the head on joint 19 (headJointId) each frame and copies that joint's angle, except
	/// in HIT, where Update spins the head instead.
	/// </summary>
	public void UpdateHead( FrameTime frameTime, int newThreadIndex )
	{
		//update caterfighter head to same position as head.
		Joint headJoint = GetJoint(headJointId);
		caterHead.Pos = headJoint.DrawPos;
		
		if( CurrentState != STATES.HIT )
		{
			caterHead.Angle = headJoint.drawInfo.angle;
		}
		
		caterHead.Update( frameTime, newThreadIndex );
		
		//have to manually set "updated" since we're not in the manager and it doesn't automatically see what's being 
		//updated this frame
		caterHead.Updated = Updated;
	}
	
	/// <summary>
	/// Order per frame: base update, timers, physics with throttled CollTest, state and ground
	/// time, the head, per-state logic, then collision extents. The early returns in STAND during
	/// movies, in HIT when a section finishes and in the flame branch skip GatherCollExtents for
	/// that frame.
	/// </summary>
	public override void Update( FrameTime frameTime, int newThreadIndex )
	{
		base.Update( frameTime, newThreadIndex );

		float step = frameTime.GetStep();

		collTestTimer -= step;
		
		shotTimer.update( frameTime.GetStep()*playSpeed );
		goreTimer.update( frameTime );
		
		// Physics is off while waiting for a trigger or during HIT. A dead body keeps falling
		// until it is on the ground.
		if( state != STATES.TRIGGER_WAIT &&
		   ( !IsDead() || !groundInfo.OnGround )  && state != STATES.HIT )
		{
			if( ( state == STATES.JUMP_UP_PAD ) )
			{
				vel += frameTime.GetStep() * jumpPadGravityVec;
			}
			else
			{
				vel += frameTime.GetStep() * gravityVec;
			}
			
			// Down is negative Y, so maxFallSpeedY is the lower bound on vel.Y.
			if (vel.Y < maxFallSpeedY)
			{
				vel.Y = maxFallSpeedY;
			}
			
			oldPos = Pos;
			
			Pos = pos + vel * frameTime.GetStep();
			
			// While FALLING or on a jump pad the timer is not reloaded, so CollTest runs every
			// frame; otherwise it runs once per collTestTime.
			if (collTestTimer < 0 && state != STATES.HIT)
			{
				// Fall through ground faster (but not TOO much)
				if( state != STATES.FALLING && state != STATES.JUMP_UP_PAD )
				{
					collTestTimer = collTestTime;
				}
				
				CollTest();
			}
		}

		stateTime += step;
		groundInfo.GroundTimer += step;
		
		UpdateHead( frameTime, newThreadIndex );

		switch ( state )
		{
		case STATES.INIT:
			// Without an intro, INIT passes straight to STAND on the first update.
			if( !doIntro )
			{
				CurrentState = STATES.STAND;
			}
			break;
			
		case STATES.TRIGGER_WAIT:
			// On release the creature shows the spawn effect, turns left if the hero is on that
			// side and drops in FALLING. The setter then re-enables drawing and collision when
			// leaving TRIGGER_WAIT.
			if ( triggerVol.isActive() )
			{
				PlaySpawnEffect();
				
				if ( GetHero().Pos.X < pos.X )
				{
					FacingDirX = -1;
				}
				
				objToAttack = GetHero();

				CurrentState = STATES.FALLING;
			}
			break;
		
		case STATES.STAND:
		{
			if( MidGame.MoviePlaying || MidGame.NonHeroMoviePlaying )
			{
				return;
			}
			
			AimGuns(false);

			CheckAttack(frameTime);
			
			break;
		}
		case STATES.FALL_RECOVER:
			if (AnimDone())
			{
				if( doIntro )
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
			
			AimGuns(false);
			
			CalcWalkSpeed();
			
			// Plays a footstep sound and a light shake at frames 15 and 29 of the run cycle.
			if (JustPastFrame(15))
			{
				PlaySound("CaterfighterStepStart");
				MidGameAccess.CamShakeAndControllerVibration( LevelAccess.Rand, 1, 4, 400, 10, 10, 1000 );
			}
			else if (JustPastFrame(29))
			{
				PlaySound("CaterfighterStepEnd");
				MidGameAccess.CamShakeAndControllerVibration( LevelAccess.Rand, 1, 4, 400, 10, 10, 1000 );
			}
						
			CheckAttack(frameTime);
			
			break;

		case STATES.KNOCK_BACK:
			if (AnimDone())
			{
				CurrentState = STATES.STAND;
			}
			break;

		case STATES.HIT:
		{
			// The joint's scale follows shrinkRate, which shrinkRated lowers each step. Once the
			// scale reaches zero the section is gone: currentBodySection advances, changing the
			// idle pose, shoot animation and weapon, and the state returns to STAND.
			Joint j = GetJoint(bodySectionJoints[currentBodySection]);
			goreExplosion(j.DrawPos, MathHelp.AngToVector(j.drawInfo.angle+MathHelper.PiOver2));
			j.Scale += Vector2.One * shrinkRate * frameTime.GetStep();
			caterHead.Angle += headSpinRate * frameTime.GetStep();
			shrinkRate += shrinkRated * frameTime.GetStep();
			
			float sY = j.Scale.Y;
			
			if (sY <= 0)
			{
				++currentBodySection;
				j.Scale = Vector2.Zero;
				
				CurrentState = STATES.STAND;
				
				return;
			}
			else if (sY >= UniformScale*(maxExplodeScale))
			{
				shrinkDir = -1;
			}
			
			break;
		}
		
		case STATES.JUMP_UP_PAD:
			vel.X = jumpPadVel.X;
			if (stateTime > jumpPadLaunchTime)
				CurrentState = STATES.FALLING;
			break;
		
		case STATES.SHOOT:
		{
			AimGuns(true);
			shootState( newThreadIndex );
			
			switch( currentBodySection)
			{
			 // At frame 4, fires a spread of bombs from joint 236 with a base X speed of 0.05 to
			 // 0.15, each next bomb faster by 0.1 to 0.35. For example, 0.1 and 0.2 give 0.1, 0.3
			 // and 0.5, all with a Y speed of 0.2.
			 case 0:
			 {
				if (JustPastFrame(4))//shoot
				{
					float bombVelX = 0.1f * (float)MidGame.Rand.NextDouble()+0.05f;
					float bombVelInc = 0.25f * (float)MidGame.Rand.NextDouble()+0.1f;
					
					PlaySound("CaterfighterGrenadeLaunch");
					for( int i = 0; i < bombsToShoot; ++i )
					{
						CatTopShot newObj = (CatTopShot)CatTopShot.ObjListAccess.GetNew();
						
						if( newObj == null )
						{
							break;
						}
						
						newObj.Fire( CatTopShot.ObjListAccess, GetJoint(236).DrawPos, FacingDirX, FacingDirY, new Vector2(FacingDirX*bombVelX, 0.2f), newThreadIndex );
						
						bombVelX += bombVelInc;
					}
				}
				
				break;
			 }
			 // For as long as the animation lasts, fires a CatLaser from joint 237 toward the
			 // hero's PosSam every 50 steps.
			 case 1:
			 {
				shootTimer.update( step );
				
				//shoot homing plasma rifle!
				if ( shootTimer.isReady() )
				{
					PlaySound("CaterfighterLaser1");
					
					shootTimer.reset();

					CatLaser newObj = (CatLaser)CatLaser.ObjListAccess.GetNew();
					
					if( newObj != null )
					{
						Vector2 startPos = GetJoint(237).DrawPos;
						Vector2 toEnemy = ( GetHero().PosSam - startPos );
						
						newObj.Fire( CatLaser.ObjListAccess, startPos, FacingDirX, FacingDirY, toEnemy, newThreadIndex );
					}
				}
				
				break;
			}
			// Flames leave joint 238 along its angle. When facing left the angle is mirrored to pi
			// minus it, so 0.3 becomes about 2.84. flameTime is reset only when a flame was taken
			// from the pool.
			case 2:
			{
				ManyList manyList = ScarabFlame.ObjListAccess;
				
				flameTime.update( frameTime );
				if( flameTime.isReady() )
				{
					ScarabFlame newObj = (ScarabFlame)manyList.GetNew();
					
					if( newObj != null )
					{
						PlaySound("CaterfighterShootFire");
						
						flameTime.reset();
						
						Joint jt = GetJoint(238);
						
						if( jt == null )
						{
							return;
						}

						float angle = jt.drawInfo.angle;
						
						Vector2 startPos = jt.DrawPos;
						
						if( facingDirX < 0 )
						{
						   angle = -jt.drawInfo.angle;
						   angle += MathHelper.Pi;
						}
						
						Vector2 facingVec = MathHelp.AngToVector(angle);
						facingVec.Normalize();

						newObj.Fire( manyList, startPos,
						                facingDirX, 1,
						                facingVec,
						                newThreadIndex );
					}
					
				}
				
				break;
			 }
			}
			
			break;
		}
		
		case STATES.DIE:
			if (JustPastFrame(20))
				// Make foot strike on ground visually
			{
				PlaySound("CaterfighterDeath");
				PlaySound("CaterfighterStepEnd");
				MidGameAccess.CamShakeAndControllerVibration( LevelAccess.Rand, 4, 8, 800, 10, 10, 1000 );
			}
				
			// Dead collision is set up once per death. deadCollSet is cleared in SpawnInGameplay
			// and kept by QuickSave.
			if( !deadCollSet )
			{
				deadCollSet = true;
				
				if( fadesOnDeath )
				{
					CollOn = false;
				}
				else
				{
					SetDeadHitFlags();
				}
			}
			
			goreExplosion( caterHead.Pos, MathHelp.AngToVector(caterHead.Angle+MathHelper.Pi) );
			// After the death animation, a fading creature takes Alpha from 1 to 0 over bodyTimer
			// and then goes to DEAD; otherwise it stays as a visible corpse.
			if (AnimDone())
			{
				if( fadesOnDeath )
				{
					bodyTimer.update( frameTime.GetStep() );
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

			break;
			
		case STATES.DEAD_VISIBLE:
			
			// Gore flows from the head for the first 1000 of stateTime, then with an 8% chance per
			// frame until 5000, and then stops.
			if( stateTime < (1000) )
			{
				goreExplosion( caterHead.Pos, MathHelp.AngToVector(caterHead.Angle+MathHelper.Pi) );
			}
			else if( stateTime < (1000 * 5) )
			{
				if( MidGame.Rand.NextDouble() < ((0.08f)))
				{
					goreExplosion( caterHead.Pos, MathHelp.AngToVector(caterHead.Angle+MathHelper.Pi) );
				}
			}
			
			break;
		}
	
		GatherCollExtents( newThreadIndex );
	}
	
	public virtual void fireGun( int newThreadIndex )
	{
	
	}
	
	public override void PostUpdate( FrameTime frameTime )
	{
		base.PostUpdate( frameTime );
	}

	protected void AimGuns( bool useLastShot )
	{
	}

	/// <summary>
	/// Shared shoot timing: calls fireGun at gunShootFrame and returns to STAND when the animation
	/// ends. The per-section weapons in Update fire alongside it.
	/// </summary>
	protected virtual void shootState( int newThreadIndex )
	{
		if (JustPastFrame( gunShootFrame ))//shoot
		{
			fireGun( newThreadIndex );
			playFireSound();
		}
		
		if (AnimDone())
		{
			CurrentState = STATES.STAND;
		}
	}

	/// <summary>
	/// Returns true when the hit counted. Damage of zero or less and any hit during HIT are
	/// ignored. A counted hit can start HIT at a section threshold, cause death, or add up to a
	/// knockback on the ground.
	/// </summary>
	public override bool DamageHit( DamageInfo damage )
	{
		if( damage.amount <= 0 )
			return false;
		
		Vector2 awayVec = Vector2.UnitY;
		
		if( damage.hitColl != null )
		{
			awayVec = damage.hitPos - ((AnimNode)damage.hitColl).Pos;
		}
		else
		{
			awayVec = damage.hitPos - Pos;
		}
		
		awayVec.Normalize();
		
		
		if( state == STATES.HIT )
		{
			return false;
		}
		
		if( !invincible )
		{
			//this is a little redundent, but didn't want to change the function just for this.
			base.DamageHit( damage );
			
			// In video capture mode health stays unchanged.
			if( !MidGame.videoCaptureModeOn )
			  health -= DamageMod(damage.amount);
				
			//do once
			if( currentBodySection < bodyDamageThreshes.Length )
			{
				// Example: healthMax 1300, section 0, lastHealth 1300. A hit taking health from
				// 900 to 800 crosses 858, so HIT starts and lastHealth becomes 858. The next
				// threshold, 429, is checked only after HIT finishes and the section index reaches
				// 1.
				float newThresh = ( bodyDamageThreshes[currentBodySection] * healthMax );
				
				if( lastHealth > newThresh && health < newThresh )
				{
					lastHealth = newThresh;
					
					CurrentState = STATES.HIT;
					
					PlaySound("CaterfighterDamage");
				}
			}
			
			// Death returns before knockback, and a HIT set by the same hit is replaced by DIE.
			if (health <= 0 && !dead )
			{
				StandardDamageEffects( this, damage.hitPos, awayVec, 1 );
				
				health = 0;
				
				caterHead.DrawOn = false;
				
				PlaySound("CaterfighterDeath");
				
				
				CurrentState = STATES.DIE;
				
				return true;
			}
			
			if (health > 0 )
			{
				SetObjToAttack( damage.damager );
				
				PlayLayeredAnim( (int)ANIMS.GETHIT_LAYER, AnimBlend.defaultBlendTime, playSpeed);
				caterHead.PlayLayeredAnim( 2, AnimBlend.defaultBlendTime, playSpeed);

				knockbackTracker.addDamage( damage.amount );
				
				// knockbackTracker adds up damage. Knockback starts only on the ground and not
				// while already knocked back.
				if ( knockbackTracker.isReady() && CurrentState != STATES.KNOCK_BACK && groundInfo.OnGround )
				{
					CurrentState = STATES.KNOCK_BACK;
					PlaySound("CaterfighterDamage");
				}
				
				return true;
			}
		}
		
		return false;
	}

	/// <summary>
	/// When goreTimer is ready, launches 4 BloodHit and 10 BloodSpew particles toward goreAngle,
	/// then randomizes the timer. The calls made every frame in HIT, DIE and DEAD_VISIBLE therefore
	/// give spaced bursts.
	/// </summary>
	public void goreExplosion( Vector2 explodePos, Vector2 goreAngle )
	{
		if (goreTimer.isReady())
		{
			BloodHit.LaunchGroupSpread( 4, MidGameAccess, FxSparkLists.thisObj, explodePos, 0.3f, goreAngle, Vector2.One, 1 );
				
			BloodSpew.LaunchGroupSpread( 10, MidGameAccess, FxSparkLists.thisObj, explodePos, 0.3f, goreAngle, Vector2.One, 1f, 1 );

			goreTimer.RandomizeInternalTimer( MidGame.Rand );
		}
	}
	
	// Summary:
	//     This is called when the level changes.
	public override void LevelDestroy()
	{
		base.LevelDestroy();
		
		// Drops the head, the static pools and the template so none of them carries into the next
		// level.
		caterHead = null;
		
		LevelDestroyStatic();
		
		if( staticDrawNodeReference != null )
		{
			staticDrawNodeReference = null;
		}
	}
	
	/// <summary>
	/// Clears the head and projectile pools, then this class's own pool.
	/// </summary>
	public static void LevelDestroyStatic()
	{
		CaterfighterHead.LevelDestroyStatic();
		
		CatTopShot.LevelDestroyStatic();
		CatLaser.LevelDestroyStatic();
		
		ScarabFlame.LevelDestroyStatic();
		
		destroyObjList();
	}

	static int preMakeObjList = 10;
	
	
	private static ManyList objList = null;

	public static ManyList ObjListAccess
	{
		get
		{
			return objList;
		}
	}

	/// <summary>
	/// Creates the pool once with preMakeObjList instances, and DieAll leaves all of them free for
	/// GetNew.
	/// </summary>
	public static void SpawnObjList( GameObj obj, GameLayer useLayer )
	{
		if( objList == null )
		{
			objList = new ManyList();
			
			for( int i = 0; i < preMakeObjList; ++i )
			{
				SpawnObjForList( objList, obj, useLayer );
			}

			objList.DieAll();
		}
	}
	
	/// <summary>
	/// Takes a free pooled instance, or spawns and registers a new one, then sets its Maker.
	/// </summary>
	private static void SpawnObjForList( ManyList newManyList, GameObj obj, GameLayer useLayer )
	{
		Caterfighter newObj = (Caterfighter)objList.GetNew();
		
		if( newObj == null )
		{
			newObj = (Caterfighter)GameObj.SpawnObj( "Caterfighter", obj, obj, obj.Pos, 0, obj.Scale, 1, 1, obj.LevelAccess, useLayer, AddStyle.IN_SPECIFIC_LAYER );

			newObj.ManyNode = objList.AddNewObj( newObj );
			newObj.ManyListAccess = newManyList;

			obj.ASSERT( obj.DepthFull == 0, "DepthFull is not zero for this shot--probably an object in the wrong layer." );
		}
		
		newObj.Maker = obj;
	}

	/// <summary>
	/// objList is set to null before LevelDestroyStatic is called again, so the two methods stop
	/// after one round of calls to each other.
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

	static ObjScene staticDrawNodeReference = null;
	
	public override void InstantDeath( GameObj damager, int newThreadIndex )
	{
		InstantDeathBase( damager, newThreadIndex );
	}
	
	protected void SetDeadHitFlags()
	{
		//hit by anything, not really necessary since already dead
		HitFlagsOverride = CollNode.ALL_HIT_FLAGS;
	}
	
	/// <summary>
	/// The order must match QuickLoad exactly: base data, three bools as text lines, the section
	/// index, scale and alpha for each of the three joints, shrinkRate, goreTimer, then the head.
	/// </summary>
	public override void QuickSave( BinaryWriter fs )
	{
		base.QuickSave( fs );
  		AnimNode.AddTextLine( fs, hitsJumpthrough.ToString() );
  		AnimNode.AddTextLine( fs, deadCollSet.ToString() );
  		AnimNode.AddTextLine( fs, fadesOnDeath.ToString() );
  	
		GameObj.write( fs, currentBodySection );
	  	for (int i = 0; i < bodySectionJoints.Length; ++i)
	  	{
  		   GameObj.write( fs, GetJoint(bodySectionJoints[i]).Scale );
		   GameObj.write( fs, GetJoint(bodySectionJoints[i]).Alpha );
	  	}
	  	GameObj.write( fs, shrinkRate );
	  	
	  	goreTimer.saveState( fs );
	  	
	  	caterHead.QuickSave( fs );
	}
	
	/// <summary>
	/// Reads in QuickSave's order. The jumpthrough flags are applied again because
	/// envCollFlagsCurrent itself is not saved.
	/// </summary>
	public override void QuickLoad( BinaryReader sr )
	{
		base.QuickLoad( sr );
  		hitsJumpthrough = AnimNode.ReadBool( sr );
  		deadCollSet = AnimNode.ReadBool( sr );
  		fadesOnDeath = AnimNode.ReadBool( sr );
  		if(  hitsJumpthrough )
  		{
  			SetForJumpthrough();
  		}
  		
		GameObj.read( sr, ref currentBodySection );
	  	for (int i = 0; i < bodySectionJoints.Length; ++i)
	  	{
	  		Vector2 test = Vector2.Zero;
	  		float valTest = 0;
	  		
  		   GameObj.read( sr, ref test );
  		   
  		   GameObj.read( sr, ref valTest );
  		   
  		   GetJoint(bodySectionJoints[i]).Scale = test;
  		   GetJoint(bodySectionJoints[i]).Alpha = valTest;
	  	}
	  	
	  	GameObj.read( sr, ref shrinkRate );
	  	
	  	goreTimer.loadState( sr );
	  	
	  	caterHead.QuickLoad( sr );
	  	
	}
	
	/// <summary>
	/// Adds the damage sound as the sight cue.
	/// </summary>
	public override void playSightSound()
	{
		base.playSightSound();
		
		PlaySound("CaterfighterDamage");
	}
}
