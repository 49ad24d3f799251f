using System;
using System.Linq;
using System.IO;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

[LevEditClass]
public class Femikaze : Enemy
{
	/// <summary>
	/// Holds the looping scream cue; null means no scream is playing, which stops a second cue from
	/// starting.
	/// </summary>
	protected Cue screamSound;

	protected GameObj specialAttackObj = null;

	public int SpecialAttackObjLink
	{
		// Setting the link to anything but -1 also looks up and connects the object, so QuickLoad
		// only needs to write the link.
		get { return specialAttackObjLink; }
		set
		{
			specialAttackObjLink = value;
			if (specialAttackObjLink != -1)
			{
				specialAttackObj = ConnectObj(specialAttackObjLink);
			}
		}
	}
	protected int specialAttackObjLink = -1;

	protected float playSpeedAdd = 0.2f;
	protected float playSpeedBase = 1.3f;
	protected float playSpeed = 1.3f;
	protected float playSpeedDef = 1.3f;

    protected float damagePercent = 1.0f;

	protected float footDownTestLen = 0.0f;
	/// <summary>
	/// The foot probe length is 250 plus a random -5..19, so feet do not all touch down on the same
	/// frame.
	/// </summary>
	protected static float footDownTestLenBase = 250.0f;	// Made for enemy class, but I'm putting it here for now
	public static int footDownTestLenVar = 5;

	private static float realFallTime = 1000.0f;

    private enum ANIMS
    {
        STAND,
        FALL,
        FALL_RECOVER,
        RUN,
        DIE,
        KNOCKBACK,

        GETHIT_LAYER,
    }

    private static float femScale = 0.45f;

    public override Enemy.STATES CurrentState
    {
        get { return state; }
        set
        {
            Enemy.STATES oldCurState = state;
            float newBlendTime = AnimBlend.defaultBlendTime;

            // Only leaving FALLING uses a short 50 blend; other states use the default blend.
            switch (oldCurState)
            {
                // Falling into a crevice keeps retriggering the falling state,
                // which keeps overriding the previous fall animation and thus causing the
                // crashing jitter
                case STATES.FALLING:
                    // A short blend out of FALLING stops repeated fall states from jittering.
                    newBlendTime = 50;  
                    break;
            }

            state = value;
            // stateTime restarts on every state change, including setting the same state again,
            // so timed states such as JUMP_UP_PAD count from the last assignment.
            stateTime = 0.0f;

            switch (state)
            {

                case STATES.STAND:
                    {
                        vel = Vector2.Zero;
                        PlayAnim((int)ANIMS.STAND, newBlendTime, playSpeedDef);
                        break;
                    }

                case STATES.FALLING:
                    {
                        PlayAnim((int)ANIMS.FALL, AnimBlend.defaultBlendTime, playSpeedDef);
                        break;
                    }

                case STATES.FALL_RECOVER:
                    {
                        vel = Vector2.Zero;
                        PlayAnim((int)ANIMS.FALL_RECOVER, AnimBlend.defaultBlendTime, playSpeedDef);
                        break;
                    }

                case STATES.RUN:
                    {
                        // Femikaze only moves in one direction
                        CalcWalkSpeed();
                        PlayAnim((int)ANIMS.RUN, newBlendTime, playSpeed);
                        break;
                    }

                case STATES.JUMP_UP_PAD:
                    {
                        vel.Y = 0;
                        PlayAnim((int)ANIMS.FALL, AnimBlend.defaultBlendTime, playSpeedDef);
                        break;
                    }

                // Note that this will only happen when the enemy dies while standing
                // There is another instance for the enemy death during running
                case STATES.DIE:
                    PlayAnim((int)ANIMS.DIE, AnimBlend.defaultBlendTime, 1f);
                    health = 0f;
                    dead = true;
                    CollOn = false;
                    vel = Vector2.Zero;
                    break;

                // Knocked back when injured during run
                case STATES.KNOCK_BACK:
                    vel.X = 0.0f;
                    PlayAnim((int)ANIMS.KNOCKBACK, AnimBlend.defaultBlendTime, playSpeed);
                    knockbackTracker.reset();
                    break;

                // Needed a way to trap the dead state with stopScream().
                case STATES.DEAD:
                    // Entering DEAD stops the scream before Die, so the cue cannot outlive the
                    // enemy.
                    stopScream();
                    Die();
                    break;
            }
        }   
    }
    public override void playDeathSound()
    {
        base.playDeathSound();
        stopScream();
    }

