/*
 * Big spider enemy with a row of back-mounted missile joints that launch rockets and then regrow.
 * Each SpiderBigBackMissile controls one joint's scale: a launch hides the joint, and after a
 * delay the joint grows back. PostLoad builds one missile per entry in missileLimbs, caches a
 * shared copy of the draw node once per level and spawns the rocket pool. fireGun launches a
 * SpiderRocket from the current joint during frames 10 to 22, spaced by stateTime, and cycles
 * through the joints. Static helpers prebuild a pool of spiders; LevelDestroy clears the static
 * references.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace GameClasses
{
public class SpiderBigBackMissile
{
	public int						jointNumber;
	public Joint					joint;
	public SpiderBig				parent;
	/// <summary>
	/// Both timers run for 1000 units: first the wait before regrowth, then the regrowth itself.
	/// </summary>
	public DelayTimer growthDelay = new DelayTimer( 1000.0f );
	public DelayTimer growth = new DelayTimer( 1000.0f );

	public SpiderBigBackMissile( int newJointNumber, SpiderBig newParent )
	{
		parent = newParent;
		jointNumber = newJointNumber;
		joint = parent.GetJoint( newJointNumber );
		// growth starts out ready, so Update does not rescale the joint until the first
		// launchMissile.
		growth.readyUp();
	}

	/// <summary>
	/// After growthDelay is ready, growth advances. The joint stays at zero scale until growth
	/// passes 40%, then jumps to 0.4 and grows from there.
	/// </summary>
	public void Update( FrameTime frameTime, int newThreadIndex )
	{
		growthDelay.update( frameTime );
		if ( growthDelay.isReady() == true )
		{
			if ( growth.isReady() == false )
			{
				growth.update( frameTime );
				if ( growth.percentDone() > 0.4f )
				{
					joint.Scale = Vector2.One * growth.percentDone();
				}
			}
		}
	}

	public void launchMissile()
	{
		// Hides the joint and restarts both timers, which starts the delay-then-grow cycle.
		joint.Scale = Vector2.Zero;
		growth.reset();
		growthDelay.reset();
	}

}


	[LevEditClass]
public class SpiderBig : SpiderBase
{
	protected SpiderBigBackMissile[] missiles;
	static ObjScene staticDrawNodeReference = null;
	/// <summary>
	/// Joint ids for the back missiles. Their order is the firing order, and there is one
	/// SpiderBigBackMissile per entry (11).
	/// </summary>
	static int[] missileLimbs = { 74, 116, 77, 67, 72, 75, 68, 73, 76, 79, 78 };
	public static int laserLimb = 24;

	static ManyList objList = null;
	/// <summary>
	/// Number of spiders SpawnObjList prebuilds (5).
	/// </summary>
	static int preMakeObjList = 5;

	protected bool shootUp = false;

	public bool ShootUp
	{
		get { return shootUp; }
		set { shootUp = value; }
	}

	public override void Initialize( Level newLevel, Vector2 startPos, string objName )
	{
		base.Initialize( newLevel, startPos, objName );

		drawNodeName = "monsters\\spiderbig";
		gameplayName = "monsters\\spiderbig";

		healthMax = 750.0f;
		health = healthMax;
		gunShootFrame = 4.0f;
		bloodMakeType = MidGame.BLOOD_TYPE.GREEN;
	}

	public override void PostLoad()
	{
		base.PostLoad();

		UniformScale = biomechScale * 1.2f;
		// Built with a third of healthMax (250) and 1.0.
		knockbackTracker = new DamageTimeTracker( healthMax / 3.0f, 1.0f );

		// Only the first spider to load in a level copies its drawNode here. SpawnInGameplay later
		// copies collision nodes from this copy.
		if ( staticDrawNodeReference == null )
		{
			if ( staticDrawNodeReference == null )
			{
				staticDrawNodeReference = new ObjScene( MidGameAccess, "drawNode" );
			}

			staticDrawNodeReference.Copy( drawNode, level.ContentMan, LowGame.loadingThreadIndex);
		}

		// missiles
		missiles = new SpiderBigBackMissile[ missileLimbs.Length ];
		for ( int i = 0; i < missileLimbs.Length; i++ )
		{ 
			missiles[i] = new SpiderBigBackMissile( missileLimbs[i], this ); 		
		}

		// Spawn the rockets.
		SpiderRocket.SpawnObjList( this, layer );
	}

	public void SpawnInGameplay( ManyList newManyList, Vector2 newPos, Vector2 startVel, int newThreadIndex,	
															 bool newUseAttachInfo )
	{
		// The shared reference must already exist, which means some SpiderBig's PostLoad has run
		// before this call.
		base.SpawnInGameplay( newManyList, newPos, startVel, newThreadIndex, newUseAttachInfo, false );
		drawNode.CopyCollNodes( staticDrawNodeReference );
	}

	public override void Update( FrameTime frameTime, int newThreadIndex )
	{
		base.Update( frameTime, newThreadIndex );

		// Missile joints regrow only while the spider is alive.
		if ( IsDead() == false )
		{
			for ( int i = 0; i < missiles.Length; i++ )
			{
					missiles[i].Update( frameTime, newThreadIndex );
			}
		}
	}

	int currentMissileLimb = 0;

	public override bool fireGun( int newThreadIndex )
	{
		base.fireGun( newThreadIndex );

		ManyList rocketList = SpiderRocket.ObjListAccess;
		SpiderRocket rocket = null;

		float currentFrame = GetAnimFrame();
		// Rockets are launched only during frames 10 to 22 of the firing animation, and stateTime
		// must exceed 100. stateTime is reset after each launch, which spaces the rockets out.
		if ( currentFrame >= 10.0f && currentFrame <= 22.0f )
		{
			if ( stateTime > 100.0f )
			{
				// Spawn the rocket.
				for ( int i = 0; i < 1; i++ )
				{
					rocket = (SpiderRocket)rocketList.GetNew();
					if ( rocket != null )
					{
						Vector2 origin = Pos + new Vector2 ( 15 * FacingDirX, 230.0f );
						
						float angle = missiles[ currentMissileLimb ].joint.DrawNode.Angle;
						angle += ( float )( Math.PI * 0.5f );
						angle = MathHelp.VectorToAng( missiles[ currentMissileLimb ].joint.DrawPos - origin );

						rocket.Maker = this;
						rocket.Angle = angle;
						rocket.UpdateDead = false;

						Vector2 alterRecentPos = GetHero().Pos;
						// Aims near the hero, with X shifted by up to 100 to either side. Example:
						// NextDouble 0.5 and Next(2) = 1 give 0.5 × (1 − 2) × 100, a shift of −50.
						alterRecentPos.X += 100.0f * (float)MidGame.Rand.NextDouble() * ( 1.0f - 2.0f * MidGame.Rand.Next( 2 ) );

						// The Y of the direction is forced to be non-negative before it is passed
						// to Fire.
						Vector2 dif = missiles[ currentMissileLimb ].joint.DrawPos - origin;
						if ( dif.Y < 0 )
						{
							dif.Y *= -1;
						}

						rocket.Fire( rocketList, missiles[currentMissileLimb].joint.DrawPos + new Vector2( 0, 70.0f ),
												 1, 1, dif, newThreadIndex,
												 SpiderRocket.FLIGHT_TYPE.TALL_ARCH, alterRecentPos );

						PlaySound( "SpiderMissile1" );
					}

					// launch small missile with a curve travel
					missiles[currentMissileLimb].launchMissile();
					currentMissileLimb++;
					stateTime = 0.0f;
					// After the 11th joint, firing starts again from the first.
					if ( currentMissileLimb >= missiles.Length ) currentMissileLimb = 0;
				}
			}
		}

		if ( AnimDone() )
			return true;
		else
			return false;
	}

	public override void Draw( GraphicsDeviceManager graphics, DebugDraw ddraw, CamInfo camInfo)
	{
		base.Draw( graphics, ddraw, camInfo);
		
		// Debug marker at the spider's offset position.
		ddraw.DrawCircle( Pos + new Vector2 ( 15 * FacingDirX, 70.0f ),
											4.0f, Vector3.UnitX );
	}

	public override void LevelDestroy()
	{
		base.LevelDestroy();

		LevelDestroyStatic();

		if ( staticDrawNodeReference != null ) {
			// Cleared so the next level's first spider makes a fresh copy.
			staticDrawNodeReference = null;
		}
	}


	public static void LevelDestroyStatic()
	{
		SpiderRocket.LevelDestroyStatic();
	}

	public static ManyList ObjListAccess
	{
		get { return objList; }
	}

	/// <summary>
	/// Builds the pool once: five spiders are spawned or reused, then DieAll leaves them all dead
	/// and ready for GetNew.
	/// </summary>
	public static void SpawnObjList( GameObj obj, GameLayer useLayer )
	{
		if ( objList == null )
		{
			objList = new ManyList();

			for ( int count = 0; count < preMakeObjList; count++ )
				SpawnObjForList( objList, obj, useLayer );

			objList.DieAll();
		}
	}

	private static void SpawnObjForList( ManyList newManyList, GameObj obj, GameLayer useLayer )
	{
		// Reads the static objList; newManyList is only stored on newly spawned spiders.
		SpiderBig spider = (SpiderBig)objList.GetNew();

		// nothing free in the list, so spawn a fresh one and add it
		if ( spider == null )
		{
			spider = (SpiderBig)GameObj.SpawnObj( "GameClasses.SpiderBig", obj, obj, obj.Pos, 0.0f, obj.Scale, 1, 1, obj.LevelAccess,
																						useLayer, GameObj.AddStyle.IN_SPECIFIC_LAYER );
			spider.ManyNode = objList.AddNewObj( spider );
			spider.ManyListAccess = newManyList;

			// The check is made against the maker obj's DepthFull, not the spider's.
			obj.ASSERT( obj.DepthFull == 0.0f, "DepthFull is not zero for this shot--probably an object in the wrong layer." );
		}

		spider.Maker = obj;
	}

	public static void destroyObjList()
	{
		if ( objList != null )
		{
			// Kills every pooled spider, drops the list and clears the rocket statics.
			objList.DieAll();
			objList = null;
			LevelDestroyStatic();
		}
	}

	/// <summary>
	/// Each sound override calls the base sound first and then plays its own clip, except the wound
	/// sound, which adds none.
	/// </summary>
	public override void playWalkSound() { base.playWalkSound(); PlaySound( "SpiderLanding" ); }
	public override void playDeathSound() { base.playDeathSound(); PlaySound( "SpiderDeath" ); }
	public override void playSightSound() { base.playSightSound(); PlaySound( "SpiderHiss" ); }
	public override void playWoundSound() { base.playWoundSound(); }
	public override void playFireSound() { base.playFireSound(); PlaySound( "BiomechBigFire" ); }
	}
}
