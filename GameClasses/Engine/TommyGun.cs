using System;
using Microsoft.Xna.Framework;

/// <summary>
/// The hero's tommy gun (HeroObj allocates it for WEAPON_TOMMYGUN): MachinePistol's shape, firing
/// MgunShot from its shared pool and spending its ammo, which MGunAmmoPup refills.
/// </summary>
public class TommyGun : HeroGun
{
    static int tipJointId = 2;

    public override Joint GetTipJoint()
    {
        return GetJoint(tipJointId);
    }

    public override void Initialize(Level newLevel, Vector2 startPos, string objName)
    {
        base.Initialize(newLevel, startPos, objName);
        gameplayName = "hero\\tommygun";
        drawNodeName = "hero\\tommygun";
        stackerJointId = 36;
        gunType = GUN_LIST.TOMMYGUN;
    }

    public override void LevelDestroy()
    {
        // The pool is static: dropped here so the next level's PostLoad spawns it again.
        if (MgunShot.shotList != null)
        {
            MgunShot.shotList.DieAll();
            MgunShot.shotList = null;
        }
        base.LevelDestroy();
    }

    public override void PostLoad()
    {
        base.PostLoad();
        MgunShot.SpawnShotList(this, layer);
        ownerExitJointId = 2;
    }

    public override void FireShot(int newThreadIndex)
    {
        if (MgunShot.shotList == null) return;
        MgunShot shot = (MgunShot)MgunShot.shotList.GetNew();
        if (shot != null)
        {
            shot.Maker = this;
            shot.UpdateDead = false;

            // Facing left mirrors the tip angle about the vertical axis.
            float realAng = GetTipJoint().drawInfo.angle;
            if (facingDirX < 0)
            {
                realAng = (float)Math.PI - realAng;
            }
            shot.Fire(MgunShot.shotList, GetFireShotStart(), facingDirX, 1, MathHelp.AngToVector(realAng), newThreadIndex);

            PlaySound("tommygunFire");
            MidGame.heroPersist.gunExperience[(int)gunType].ShotsFired += 1;
            ammo.UseShot();
        }
    }
}
