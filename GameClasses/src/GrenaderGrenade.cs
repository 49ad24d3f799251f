/*
 * Runs a pooled enemy grenade. SpawnObjList builds a shared pool of 20 grenades once, and
 * LevelDestroyStatic clears it. Fire places a reused grenade with a random offset, resets its
 * health, velocity and spin, and puts it in FLY. In FLY each Update applies gravity and spin,
 * emits sparks and line-collides the step's movement. A bounce surface deflects the grenade, while
 * any other hit, the flight timeout or lethal damage switches it to HIT. On the next Update in HIT
 * it makes an explosion and dies.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

public class GrenaderGrenade : EnemyShot
{
	/// <summary>
	/// All three names share the value of FLY, so the hit reaction and death play the flight clip.
	/// </summary>
	public new enum ANIMS
	{
		FLY,

		GETHIT_LAYER = FLY,
		DIE = FLY,
	}

	public enum STATES
	{
		FLY,
		HIT,
	}

	public override int CurrentState
	{
		set
		{
			base.CurrentState = value;
			// The base setter stores the state first, so the switch reads the new value.
			switch (currentState)
			{
				case (int)STATES.FLY:
					{
						PlayAnim((int)ANIMS.FLY, 0, 1.0f);
						// Starts the flight clip at a random frame from 1 up to FrameEnd-2,
						// because the upper bound of Next is exclusive.
						currentClipData.frameNum = level.Rand.Next(1, currentClipData.animClip.FrameEnd-1);
						break;
					}
				case (int)STATES.HIT:
					{
						// Collision is turned off so the grenade can't be hit again while it waits
						// to explode on the next update.
						CollOn = false;
						PlayAnim((int)ANIMS.DIE, 0, 1.5f);
						break;
					}
			}
		}
	}

	static float playSpeed = 1.0f;

	static float healthMax = 2.0f;
	float health = healthMax;

	bool dead = false;

	static int startRange = 10;

	static float startOffset = 25f;

	/// <summary>
	/// Added to vel.Y times the step in each FLY update; with a step of 16 the change is -0.008.
	/// </summary>
	public static float gravity = -0.0005f;

	float spinSpeed = 0;

	/// <summary>
	/// Each hit that doesn't kill scales vel by this, e.g. a speed of 0.7 becomes 0.56.
	/// </summary>
	static float damageDamp = 0.8f;

	/// <summary>
	/// The grenade's scale is its maker's UniformScale plus this, e.g. 1.0 gives 1.2.
	/// </summary>
	static float extraScale = 0.2f;

	static float spinSpeedMax = -0.01f;

	static int sparksJointId = 1;

	static Vector2 sparkScale = new Vector2(.3f,.3f);

	/// <summary>
	/// One spark is launched each time 100 of step time has built up on this timer.
	/// </summary>
	DelayTimer sparksTimer = new DelayTimer(100f);

	/// <summary>
	/// Set when the grenade hits something in FLY and passed to the explosion in HIT. It stays null
	/// after a timeout or a shot-down kill.
	/// </summary>
	GameObj bombHitObj = null;

	public override void Initialize(Level newLevel, Vector2 startPos, string objName)
	{
		base.Initialize(newLevel, startPos, objName);

		gameplayName = "shots\\Bomber_shot";

		drawNodeName = "shots\\Bomber_shot";

		damageAmount = 1;
		damageStyle = DamageInfo.Style.BULLET;

		flySpeed = 0.7f;
		flyTime = 3000f;
	}

	public override void PostLoad()
	{
		base.PostLoad();

		BomberExplosion.SpawnExplodeList(this, level.fxSparkListsLayer);
	}

	public override bool IsDead()
	{
		return dead;
	}

	/// <summary>
	/// A single pool shared by all grenades.
	/// </summary>
	static ManyList objList = null;
	public static ManyList ObjListAccess
	{
		get { return objList; }
	}
	static int preMakeObjList = 20;
	public static void SpawnObjList(GameObj obj, GameLayer useLayer)
	{
		// The pool is built only while objList is null, so repeat calls reuse it until
		// LevelDestroyStatic clears it.
		if (objList == null)
		{
			objList = new ManyList();
			for (int objSpawnCount = 0; objSpawnCount < preMakeObjList; objSpawnCount++)
				SpawnObjForList(objList, obj, useLayer);
			// All prespawned grenades are killed at once, leaving them free for later reuse.
			objList.DieAll();
		}
	}
	private static void SpawnObjForList(ManyList newManyList, GameObj obj, GameLayer useLayer)
	{
		GrenaderGrenade newObj = (GrenaderGrenade)objList.GetNew();
		// When the pool yields nothing, a new grenade is spawned in the given layer and registered
		// with the pool.
		if (newObj == null)
		{
			newObj = (GrenaderGrenade)GameObj.SpawnObj("GrenaderGrenade", obj, obj, obj.Pos, 0, obj.Scale, 1, 1, obj.LevelAccess, useLayer, GameObj.AddStyle.IN_SPECIFIC_LAYER);
			newObj.ManyNode = objList.AddNewObj(newObj);
			newObj.ManyListAccess = newManyList;
			obj.ASSERT(obj.DepthFull == 0f, "DepthFull is not zero for this shot--probably an object in the wrong layer.");
		}
		newObj.Maker = obj;
	}

	public static void LevelDestroyStatic()
	{
		// Nulling the pool makes the next SpawnObjList build a fresh one.
		if (objList != null)
		{
			objList.DieAll();
			objList = null;
		}
	}

	public override void Fire(ManyList newManyList, Vector2 newPos, int newFaceX, int newFaceY, Vector2 newDir, int newThreadIndex)
	{
		// Each axis gets a random offset in [-10, 10) plus 25 times newDir. With newDir (1,0) the
		// X shift is 15 to 34 and the Y shift is -10 to 9.
		Vector2 rearOffset = new Vector2(level.Rand.Next(-startRange, startRange) + startOffset * newDir.X, level.Rand.Next(-startRange, startRange) + startOffset * newDir.Y);
		this.Pos += rearOffset;
		CurrentState = (int)STATES.FLY;
		
		base.Fire(newManyList, newPos, newFaceX, newFaceY, newDir, newThreadIndex);

		vel = newDir;
		bombHitObj = null;

		// Pooled grenades keep old values, so health and the dead flag are reset on every fire.
		health = healthMax;
		dead = false;

		Angle = MathHelp.VectorToAng(vel);

		CollOn = true;

		this.UniformScale = maker.UniformScale + extraScale;

		// Runs after vel is set, so the spin sign follows the new direction.
		CalcSpinSpeed();

	}

	public void MakeExplosion(int newThreadIndex, GameObj hitObj, CollSharedInfo cInfo)
	{
		// With no maker, the grenade itself is used as the explosion's maker.
		GameObj useMaker = Maker;
		if (useMaker == null)
		{
			useMaker = this;
		}

		Vector2 randOffset = MathHelp.RandVector2(level.Rand, 1);
		Vector2 randSpeed = MathHelp.RandVector2(level.Rand, 1);
		randSpeed = Vector2.Zero;

		BomberExplosion firstExplosion = BomberExplosion.MakeBomberExplosionDuringGame(this.pos + randOffset, useMaker, randSpeed, newThreadIndex);
		// The explosion may not be made; when it is, it also damages the hit object directly.
		if (firstExplosion != null)
		{
			firstExplosion.DamageDirectlyObj(hitObj, cInfo);
		}
	}

	private void CalcSpinSpeed()
	{
		spinSpeed = spinSpeedMax * (float)level.Rand.NextDouble();
		if (vel.X < 0)
		{
			spinSpeed = -spinSpeed;
		}
	}

	void UpdateSparks(float timeStep)
	{
		sparksTimer.update(timeStep);
		if (sparksTimer.isReady())
		{
			sparksTimer.reset();

			Joint useJoint = GetJoint(sparksJointId);

			Vector2 sparkPos = useJoint.DrawPos;

			// The spark heads 90 degrees off the joint angle, mirrored when facing left. A joint
			// angle of 0 gives π/2 facing right and -3π/2 facing left, which is the same
			// direction.
			float sparkDir = useJoint.drawInfo.angle + MathHelper.PiOver2;
			if (facingDirX < 0)
			{
				sparkDir = -sparkDir - MathHelper.Pi;
			}

			// Up to 0.1 of random scale is added to the base spark scale of 0.3.
			Vector2 randScale = MathHelp.RandVector2(level.Rand, .1f);
			SparkHit.LaunchGroupSpread(1, this.MidGameAccess, FxSparkLists.thisObj, sparkPos, .2f, MathHelp.AngToVector(sparkDir), sparkScale+randScale, true, Color.White);
		}
	}

	public override void Update(FrameTime frameTime, int newThreadIndex)
	{
		float step = frameTime.GetStep();

		base.Update(frameTime, newThreadIndex);

		switch (currentState)
		{
			case (int)STATES.FLY:
				{
					// The start position is kept so the line test covers the whole move made this
					// step.
					Vector2 orgPos = Pos;

					vel.Y += gravity * frameTime.GetStep();

					Pos = Pos + vel * step;

					Angle = angle + spinSpeed* step;

					UpdateSparks(step);

					Vector2 movePos = Pos;

					{
						CollSharedInfo collShared = CollSharedInfo.collShared[updateThreadIndex];
						collShared.generalCollHit.Reset();
						// The test runs only when bulletColl is set, from the old position to the
						// new one, using the attack flags.
						if (bulletColl && level.LineCollFull(this, EnemyShot.attackCollFlags, orgPos, movePos, collShared.generalCollHit))
						{
							if ((collShared.generalCollHit.collNode.HitFlags & (int)CollNode.FlagEnum.BOUNCE) != 0)
							{
								// A bounce surface deflects the shot, and it keeps flying.
								this.BounceShot(ref collShared, step);
							}
							else
							{
								collShared.damageInfo.Setup(damageAmount, collShared.generalCollHit.pos, collShared.generalCollHit.normal,
									collShared.generalCollHit.collNode, damageStyle, this);


								// fixDiff is the hit point minus movePos, and Pos equals movePos
								// here, so the grenade is moved onto the hit point.
								Vector2 fixDiff = collShared.generalCollHit.pos - movePos;
								Pos = this.pos + fixDiff;

								// We have to wait until we've set up damageInfo before we do this
								bombHitObj = (GameObj)collShared.generalCollHit.gameObj;

								// Both branches switch to HIT and return, so GatherCollExtents is
								// skipped and the explosion happens on the next update.
								if (bombHitObj is SamSkelObj)
								{
									CurrentState = (int)STATES.HIT;
									return;
								}
								else
								{
									Vector2 hitNormal = collShared.generalCollHit.normal;
									if (hitNormal != Vector2.Zero)
									{
										hitNormal.Normalize();
									}
									else
									{
										hitNormal = MathHelp.RandVector2Norm(level.Rand);
									}
									
									CurrentState = (int)STATES.HIT;
									return;
								}
							}
						}
					}
					// A grenade that flies longer than flyTime (3000) explodes with no hit object.
					if (this.currentStateTime > flyTime)
					{
						CurrentState = (int)STATES.HIT;
						return;
					}

					break;

				}
			case (int)STATES.HIT:
				{
					// The explosion is made on the first update in HIT. Setting dead makes IsDead
					// true before Die is called.
					CollSharedInfo collShared = CollSharedInfo.collShared[updateThreadIndex];

					MakeExplosion(newThreadIndex, bombHitObj, collShared);

					dead = true;
					Die();

					return;
				}
		}

		GatherCollExtents(newThreadIndex);
	}

	public override bool DamageHit(DamageInfo damage)
	{
		// Damage of zero or less is ignored and reports false.
		if (damage.amount <= 0) return false;

		Vector2 norm = Vector2.UnitY;
		if (damage.hitColl != null)
		{
			norm = damage.hitPos - ((AnimNode)damage.hitColl).Pos;
		}
		else
		{
			norm = damage.hitPos - this.Pos;
		}

		norm.Normalize();

		base.DamageHit(damage);

		// In video capture mode health is never reduced, so the grenade can't be shot down.
		if (MidGame.videoCaptureModeOn)
		{
		}
		else
			health -= Enemy.DamageMod(damage.amount);

		// The !dead check stops a second lethal hit from restarting HIT after the grenade has
		// exploded. Health is clamped to 0.
		if (health <= 0 && !dead)
		{
			CurrentState = (int)STATES.HIT;
			health = 0;
			return true;
		}
		else
		{
			// A hit that doesn't kill plays the layered hit animation and slows the grenade.
			this.PlayLayeredAnim((int)ANIMS.GETHIT_LAYER, AnimBlend.defaultBlendTime, playSpeed);
			vel = damageDamp * vel;

		}

		return true;
	}
}
