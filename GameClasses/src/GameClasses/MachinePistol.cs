/*
 * Hero machine pistol with unlimited ammo, driven as a two-state loop. In the idle state, a held
 * fire button switches to SHOOT with the refire timer cleared. In SHOOT, each update counts the
 * timer down. Once the timer is below zero and the hero can shoot, the gun fires a shot from the
 * shared MPistolShot pool, or an empty shot on an empty clip, and rearms the timer with
 * refireTime. Releasing the button returns to IDLE. PostLoad creates the shot pool and
 * LevelDestroy kills and drops it.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace GameClasses
{
    public class MachinePistol : HeroGun
    {
        /// <summary>
        /// Delay between shots, copied into refireTime in PostLoad; with a step of 16.67 per
        /// update, the timer goes from 260 to below zero after 16 updates.
        /// </summary>
        public static float refireTimePistol = 260; // was 260, then 180

        /// <summary>
        /// Joint whose angle sets the shot direction in FireShot.
        /// </summary>
        static int tipJointId = 2;

        public override Joint GetTipJoint()
        {
            return GetJoint(tipJointId);
        }

        public override void Initialize(Level newLevel,
            Microsoft.Xna.Framework.Vector2 startPos, string objName)
        {
            base.Initialize(newLevel, startPos, objName);

            gameplayName = "hero\\MachinePistol";
            drawNodeName = "hero\\MachinePistol";

            inifiniteAmmo = true;

            stackerJointId = 36; // brass casings
        }

        public override void LevelDestroy()
        {
            if (MPistolShot.shotList != null)
            {
                MPistolShot.shotList.DieAll();
                MPistolShot.shotList = null;
            }

            base.LevelDestroy();
        }

        public override void PostLoad()
        {
            base.PostLoad();

            // The shot pool must exist before FireShot runs; FireShot returns without firing while
            // it is null.
            MPistolShot.SpawnShotList(this, layer);

            refireTime = refireTimePistol;

            ownerExitJointId = 2; // right hand joint - 2011/09/03
        }

        public override void UpdateIdle(FrameTime frameTime, int newThreadIndex)
        {
            refireTimer -= frameTime.GetStepHeroMod();
            firingNow = false;

            MidGame midGame = MidGameAccess;

            // Fire input counts only when no hero, menu or non-hero movie is playing.
            bool groupOk = !MidGame.MoviePlaying &&
                !MidGame.MenuMoviePlaying &&
                !MidGame.NonHeroMoviePlaying;

            // fire fire fire
            if (FireShotButtonDown(
                midGame.currentGamePadStates[ownerHero.playerPadIndex],
                midGame.currentKeyboardState,
                midGame.gameMouse,
                ownerHero.playerPadIndex, groupOk))
            {
                // While heldDuringMovie is set, a held button does nothing; the else branch calls
                // ClearMovieHold once the button is up.
                if (!heldDuringMovie)
                {
                    CurrentState = HeroGun.STATES.SHOOT;
                    // Clearing the timer lets the first SHOOT update fire at once instead of
                    // waiting a full refire delay.
                    refireTimer = 0;
                }
            }
            else
            {
                ClearMovieHold();
            }
        }

        public override void UpdateFire(FrameTime frameTime, int newThreadIndex)
        {
            refireTimer -= frameTime.GetStepHeroMod();
            firingNow = false;

            MidGame midGame = MidGameAccess;

            bool groupOk = !MidGame.MoviePlaying &&
                !MidGame.MenuMoviePlaying &&
                !MidGame.NonHeroMoviePlaying;

            if (FireShotButtonDown(
                    midGame.currentGamePadStates[ownerHero.playerPadIndex],
                    midGame.currentKeyboardState,
                    midGame.gameMouse,
                    ownerHero.playerPadIndex, groupOk))
            {
                if (!heldDuringMovie)
                {
                    if (ownerHero.CanShoot)
                    {
                        // The timer is rearmed only after a shot attempt, so holding the button
                        // fires once per refireTime.
                        if (refireTimer < 0)
                        {
                            CurrentState = HeroGun.STATES.SHOOT;

                            // added for sync shake - 2011-09-21
                            ownerHero.NoShootOrAimTimer = 0;

                            // An empty clip plays EmptyShot instead of firing and is not counted
                            // in ShotsFired, but it still rearms the timer.
                            if (ammo.EmptyClip())
                            {
                                EmptyShot();
                            }
                            else
                            {
                                MidGame.heroPersist.gunExperience[(int)gunType].ShotsFired++;

                                FireShot(newThreadIndex);

                                firingNow = true;
                            }

                            refireTimer = refireTime;
                        }
                    }

                    else
                    {
                        // When the hero cannot shoot, the request is recorded on the hero instead
                        // of firing.
                        ownerHero.WantsShooting = true;
                    }
                }
            }
            else
            {
                ClearMovieHold();

                // Releasing the button leaves the shoot state.
                CurrentState = STATES.IDLE;
            }
        }

        // fires the standard gun
        public override void FireShot(int newThreadIndex)
        {
            MPistolShot shot;

            if (MPistolShot.shotList == null) return;

            shot = ((MPistolShot)MPistolShot.shotList.GetNew());

            // this gun should always have a shot
            if (shot != null)
            {

                shot.Maker = this;

                shot.UpdateDead = false;

                Joint tipJoint = GetTipJoint();
                float realAng = tipJoint.drawInfo.angle;
                // Facing left mirrors the joint angle across the vertical axis: a tip angle of 0.2
                // becomes PI minus 0.2, about 2.94.
                if (facingDirX < 0)
                {
                    realAng = -tipJoint.drawInfo.angle;
                    realAng += (float)Math.PI;
                }

                Vector2 shotAng = MathHelp.AngToVector(realAng);

                Vector2 startPos = GetFireShotStart();

                shot.Fire(MPistolShot.shotList, startPos,
                    facingDirX, 1, shotAng, newThreadIndex);

                // The sound plays only when a shot was taken from the pool.
                PlaySound("machinePistolFire");
            }
        }
    }
}
