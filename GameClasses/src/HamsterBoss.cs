/*
 * Runs a boss enemy as a state machine. The boss starts inside a rolling wheel, fights on foot
 * once the wheel breaks, and later retreats into linked tubes. PostLoad has to run before Update:
 * it spawns the wheel helper, resolves the editor links into tubes, stage volumes and a trigger
 * volume, and enters INIT, whose numbered sub-steps play the intro. The CurrentState setter does
 * the one-time entry work for each state. Update applies physics, collision, wheel contact damage
 * and per-state logic every frame. DamageHit lowers health, advances currentStage at health
 * thresholds and starts DIE at zero. Many fields are shared between these paths, including
 * inWheel, inTube, seekSpot/nextState, currentStage and didDamage.
 */
using System;
using Microsoft.Xna.Framework;
using System.IO;


/// <summary>
/// Boss with three phases tracked by currentStage, from 0 up to healthThreshes.Length, which the
/// editor links below attach to level objects.
/// </summary>
[LevEditClass]
public class HamsterBoss : BossBase
{
	/// <summary>
	/// Static initializers run in textual order, so the derived scales below are computed once from
	/// this value; changing it later does not update them.
	/// </summary>
	public static float hamsterScale = 0.7f;

	/// <summary>
	/// With hamsterScale 0.7 this gives 0.392, and bombScale gives 0.35.
	/// </summary>
	public static float wheelScale = 0.56f*hamsterScale ;
	public static float bombScale = 0.5f*hamsterScale;

	/// <summary>
	/// 200 * 0.7 = 140. It serves as the down-probe length while in the wheel, as the divisor that
	/// turns horizontal travel into wheel rotation, and as the dust offset below the wheel.
	/// </summary>
	private static float colRad = 200 * hamsterScale;

	/// <summary>
	/// Values are cast to int and passed to PlayAnim as animation ids; IDLE and RUN are pinned to 0
	/// and 1 and the rest count up from there, so inserting an entry shifts every id after it.
	/// </summary>
	public enum ANIMS
	{
		IDLE = 0,
		RUN = 1,
		CIRCLE_RUN,
		TONGUE_LASH,
		BACKSPIKES,
		SHOOT_BOMBS,
		BARF_LOW,
		BARF_HIGH,
		KNOCK_BACK,
		TURN_AROUND,
		GET_HIT,
		DIE,
		CRAWL_UP,
		CRAWL_DOWN,
	};

	/// <summary>
	/// Frame at which the spike sound plays; MELEE deals spike damage on frames after it and before
	/// 26, which is frames 19 to 25.
	/// </summary>
	static private int spikesOutFrame = 18;

	/// <summary>
	/// Sizes tubes and tubeNums; the three Tube links write slots 0 to 2, and closestTubeToSam
	/// loops a literal 3, so the count has to stay 3.
	/// </summary>
	static private int nofTubes = 3;
	static int nofStages = 3;

	/// <summary>
	/// Fractions of healthMax that end each stage: with healthMax 8000 the thresholds are 6000,
	/// 4000 and 3200. Once currentStage reaches 3, DamageHit checks no more thresholds.
	/// </summary>
	static private float[] healthThreshes = { 0.75f,0.5f, 0.4f };
	/// <summary>
	/// Both are compared with stateTime in DIE: past dieTime, IsDead turns true and enemies are
	/// cleared once; past dieTimeFull the boss becomes DEAD. The fade-out also spans dieTimeFull.
	/// </summary>
	static private float dieTime = 3000;
	static private float dieTimeFull = 7000;



	#region Links

	/// <summary>
	/// The link properties store editor object ids in tubeNums and stageNums; PostLoad resolves
	/// only ids greater than 0, and leaves the other slots null.
	/// </summary>
	[LevEditGameObjLink]
	public int Tube1Link
	{
		get
		{
			return tubeNums[0];
		}
		set
		{
			tubeNums[0] = value;
		}
	}
	[LevEditGameObjLink]
	public int Tube2Link
	{
		get
		{
			return tubeNums[1];
		}
		set
		{
			tubeNums[1] = value;
		}
	}
	[LevEditGameObjLink]
	public int Tube3Link
	{
		get
		{
			return tubeNums[2];
		}
		set
		{
			tubeNums[2] = value;
		}
	}
	/// <summary>
	/// The stage volumes are triggered in DamageHit as each health threshold is crossed, and
	/// deactivated on entering DIE.
	/// </summary>
	[LevEditGameObjLink]
	public int Stage1Vol
	{
		get
		{
			return stageNums[0];
		}
		set
		{
			stageNums[0] = value;
		}
	}
	[LevEditGameObjLink]
	public int Stage2Vol
	{
		get
		{
			return stageNums[1];
		}
		set
		{
			stageNums[1] = value;
		}
	}
	[LevEditGameObjLink]
	public int Stage3Vol
	{
		get
		{
			return stageNums[2];
		}
		set
		{
			stageNums[2] = value;
		}
	}
	/// <summary>
	/// Resolved in PostLoad into triggerVol; INIT sub-step 0 waits for that volume to become
	/// active, so it has to resolve to an object.
	/// </summary>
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
	/// Resolved and cast to MovieDirectorVolume when DIE is entered, then forced on.
	/// </summary>
	[LevEditGameObjLink]
	public int DyingMovieDirectorLink
	{
		get
		{
			return dyingMovieDirectorLink;
		}
		set
		{
			dyingMovieDirectorLink = value;
		}
	}
	#endregion

	protected static int gunJointId = 12;
	/// <summary>
	/// Upward speed set when landing on a Jumppad; a wall hit while rolling in the wheel uses four
	/// times this value.
	/// </summary>
	private static float jumpPadUpVel = 1.0f;
	/// <summary>
	/// A slot stays null when its link id is 0 or less, yet the INIT, tube and seek code index
	/// tubes[1], tubes[exitTube] and tubes[i] without checks.
	/// </summary>
	GameObj[] tubes = new GameObj[nofTubes];//these are positioned at the middle of the tube, facepart-wise
	int[] tubeNums = new int[nofTubes];

	Volume[] stages=new Volume[nofStages];
	int[] stageNums=new int[nofStages];

	/// <summary>
	/// Number of thresholds crossed so far. checkAttack allows bombs only above 1, and BOMB scales
	/// its grenade count by currentStage - 1.
	/// </summary>
	int currentStage = 0;
	/// <summary>
	/// Active volume awaited by INIT sub-step 0.
	/// </summary>
	GameObj triggerVol = null;
	protected int triggerLink = -1;
	int dyingMovieDirectorLink = -1;

	/// <summary>
	/// Spaces the blood, shake and death sound bursts during DIE.
	/// </summary>
	DelayTimer bloodTimer = new DelayTimer(300);	//counterweight to spurting blood shots

	/// <summary>
	/// Makes KillAllEnemiesAndSpawners run a single time during DIE.
	/// </summary>
	bool killedAllEnemies = false;


	/// <summary>
	/// Joint ids used as the centers of the spike hit areas in MELEE.
	/// </summary>
	int[] backSpikes = new int[] { 253, 254, 255 };
	/// <summary>
	/// Zero is treated as unset: the collision tests then seed it from Pos. The probes start from
	/// the previous frame's position and store the current one at the end.
	/// </summary>
	Vector2 lastPos = Vector2.Zero;

	/// <summary>
	/// 700 * 0.7 = 490. It is the forward wall-probe length, the melee range, the forward offset of
	/// the swipe zone and the wheel's contact radius.
	/// </summary>
	float forwardTest = 700 * hamsterScale;
	/// <summary>
	/// Set by the caller just before downTest: colRad (140) in the wheel, walkHeight (105) on foot.
	/// </summary>
	float downTestLength = 0;