    public override void playWalkSound()
    {
        base.playWalkSound();
        playScream();
    }

    public override void playWoundSound()
    {
        base.playWoundSound();
        PlaySound("BeheadedWound");
    }

    public override void playFireSound()
    {
        base.playFireSound();
    }

    public void playScream()
    {
        if (screamSound == null)
        {
            screamSound = PlaySoundFull("AttackFemikaze");
            // The scream starts at zero volume; SetVolume in Update raises it while the enemy
            // lives.
            screamSound.SetVariable("setVolume", 0f);
        }
    }

    public void stopScream()
    {
        if (screamSound != null)
        {
            screamSound.Stop(AudioStopOptions.Immediate);
            screamSound = null;
        }
    }

    public override void playSightSound()
    {
        base.playSightSound();
        PlaySound("BeheadedSight");
    }

    public override void Initialize(Level newLevel, Vector2 startPos, string objName)
	{
	    base.Initialize(newLevel, startPos, objName);

		// An empty draw node keeps a Femikaze made without gameplay setup from being drawn.
		drawNodeName = ""; // Do not make generic femikaze!!!!!
		gameplayName = "monsters\\femikaze";
		healthMax = 15;
	}

	public override void PostLoad()
	{
	    base.PostLoad();

        knockbackTracker = new DamageTimeTracker(1f, 1f);

        UniformScale = femScale;

        health = healthMax;

        // The run animation speed is randomized to 1.3..1.5 per enemy, and it also scales the
        // attack check interval.
        playSpeed = playSpeedBase + (float)level.Rand.NextDouble( ) * playSpeedAdd;

        CurrentState = STATES.INIT;
        ClearGround();
        CollOn = true;

        walkSpeed = 0.215f;
        // The walk speed is randomized to just above the hero's default speed (+0.1..0.11), so a
        // Femikaze catches up with a walking hero.
        walkSpeedBase = HeroObj.walkSpeedDef + 0.1f;
        walkSpeedAdd = 0.01f;
        walkSpeed = walkSpeedAdd*(float)( level.Rand.NextDouble( ) ) + walkSpeedBase;

        // Also builds the explosion pool used when this enemy detonates.
        KamikazeExplosion.SpawnExplodeList(this, level.fxSparkListsLayer);

        // Called to stop any scream left from before; the base death sound also plays.
        playDeathSound();

        footDownTestLen = footDownTestLenBase + (float)LevelAccess.Rand.Next( -footDownTestLenVar, footDownTestLenVar * 4 );

		oldPos = Pos;

		objToAttack = GetHero();	// Run towards HERO!!!!

        // Fix for small cracks
        turnAroundRangeX = System.Math.Abs(SoldierBase.forwardTestLen * Scale.X);
	}

	public void SpawnInGameplay(ManyList newManyList, Vector2 newPos, Vector2 startVel, int newThreadIndex)
	{
		manyList = newManyList;
		// Reset comes first, then the state and fields are set again, so a recycled pool object
		// starts like a new one.
		Reset();
        CurrentState = STATES.STAND;
		Pos = newPos;
		vel = Vector2.Zero;
		health = healthMax;
		dead = false;
		Angle = 0;
		CollOn = true;
		RefreshSkel(newThreadIndex);
		objToAttack = GetHero();

        damagePercent = 1.0f;
        // Every spawn returns to horizontal-distance detonation; callers wanting true proximity
        // set it after spawning.
        blowUpTrueProximity = false;
	}

