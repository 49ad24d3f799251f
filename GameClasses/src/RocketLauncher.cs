/*
 * Rocket launcher hero gun. PostLoad spawns a static pool of HeroRocket shots and an explosion
 * list, and LevelDestroy tears both down. FireShot takes a rocket from the pool and aims it along
 * the tip joint's angle, mirrored when facing left. It launches the rocket from GetFireShotStart,
 * counts the shot, plays sounds and spends ammo. If that shot empties the clip, the shoot
 * animation is replayed so animation 5 is chosen.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

/* Rocket launcher.*/
public class RocketLauncher : HeroGun
{
	/* Statics
	==================================================================*/
	public static float refireTimeRocketGun = 500;
	/// <summary>
	/// Joint index treated as the barrel tip; GetTipJoint looks it up for aiming.
	/// </summary>
	private static int tipJointId = 2;

	/* Methods
	==================================================================*/
	public override Joint GetTipJoint()
	{
		return GetJoint(tipJointId);
	}

	public override void Initialize(Level newLevel, Vector2 startPos, string objName)
	{
		base.Initialize(newLevel, startPos, objName);

		gameplayName = "hero\\rocketlaunchergun";
		drawNodeName = "hero\\rocketlaunchergun";
		stackerJointId = 20;
		gunType = HeroGun.GUN_LIST.ROCKETLAUNCHER;
		stackOffsetMod = 1.5f;
	}

	public override void LevelDestroy()
	{
		if (HeroRocket.shotList != null)
		{
			HeroRocket.shotList.DieAll();
			// Nulled so FireShot returns early until PostLoad spawns a new pool.
			HeroRocket.shotList = null;
		}

		HeroRocketExplosion.LevelDestroyStatic();

		base.LevelDestroy();
	}

	public override void PostLoad()
	{
		base.PostLoad();

		HeroRocket.SpawnShotList(this, layer);

		refireTime = refireTimeRocketGun;
		ownerExitJointId = 2;

		HeroRocketExplosion.SpawnExplodeList(this, level.fxSparkListsLayer);
	}

	public override void PlayShootAnim()
	{
		if (ammo.EmptyClip())
			PlayAnim(5, 0, playSpeedShoot);
		else
			PlayAnim(1 + randShootList[randShootIndex], 0, playSpeedShoot);
	}

	public override void EmptyShot()
	{
		PlayAnim(4, 0, playSpeed);
	}

	public override void FireShot(int newThreadIndex)
	{
		HeroRocket newRocket = null;

		if (HeroRocket.shotList == null)
		{return;}

		newRocket = (HeroRocket)HeroRocket.shotList.GetNew();

		if (newRocket != null)
		{
			newRocket.Maker = this;
			newRocket.UpdateDead = false;

			Joint tipJoint = GetTipJoint();

			float shootAngle = tipJoint.drawInfo.angle;
			// Facing left mirrors the angle: a tip angle of 0.2 becomes pi minus 0.2, about 2.94
			// radians.
			if (facingDirX < 0)
			{
				shootAngle = -tipJoint.drawInfo.angle;
				shootAngle += MathHelper.Pi;
			}

			Vector2 shootDir = MathHelp.AngToVector(shootAngle);

			Vector2 finalStart = GetFireShotStart();

			newRocket.Fire(HeroRocket.shotList, finalStart, facingDirX, 1, shootDir, newThreadIndex);

			// Update experience stat
			MidGame.heroPersist.gunExperience[(int)gunType].ShotsFired += 1;

			// Play sound
			PlaySound("tommygunFire");
			PlaySound("RocketFlyAway");

			ammo.UseShot();

			if (ammo.EmptyClip())
			{	// gun will become empty
				PlayShootAnim();
			}
		}
	}
}