	//wheel activities
	bool inWheel = true;
	/// <summary>
	/// Mirrored by FacingDirX in Update: facing -1 puts the wheel center at Pos + (50, 350).
	/// </summary>
	Vector2 wheelOffset = new Vector2(-50, 350);
	/// <summary>
	/// Forward launch velocity for high vomit, multiplied by FacingDirX.
	/// </summary>
	Vector2 vomitVelBase = new Vector2(0.01f, 0);
	int mouthJoint = 10;
	float wheelDamage = 10;
	/// <summary>
	/// Cooldown for wheel contact damage: it is reset when the hit lands on a SamSkelObj, and
	/// didDamage is cleared only once it runs out.
	/// </summary>
	DelayTimer wheelDamageTimer = new DelayTimer(1000);

	/// <summary>
	/// Chooses the low barf, set when Sam is underground; checkAttack clears it, so randomly picked
	/// vomits are high.
	/// </summary>
	bool vomitDown = false;
	/// <summary>
	/// Reset on every RUN entry and randomized in checkAttack, so on foot an attack is rolled each
	/// time it expires.
	/// </summary>
	DelayTimer checkAttackTimer = new DelayTimer(5000);
	/// <summary>
	/// Spaces Marshhopper spawns inside the vomit frame window.
	/// </summary>
	DelayTimer hopperTimer = new DelayTimer(400);
	DelayTimer bombTimer = new DelayTimer(500);
	int[] grenadeJoints = new int[] { 17, 14 };
	int currentGrenadeJoint = 0;
	/// <summary>
	/// bombsLeft is set on BOMB entry and drops by one per grenade fired; the animation repeats
	/// until it reaches 0 or below.
	/// </summary>
	int bombsToShoot = 3;
	int bombsLeft = 0;

	/// <summary>
	/// Per-step acceleration and speed caps; the wheel's values are used while inWheel and the run
	/// values once on foot.
	/// </summary>
	float rollAccel = 0.0001f;
	public float maxRollVel = 0.8f;
	protected float playSpeed = 1.3f;
	protected float runPlaySpeed = 4.0f;
	private float grenadeAnimPlaySpeed = 2.0f;

	float oldHealth = 0;

	float spikeSpeed = 0.6f;
	float tongueSpeed = 1.1f;

	/// <summary>
	/// Horizontal offset of the ground probe taken ahead of the boss.
	/// </summary>
	float collTestDist = 400;
	float walkHeight = 150 * hamsterScale;
	float runAccel = 0.004f;
	public float maxRunVel = 0.4f;

	/// <summary>
	/// On foot, if Sam is more than 800 behind the facing direction, the boss turns around.
	/// </summary>
	float samMinDis = 800;

	/// <summary>
	/// When set, gravity and both collision tests are skipped, so tube motion is driven only by
	/// vel.
	/// </summary>
	protected bool inTube = false;
	/// <summary>
	/// Together with seekSpot, seekX and seekTestJoint this is a pending move: RUN walks until
	/// joint seekTestJoint is within 50 of seekX, then enters nextState.
	/// </summary>
	Enemy.STATES nextState = Enemy.STATES.VOMIT;
	bool seekSpot = false;
	float seekX = 0;
	int seekTestJoint = 0;

	/// <summary>
	/// After the wheel breaks, the wheel keeps updating until explodeTimer runs out, and then stops
	/// being drawn.
	/// </summary>
	bool exploding = true;
	DelayTimer explodeTimer = new DelayTimer(5000);

	/// <summary>
	/// Set while Sam is more than underGroundThresY below the boss; underGroundX holds Sam's X from
	/// the first frame of that.
	/// </summary>
	bool samUnderground = false;
	float underGroundX = 0;
	float underGroundThresY = 200;

	//seek section
	DelayTimer tubeTimer = new DelayTimer(1000);
	/// <summary>
	/// Tube index used for exits and for INIT; getExitTube returns 1 as well. tubeDist is both the
	/// vertical offset for tube placement and the climb distance.
	/// </summary>
	int exitTube = 1;
	float tubeDist = 1000;

	//INIT activities
	Vector2 startPos = Vector2.Zero;
	/// <summary>
	/// INIT sub-step 0 to 6. Each sub-step advances by incrementing this and assigning INIT again,
	/// which re-runs the setter and resets stateTime.
	/// </summary>
	int initState = 0;
	DelayTimer initTimer = new DelayTimer(1000);
	/// <summary>
	/// Repeats the click sound during the wheel unfold.
	/// </summary>
	DelayTimer clickTimer = new DelayTimer(50);

	float spikeDamageAmount = 15;
	/// <summary>
	/// Passed as the two size arguments of the spike hit area, which sits at each spike joint
	/// shifted by spikeDamageOff.
	/// </summary>
	Vector2 spikeDamageSize = new Vector2(300, (float)420);
	Vector2 spikeDamageOff = new Vector2(0, -100);
	/// <summary>
	/// Added to a hero hit by spikes (away from the facing side) or by the tongue (toward it).
	/// </summary>
	Vector2 spikeLaunch = new Vector2(0.04f, 0.03f);

	DelayTimer bloodDelay = new DelayTimer(700);

	/// <summary>
	/// Set when the wheel starts dropping in INIT and cleared after the post-explosion timer; Draw
	/// checks it.
	/// </summary>
	bool drawWheel = false;

	/// <summary>
	/// Spawned in PostLoad with AddStyle.DONT_ADD; this class itself updates, draws, debug-draws,
	/// saves, loads and destroys it.
	/// </summary>
	HamsterWheelCenter wheelCenter;

	/// <summary>
	/// Sets the maximum health only; PostLoad fills health from it.
	/// </summary>
	public override void Initialize(Level newLevel, Vector2 startPos, string objName)
	{
		base.Initialize(newLevel, startPos, objName);
		drawNodeName = "";
		gameplayName = "monsters\\hamsterboss";

		healthMax = 8000f; 
	}