    public float DamagePercent
    {
        get { return damagePercent; }
        set { damagePercent = value; }
    }

    public bool blowUpTrueProximity = false;

	private float collTestTimer = 0f;

    private DelayTimer sparksTimer = new DelayTimer(100f);
    private static Vector2 sparkScale = new Vector2(.3f, .3f);
    private static int[] sparksJointId = new int[] { 460, 461 };

	private void CollTest()
    {
	    CollSharedInfo collShared = CollSharedInfo.collShared[updateThreadIndex];

        // Foot
		Vector2 oldPt = oldPos;
		// The foot probe points along vertical travel: down when falling or standing, up when
		// rising.
		int dirY = (vel.Y > 0) ? 1 : -1;	// If he's going up too fast, it's like trying to test his feet
		Vector2 newPt = Pos + dirY * footDownTestLen * UniformScale * Vector2.UnitY;
		collShared.generalCollHit.Reset();
        debugDraw.DrawLine( oldPt, newPt, Vector3.UnitZ );
		if (level.LineCollFull(this, envCollFlags, oldPt, newPt, collShared.generalCollHit))
		{
			if ( checkForJumpPad( collShared ) ) return;

			// In case of "holes" (crevice between slopes or rocks)
			// The ground check stops the falling animation, roll animation jitter
			if ((collShared.generalCollHit.collNode.HitFlags & CollNode.BARRIER) != 0 && collShared.generalCollHit.startInside && vel.Y <= 0f
				&& groundInfo.OnGround)
			{
				vel.Y = 0;
				pos.Y = oldPos.Y; // This keeps him from falling if he collides with a edge where two floors meet in the center and pushes it into rock
			}
            // invisible block added for the griefers
            else if (collShared.generalCollHit.collNode != null
                && ((collShared.generalCollHit.collNode.HitFlags & CollNode.OBSTACLE) != 0
                    || ((collShared.generalCollHit.collNode.HitFlags & CollNode.BARRIER) != 0
                        && !collShared.generalCollHit.startInside
                        && vel.Y <= 0f)))
			{
                collTestTimer = 0.0f;
				Vector2 back = collShared.generalCollHit.pos - newPt;
                // Snaps onto the hit point and one unit above it so the next probe does not start
                // inside the ground.
                Pos = pos + back - Vector2.UnitY;
				if ( collShared.generalCollHit.startInside )
				{
				    // Starting inside the surface gives no usable contact point, so he goes back
				    // to where he was last frame.
				    Pos = oldPos;
				}
				vel.Y = 0f;
				if (!groundInfo.OnGround)
				{
					// A landing counts only when moving down and not already grounded; a dead body
					// lands without changing state.
					if (dirY < 0)
					{
                        if (!IsDead())
                        {
						    CurrentState = STATES.FALL_RECOVER;
                        }
						NewGround(collShared.generalCollHit.HitObj, collShared.generalCollHit.pos, collShared.generalCollHit.normal, 
							true, collShared.generalCollHit.collNode.HitFlags);
					}
				}
				groundInfo.lastGroundPos = collShared.generalCollHit.pos;
				groundInfo.lastGroundNormal = collShared.generalCollHit.normal;
			}			
		}
		else
		{
			// He starts falling only after realFallTime (1000) without ground, so short gaps do
			// not trigger a fall.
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

		// Now determine where this little bastard is falling.
		// Foward beam
		oldPt = oldPos;
		// dirY is used as horizontal direction from here on; with no X speed the facing decides.
		dirY = (vel.X > 0) ? 1 : -1;
        if ( vel.X == 0 ) dirY = FacingDirX;

		if (CurrentState == STATES.FALLING)
		{
			// While falling the probe goes backwards from the old position, pushing him out of
			// walls he is falling beside.
			newPt = oldPt - SoldierBase.forwardTestLen * dirY * UniformScale * Vector2.UnitX;
			collShared.generalCollHit.Reset();
            debugDraw.DrawLine( oldPt, newPt, Vector3.UnitZ );
			if (level.LineCollFull(this, envCollFlags, oldPt, newPt, collShared.generalCollHit))
			{
				if(!collShared.generalCollHit.startInside && collShared.generalCollHit.collNode != null && (collShared.generalCollHit.collNode.HitFlags & CollNode.OBSTACLE) !=0)
				{
                    collTestTimer = 0.0f;
					Vector2 back = collShared.generalCollHit.pos - newPt;
                    Pos = pos + back - Vector2.UnitX;

                    if ((vel.X > 0 && facingDirX > 0) || (vel.X < 0 && facingDirX < 0))
					{
                        vel.X = 0;
                        if (CurrentState == STATES.RUN) CalcWalkSpeed();
					}
				}
			}
		}

        // Check to see if BG terrain is in front of the enemy
		oldPt = oldPos;

		// A wall ahead stops him; in RUN he also turns around and gets a new speed.
		newPt = Pos + SoldierBase.forwardTestLen * dirY * UniformScale * Vector2.UnitX;
		collShared.generalCollHit.Reset();
        debugDraw.DrawLine( oldPt, newPt, Vector3.UnitZ );
		if (level.LineCollFull(this, envCollFlags, oldPt, newPt, collShared.generalCollHit))
		{
			if(!collShared.generalCollHit.startInside && collShared.generalCollHit.collNode != null && (collShared.generalCollHit.collNode.HitFlags & CollNode.OBSTACLE) != 0)
			{
                collTestTimer = 0.0f;
				Vector2 back = collShared.generalCollHit.pos - newPt;
                Pos = pos + back - Vector2.UnitX;
                // does not reverse like the sam!
                if ((vel.X > 0 && facingDirX > 0) || (vel.X < 0 && facingDirX < 0))
				{
                    vel.X = 0;
                    if (CurrentState == STATES.RUN)
                    {
                        FacingDirX = -FacingDirX;
                        CalcWalkSpeed();
                    }
				}
			}
		}
    }

    private static float checkAttackTime = 100.0f;
    private float checkAttackTimer = 100.0f;

    // If it doesn't see an enemy in READY level or in RUN, it resets the
    // set of enemies to attack and gets a new enemy to attack
    private void CheckAttack(FrameTime frameTime)
    {
        checkAttackTimer -= frameTime.GetStep( );

        if ( checkAttackTimer <= 0 )
        {
            // minimum distance to player before triggering the thing to run
            checkAttackTimer = playSpeed * checkAttackTime;
            if ( objToAttack != null && !objToAttack.IsDead( ) )
            {
                Vector2 objPos = objToAttack.Pos;
                float dx = Math.Abs( objPos.X - Pos.X );
                float dy = Math.Abs( objPos.Y - Pos.Y );

                // This allows me to turn around and face them
                if ( objPos.X < pos.X && facingDirX > 0 )
                {
                    FacingDirX = -1;
                }
                else if ( objPos.X > pos.X && facingDirX < 0 )
                {
                    FacingDirX = 1;
                }

                // How close the player is to the kamikaze, in one instance, we don't even
                // check the horizontal distance of the player to the kamikaze but their
                // true proximity, as in, the player could be closer on the y axis while
                // the function is telling the kamikaze that it should not run and explode
                // this is only used in a last stand situation to create a bit of help for
                // the player, though still leaving random situations where kamikazes could
                // spawn on top or next to a player in which the above would not solve the
                // problem.
                if (blowUpTrueProximity)
                {
                    // Last-stand mode: any direction within twice the explosion radius detonates.
                    if ((objPos - Pos).Length() < KamikazeExplosion.explodeDamageRadius * 2)
                    {
                        CurrentState = STATES.EXPLODE_DEAD;
                        return;
                    }
                }
                else if (dx < KamikazeExplosion.explodeDamageRadius - 50.0f)
                {
                    CurrentState = STATES.EXPLODE_DEAD;
                    return;
                }


                // Reaching here means he is out of range and keeps or starts running.
                if ( CurrentState != STATES.RUN )
                {
                    CurrentState = STATES.RUN;
                }

                // Same in both cases, as in, blowUpTrueProximity can be set
                if ( CurrentState == STATES.RUN )
                {
                    CalcWalkSpeed();
                }   
            }
        }
    }

    private void UpdateSparks(float timeStep)
    {
        sparksTimer.update(timeStep);

        if ( sparksTimer.isReady( ) )
        {
            sparksTimer.reset( );

            for ( int i = 0; i < sparksJointId.Length; ++i )
            {
                Joint sparksJnt = GetJoint( sparksJointId[i] );
                Vector2 spawnPos = sparksJnt.DrawPos;
                float spawnAngle = sparksJnt.drawInfo.angle;
                if ( facingDirX < 0 )
                {
                    // Mirrors the joint angle for a left-facing body so sparks point the right
                    // way.
                    spawnAngle = -spawnAngle - (float)( Math.PI );
                }
                SparkHit.LaunchGroupSpread( 1, MidGameAccess, FxSparkLists.thisObj, spawnPos, 0.2f,
                                            MathHelp.AngToVector( spawnAngle ),
                                            sparkScale + MathHelp.RandVector2( level.Rand, 0.1f ), true, Color.White );
            }
        }
    }

    public override void PlaySpawnEffect( )
    {
        ElectricSpawnSparks.LaunchGroupSpread( 8, MidGameAccess, FxSparkLists.thisObj, Pos,
                100.0f, (float)( 2 * Math.PI ), Vector2.UnitY, new Vector2( 1.5f, 1.5f ),
                Color.White );
        FlashObj.LaunchGroupSpread( 1, MidGameAccess, FxSparkLists.thisObj, Pos, 2.0f, 12f, 400f,
                Color.White );

        PlaySound( "SpawnEffect" );
    }

    public override void Update(FrameTime frameTime, int newThreadIndex)
    {
        float timeStep = frameTime.GetStep( );

        // Blood is requested before base.Update runs on the detonation frame.
        if (CurrentState == STATES.EXPLODE_DEAD)
        {
            BloodSplatRequestPool( );
            Enemy.makeBlood = true;
        }
        base.Update(frameTime, newThreadIndex);

        if ( !IsDead( ) )
        {
            UpdateSparks( timeStep );
            SetVolume( ref screamSound );
        }

        // During movies he keeps animating and sparking but does not move, think or collide.
        if (MidGame.MoviePlaying || MidGame.NonHeroMoviePlaying)
            return;

		collTestTimer -= timeStep;
        if (CurrentState == STATES.JUMP_UP_PAD)
        {
            vel = vel + frameTime.GetStep() * jumpPadGravityVec;
        }
        else
        {
            vel = vel + frameTime.GetStep() * gravityVec;
        }
        // oldPos is saved before moving so CollTest probes from last frame's position.
        oldPos = Pos;
        Pos = pos + vel * frameTime.GetStep();
        CollTest();
        stateTime += timeStep;
        groundInfo.GroundTimer += timeStep;

		switch (state)
		{
			case STATES.INIT:
				CurrentState = STATES.STAND;
				break;
            case STATES.STAND:
                CheckAttack( frameTime );
				break;
            case STATES.RUN:
                playWalkSound();
                // Check for GCA Injury
                if (knockbackTracker.isReady())
                {
                    CurrentState = STATES.KNOCK_BACK;
                }
                else
                {
                    CheckAttack( frameTime );
                }
                break;
            case STATES.JUMP_UP_PAD:
                vel.X = jumpPadVel.X;
                if (stateTime > jumpPadLaunchTime)
                {
                    CurrentState = STATES.FALLING;
                }
                break;
            case STATES.EXPLODE_DEAD:
                playDeathSound();
                // DEAD is set first; its setter stops the scream and calls Die, and the explosion
                // is still made this frame.
                CurrentState = STATES.DEAD;

                // Blow it up!
                Vector2 radExplodeVec = new Vector2(2.8f);
                KamikazeExplosion.MakeKamikazeExplosionDuringGame(Pos, this, Vector2.Zero,
                    newThreadIndex, damagePercent);

                // Was at a scale of 1.5f but ended up reducing it for effect and of course
                // reduce lag issues.
                BloodSpew.LaunchGroupSpread(2, MidGameAccess, FxSparkLists.thisObj, Pos + new Vector2(0.0f, 100f),
                        (float)(2 * Math.PI),
                        Vector2.UnitY, radExplodeVec, 1.0f, 0);
                BloodSpew.LaunchGroupSpread(2, MidGameAccess, FxSparkLists.thisObj, Pos + -new Vector2(0.0f, 100f),
                        (float)(2 * Math.PI),
                        Vector2.UnitY, radExplodeVec, 1.0f, 0);

			    // A zero velocity is replaced so the chunks below always get a push.
			    if (vel == Vector2.Zero)
			    {
				    vel = Vector2.UnitY;
			    }

			    // Halves the velocity and adds 1 upward; from rest this is (0, 1.5).
			    vel = new Vector2(vel.X * .5f, vel.Y * .5f + 1);

                if ( MidGame.allowGoreChunks )
                {
                    BoneChunks.LaunchGroupSpread( 2, this, MidGameAccess, FxSparkLists.thisObj, Pos,
                                              3.0f, vel + Vector2.UnitY,
                                              new Vector2( 1.0f, 1.0f ), 1.0f, 0.5f, 2, 0.5f, Color.White );
                    BoneChunks.LaunchGroupSpread( 2, this, MidGameAccess, FxSparkLists.thisObj, Pos,
                                              3.0f, vel,
                                              new Vector2( 1.0f, 1.0f ), 1.0f, 0.5f, 3, 0.3f, Color.White );
                    BoneChunks.LaunchGroupSpread( 2, this, MidGameAccess, FxSparkLists.thisObj, Pos,
                                              3.0f, vel + Vector2.UnitY,
                                              new Vector2( 0.8f, 0.8f ), 1.0f, 0.5f, 12, 0.4f, Color.White );
                }
				break;

            case STATES.FALL_RECOVER:
                if (AnimDone())
                {
                    CurrentState = STATES.STAND;
                }
                break;

            case STATES.KNOCK_BACK: // Recover from getting hit
                if (AnimDone())
                {
                    CurrentState = STATES.STAND; // Just in case
                }
                break;

		}

        // no events after here
        GatherCollExtents(newThreadIndex);
    }

    public override bool DamageHit(DamageInfo damage)
    {
        // Zero or negative damage is ignored.
        if ( damage.amount <= 0f ) { return false; }

        Vector2 hurtVel = Vector2.UnitY;
        if ( damage.hitColl != null )
        {
            hurtVel = damage.hitPos - damage.hitColl.Pos;
        }
        else
        {
            hurtVel = damage.hitPos - Pos;
        }
        hurtVel.Normalize( );

        if ( !Enemy.invincible )
        {
            base.DamageHit( damage );
            // Subtract health whether it's from the player or anything else
            if ( MidGame.videoCaptureModeOn ) { }
            else health -= DamageMod( damage.amount );

            // The dead check stops a second explosion from a hit landing in the same frame.
            if ( health <= 0 && !dead )
            {
                Enemy.StandardDamageEffects( this, damage.hitPos, hurtVel, 1f );
                health = 0;
                CurrentState = STATES.EXPLODE_DEAD;
                return true;
            }
            else
            {
                // A survivable hit turns his attack onto whoever did the damage.
                SetObjToAttack( damage.damager );
                PlayLayeredAnim( (int)ANIMS.GETHIT_LAYER, AnimBlend.defaultBlendTime, playSpeed );
                return true;
            }
        }
        else { return false; }
    }

    private static ManyList objList = null;
    private static int preMakeObjList = 20;

    public static ManyList ObjListAccess
    {
        get { return objList; }
    }

    // Sets up prealloced shots for the level night. There is a matching
    // LevelDestroyStatic() that needs to be called at level end to dispose of these
    // objs. This function needs to be made static, else two objects for the same
    // layer could end up spawning in the list (because spawning happens after a function
    // elapsed start in an EnemyGen)
    public static void SpawnObjList( GameObj obj, GameLayer useLayer )
    {
        if ( objList == null )
        {
            objList = new ManyList( );

            for ( int i = 0; i < preMakeObjList; ++i )
            {
                SpawnObjForList( objList, obj, useLayer );
            }

            // turn all the shots off
            objList.DieAll( );
        }
    }

    // Used to create a Femikaze you can use in a prealloced list.
    private static void SpawnObjForList( ManyList newManyList, GameObj obj, GameLayer useLayer )
    {
        // Pull an unused object out of the reserve list
        Femikaze newFemikaze = (Femikaze)objList.GetNew( );

        // If newFemikaze is null, then we should create a new Femikaze and
        // put it in the reserved list
        if ( newFemikaze == null )
        {
            newFemikaze =
                (Femikaze)GameObj.SpawnObj( "Femikaze",
                                                    obj,
                                                    obj,
                                                    obj.Pos,
                                                    0,
                                                    obj.Scale,
                                                    1,
                                                    1,
                                                    obj.LevelAccess,
                                                    useLayer,
                                                    GameObj.AddStyle.IN_SPECIFIC_LAYER );

            // Set flags and put in the reserve list
            newFemikaze.ManyNode = objList.AddNewObj( newFemikaze );

            // For ManyList style delete
            newFemikaze.ManyListAccess = newManyList;
            obj.ASSERT( obj.DepthFull == 0, "DepthFull is not zero for this shot--probably an object in the wrong layer." );
        }

        // Set maker
        newFemikaze.Maker = obj;
    }

    public override void LevelDestroy( )
    {
        base.LevelDestroy( );

        stopScream( );

        // Any instance's LevelDestroy clears the shared pools for all Femikaze objects.
        LevelDestroyStatic( );
    }

    public override void Die()
    {
        base.Die();

        stopScream();
    }

    public override void ExitedUpdateRange()
    {
        base.ExitedUpdateRange();

        stopScream();
    }

    // Kills all Femikaze objects in objList and the explosion list. Used when the level ends.
    // Must be static to work with SpawnObjList( );
    public static void LevelDestroyStatic( )
    {
        KamikazeExplosion.LevelDestroyStatic( );

        destroyObjList( );
    }

    public static void destroyObjList( )
    {
        if ( objList != null )
        {
            objList.DieAll( );
            objList = null;

            // LevelDestroyStatic calls back here, but objList is already null, so the recursion
            // ends after one round.
            LevelDestroyStatic( );
        }
    }

    public override void InstantDeath(GameObj damager, int newThreadIndex)
    {
        InstantDeathBase(damager, newThreadIndex);
    }

    public override void QuickLoad( System.IO.BinaryReader sr )
    {
        base.QuickLoad( sr );

        SpecialAttackObjLink = ReadIntInternational( sr );

        // The special target becomes the attack target only if it still exists and is alive after
        // loading.
        if ( specialAttackObj != null && !specialAttackObj.Deleted && !specialAttackObj.IsDead( ) )
        {
            ObjToAttack = specialAttackObj;
        }
    }

    public override void QuickSave( System.IO.BinaryWriter fs )
    {
        base.QuickSave( fs );

        AddTextLine( fs, specialAttackObjLink.ToString( ) );
    }
}
