/*
 * A movie actor that launches a spark from each of two joints every time the spark timer fires.
 * Once its BIG_CHEER animation passes frame 10, it explodes, launches gore effects when they are
 * allowed, and dies. The explosion check runs both on Update and when a section ends. The dead
 * flag keeps the explosion to a single time.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

[LevEditClass]
public class MovieActorKami : MovieActor
{
	private enum ANIMS
	{
		IDLE = 0,
		CHEER,
		BIG_CHEER,
	}

	private bool dead = false;

	/// <summary>
	/// Update advances this timer by the frame step, and the timer fires once 100 has built up.
	/// </summary>
	private DelayTimer sparksTimer = new DelayTimer(100.0f);

	private static Vector2 sparkScale = new Vector2(0.3f, 0.3f);

	private static int[] sparksJointId = { 340, 341 };

	private void UpdateSparks(float timeStep)
	{
		sparksTimer.update(timeStep);
		if (sparksTimer.isReady())
		{
			// spark proc
			sparksTimer.reset();

			for (int k = 0; k < sparksJointId.Length; ++k)
			{
				Joint joint = GetJoint(sparksJointId[k]);
				Vector2 launchPos = joint.DrawPos;
				// Turns the joint angle back by a quarter turn. When the actor faces left, the
				// angle is mirrored as -a - π. Example: a joint angle of π/2 gives 0, and facing
				// left that becomes -π.
				float launchAngle = joint.drawInfo.angle - MathHelper.PiOver2;
				if (facingDirX < 0)
				{
					launchAngle = -launchAngle - MathHelper.Pi;
				}

				SparkHit.LaunchGroupSpread(1, MidGameAccess, FxSparkLists.thisObj, launchPos,
					0.2f, MathHelp.AngToVector(launchAngle),
					sparkScale + MathHelp.RandVector2(level.Rand, 0.1f), true, Color.White);
			}
		}
	}
	
	protected void DoExplode(int newThreadIndex)
	{
		KamikazeExplosion.MakeKamikazeExplosionDuringGame(Pos, this, Vector2.Zero, newThreadIndex);

		// Only the explosion itself happens when gore is off.
		if (MidGame.allowGoreChunks)
		{
			BoneChunks.LaunchGroupSpread(2, this, MidGameAccess, FxSparkLists.thisObj, Pos, 3.0f, Vector2.UnitY,
				new Vector2(0.6f, 0.6f), 1.0f, 0.5f, 2, 0.5f, Color.White);
			BoneChunks.LaunchGroupSpread(2, this, MidGameAccess, FxSparkLists.thisObj, Pos, 3.0f, Vector2.Zero,
				new Vector2(0.6f, 0.6f), 1.0f, 0.5f, 3, 0.3f, Color.White);
			BoneChunks.LaunchGroupSpread(2, this, MidGameAccess, FxSparkLists.thisObj, Pos, 3.0f, Vector2.UnitY,
				new Vector2(0.6f, 0.6f), 1.0f, 0.5f, 4, 0.4f, Color.White);

			BloodHit.LaunchGroupSpread(4, MidGameAccess, FxSparkLists.thisObj, Pos, 0.3f, Vector2.UnitY,
				new Vector2(1.0f), 0);
			BloodSpew.LaunchGroupSpread(4, MidGameAccess, FxSparkLists.thisObj, Pos, MathHelper.TwoPi,
				Vector2.UnitY, new Vector2(1.4f), 1.0f, 0);

			FlashObj.LaunchGroupSpread(1, MidGameAccess, FxSparkLists.thisObj, Pos, 2.0f, 5.0f, 300.0f, Color.White);
		}
	}

	public override void EndedSection(int newThreadIndex)
	{
		base.EndedSection(newThreadIndex);

		// This runs the check when a section ends as well as during Update.
		ExplodeCheck(newThreadIndex);
	}

	private void ExplodeCheck(int newThreadIndex)
	{
		// The dead flag stops a second explosion if the frame test passes again.
		if (!dead && !deleted)
		{
			if (CurrentAnimIndex() == (int)ANIMS.BIG_CHEER)
			{
				if (JustPastFrame(10.0f))
				{
					dead = true;
					DoExplode(newThreadIndex);
					Die();
				}
			}
		}
	}

	public override void Update(FrameTime frameTime, int newThreadIndex)
	{
		base.Update(frameTime, newThreadIndex);

		UpdateSparks(frameTime.GetStep());

		ExplodeCheck(newThreadIndex);
	}
}
