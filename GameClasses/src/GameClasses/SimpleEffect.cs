/*
 * Implements a pooled sprite effect that either plays one animation in place or falls with
 * gravity, spin and bouncing. The static Make methods first ask a ManyList for a free instance.
 * Otherwise they spawn and register one through InitEffect, then set Maker, reset, randomize start
 * values and choose ACTIVE or FALLING. Update advances the chosen state, and Die hands a pooled
 * effect back to its list through manyNode or deletes an unpooled one. Collision queries reuse a
 * per-thread shared hit record, so each query resets it first.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace GameClasses
{
	public class SimpleEffect : GameObj
	{
		protected enum ANIMS
		{
			FLASH1 = 0,
		}

		public enum STATES
		{
			NONE = 0,
			ACTIVE,
			PRE_FALLING,
			FALLING_SCALE_IN,
			FALLING,
			FALLING_DYING,
			FALLING_DYING_FAST,
			ATTACHED
		}

		protected STATES currentState;
		public virtual STATES CurrentState
		{
			get { return currentState; }
			set { currentState = value; }
		}

		/// <summary>
		/// Slot handle from ManyList.AddNewObj; when null, the effect is not pooled and Die deletes
		/// it.
		/// </summary>
		protected GameObjLinkNode manyNode = null;
		public GameObjLinkNode ManyNode
		{
			get { return manyNode; }
			set { manyNode = value; }
		}

		protected ManyList manyList = null;
		public ManyList ManyListAccess
		{
			get { return manyList; }
			set { manyList = value; }
		}

		protected GameObj maker = null;
		/// <summary>
		/// Setting Maker also adopts the maker's level, so it must come before any code that uses
		/// level, such as the random start values.
		/// </summary>
		public override GameObj Maker
		{
			get { return maker; }
			set { maker = value; level = maker.LevelAccess; }
		}

		protected int effectId = 0;
		public int EffectId
		{
			get { return effectId; }
			set { effectId = value; }
		}

		protected bool isChunk = false;
		public bool IsChunk
		{
			get { return isChunk; }
			set { isChunk = value; }
		}

		protected float angSpeed = 0.0f;

		protected Vector2 vel = Vector2.Zero;
		public Vector2 Vel
		{
			get { return vel; }
			set { vel = value; }
		}
		/// <summary>
		/// Multipliers applied to velocity and spin after each bounce; the StartEffectFalling
		/// methods overwrite them.
		/// </summary>
		public float velDamp = 0.5f;
		public float angDamp = 0.9f;

		//Static
		private static float playSpeedBase = 1.0f;
		/// <summary>
		/// Play speed is 1.0 plus up to 0.4, so each effect animates at a rate in [1.0, 1.4).
		/// </summary>
		private static float playSpeedAdd = 0.4f;

		/// <summary>
		/// The random angle offset lies in [-0.15, 0.15) because angleAdd is twice the magnitude of
		/// angleBase.
		/// </summary>
		private static float angleBase = -0.15f;
		private static float angleAdd = -2.0f * angleBase;

		/// <summary>
		/// Scale is 0.8 times the requested scale plus a jitter in [-0.025, 0.025) on each axis.
		/// </summary>
		private static float scaleBase = 0.8f;
		private static float scaleRangeAdd = 0.05f;
		private static float scaleRangeAddHalf = 0.5f * scaleRangeAdd;

		/// <summary>
		/// The start position jitters by up to 5 units each way on both axes.
		/// </summary>
		private static float posAddRange = 10.0f;
		private static float posAddRangeHalf = 0.5f * posAddRange;

		protected int hitFlags = 64;

		/// <summary>
		/// Ground probe length in units of Scale.Y; it is negative, so the probe runs along -Y, the
		/// way gravAcc pulls.
		/// </summary>
		protected static float fallDownTest = -30.0f;

		private static float gravAcc = -0.001f;


		/// <summary>
		/// Bounces left that may add a hit object's velocity; MakeEffectFalling sets it to a random
		/// value from 0 to 10.
		/// </summary>
		private int bounceBackCount = defaultBounceBackCount;

		public static float defaultVelDamp = 0.5f;
		public static float defaultAngDamp = 0.9f;

		private static float bounceBackXMult = 2.0f;
		private static float bounceBackYMult = 0.5f;
		private static int defaultBounceBackCount = 10;

		public SimpleEffect()
		{
		}

		public override void Initialize(Level newLevel, Vector2 startPos, string objName)
		{
			base.Initialize(newLevel, startPos, objName);

			drawNodeName = String.Empty;
			gameplayName = "EFFECTS\\sparks";
		}

		/// <summary>
		/// Leaving the update range ends the effect the same way a finished animation does.
		/// </summary>
		public override void ExitedUpdateRange()
		{
			Die();
		}

		public override void Die()
		{
			// Setting NONE first makes Update and Draw skip the effect from now on.
			CurrentState = STATES.NONE;

			if (manyNode == null)
			{
				Delete();
			}
			else
			{
				base.Die();

				manyList.Die(manyNode);
			}
		}

		/// <summary>
		/// Returns a given effect's slot to its list without running that effect's Die.
		/// </summary>
		public static void Dead(ManyList manyList, SimpleEffect deadEffect)
		{
			manyList.Die(deadEffect.manyNode);
		}

		public override void Update(FrameTime frameTime, int newThreadIndex)
		{
			base.Update(frameTime, newThreadIndex);

			switch (currentState)
			{
				case STATES.ACTIVE:

					// A one-shot ACTIVE effect ends itself when its animation finishes.
					if (AnimDone())
					{
						CurrentState = STATES.NONE;
						Die();
					}

					break;

				case STATES.FALLING:

					// Only FALLING moves; the other falling-named states do nothing in this
					// Update.
					FallMove(frameTime.GetStep(), gravAcc, fallDownTest);

					break;
			}
		}

		/// <summary>
		/// Runs two collision tests per step. The first follows the path from the old position to
		/// the new one, and a hit reflects the velocity unless the segment started inside geometry,
		/// though a bounce-back hit reflects even then. The second probes along -Y from the new
		/// position. On a hit not started inside, it snaps the effect so the probe end rests on the
		/// hit point, then reflects. Each reflection damps velocity and spin.
		/// </summary>
		protected virtual void FallMoveDeluxe(float timeStep, float useGrav, float testDist)
		{
			Angle = angle + angSpeed * timeStep;
			Vector2 startPos = Pos;
			vel.Y += timeStep * useGrav;
			Pos += vel * timeStep;

			if (collOn)
			{
				Vector2 posTest;
				CollSharedInfo collShared = CollSharedInfo.collShared[updateThreadIndex];

				collShared.generalCollHit.Reset();
				if (vel != Vector2.Zero)
				{
					Vector2 normVel = vel;
					normVel.Normalize();
					posTest = Pos;

					if (level.LineCollFull(this, hitFlags,
						startPos, posTest, collShared.generalCollHit))
					{
						GameObj hitObj = (GameObj)collShared.generalCollHit.gameObj;
						bool bounceBack = false;
						// A bounce-back needs a remaining count and a hit on a non-EnvObj, and
						// adds the hit object's velocity scaled: a hit velocity of (3, 0) adds (6,
						// 1.5).
						if (bounceBackCount > 0 && hitObj != null &&
							!(hitObj is EnvObj))
						{
							bounceBack = true;
						}

						if (bounceBack || !collShared.generalCollHit.startInside)
						{
							vel = MathHelp.ReflectVector(vel, collShared.generalCollHit.normal);

							if (bounceBack)
							{
								bounceBackCount--;
								Vector2 hitVel = hitObj.GetVelocity();
								vel += new Vector2(
									bounceBackXMult * hitVel.X,
									hitVel.Y + bounceBackYMult * Math.Abs(hitVel.X));
							}

							vel *= velDamp;

							angSpeed *= angDamp;
						}
					}
				}

				// The shared record still holds the first test's hit, so it is cleared before
				// reuse.
				collShared.generalCollHit.Reset();
				posTest = Pos + Scale.Y * testDist * Vector2.UnitY;
				if (level.LineCollFull(this, hitFlags,
					startPos, posTest, collShared.generalCollHit))
				{
					GameObj hitObj = (GameObj)collShared.generalCollHit.gameObj;
					bool bounceBack = false;
					if (bounceBackCount > 0 && hitObj != null &&
						!(hitObj is EnvObj))
					{
						bounceBack = true;
					}

					if (!collShared.generalCollHit.startInside)
					{
						Pos = collShared.generalCollHit.pos - Scale.Y * testDist * Vector2.UnitY;
						vel = MathHelp.ReflectVector(vel, collShared.generalCollHit.normal);


						if (bounceBack)
						{
							bounceBackCount--;
							Vector2 hitVel = hitObj.GetVelocity();
							vel += new Vector2(
								bounceBackXMult * hitVel.X,
								hitVel.Y + bounceBackYMult * Math.Abs(hitVel.X));
						}

						vel *= velDamp;

						angSpeed *= angDamp;
					}
				}
			}
		}

		/// <summary>
		/// Simpler fall that Update uses. It makes one probe from the old position to a point
		/// testDist times Scale.Y away, along the velocity while rising and along Y otherwise.
		/// </summary>
		protected virtual void FallMove(float timeStep, float useGrav, float testDist)
		{
			Angle = angle + angSpeed * timeStep;
			Vector2 startPos = Pos;
			vel.Y += timeStep * useGrav;
			Pos += vel * timeStep;

			if (collOn)
			{
				Vector2 posTest;
				if (vel.Y > 0.0f)
				{
					Vector2 normVel = vel;
					normVel.Normalize();
					posTest = Pos + Scale.Y * testDist * normVel;
				}
				else
				{
					posTest = Pos + Scale.Y * testDist * Vector2.UnitY;
				}

				CollSharedInfo collShared = CollSharedInfo.collShared[updateThreadIndex];
				collShared.generalCollHit.Reset();
				if (level.LineColl(this, hitFlags,
					startPos, posTest, collShared.generalCollHit))
				{
					if (!collShared.generalCollHit.startInside)
					{
						// Moves the effect so the probe end sits on the hit: with testDist -30 and
						// Scale.Y 1, the effect ends 30 units above the hit in +Y.
						Pos = collShared.generalCollHit.pos - Scale.Y * testDist * Vector2.UnitY;
						vel = MathHelp.ReflectVector(vel, collShared.generalCollHit.normal);
						vel *= velDamp;

						angSpeed *= angDamp;
					}
				}
			}
		}

		public override void Draw(GraphicsDeviceManager graphics, DebugDraw ddraw, CamInfo camInfo)
		{
			// Only ACTIVE and FALLING effects are drawn, so NONE effects waiting in the pool stay
			// hidden.
			switch (currentState)
			{
				case STATES.ACTIVE:
				case STATES.FALLING:
					{
						base.Draw(graphics, ddraw, camInfo);
					}

					break;
			}
		}

		/// <summary>
		/// Needs level to be set through Maker, since every random value comes from level.Rand. The
		/// angle starts along startNormal, and when randomAngle is set it gets the small random
		/// offset.
		/// </summary>
		protected void StartEffectBase(int animIndex, Vector2 startPos, Vector2 startNormal,
			Vector2 newScale, Vector3 useTint, float useAlpha, bool randomAngle)
		{
			Tint = useTint;
			Alpha = useAlpha;
			Pos = startPos + new Vector2((float)(level.Rand.NextDouble()) * posAddRange - posAddRangeHalf,
				(float)(level.Rand.NextDouble()) * posAddRange - posAddRangeHalf);

			Scale = scaleBase * newScale +
				new Vector2((float)(level.Rand.NextDouble()) * scaleRangeAdd - scaleRangeAddHalf,
				(float)(level.Rand.NextDouble()) * scaleRangeAdd - scaleRangeAddHalf);
			Angle = MathHelp.VectorToAng(startNormal);
			if (randomAngle)
			{
				Angle = angle + angleBase + (float)(level.Rand.NextDouble()) * angleAdd;
			}
			PlayAnim(animIndex, 0.0f, playSpeedBase +
				(float)(level.Rand.NextDouble()) * playSpeedAdd);
		}

		public void StartEffectFalling(int animIndex, Vector2 startPos, Vector2 startNormal,
			Vector2 newScale, Vector3 useTint, float useAlpha, bool randomAngle, float spinSpeed,
			float fallingSpeed, float useVelDamp, float useAngleDamp)
		{
			StartEffectBase(animIndex, startPos, startNormal, newScale, useTint, useAlpha, randomAngle);

			Random rand = level.Rand;
			// The spin magnitude is random up to spinSpeed, with a random sign.
			angSpeed = (float)rand.NextDouble() * spinSpeed;
			if (rand.Next(2) == 0)
			{
				angSpeed = -angSpeed;
			}

			// Speed lies in [0.5, 1.0) times fallingSpeed: a fallingSpeed of 2 gives a speed from
			// 1 up to 2.
			float useFallingSpeed = 0.5f * fallingSpeed;
			useFallingSpeed = (float)rand.NextDouble() * useFallingSpeed + useFallingSpeed;
			// The launch direction follows the possibly randomized angle, not startNormal
			// directly.
			vel = MathHelp.AngToVector(angle);
			vel.Normalize();
			vel = useFallingSpeed * vel;
			velDamp = useVelDamp;
			angDamp = useAngleDamp;
		}

		/// <summary>
		/// Like StartEffectFalling, but the sprite takes startAngle, the launch direction is
		/// startNormal itself, and there is no random angle.
		/// </summary>
		public void StartEffectFallingAngle(int animIndex, Vector2 startPos, Vector2 startNormal,
			Vector2 newScale, int facingX, Vector3 useTint, float useAlpha, float startAngle, 
			float spinSpeed, float fallingSpeed, float useVelDamp, float useAngleDamp)
		{
			StartEffectBase(animIndex, startPos, startNormal, newScale, useTint, 
				useAlpha, false);
			Angle = startAngle;

			Random rand = level.Rand;
			angSpeed = (float)rand.NextDouble() * spinSpeed;
			if (rand.Next(2) == 0)
			{
				angSpeed = -angSpeed;
			}

			float useFallingSpeed = 0.5f * fallingSpeed;
			useFallingSpeed = (float)rand.NextDouble() * useFallingSpeed + useFallingSpeed;
			vel = startNormal;
			vel.Normalize();
			vel = useFallingSpeed * vel;
			velDamp = useVelDamp;
			angDamp = useAngleDamp;

			FacingDirX = facingX;
		}

		public static SimpleEffect MakeEffectActive(int newId, ManyList slist, GameObj effectMaker,
			GameLayer effectLayer, string newGameplayName, int animIndex,
			Vector2 hitPos, Vector2 hitNormal, float useScale,
			Vector3 useTint, float useAlpha, bool randomAngle)
		{
			SimpleEffect effectObj = null;

			// Reuses a free pooled effect when there is one; otherwise it spawns through
			// InitEffect, which can still return null.
			effectObj = (SimpleEffect)(slist.GetNew());
			if (effectObj == null)
			{
				effectObj = InitEffect("GameClasses.SimpleEffect", newId, slist, "", newGameplayName,
					effectMaker, effectLayer, AddStyle.IN_SPECIFIC_LAYER);
			}

			if (effectObj != null)
			{
				effectObj.Maker = effectMaker;
				effectObj.Reset();
				effectObj.StartEffectBase(animIndex, hitPos, hitNormal,
					effectMaker.Scale * useScale, useTint, useAlpha, randomAngle);
				effectObj.CurrentState = STATES.ACTIVE;
			}

			return effectObj;
		}

		public static SimpleEffect MakeEffectFalling(int newId, ManyList slist, GameObj effectMaker,
			string newGameplayName, int animIndex,
			Vector2 hitPos, Vector2 hitNormal, float useScale,
			Vector3 useTint, float useAlpha, bool randomAngle, float spinSpeed,
			float fallingSpeed, float useVelDamp, float useAngleDamp)
		{
			SimpleEffect effectObj = null;

			effectObj = (SimpleEffect)(slist.GetNew());
			if (effectObj == null)
			{
				effectObj = InitEffect("GameClasses.SimpleEffect", newId, slist, "", newGameplayName,
					effectMaker,
					effectMaker.Layer,
					AddStyle.IN_SPECIFIC_LAYER);
			}

			if (effectObj != null)
			{
				effectObj.Maker = effectMaker;
				effectObj.Reset();

				effectObj.StartEffectFalling(animIndex, hitPos, hitNormal,
					effectMaker.Scale * useScale, useTint, useAlpha, randomAngle, spinSpeed,
					fallingSpeed, useVelDamp, useAngleDamp);

				// Random.Next with an exclusive bound of 11 yields from 0 to 10 bounces.
				effectObj.bounceBackCount = effectObj.LevelAccess.Rand.Next(defaultBounceBackCount + 1);

				effectObj.CurrentState = STATES.FALLING;
			}

			return effectObj;
		}

		public static SimpleEffect InitEffect(string className, int newId, ManyList slist,
			string newDrawNodeName, string newGameplayName,
			GameObj obj, GameLayer useLayer, AddStyle addStyle)
		{
			SimpleEffect effectObj = null;

			effectObj = (SimpleEffect)(slist.GetNew());
			// New objects are spawned only while postLoading is set; otherwise an empty pool
			// yields null.
			if (effectObj == null && postLoading)
			{
				effectObj = (SimpleEffect)(SpawnObj(className, obj, obj, newDrawNodeName,
					newGameplayName, obj.Pos, 0, obj.Scale, 1, 1, obj.LevelAccess, useLayer,
					addStyle));

				// Registering in the list gives the node that Die later uses to return the effect.
				effectObj.ManyNode = slist.AddNewObj(effectObj);

				obj.ASSERT(obj.DepthFull == 0.0f, "DepthFull is not zero for this SimpleEffect-"+
					"-probably an enemy in the wrong layer.");
			}

			// EffectId and Maker are set for both reused and newly spawned effects.
			if (effectObj != null)
			{
				effectObj.EffectId = newId;
				effectObj.Maker = obj;
			}

			return effectObj;
		}
	}
}
