/*
 * Runs a charge-and-release weapon. Holding fire in IDLE moves the gun to CHARGING, where
 * hero-scaled time builds up in chargeTimer until the button is released or chargeTimeMax is
 * passed. The SHOOT setter then turns that time into chargeAmount, and FireShot launches a grenade
 * from the shared static HeroGrenade pool. UpdateFire only waits out refireTimer before returning
 * to IDLE. PostLoad creates the grenade and explosion pools and the longer refire time, and
 * LevelDestroy tears those static pools down again.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

public class GrenadeLauncher : HeroGun
{
    /// <summary>
    /// Copied into refireTime in PostLoad, replacing the base default of 150, so the wait after
    /// each grenade is longer.
    /// </summary>
    public static float refireTimeGun = 700.0f;
    private static int tipJointId = 2;

    private float chargeTimer = 0.0f;
    private float chargeAmount = 1.0f;

    public override HeroGun.STATES CurrentState
    {
        // The base setter runs first, so state time is reset and the animation started before the
        // launcher's own bookkeeping.
        set
        {
            base.CurrentState = value;

            switch (currentState)
            {
                case STATES.IDLE:
                    // Clearing the charge here makes each new hold start from zero.
                    chargeTimer = 0.0f;
                    firingNow = false;
                    break;
                case STATES.SHOOT:
                    // Worked value: releasing after 750 of 1500 gives 0.5. An auto-release happens
                    // only once chargeTimer exceeds the maximum, so 1510 gives about 1.007.
                    chargeAmount = chargeTimer / chargeTimeMax;
                    refireTimer = refireTime;
                    firingNow = true;
                    ownerHero.NoShootOrAimTimer = 0;
                    break;
            }
        }
    }

    public override Joint GetTipJoint()
    {
        return GetJoint(tipJointId);
    }

    public override void Initialize(Level newLevel, Vector2 startPos, string objName)
    {
        // gunType is set after the base call, and it must be set before anything indexes goldGuns
        // or gunExperience with it.
        base.Initialize(newLevel, startPos, objName);

        gameplayName = "hero\\grenadelaunchergun";
        drawNodeName = "hero\\grenadelaunchergun";

        stackerJointId = 20;
        gunType = GUN_LIST.GRENADELAUNCHER;

        stackOffsetMod = 1.5f;
    }

    public override void LevelDestroy()
    {
        // Nulling the static list makes FireShot return early until PostLoad spawns a new pool.
        if (HeroGrenade.shotList != null)
        {
            HeroGrenade.shotList.DieAll();
            HeroGrenade.shotList = null;
        }

        HeroGrenadeExplosion.LevelDestroyStatic();

        base.LevelDestroy();
    }

    public override void PostLoad()
    {
        // The base PostLoad sets the IDLE state, which also clears chargeTimer through the setter
        // above.
        base.PostLoad();

        HeroGrenade.SpawnShotList(this, layer);

        refireTime = refireTimeGun;

        ownerExitJointId = 2;

        HeroGrenadeExplosion.SpawnExplodeList(this, layer);
    }

    public override void UpdateIdle(FrameTime frameTime, int newThreadIndex)
    {
        float timeMod = frameTime.GetStepHeroMod();
        refireTimer -= timeMod;

        // Unlike the base version, refireTimer is not checked here. Charging may start at once,
        // and the cooldown is enforced by UpdateFire staying in SHOOT.
        if (ownerHero.CanShoot)
        {
            MidGame midGameAccess = MidGameAccess;
            bool controlsAllowed = !MidGame.MoviePlaying && !MidGame.MenuMoviePlaying && !MidGame.NonHeroMoviePlaying;
            if (FireShotButtonDown(midGameAccess.currentGamePadStates[ownerHero.playerPadIndex], midGameAccess.currentKeyboardState, midGameAccess.gameMouse, ownerHero.playerPadIndex, controlsAllowed))
            {
                // A press that began during a movie cannot start a charge until it has been
                // released.
                if (!heldDuringMovie)
                {
                    CurrentState = STATES.CHARGING;
                }
            }
            else
            {
                ClearMovieHold();
            }
        }
    }

    public override void UpdateCharging(FrameTime frameTime, int newThreadIndex)
    {
        float timeMod = frameTime.GetStepHeroMod();
        refireTimer -= timeMod;

        firingNow = false;
        bool shootRelease = false;
        MidGame midGameAccess = MidGameAccess;
        bool controlsAllowed = !MidGame.MoviePlaying && !MidGame.MenuMoviePlaying && !MidGame.NonHeroMoviePlaying;
        if (FireShotButtonDown(midGameAccess.currentGamePadStates[ownerHero.playerPadIndex], midGameAccess.currentKeyboardState, midGameAccess.gameMouse, ownerHero.playerPadIndex, controlsAllowed))
        {
            if (!heldDuringMovie)
            {
                // Charge grows only while the button is held, and one frame past chargeTimeMax
                // forces the shot.
                chargeTimer += timeMod;
                if (chargeTimer > chargeTimeMax)
                {
                    shootRelease = true;
                }
            }
        }
        else
        {
            ClearMovieHold();
            shootRelease = true;
        }

        if (shootRelease)
        {
            // SHOOT is set before FireShot so that chargeAmount is computed from chargeTimer
            // before FireShot resets it to zero.
            CurrentState = STATES.SHOOT;
            if (ammo.EmptyClip())
            {
                // With an empty clip no grenade is launched, but the gun still sits in SHOOT for
                // the refire wait.
                EmptyShot();
            }
            else
            {
                FireShot(newThreadIndex);
                firingNow = true;
            }
        }
    }

    public override void UpdateFire(FrameTime frameTime, int newThreadIndex)
    {
        refireTimer -= frameTime.GetStepHeroMod();

        // No input is read in this state, so holding fire after a shot only starts a new charge
        // once IDLE updates again.
        if (refireTimer <= 0)
        {
            CurrentState = STATES.IDLE;
        }
    }

    public override void FireShot(int newThreadIndex)
    {
        HeroGrenade shot = null;
        if (HeroGrenade.shotList == null)
        {
            return;
        }

        shot = (HeroGrenade)HeroGrenade.shotList.GetNew();
        // GetNew may return null when the pool is exhausted. Then nothing is fired and no ammo is
        // used, yet the charge is still cleared below.
        if (shot != null)
        {
            shot.Maker = this;
            shot.UpdateDead = false;

            Joint tipJoint = GetTipJoint();

            float ang = tipJoint.drawInfo.angle;
            // When facing left, the tip angle is mirrored: 0.3 becomes Pi - 0.3, about 2.84.
            if (facingDirX < 0)
            {
                ang = -tipJoint.drawInfo.angle;
                ang += MathHelper.Pi;
            }
            MidGame.heroPersist.gunExperience[(int)gunType].ShotsFired++;
            Vector2 dir = MathHelp.AngToVector(ang);

            // Gives the muzzle point, or the gun's own position if a wall lies between gun and
            // tip.
            Vector2 startPos = GetFireShotStart();

            shot.Fire(HeroGrenade.shotList, startPos, facingDirX, 1, chargeAmount, dir, newThreadIndex);

            PlaySound("GrenadeLauncher_Fire");

            ammo.UseShot();
        }

        chargeTimer = 0.0f;
    }
}
