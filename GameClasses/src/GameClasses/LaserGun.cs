/*
 * Hero gun that fires pooled LaserShot objects. PostLoad spawns the shared shot list and sets the
 * refire time. FireShot takes a free shot, aims it along the gun's tip joint, fires it, plays a
 * sound, and records the shot and uses ammo. LevelDestroy kills every shot and drops the static
 * list before the base teardown.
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
public class LaserGun : HeroGun
{
	public static float refireTimeLaserGun = 80.0f;
	/// <summary>
	/// The entry is chosen by HeroGun.randShootList[randShootIndex], so that list's values must be
	/// 0 or 1.
	/// </summary>
	protected int[] tipJointIds = { 2, 15 };

	public override Joint GetTipJoint()
	{
		return GetJoint( tipJointIds[HeroGun.randShootList[ randShootIndex ]] );
	}

	public override void Initialize( Level newLevel, Vector2 startPos, string objName )
	{
		base.Initialize( newLevel, startPos, objName );
		gameplayName = "hero\\lasergun";
		drawNodeName = "hero\\lasergun";
		stackerJointId = 36;
		gunType = HeroGun.GUN_LIST.LASERGUN;
		stackOffsetMod = 1.5f;
	}

	public override void PostLoad()
	{
		base.PostLoad();
		LaserShot.SpawnShotList( this, layer );
		refireTime = refireTimeLaserGun;
		ownerExitJointId = 2;
	}

	public override void LevelDestroy()
	{
		if ( LaserShot.shotList != null ) {
			LaserShot.shotList.DieAll();
			LaserShot.shotList = null;
		}
		base.LevelDestroy();
	}

	public override void FireShot( int newThreadIndex )
	{
		LaserShot laserShot = null;
		// With no shot list, or when GetNew returns null because the pool is empty, nothing is
		// fired: no sound plays, no ammo is used and nothing is counted.
		if ( LaserShot.shotList == null ) return;
		laserShot = (LaserShot)LaserShot.shotList.GetNew();
		if ( laserShot != null )
		{
			laserShot.Maker = this;

			laserShot.UpdateDead = false;

			Vector3 hideTip = Vector3.One;
			Joint tip = GetTipJoint();
			float tipAngle = tip.drawInfo.angle;

			// When the gun faces left, the tip angle is mirrored by negating it and adding π.
			// Example: 0.3 becomes π − 0.3, about 2.84.
			if ( facingDirX < 0 )
			{
				tipAngle = -tip.drawInfo.angle;
				tipAngle += ( float )Math.PI;
			} else if ( rightHand == true )
			{
			}

			Vector2 tipDir = MathHelp.AngToVector( tipAngle );
			Vector2 startPos = GetFireShotStart();

			laserShot.Fire( LaserShot.shotList, startPos,
											facingDirX, 1, tipDir, newThreadIndex );

			PlaySound( "laserFire" );

			MidGame.heroPersist.gunExperience[(int)gunType].ShotsFired += 1;
			ammo.UseShot();

		}
	}

}
}
