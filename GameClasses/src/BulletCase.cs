/*
 * Runs a fixed pool of spinning shell-casing effects that fly out of a weapon and bounce once off
 * the ground. PreLoad fills the static pool once, and LoadContent leaves each entry DEAD. Launch
 * then reuses the first dead or deleted entry that MidGame.NewFxSpark accepts, and drops the
 * launch when none qualifies. LaunchInternal sets up the flight and puts the entry in INIT. The
 * first InitUpdate casts one ground ray to predict when the casing reaches the hit point
 * horizontally, then switches to IDLE, where IdleUpdate spins it and performs the single bounce at
 * that predicted time.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

public class BulletCase : ChunksObj
{
	/// <summary>
	/// Pool size; it only matters when PreLoad builds fxList, so changing it later has no effect.
	/// </summary>
	private static int fxMax;

	/// <summary>
	/// Null until PreLoad runs; Launch indexes it directly, so PreLoad must come first.
	/// </summary>
	public static BulletCase[] fxList;

	protected static SpriteSheet spriteSheet;

	/// <summary>
	/// Point the ground ray starts from, kept apart from the position the casing is drawn at.
	/// </summary>
	private Vector2 testStartPos;

	private static float angleSpinAdd;

	private static float angleSpinBase;

	private static float startSpeed;

	protected static float lifeTimeAdd;

	protected static float lifeTimeBase;

	private static float testGroundDist;

	private static float caseXStartOfs;

	private static float caseYStartOfs;

	private static float downYMult;

	private static float bounceDamp;

	private float angleSpin = 0f;

	/// <summary>
	/// Collision flags handed to the ground ray test in InitUpdate.
	/// </summary>
	private int testCollFlags = 64;

	/// <summary>
	/// State time at which IdleUpdate bounces the casing, worked out by InitUpdate from the ray
	/// hit.
	/// </summary>
	private float bounceTime = 0f;

	private Vector2 collNormal = Vector2.Zero;

	/// <summary>
	/// Set once the bounce is done or when the ground ray misses, so each launch bounces at most
	/// once.
	/// </summary>
	private bool bounced = false;

	protected enum ANIMS
	{
		CASE_IDLE,
		MAX
	}

	static BulletCase()
	{
		BulletCase.fxMax = 30;
		// Spin is drawn from [angleSpinBase, angleSpinBase + angleSpinAdd) and life from
		// [lifeTimeBase, lifeTimeBase + lifeTimeAdd), which gives 500 to 1800 with these values.
		BulletCase.angleSpinAdd = 0.006f;
		BulletCase.angleSpinBase = 0f;
		BulletCase.startSpeed = 0.4f;
		BulletCase.lifeTimeAdd = 1300f;
		BulletCase.lifeTimeBase = 500f;
		BulletCase.testGroundDist = 800f;
		BulletCase.caseXStartOfs = 0f;
		BulletCase.caseYStartOfs = 10f;
		BulletCase.downYMult = 1f;
		BulletCase.bounceDamp = 0.9f;
	}

	public BulletCase()
	{
		this.anims = new SpriteAnim[1];
		BulletCase.spriteAnimShared = new SpriteAnimShared[1];
		this.cellWidth = 15;
	}

	public override void PlayIdle()
	{
		int aNIMS = 0;
		aNIMS = 0;
		base.PlayAnim(aNIMS, ChunksObj.playSpeed);
	}

	public static void PreLoad(ContentManager content, MidGame newGame)
	{
		if (BulletCase.fxList == null)
		{
			BulletCase.fxList = new BulletCase[BulletCase.fxMax];
			for (int i = 0; i < BulletCase.fxList.Length; i++)
			{
				BulletCase.fxList[i] = new BulletCase();
				BulletCase.fxList[i].LoadContent(content, newGame);
			}
		}
	}

	public static void Launch(MidGame midGame, GameObj newOwner, Vector2 newTestStartPos, Vector2 startPos, float startAngle, int newFacingDirX)
	{
		for (int i = 0; i < BulletCase.fxList.Length; i++)
		{
			if ((BulletCase.fxList[i].IsDead() || BulletCase.fxList[i].Deleted) && midGame.NewFxSpark(BulletCase.fxList[i]))
			{
				BulletCase.fxList[i].LaunchInternal(newOwner, newTestStartPos, startPos, startAngle, newFacingDirX);
				return;
			}
		}
	}

	private void LaunchInternal(GameObj newOwner, Vector2 newTestStartPos, Vector2 startPos, float startAngle, int newFacingDirX)
	{
		this.Scale = Vector2.One;
		this.testStartPos = newTestStartPos;
		// The origin is the centre of the cell: with scale 1 and cellWidth 15 it is (7.5, 7.5).
		this.origin = new Vector2(0.5f * this.scale.X * (float)this.cellWidth, 0.5f * this.scale.Y * (float)this.cellWidth);
		this.Pos = startPos;
		this.angle = (float)(2 * this.LevelAccess.Rand.NextDouble() * Math.PI);
		this.angleSpin = BulletCase.angleSpinAdd * (float)this.LevelAccess.Rand.NextDouble() + BulletCase.angleSpinBase;
		this.bounced = false;
		this.owner = newOwner;
		this.vel = MathHelp.AngToVector(startAngle);
		// Flips X so the casing moves against the facing direction; facing +1 with a positive X
		// component gives a negative one.
		if (newFacingDirX > 0 && this.vel.X > 0f || newFacingDirX < 0 && this.vel.X < 0f)
		{
			this.vel.X = -this.vel.X;
		}
		// Mirrors Y and adds 0.5 before normalising, for example (-0.6, 0.8) becomes (-0.6, -0.3),
		// normalised to about (-0.894, -0.447), then times startSpeed 0.4 gives about (-0.358,
		// -0.179).
		this.vel.Y = -this.vel.Y + 0.5f;
		if (this.vel != Vector2.Zero)
		{
			this.vel.Normalize();
			this.vel = BulletCase.startSpeed * this.vel;
		}
		this.isSpark = false;
		this.acc = new Vector2(0f, ChunksObj.gravityY);
		this.Deleted = false;
		this.lifeTime = (float)this.LevelAccess.Rand.NextDouble() * BulletCase.lifeTimeAdd + BulletCase.lifeTimeBase;
		this.PlayIdle();
		base.CurrentState = ChunksObj.STATES.INIT;
	}

	public override void LoadContent(ContentManager content, MidGame newGame)
	{
		base.LoadContent(content, newGame);
		if (BulletCase.spriteSheet == null)
		{
			BulletCase.spriteSheet = new SpriteSheet(content.Load<Texture2D>("textures\\effects\\bullet_case"));
		}
		this.InitAnim(BulletCase.spriteSheet, 0, true, 1, 1, new Microsoft.Xna.Framework.Point(0, 0), 1, 62.5f);
		// Starting DEAD makes a freshly loaded entry available to Launch.
		base.CurrentState = ChunksObj.STATES.DEAD;
	}

	private void Bounce()
	{
		// Reflects the velocity about the ground normal stored by InitUpdate and keeps 90% of the
		// speed.
		this.vel = BulletCase.bounceDamp * MathHelp.ReflectVector(this.vel, this.collNormal);
		this.bounced = true;
	}

	public override void IdleUpdate(FrameTime frameTime)
	{
		base.IdleUpdate(frameTime);
		this.angle = this.angle + this.angleSpin * frameTime.GetStep();
		if (!this.bounced && base.currentStateTime > this.bounceTime)
		{
			this.Bounce();
		}
	}

	public override void InitUpdate(FrameTime frameTime, int newThreadIndex)
	{
		this.IdleUpdate(frameTime);
		Vector2 rayDir = Vector2.Zero;
		if (this.vel.X < 0f)
		{
			rayDir.X = -1f;
		}
		else
		{
			rayDir.X = 1f;
		}
		// The ray starts at testStartPos shifted caseXStartOfs toward the travel side and
		// caseYStartOfs in Y, and ends at rayStart + 800·(±1, -1) with the defaults.
		Vector2 rayStart = this.testStartPos + rayDir * BulletCase.caseXStartOfs + new Vector2(0f, BulletCase.caseYStartOfs);
		rayDir.Y = -BulletCase.downYMult;
		Vector2 rayEnd = rayStart + rayDir * BulletCase.testGroundDist;
		CollSharedInfo collShared = CollSharedInfo.collShared[newThreadIndex];
		collShared.generalCollHit.Reset();
		this.owner.debugDraw.DrawLine(rayStart, rayEnd, Vector3.UnitZ);
		if (this.LevelAccess.LineCollFull(this.owner, this.testCollFlags, rayStart, rayEnd, collShared.generalCollHit))
		{
			// Bounce time is the horizontal distance over the horizontal speed; a hit 40 units
			// away with vel.X = -0.2 gives 200.
			float distX = Math.Abs(rayStart.X - collShared.generalCollHit.pos.X);
			if (this.vel.X == 0f)
			{
				// With no horizontal speed the bounce fires on the first IDLE update.
				this.bounceTime = 0f;
			}
			else
			{
				this.bounceTime = Math.Abs(distX / this.vel.X);
			}
			this.collNormal = collShared.generalCollHit.normal;
		}
		else
		{
			// No ground within range, so no bounce happens and the casing keeps falling under
			// gravity.
			this.bounced = true;
		}
		base.CurrentState = ChunksObj.STATES.IDLE;
	}
}
