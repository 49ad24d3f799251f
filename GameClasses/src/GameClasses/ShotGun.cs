/*
 * Hero shotgun that fires a fan of five pellets per shot. PostLoad builds the shared ShotgunShot
 * pool and sets the refire delay. FireShot takes pellets from that pool and aims them around the
 * tip joint's angle. LevelDestroy kills the pool and drops it.
 */
using System;
using Microsoft.Xna.Framework;

namespace GameClasses
{
    public class ShotGun : HeroGun
    {
        /// <summary>
        /// Copied into refireTime in PostLoad, so a change reaches only guns loaded afterwards.
        /// </summary>
        public static float refireTimeShotgun = 1000;
        private static int tipJointId = 2;
        private static int shotNum = 5;
        private static float shotgunSpreadAngle = .1f;

        public override Joint GetTipJoint()
        {
            return GetJoint(tipJointId);
        }

        //General setup
        public override void Initialize(Level newLevel, Vector2 startPos, string objName)
        {
            base.Initialize(newLevel, startPos, objName);
            gameplayName = "hero\\shotgun";
            drawNodeName = "hero\\shotgun";
            stackerJointId = 24;
            gunType = GUN_LIST.SHOTGUN;
        }

        public override void LevelDestroy()
        {
            if (ShotgunShot.shotList != null)
            {
                ShotgunShot.shotList.DieAll();
                ShotgunShot.shotList = null;
            }
            
            base.LevelDestroy();
        }

        public override void PostLoad()
        {
            base.PostLoad();
                        
            // Builds the shared pellet pool in this gun's layer.
            ShotgunShot.SpawnShotList(this, layer);

            refireTime = refireTimeShotgun;
            ownerExitJointId = 2;
        }

        public override void FireShot(int newThreadIndex)
        {
            //get a new shot out of the group and shoot it
            ShotgunShot shot = null;
            // With no pool, nothing fires: no sound plays and no ammo is used.
            if (ShotgunShot.shotList == null)
            {
                return;
            }
            Joint tip = GetTipJoint();

            //start left of center angle needed.
            float tipAngle = tip.drawInfo.angle;

            // Facing left mirrors the angle: negate it, then add pi.
            if (facingDirX < 0)
            {
                tipAngle = -tip.drawInfo.angle;
                tipAngle += (float)Math.PI;
            }

            // shotNum / 2 is integer division, so 5 / 2 = 2. The fan starts 0.2 rad before the tip
            // angle, and the pellets go at -0.2, -0.1, 0, 0.1 and 0.2.
            tipAngle -= shotgunSpreadAngle * (shotNum / 2);

            Vector2 vv;
            Vector2 start = GetFireShotStart();
            for (int i = 0; i < shotNum; i++)
            {
                shot = (ShotgunShot)ShotgunShot.shotList.GetNew();
                // Once the pool runs out, the remaining pellets are skipped, but the sound still
                // plays and one ammo is still used.
                if (shot != null)
                {
                    shot.Maker = this;
                    shot.UpdateDead = false;
                    vv = MathHelp.AngToVector(tipAngle);
                    shot.Fire(ShotgunShot.shotList, start, facingDirX, 1, vv, newThreadIndex);
                    // Each pellet counts as one shot fired in gun experience.
                    MidGame.heroPersist.gunExperience[(int)gunType].ShotsFired += 1;

                    tipAngle += shotgunSpreadAngle;
                }
            }

            PlaySound("Shotgunfire");
            ammo.UseShot();
        }
    }
}