	/// <summary>
	/// The setter calls base first, stores the state and resets stateTime, then does entry work.
	/// Assigning the current state again restarts it, and INIT relies on this to run its sub-step
	/// entries.
	/// </summary>
	override public Enemy.STATES CurrentState
	{
		get
		{
			return state;
		}
		set
		{
			base.CurrentState = value;
			state = value;
			stateTime = 0;
			switch (state)
			{
				case Enemy.STATES.INIT:
					switch (initState)
					{
						case 0:
							// Y grows upward here (downTest probes down by subtracting Y), so the
							// boss starts tubeDist above the middle tube, and the wheel is put
							// there with its velocity cancelled.
							Pos = new Vector2(tubes[1].Pos.X, tubes[1].Pos.Y + tubeDist);
							wheelCenter.Pos = Pos;
							wheelCenter.AddVelocity(-wheelCenter.GetVelocity());
							break;
						case 1:
							initTimer.reset();
							break;
						case 2:
							wheelCenter.Dropping = true;
							// The wheel drops at fixed X 832; Update clamps it at Y 421.
							wheelCenter.Pos = new Vector2(832, wheelCenter.Pos.Y);
							break;
						case 3:
							wheelCenter.Dropping = false;
							wheelCenter.Unfolding = true;
							vel = Vector2.Zero;
							// Sub-step 3 sends the boss down the tube rotated -90° at 0.16 per
							// step unit; inTube keeps gravity and collision off during the
							// descent.
							Pos = new Vector2(tubes[1].Pos.X, tubes[1].Pos.Y + tubeDist);
							vel.X = 0;
							vel.Y = -0.16f;
							PlayAnim((int)ANIMS.RUN, AnimBlend.defaultBlendTime, playSpeed);
							inTube = true;
							Angle = -(float)Math.PI*0.5f;
							break;
						case 6:
							wheelCenter.Unfolding = false;
							// Registers the boss as current only here, after the intro finishes
							// crawling out.
							MidGame.BossCurrent = this;
							vel.X = 0;
							PlayAnim((int)ANIMS.BACKSPIKES, AnimBlend.defaultBlendTime, spikeSpeed);
							break;

					}
					break;
				case Enemy.STATES.IDLE:
					PlayAnim((int)ANIMS.IDLE, AnimBlend.defaultBlendTime, playSpeed);
					break;
				case Enemy.STATES.RUN:
					checkAttackTimer.reset();
					if (inWheel)
					{
						PlayAnim((int)ANIMS.CIRCLE_RUN, AnimBlend.defaultBlendTime, playSpeed);
					}
					else
					{
						PlayAnim((int)ANIMS.RUN, AnimBlend.defaultBlendTime, runPlaySpeed);
					}
					break;
				case Enemy.STATES.FALLING:
					PlayAnim((int)ANIMS.CIRCLE_RUN, AnimBlend.defaultBlendTime, playSpeed);
					break;
				case Enemy.STATES.TURNING:
					vel.X = 0;
					PlayAnim((int)ANIMS.TURN_AROUND, AnimBlend.defaultBlendTime, playSpeed);
					break;
				case Enemy.STATES.MELEE:
					vel.X = 0;
					PlayAnim((int)ANIMS.BACKSPIKES, AnimBlend.defaultBlendTime, spikeSpeed);
					didDamage = false;
					break;
				case Enemy.STATES.SWIPE:
					vel.X = 0;
					PlayAnim((int)ANIMS.TONGUE_LASH, AnimBlend.defaultBlendTime, tongueSpeed);
					didDamage = false;
					break;
				case Enemy.STATES.VOMIT:
					vel.X = 0;
					float vomitAnimSpeed = 0.4f;
					if (vomitDown)
					{
						PlayAnim((int)ANIMS.BARF_LOW, AnimBlend.defaultBlendTime, vomitAnimSpeed);
					}
					else
					{
						PlayAnim((int)ANIMS.BARF_HIGH, AnimBlend.defaultBlendTime, vomitAnimSpeed);
					}
					didDamage = false;
					break;
				case Enemy.STATES.BOMB:
					vel.X = 0;
					PlayAnim((int)ANIMS.SHOOT_BOMBS, AnimBlend.defaultBlendTime, grenadeAnimPlaySpeed);
					// 3 * (currentStage - 1): 3 at stage 2 and 6 at stage 3. With two grenades per
					// loop, stage 2 fires 3, then 1, then -1 left, so 4 grenades if every GetNew
					// succeeds.
					bombsLeft = bombsToShoot*(currentStage-1);
					break;
				case Enemy.STATES.DIE:
					CollOn = false;
					// The cast and ForceOn need DyingMovieDirectorLink to resolve to a
					// MovieDirectorVolume.
					MovieDirectorVolume d = (MovieDirectorVolume)ConnectObj(dyingMovieDirectorLink);
					d.ForceOn();
					MidGame.BossCurrent = null;
					vel.X = 0;
					PlayAnim((int)ANIMS.DIE, AnimBlend.defaultBlendTime, playSpeed);
					didDamage = false;
					for (int i = 0; i < stages.Length; i++)
					{
						if (stages[i] != null)
						{
							stages[i].deactivate();
						}
					}
					break;
				case Enemy.STATES.ENTERING_TUBE:
					// Collision is turned off for the climb and comes back on at EXITING_TUBE.
					vel = Vector2.Zero;
					PlayAnim((int)ANIMS.CRAWL_UP, AnimBlend.defaultBlendTime, playSpeed);
					inTube = true;
					CollOn = false;
					break;
				case Enemy.STATES.IN_TUBE:
					vel = Vector2.Zero;
					PlayAnim((int)ANIMS.RUN, AnimBlend.defaultBlendTime, playSpeed);
					break;
				case Enemy.STATES.EXITING_TUBE:
					vel = Vector2.Zero;
					// Places the boss tubeDist above exitTube, rotated and moving down at 0.32,
					// twice the intro speed.
					Pos = new Vector2(tubes[exitTube].Pos.X, tubes[exitTube].Pos.Y + tubeDist);
					vel.X = 0;
					vel.Y = -0.32f;
					PlayAnim((int)ANIMS.RUN, AnimBlend.defaultBlendTime, playSpeed);
					inTube = true;
					Angle = -(float)Math.PI*0.5f;
					CollOn = true;
					break;
			}
		}
	}

	/// <summary>
	/// Needs all three tube links and the trigger link resolved for INIT to work. It spawns the
	/// wheel, prepares the Marshhopper and grenade pools that GetNew draws from later, and enters
	/// INIT at sub-step 0.
	/// </summary>
	public override void PostLoad()
	{
		base.PostLoad();
		UniformScale = hamsterScale;

		// The wheel is spawned at the boss position and scale and linked back to the boss through
		// setParentHamster.
		wheelCenter=(HamsterWheelCenter)GameObj.SpawnObj("GameClasses.HamsterWheelCenter", wheelCenter, this,
				Pos, 0.0f, Scale, 1, 1, LevelAccess, layer, GameObj.AddStyle.DONT_ADD);

		wheelCenter.setParentHamster(this);

		CollOn = true;
		Marshhopper.SpawnObjList(this, layer);
		HamsterGrenade.SpawnObjList(this, layer);
		// oldHealth then holds the last threshold crossed, and DamageHit uses it to detect
		// crossings.
		health = healthMax;
		oldHealth = health;
		triggerVol = ConnectObj(triggerLink);

		if (triggerVol != null)
		{
		}

		for (int i = 0; i < stages.Length; i++)
		{
			if(stageNums[i]>0)
				stages[i] = ConnectVolume(stageNums[i]);
		}

		for (int i = 0; i < tubes.Length; i++)
		{
			if(tubeNums[i]>0)
				tubes[i] = ConnectObj(tubeNums[i]);
		}


		vel = Vector2.Zero;

		// With initState 0, this positions the boss above the middle tube.
		CurrentState = Enemy.STATES.INIT;
		FacingDirX *= -1;

		explodeTimer.reset();
	}

	/// <summary>
	/// Ground and wall handling while rolling. Ground is lost only when both the probe under
	/// lastPos and the probe collTestDist ahead miss. A forward wall hit backs the boss off,
	/// reverses its facing and pops it upward.
	/// </summary>
	private void wheelCollTest()
	{
		CollSharedInfo info = CollSharedInfo.collShared[updateThreadIndex];

		if (lastPos == Vector2.Zero)
		{
			lastPos = Pos;
		}

		Vector2 sPos = lastPos;
		Vector2 ePos = Pos;

		downTestLength = colRad;
		// Multiplying the offset by 0 makes this first probe start directly at lastPos.
		if (!downTest(ref info, lastPos + new Vector2(collTestDist * FacingDirX*0,0)))
		{
			info.generalCollHit.Reset();
			if (!downTest(ref info, lastPos + new Vector2(collTestDist * FacingDirX, 0)))
			{
				groundInfo.OnGround = false;
			}
		}

		if (vel.X != 0)
		{
			sPos = lastPos;
			ePos = new Vector2(sPos.X + facingDirX * forwardTest, sPos.Y);

			Vector2 dirVec = ePos - sPos;
			dirVec.Normalize();

			info.generalCollHit.Reset();
			debugDraw.DrawLine(sPos, ePos, Vector3.UnitZ);
			if (level.LineCollFull(this, CollNode.MOVE, sPos, ePos, info.generalCollHit))
			{
				if (!info.generalCollHit.startInside)
				{
					// Puts the boss forwardTest short of the hit point along the probe: facing +1
					// with a hit at X 1000 gives X 510.
					Pos = new Vector2((info.generalCollHit.pos - dirVec * forwardTest).X, pos.Y);
					vel.X = 0;
					FacingDirX = -FacingDirX;
					vel.Y = jumpPadUpVel * 4;
					PlaySound("ExplosionKamikaze");
				}
			}
		}

		lastPos = pos;

	}

	/// <summary>
	/// Does nothing while Sam is underground. Sam within 490 on either side starts MELEE; otherwise
	/// Sam within 245 of the point 490 ahead starts SWIPE. Example with the boss at X 0 facing +1:
	/// Sam at 300 gives melee, Sam at 600 gives swipe (|490 - 600| = 110), and Sam at -600 gives
	/// neither.
	/// </summary>
	public bool checkProximityAttack()
	{
		HeroObj hObj = GetHero();
		if (samUnderground)
			return false;
		if (Math.Abs(hObj.PosSam.X - Pos.X) < forwardTest)
		{
			CurrentState = Enemy.STATES.MELEE;
			return true;
		}
		else if (Math.Abs(Pos.X + forwardTest * FacingDirX - hObj.PosSam.X) < forwardTest*0.5f)
		{
			CurrentState = Enemy.STATES.SWIPE;
			return true;
		}
		return false;

	}

	/// <summary>
	/// Ground and wall handling on foot, using walkHeight. The ahead probe runs first, so a ledge
	/// ahead can finish a seek before the ground check below.
	/// </summary>
	private void walkCollTest()
	{
		CollSharedInfo info = CollSharedInfo.collShared[updateThreadIndex];

		if (lastPos == Vector2.Zero)
		{
			lastPos = Pos;
		}

		Vector2 sPos = lastPos;
		Vector2 ePos = Pos;

		downTestLength = walkHeight;
		if (!downTest(ref info, lastPos + new Vector2(collTestDist * FacingDirX, 0)))
		{
			info.generalCollHit.Reset();
			if (!downTest(ref info, lastPos + new Vector2(collTestDist * FacingDirX*0, 0)))
			{
				groundInfo.OnGround = false;
			}
			// A missing floor ahead counts as arriving for any pending move except ENTERING_TUBE,
			// which has to reach its tube X.
			if(seekSpot && nextState!=Enemy.STATES.ENTERING_TUBE)
			{
				CurrentState = nextState;
				seekSpot = false;
				return;
			}
		}

		if (vel.X != 0)
		{
			sPos = lastPos;
			ePos = new Vector2(sPos.X + facingDirX * forwardTest, sPos.Y);

			Vector2 dirVec = ePos - sPos;
			dirVec.Normalize();

			info.generalCollHit.Reset();
			debugDraw.DrawLine(sPos, ePos, Vector3.UnitZ);
			if (level.LineCollFull(this, CollNode.MOVE, sPos, ePos, info.generalCollHit))
			{
				if (!info.generalCollHit.startInside)
				{
					Pos = new Vector2((info.generalCollHit.pos - dirVec * forwardTest).X, pos.Y);
					vel= Vector2.Zero;
					// A wall ends a pending move in the same way; otherwise the boss turns around.
					if(seekSpot && nextState!=Enemy.STATES.ENTERING_TUBE)
					{
						seekSpot = false;
						CurrentState = nextState;
					}
					else
					{
						CurrentState = Enemy.STATES.TURNING;
					}
				}
			}
		}

		lastPos = pos;

	}

	/// <summary>
	/// Casts downTestLength down from newStartPos against MOVE and COLL nodes and returns false on
	/// a miss or when the cast starts inside. On a hit it ends FALLING, lets a Jumppad launch the
	/// boss unless it is dead, or settles landing speed, then snaps Pos.Y so the ground lies
	/// exactly downTestLength below.
	/// </summary>
	protected bool downTest(ref CollSharedInfo cInfo, Vector2 newStartPos)
	{
		Vector2 sPos = newStartPos;
		Vector2 ePos = sPos;
		ePos.Y -= downTestLength;
		Vector2 dVec = ePos - sPos;
		float dis = dVec.Length();
		dVec.Normalize();

		cInfo.generalCollHit.Reset();
		debugDraw.DrawLine(sPos, ePos, Vector3.UnitZ);
		if (level.LineCollFull(this, CollNode.MOVE | CollNode.COLL, sPos, ePos, cInfo.generalCollHit))
		{
			if (!cInfo.generalCollHit.startInside)
			{
				if (CurrentState == Enemy.STATES.FALLING)
				{
					CurrentState = Enemy.STATES.IDLE;
				}

				if ((cInfo.generalCollHit.HitObj is Jumppad)  && !IsDead())
				{
					vel.Y = jumpPadUpVel;
				}
				else
				{
					if (!groundInfo.OnGround)
					{
						// Only the wheel bounces: a landing at vel.Y -0.8 rebounds at 0.4, while
						// landings at 0.5 or slower, or on foot, stop dead.
						if (Math.Abs(vel.Y) > 0.5f && inWheel)
						{
							vel.Y = -vel.Y * 0.5f;
						}
						else
						{
							vel.Y = 0;
						}
						groundInfo.OnGround = true;
					}
					else
					{
						vel.Y = 0;
					}
				}
				Pos = new Vector2(Pos.X,
					(cInfo.generalCollHit.pos - dVec * downTestLength).Y);
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Componentwise lerp: (0,0) to (10,20) at 0.5 gives (5,10).
	/// </summary>
	public static Vector2 lerpVector(Vector2 v1, Vector2 v2, float amount)
	{
		Vector2 v = Vector2.Zero;
		v.X = MathHelper.Lerp(v1.X, v2.X, amount);
		v.Y = MathHelper.Lerp(v1.Y, v2.Y, amount);
		return v;
	}

	/// <summary>
	/// Next(10) &lt; 5 succeeds for 0 to 4, so half the time. After stage 1 half the picks are
	/// BOMB; the rest split evenly between high VOMIT and SWIPE.
	/// </summary>
	public void checkAttack()
	{
		checkAttackTimer.RandomizeInternalTimer(MidGame.Rand);
		HeroObj hObj = GetHero();
		vomitDown = false;
			if (currentStage > 1)
			{
				if (MidGame.Rand.Next(10) < 5)
				{
					CurrentState = Enemy.STATES.BOMB;
					return;
				}
			}
			if (MidGame.Rand.Next(10) < 5)
			{
				CurrentState = Enemy.STATES.VOMIT;
			}
			else
				CurrentState = Enemy.STATES.SWIPE;
	}

	/// <summary>
	/// Turns true only after dieTime within DIE, so during the early part of dying the boss still
	/// counts as alive; DamageHit also checks health &lt;= 0 for that stretch.
	/// </summary>
	public override bool IsDead()
	{
		if (state == Enemy.STATES.DIE && stateTime > dieTime)
			return true;
		return false;
	}

	/// <summary>
	/// Per frame: advance timers; while not dead, check whether Sam is underground, move and
	/// collide, then drive the wheel; after the wheel breaks, run its explosion; last, run the
	/// current state's logic.
	/// </summary>
	public override void Update(FrameTime frameTime, int newThreadIndex)
	{
		base.Update(frameTime, newThreadIndex);
		stateTime += frameTime.GetStep();
		checkAttackTimer.update(frameTime);
		HeroObj hObj = GetHero();

		if (!IsDead())
		{
			// On foot, re-entering RUN redirects the boss to stand over the X where Sam went under
			// and barf downward from the mouth joint.
			if (hObj.PosSam.Y - pos.Y < -underGroundThresY && state!=Enemy.STATES.INIT)
			{
				if (!samUnderground)
				{
					underGroundX = hObj.PosSam.X;
					samUnderground = true;
				}
				if (CurrentState == Enemy.STATES.RUN)
				{
					CurrentState = Enemy.STATES.RUN;
					seekSpot = true;
					seekX = underGroundX;
					vomitDown = true;
					nextState = Enemy.STATES.VOMIT;
					seekTestJoint = mouthJoint;
				}
			}
			else
			{
				samUnderground = false;
			}

			float oldXPos = pos.X;
			// During INIT sub-step 0 the boss stays put. Later INIT sub-steps move by vel without
			// gravity or collision.
			if (state != Enemy.STATES.INIT || initState>0)
			{
				if (!inTube && state!=Enemy.STATES.INIT)
				{
					vel += frameTime.GetStep() * gravityVec;
				}
				Pos = pos + vel * frameTime.GetStep();
				if (state != Enemy.STATES.INIT)
				{
					if (inWheel)
					{
						wheelCollTest();
					}
					else if (!inTube)
					{
						walkCollTest();
					}
				}
				GatherCollExtents(newThreadIndex);
			}

			if (inWheel && state!=Enemy.STATES.INIT)
			{

				wheelCenter.Pos =Pos+wheelOffset*new Vector2(FacingDirX,1);

				wheelCenter.Update(frameTime, newThreadIndex);

				// Rolling rotation: moving 14 units right lowers the wheel angle by 14 / 140 =
				// 0.1.
				wheelCenter.Angle -= (float)(pos.X - oldXPos)/colRad;


				/////////melee attack for wheel
				wheelDamageTimer.update(frameTime);
				// Clearing didDamage re-arms AttackDamageFull, which skips entirely while
				// didDamage is set.
				if (wheelDamageTimer.isReady())
				{
					didDamage = false;
				}
				{
					GameObj gObj = AttackDamageFull(wheelCenter.Pos, forwardTest, wheelDamage, CollNode.ALL_HERO, DamageInfo.Style.CONTACT, newThreadIndex);
					if (gObj != null)
					{
						if (gObj is SamSkelObj)
						{
							wheelDamageTimer.reset();
						}
					}
				}

			}
		}

		// explodeTimer only counts after the wheel breaks, so the wheel is shown for about 5000
		// step units afterwards.
		if (!inWheel && exploding)
		{
			explodeTimer.update(frameTime);
			if (explodeTimer.isReady())
			{
				exploding = false;
				drawWheel = false;
			}
			wheelCenter.Update(frameTime, newThreadIndex);
		}

		switch (CurrentState)
		{
			case Enemy.STATES.INIT:
				switch (initState)
				{
					case 0:
						// Waits for the trigger volume to be active, then lets initTimer run out
						// before moving on.
						if (triggerVol.isActive())
						{
							initTimer.update(frameTime);
							if (initTimer.isReady())
							{
								initTimer.reset();
								initState++;
								CurrentState = Enemy.STATES.INIT;
								bloodDelay.reset();
							}
						}
						break;
					case 1:
						initTimer.update(frameTime);
						bloodDelay.update(frameTime);
						// Blood and bone bursts come out 200 above exitTube at randomized
						// intervals until sub-step 1 is 3000 old.
						Vector2 bloodPos=tubes[exitTube].Pos + Vector2.UnitY * 200;
						if (bloodDelay.isReady())
						{
							BloodSpew.LaunchGroupSpread(6, MidGameAccess, FxSparkLists.thisObj, bloodPos,
								(float)Math.PI * 0.25f, -Vector2.UnitY*3,
								new Vector2(3), 1, 0);
							bloodDelay.RandomizeInternalTimer(MidGame.Rand);
								
							if(MidGame.allowGoreChunks)
							{
							BoneChunks.LaunchGroupSpread(2, this, MidGameAccess, FxSparkLists.thisObj, bloodPos,
								3, -Vector2.UnitY, new Vector2(0.6f, 0.6f),
								1f, 0.5f, 2, 0.5f, Color.White);
							BoneChunks.LaunchGroupSpread(2, this, MidGameAccess, FxSparkLists.thisObj, bloodPos,
								3, -Vector2.UnitY, new Vector2(0.6f, 0.6f),
								1f, 0.5f, 3, 0.3f, Color.White);
							BoneChunks.LaunchGroupSpread(2, this, MidGameAccess, FxSparkLists.thisObj, bloodPos,
								3, -Vector2.UnitY, new Vector2(0.6f, 0.6f),
								1f, 0.5f, 4, 0.4f, Color.White);
							}
						}

						if (stateTime > 3000)
						{
							initTimer.reset();
							initState++;
							CurrentState = Enemy.STATES.INIT;
							
						}
						break;
					case 2:
						// While Dropping, the wheel stays frozen for the first 2000, and the
						// return then skips the rest of Update.
						if(!wheelCenter.Dropping)wheelCenter.Update(frameTime, newThreadIndex);
						if (stateTime < 2000)
							return;
						initTimer.update(frameTime.GetStep());
						if(wheelCenter.Dropping)wheelCenter.Update(frameTime, newThreadIndex);
						drawWheel = true;
						// Within 5 of ground height 421: the first contact clamps, shakes and
						// resets stateTime; once 3000 have passed on the ground, sub-step 3
						// begins.
						if ((wheelCenter.Pos.Y - 421f) <= 5f)
						{
							wheelCenter.Pos = new Vector2(wheelCenter.Pos.X, 421);
							if (wheelCenter.Dropping)
							{
								PlaySound("ExplosionKamikaze");
								MidGameAccess.CamShakeAndControllerVibration(LevelAccess.Rand, 0.5f, 10, 800f, 10, 10, 1000);
								wheelCenter.Dropping = false;
								stateTime = 0;
								DustPuff.LaunchGroupSpread(8, MidGameAccess, FxSparkLists.thisObj,
									wheelCenter.Pos - Vector2.UnitY * colRad * 4,
									6,
									Vector2.UnitY, Vector2.One * 3, 4, 1, true, Color.White);
							}
							else
							{
								if (stateTime > 3000)
								{

									initTimer.reset();
									initState++;
									CurrentState = Enemy.STATES.INIT;
								}
							}
						}
						break;
					case 3:
						wheelCenter.Update(frameTime, newThreadIndex);
						initTimer.update(frameTime);
						clickTimer.update(frameTime);
						if (clickTimer.isReady())
						{
							PlaySound("Armorpickup");
							clickTimer.reset();
						}
						// Waits for the unfold to reach exactly 1 before the boss crawls out.
						if (wheelCenter.UnfoldPercent == 1)
						{
							initTimer.reset();
							initState++;
							CurrentState = Enemy.STATES.INIT;
						}
						break;
					case 4:
						// The descent from sub-step 3 stops within 10 of 400 above exitTube's
						// point.
						if (Math.Abs(Pos.Y - (tubes[exitTube].Pos.Y + 400)) < 10)
						{
							vel = Vector2.Zero;


							// The mouth joint is measured before and after switching to the
							// upright CRAWL_DOWN pose, and Pos is shifted by the difference so the
							// mouth does not jump on screen.
							Vector2 startPoint = GetJoint(mouthJoint).DrawPos;
							Angle = 0;
							PlayAnim((int)ANIMS.CRAWL_DOWN, AnimBlend.defaultBlendTime, playSpeed);
							PlayAnim((int)ANIMS.CRAWL_DOWN, AnimBlend.defaultBlendTime, playSpeed);
							RefreshSkel(newThreadIndex);
							Vector2 endPoint = GetJoint(mouthJoint).DrawPos;

							Pos = pos + startPoint - endPoint+new Vector2(0,0);
							RefreshSkel(newThreadIndex);

							initTimer.reset();
							initState++;
							CurrentState = Enemy.STATES.INIT;
						}
						break;
					case 5:
						if (JustPastFrame(24))
						{
							PlaySound("TherizFootstep");
							MidGameAccess.CamShakeAndControllerVibration(MidGame.Rand, 0.5f, 10, 300, 5, 5, 300);
						}
						// After the crawl the boss leaves the tube, and sub-step 6 plays the
						// back-spike display before RUN.
						if (AnimDone())
						{
							inTube = false;
							RefreshSkel(newThreadIndex);
							stateTime = 0;
							initState++;
							CurrentState = Enemy.STATES.INIT;
						}
						break;
					case 6:
						if (JustPastFrame(spikesOutFrame))
						{
							PlaySound("HamsterSpikesOut");
						}
						if (AnimDone())
						{
							CurrentState = Enemy.STATES.RUN;
						}
						break;
				}
				break;
			// Both branches resume RUN on the next frame, which restarts the run animation and the
			// attack timer.
			case Enemy.STATES.IDLE:
				if (inWheel)
				{
					CurrentState = Enemy.STATES.RUN;
				}
				else
				{
					CurrentState = Enemy.STATES.RUN;
				}
				break;
			case Enemy.STATES.RUN:
				if (inWheel)
				{
					// 0.0001 per step unit reaches the 0.8 cap after 8000 step units.
					vel.X += rollAccel * frameTime.GetStep() * facingDirX;
					if (Math.Abs(vel.X) > maxRollVel)
					{
						vel.X = maxRollVel*FacingDirX;
					}

					// The shake grows as speed drops and its frequency rises with proximity: at
					// full speed the amplitude is 0.5, at half speed 1.0; at 1000 away the
					// frequency is 4, at 500 it is 8.
					Vector2 sPos = Pos - GetHero().PosSam;
					float dis = sPos.Length();
					float maxDis = 2000;
					if (dis < maxDis && vel.X != 0 && dis != 0 )
					{
						float shake = 0.5f * (maxRollVel / Math.Abs(vel.X));
						float freq = 2 * (maxDis/dis);
						MidGameAccess.CamShakeAndControllerVibration(MidGame.Rand, shake, freq, 100, freq, freq, 1000);
					}
					if (vel.X != 0)
					{
						DustPuff.LaunchGroupSpread(3, MidGameAccess, FxSparkLists.thisObj,
							Pos - Vector2.UnitY * colRad, 6,
							Vector2.UnitY, Vector2.One, 1, 1, true, Color.White);
					}

					// Animation speed follows the roll: 0.8 gives 4.8.
					SetAnimSpeed(Math.Abs(vel.X) * 6);
				}
				else
				{
					Vector2 seekPos = GetHero().PosSam;
					if (seekSpot)
					{
						seekPos.X = seekX;
						Vector2 jPos = GetJoint(seekTestJoint).DrawPos;
						// The pending move completes when the test joint is within 50 of seekX; if
						// the boss has already gone more than 2000 past it, it turns around.
						if (Math.Abs(jPos.X - seekPos.X) < 50)
						{
							CurrentState = nextState;
							seekSpot = false;
							break;
						}
						else if ((jPos.X - seekPos.X) * FacingDirX > 2000)
						{
							CurrentState = Enemy.STATES.TURNING;
							break;
						}
						
					}
					else
					{
						// Without a pending move: attack if close, turn back if Sam is behind,
						// otherwise roll a random attack when the timer allows.
						if (checkProximityAttack()) break;
						if ((Pos.X - GetHero().PosSam.X) * FacingDirX > samMinDis)
						{
							CurrentState = Enemy.STATES.TURNING;
							break;
						}
						else if (checkAttackTimer.isReady())
						{
							checkAttack();
							break;
						}
					}
					vel.X += runAccel * frameTime.GetStep() * facingDirX;
					if (Math.Abs(vel.X) > maxRunVel)
					{
						vel.X = maxRunVel*FacingDirX;
					}
				}
				break;

			case Enemy.STATES.SHOOT:
				if (AnimDone())
				{
					CurrentState = Enemy.STATES.IDLE;
				}
				break;
			case Enemy.STATES.ENTERING_TUBE:
				// Two phases. While upright it waits for CRAWL_UP to end, then rotates +90°
				// keeping the mouth joint in place, records startPos and rises at 0.8. Once it is
				// more than tubeDist above startPos it becomes IN_TUBE.
				if (angle == 0)
				{
					if (AnimDone())
					{
						Vector2 startPoint = GetJoint(mouthJoint).DrawPos;
						PlayAnim((int)ANIMS.RUN, AnimBlend.defaultBlendTime, playSpeed * 2);
						PlayAnim((int)ANIMS.RUN, AnimBlend.defaultBlendTime, playSpeed * 2);
						Angle = (float)Math.PI*0.5f;

						RefreshSkel(newThreadIndex);
						startPos=pos;

						Vector2 endPoint = GetJoint(mouthJoint).DrawPos;

						Pos = pos + startPoint - endPoint;
						RefreshSkel(newThreadIndex);
						stateTime = 0;

						vel.X = 0;
						vel.Y = 0.8f;
					}
				}
				else
				{
					if (Math.Abs(startPos.Y - pos.Y) > tubeDist)
					{
						CurrentState = Enemy.STATES.IN_TUBE;
					}
				}
				break;
			case Enemy.STATES.IN_TUBE:
				tubeTimer.update(frameTime);

				if (tubeTimer.isReady())
				{

					// Each time tubeTimer is ready, one of three equally likely actions runs:
					// leave through the exit tube, spawn one Marshhopper at every tube, or drop
					// one grenade at every tube with a 2000 drop timer.
					switch (MidGame.Rand.Next(3))
					{
						case 0:
							exitTube = getExitTube();
							CurrentState = Enemy.STATES.EXITING_TUBE;
							break;
						case 1:
							for(int i=0;i<tubes.Length;i++)
							{
								Marshhopper mObj =(Marshhopper)Marshhopper.ObjListAccess.GetNew();
								if (mObj != null)
								{
									mObj.SpawnInGameplay(Marshhopper.ObjListAccess,
										tubes[i].Pos, Vector2.Zero, newThreadIndex);
								}
							}
							tubeTimer.reset();
							break;
						case 2:
							Vector2 velBase = vomitVelBase * FacingDirX ;
							ManyList mList = HamsterGrenade.ObjListAccess;
							for(int i=0;i<tubes.Length;i++)
							{
								HamsterGrenade grenade = (HamsterGrenade)HamsterGrenade.ObjListAccess.GetNew();
								if (grenade != null)
								{
									bombsLeft--;
									Vector2 dropVel = Vector2.Zero;
									Vector2 dropPos = tubes[i].Pos;

									grenade.Fire(mList, dropPos, FacingDirX, 1, dropVel, newThreadIndex);
									grenade.dropTimer = 2000;
								}
							}
							tubeTimer.reset();
							break;
					}
					
				}
				break;
			case Enemy.STATES.EXITING_TUBE:
				// Descends rotated until within 10 of 400 above the exit tube's point, then turns
				// upright with the mouth anchored and crawls out. The crawl has a footstep shake
				// at frame 24 and ends in RUN.
				if (angle == 0)
				{
					if (JustPastFrame(24))
					{
						PlaySound("TherizFootstep");
						MidGameAccess.CamShakeAndControllerVibration(MidGame.Rand, 0.5f, 10, 300, 5, 5, 300);
					}
					if (AnimDone())
					{
						inTube = false;
						RefreshSkel(newThreadIndex);
						stateTime = 0;

						CurrentState = Enemy.STATES.RUN;
					}
				}
				else
				{
					if ((Pos.Y-(tubes[exitTube].Pos.Y+400))<10)
					{
						vel = Vector2.Zero;


						Vector2 startPoint = GetJoint(mouthJoint).DrawPos;
						Angle = 0;
						PlayAnim((int)ANIMS.CRAWL_DOWN, AnimBlend.defaultBlendTime, playSpeed);
						PlayAnim((int)ANIMS.CRAWL_DOWN, AnimBlend.defaultBlendTime, playSpeed);
						RefreshSkel(newThreadIndex);
						Vector2 endPoint = GetJoint(mouthJoint).DrawPos;

						Pos = pos + startPoint - endPoint+new Vector2(0,0);
						RefreshSkel(newThreadIndex);
					}
				}
				break;
			case Enemy.STATES.TURNING:
				// Facing flips only when the turn animation ends; IDLE then hands off to RUN.
				if (AnimDone())
				{
					FacingDirX = -FacingDirX;
					CurrentState = Enemy.STATES.IDLE;
				}
				break;
			case Enemy.STATES.MELEE:
				if (JustPastFrame(spikesOutFrame))
				{
					PlaySound("HamsterSpikesOut");
				}
				// Each back-spike joint gets its own hit area in frames 19 to 25, and a hit pushes
				// the hero opposite the facing direction.
				if (GetAnimFrame() > spikesOutFrame && GetAnimFrame() < 26)
				{
					for (int i = 0; i < backSpikes.Length; i++)
					{
						Joint jObj = GetJoint(backSpikes[i]);
						GameObj gObj = AttackDamageFull(jObj.DrawPos + spikeDamageOff, spikeDamageSize.X, spikeDamageSize.Y, spikeDamageAmount,
							CollNode.ALL_HERO, DamageInfo.Style.HEAVY_CONTACT, newThreadIndex);
						if (gObj != null)
						{
							hObj.AddVelocity(spikeLaunch * -FacingDirX);
						}
					}
				}
				if (AnimDone())
				{
					CurrentState = Enemy.STATES.IDLE;
				}
				break;

			case Enemy.STATES.SWIPE:
				if (JustPastFrame(10))
				{
					PlaySound("HamsterTongueAttack");
				}
				
				bool oldState = didDamage;
				{
					// The tongue area spans the X distance between joints 251 and 252 and is
					// centered half that ahead of 251: joints at 100 and 400, facing +1, give size
					// 300 centered at X 250.
					float damageSize = Math.Abs(GetJoint(251).DrawPos.X - GetJoint(252).DrawPos.X);
					GameObj gObj = AttackDamageFull(GetJoint(251).DrawPos + new Vector2(damageSize * 0.5f * FacingDirX, 0),
						damageSize, 100, spikeDamageAmount, CollNode.ALL_HERO, DamageInfo.Style.HEAVY_CONTACT, newThreadIndex);
					if (gObj != null)
					{
						gObj.AddVelocity(spikeLaunch * FacingDirX);
					}
					else if (oldState==false)
					{
						didDamage = false;
					}
				}
				if (AnimDone())
				{
					CurrentState = Enemy.STATES.IDLE;
				}
				break;

			case Enemy.STATES.VOMIT:
				hopperTimer.update(frameTime);
				if (JustPastFrame(14))
				{
					PlaySound("HamsterBarf");
				}
				// Marshhoppers spawn during frames 15 to 22, spaced by hopperTimer. A low barf
				// drops them straight down from 20 below the mouth; a high barf launches them
				// forward.
				if (GetAnimFrame() > 14 && GetAnimFrame() < 23 && hopperTimer.isReady())
				{
					hopperTimer.reset();
					Vector2 initVel = Vector2.Zero;
					Vector2 offsetPos = Vector2.Zero;



					if (vomitDown)
					{
						initVel = Vector2.Zero;
						initVel.Y -= 1f;
						offsetPos = new Vector2(0,-20);

					}
					else
					{
						initVel = vomitVelBase * FacingDirX;
					}

					Marshhopper mObj = (Marshhopper)Marshhopper.ObjListAccess.GetNew();
					if (mObj != null)
					{
						mObj.SpawnInGameplay(Marshhopper.ObjListAccess,
							GetJoint(mouthJoint).DrawPos + offsetPos, initVel, newThreadIndex);
					}
				}
				if (AnimDone())
				{
					CurrentState = Enemy.STATES.IDLE;
				}
				break;

			case Enemy.STATES.BOMB:
				bombTimer.update(frameTime);
				// Grenades fire at frames 11 and 23, alternating joints 17 and 14, with horizontal
				// velocity Next(-10,10)/15 (about -0.67 to 0.6) and upward 0.5.
				if (JustPastFrame(11)||JustPastFrame(23))
				{
					bombTimer.reset();
					ManyList mList = HamsterGrenade.ObjListAccess;
					{
						HamsterGrenade grenade = (HamsterGrenade)HamsterGrenade.ObjListAccess.GetNew();
						if (grenade != null)
						{
							Vector2 velBase = vomitVelBase * FacingDirX ;
							
							bombsLeft--;
							Vector2 dropVel = new Vector2(MidGame.Rand.Next(-10, 10) / 15f, 0.5f);
							// The index is post-incremented and then wrapped: 0 goes to 1, and 1
							// goes to 2, which wraps back to 0.
							Vector2 dropPos = GetJoint(grenadeJoints[currentGrenadeJoint++]).DrawPos;
							if (currentGrenadeJoint >= grenadeJoints.Length)
								currentGrenadeJoint = 0;
							grenade.Fire(mList, dropPos, FacingDirX, 1, dropVel, newThreadIndex);
						}
					}
				}
				if (AnimDone())
				{
					if (bombsLeft <= 0)
					{
						CurrentState = Enemy.STATES.IDLE;
					}
					else
					{
						PlayAnim((int)ANIMS.SHOOT_BOMBS, AnimBlend.defaultBlendTime, grenadeAnimPlaySpeed);
					}
				}
				break;
			case Enemy.STATES.DIE:
				// Sinks 0.01 per step unit and fades linearly over dieTimeFull (alpha 0.5 at
				// 3500). Blood bursts every bloodTimer interval; the shake and sound play only
				// until IsDead turns true.
				float step = frameTime.GetStep();
				Pos -= new Vector2(0, 0.01f) * step;
				Alpha = MathHelper.Lerp(1.0f, 0, stateTime / dieTimeFull);
				bloodTimer.update(step);
				if (bloodTimer.isReady())
				{
					if (!IsDead())
					{
						MidGameAccess.CamShakeAndControllerVibration(MidGame.Rand, 0.5f, 10, 300, 5, 5, 300);
						playDeathSound();
					}
					bloodTimer.reset();
					BloodHit.LaunchGroupSpread(2, MidGameAccess, FxSparkLists.thisObj,
						 Pos,
						6, Vector2.UnitY, new Vector2(4), 0);
					BloodSpew.LaunchGroupSpread(3, MidGameAccess, FxSparkLists.thisObj,
							Pos, 6, Vector2.UnitY, new Vector2(4), 1, 0);
					if (MidGame.allowGoreChunks)
					{
					BoneChunks.LaunchGroupSpread(2, this, MidGameAccess, FxSparkLists.thisObj, Pos,
						3, Vector2.UnitY, new Vector2(1), 1f, 1, 6, 0.5f, Color.Red);
					BoneChunks.LaunchGroupSpread(2, this, MidGameAccess, FxSparkLists.thisObj, Pos,
							3, Vector2.UnitY, new Vector2(2), 1f, 0.9f, 7, 0.3f, Color.Red);
					}
				}
				if (stateTime >= dieTime && !killedAllEnemies)
				{
					KillAllEnemiesAndSpawners(newThreadIndex);
					killedAllEnemies = true;
				}
				if (stateTime > dieTimeFull)
				{
					CurrentState = Enemy.STATES.DEAD;
				}
				break;
		}
	}

	/// <summary>
	/// Returns slot 1 of the tube slots.
	/// </summary>
	public int getExitTube()
	{
		return 1;
	}


	/// <summary>
	/// True when the hero lies on the side the boss faces; equal X gives false.
	/// </summary>
	public bool facingPlayer()
	{
		HeroObj hObj = GetHero();
		if ((hObj.Pos.X > Pos.X) && FacingDirX > 0)
			return true;
		else if ((hObj.Pos.X < Pos.X) && FacingDirX < 0)
			return true;
		return false;
	}

	/// <summary>
	/// The wheel is drawn before the boss body, and only while drawWheel is set.
	/// </summary>
	override public void Draw(GraphicsDeviceManager graphics, DebugDraw ddraw, CamInfo camInfo)
	{
		if (drawWheel)
		{
			wheelCenter.Draw(graphics, ddraw, camInfo);
		}
		base.Draw(graphics, ddraw, camInfo);
	}

	/// <summary>
	/// Returns false for non-positive damage and while invincible, and true to absorb hits once
	/// dying. In video capture mode health is not reduced. A threshold counts only when crossed
	/// downward from oldHealth, so one hit advances at most one stage: 7000 to 3000 reaches stage
	/// 1, and the next hit below 4000 reaches stage 2.
	/// </summary>
	override public bool DamageHit(DamageInfo damage)
	{
		if (damage.amount <= 0)
			return false;
		Vector2 hitNormal = Vector2.UnitY;

		if (IsDead() || health <= 0)
		{
			return true;
		}

		if (damage.hitColl != null)
		{
			hitNormal = damage.hitPos - ((AnimNode)damage.hitColl).Pos;
		}
		else
		{
			hitNormal = damage.hitPos - Pos;
		}
		hitNormal.Normalize();

		if (!Enemy.invincible)
		{
			base.DamageHit(damage);

			if (MidGame.videoCaptureModeOn)
			{
			}
			else
			{
				health -= Enemy.DamageMod(damage.amount);

				if (currentStage < healthThreshes.Length)
				{
					float threshHealth = healthThreshes[currentStage] * healthMax;
					if (health < threshHealth && oldHealth > threshHealth)
					{
						PlaySound("ScreechingHamsterHurt");
						oldHealth = threshHealth;
						// The first threshold breaks the wheel and drops the boss onto its feet.
						if (currentStage == 0)
						{
							inWheel = false;
							wheelCenter.explode();
							CurrentState = Enemy.STATES.FALLING;
							groundInfo.OnGround = false;
						}
						if (stages[currentStage] != null)
						{
							stages[currentStage].TriggerOn(0);

							// Past INIT in the enum order, the boss then walks to the tube nearest
							// Sam and climbs in, measured from joint 0.
							if ((int)state > (int)(Enemy.STATES.INIT))
							{
								CurrentState = Enemy.STATES.RUN;
								seekSpot = true;
								seekX = tubes[closestTubeToSam()].Pos.X;
								nextState = Enemy.STATES.ENTERING_TUBE;
								seekTestJoint = 0;
							}
						}
						currentStage++;

					}
				}
				else
				{
				}
			}

			// oldHealth starts at healthMax and afterwards holds only threshold values, so this
			// runs for the killing hit.
			if (health <= 0 && oldHealth > 0)
			{
				Enemy.StandardDamageEffects(this, damage.hitPos, hitNormal, 1);

				health = 0;
				PlaySound("ScreechingHamsterHurt");
				CurrentState = Enemy.STATES.DIE;
				return true;
			}
			else
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Picks the nearest of the three tubes to Sam's position, using closeDis 0 as "no candidate
	/// yet".
	/// </summary>
	public int closestTubeToSam()
	{
		Vector2 samSPos = GetHero().PosSam;
		float closeDis = 0;
		int closeTubeNum = 0;
		for (int i = 0; i < 3; i++)
		{
			Vector2 sPos = tubes[i].Pos;
			float curDis = (sPos - samSPos).Length();
			if (curDis < closeDis || closeDis == 0)
			{
				closeTubeNum = i;
				closeDis = curDis;
			}
		}
		return closeTubeNum;
	}

	/// <summary>
	/// Hits at most one target per didDamage cycle. The boss's own collision is turned off during
	/// the circle query and restored afterwards. hitNormal points from the target toward the boss
	/// and is normalized unless zero. didDamage is set only when the target accepts the damage, but
	/// the hit object is returned either way.
	/// </summary>
	protected GameObj AttackDamageFull(Vector2 attackPos,
		float rad, float damageAmount, int collFlags, DamageInfo.Style damageStyle, int newThreadIndex)
	{
		GameObj gObj = null;
		if (!didDamage)
		{
			CollSharedInfo cInfo = CollSharedInfo.collShared[newThreadIndex];
			cInfo.generalCollHit.Reset();
			bool oldHitState = collOn;
			collOn = false;
			{
				Vector2 circleAttackPos = attackPos;
				debugDraw.DrawCircle(circleAttackPos, rad / 2, Vector3.UnitX);
				if (level.CircleColl(this, collFlags, circleAttackPos, rad, cInfo.generalCollHit))
				{

					cInfo.damageInfo.Setup(damageAmount, cInfo.generalCollHit.pos, cInfo.generalCollHit.normal,
						cInfo.generalCollHit.collNode, damageStyle, this);
					GameObj hitObj=(GameObj)cInfo.generalCollHit.gameObj;
					cInfo.damageInfo.hitNormal = Pos - hitObj.Pos;
					if (cInfo.damageInfo.hitNormal != Vector2.Zero)
					{
						cInfo.damageInfo.hitNormal.Normalize();
					}
					cInfo.damageInfo.hitPos = hitObj.Pos;
					if (hitObj.DamageHit(cInfo.damageInfo))
					{
						didDamage = true;
					}
					gObj = hitObj;
				}
			}
			if (oldHitState)
			{
				collOn = true;
			}
		}
		return gObj;
	}

	/// <summary>
	/// The wheel is torn down here and the reference cleared, after the static pools are released.
	/// </summary>
	public override void LevelDestroy()
	{
		base.LevelDestroy();

		LevelDestroyStatic();

		if (wheelCenter != null)
		{
			wheelCenter.LevelDestroy();
			wheelCenter = null;
		}

	}

	/// <summary>
	/// Releases the static data of every helper type this boss spawns.
	/// </summary>
	new public static void LevelDestroyStatic()
	{
		Marshhopper.LevelDestroyStatic();
		HamsterGrenade.LevelDestroyStatic();
		HamsterWheelCenter.LevelDestroyStatic();
		HamsterWheelSection.LevelDestroyStatic();

	}

	#region Save-load

	/// <summary>
	/// QuickLoad reads these back in the same order; currentStage goes as a text line rather than a
	/// binary value.
	/// </summary>
	public override void QuickSave(BinaryWriter fs)
	{
		base.QuickSave(fs);

		GameObj.write(fs, inWheel);
		AnimNode.AddTextLine(fs, this.currentStage.ToString());
		GameObj.write(fs, drawWheel);
		GameObj.write(fs, inTube);
		tubeTimer.saveState(fs);
		wheelCenter.QuickSave(fs);
	}

	public override void QuickLoad(BinaryReader sr)
	{
		base.QuickLoad(sr);

		GameObj.read(sr, ref inWheel);
		// Parses the text line written by AddTextLine.
		currentStage = AnimNode.ReadIntInternational(sr);
		// The boss bar is restored only when the boss was fighting when saved. The check uses the
		// state that base.QuickLoad restored; IsDead is true only late in DIE, so the states are
		// tested.
		if (state != Enemy.STATES.INIT && state != Enemy.STATES.DIE && state != Enemy.STATES.DEAD)
		{
			MidGame.BossCurrent = this;
		}
		GameObj.read(sr, ref drawWheel);
		GameObj.read(sr, ref inTube);
		tubeTimer.loadState(sr);

		// loadId consumes an id entry ahead of the wheel's data; its values are not used.
		int loadWheelIndex = -1;
		string name = string.Empty;
		GameObj.loadId(sr, ref loadWheelIndex, ref name);

		wheelCenter.QuickLoad(sr);

	}

	#endregion Save-load

	/// <summary>
	/// Draws the wheel's debug output before the boss's own.
	/// </summary>
	override public void DebugDraw(DebugDraw ddraw)
	{
		wheelCenter.DebugDraw(ddraw);
		base.DebugDraw(ddraw);
	}
}
