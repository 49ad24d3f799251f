/*
 * Runs the flamethrower hero gun. It fires flame shots taken from a static pool shared by all
 * flamethrowers, aimed along the tip joint's angle and mirrored when the gun faces left. Update
 * drives a small sound state machine from the gun's state: shooting plays a start cue, then a
 * looping cue once the start cue ends, and going idle plays a finish cue before settling.
 * LevelDestroy kills and drops the shot pool and PostLoad spawns it again, so FireShot does
 * nothing between those two calls.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;

namespace GameClasses
{
    public class Flamethrower : HeroGun
    {
        /// <summary>
        /// Static, so every flamethrower shares it; PostLoad copies it into the inherited
        /// refireTime.
        /// </summary>
        public static float refireTimeFlamethrower = 100f;
        private static int tipJointId = 2;
        /// <summary>
        /// The one cue this gun owns. Each branch that starts a new sound stops this one first, so
        /// at most one flamethrower cue plays at a time.
        /// </summary>
        private Cue loopingSound;
        /// <summary>
        /// NONE is the reset value; Update moves it through IDLE, BEGINFIRE, FIRING and ENDFIRE.
        /// </summary>
        SOUNDSTATE soundState = SOUNDSTATE.NONE;

        public override HeroGun.STATES CurrentState
        {
            set
            {
                base.CurrentState = value;
                // Switches on the field that the base setter has just written.
                switch( currentState )
                {
                    case HeroGun.STATES.PULLING_OUT:
                        // need to overwrite even if firing
                        soundState = HeroGun.SOUNDSTATE.NONE;
                        break;
                    case HeroGun.STATES.STOWED:
                        // Stowing cuts the cue at once. Pulling out only resets the state, and the
                        // next idle Update then stops any cue still playing.
                        StopSound(ref loopingSound);
                        soundState = HeroGun.SOUNDSTATE.NONE;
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
            base.Initialize(newLevel, startPos, objName);
            gameplayName = "hero\\flamethrowergun";
            drawNodeName = "hero\\flamethrowergun";
            stackerJointId = 20;
            gunType = HeroGun.GUN_LIST.FLAMETHROWER;
            stackOffsetMod = 1.5f;
        }

        public override void PlayerDied()
        {
            StopSound( ref loopingSound );
        }

        public override void StopAllSounds()
        {
            StopSound( ref loopingSound );
        }

        public override void LevelDestroy()
        {
            // Kills every live shot in the shared pool and nulls it, so FireShot returns early
            // until the next PostLoad spawns a new pool.
            if (FlameShot.shotList != null)
            {
                FlameShot.shotList.DieAll();
                FlameShot.shotList = null;
            }
            StopSound( ref loopingSound );
            base.LevelDestroy();
        }

        public override void PostLoad()
        {
            base.PostLoad();
            FlameShot.SpawnShotList(this, layer);
            refireTime = refireTimeFlamethrower;
            this.ownerExitJointId = 2;
        }

        public override void FireShot( int newThreadIndex )
        {
            FlameShot newShot = null;
            // Null between LevelDestroy and the next PostLoad.
            if( FlameShot.shotList == null )
                return;
            newShot = (FlameShot)FlameShot.shotList.GetNew();
            // GetNew can return null. In that case no shot is fired, and no ammo or shots-fired
            // count is spent.
            if (newShot != null)
            {
                newShot.Maker = this;
                newShot.UpdateDead = false;
                Joint tipJoint = GetTipJoint();
                float ang = tipJoint.drawInfo.angle;
                // Facing left mirrors the angle across the vertical. For example, a tip angle of
                // 0.3 becomes π − 0.3 ≈ 2.84.
                if( facingDirX < 0 )
                {
                    ang = -tipJoint.drawInfo.angle;
                    ang += (float)Math.PI;
                }
                Vector2 ammoDir = MathHelp.AngToVector( ang );
                Vector2 fireShotStart = GetFireShotStart();
                newShot.Fire( FlameShot.shotList, fireShotStart, facingDirX, 1, ammoDir, newThreadIndex );
                // Per-gun counter, indexed by the gun type.
                MidGame.heroPersist.gunExperience[(int)gunType].ShotsFired += 1;
                ammo.UseShot();
            }
        }

        public override void Update( FrameTime frameTime, int newThreadIndex )
        {
            base.Update( frameTime, newThreadIndex );
            switch( currentState )
            {
                case HeroGun.STATES.IDLE:
                    // On first reaching idle after a reset, any leftover cue is stopped without
                    // playing a new one.
                    if( soundState == HeroGun.SOUNDSTATE.NONE )
                    {
                        StopSound( ref loopingSound );
                        soundState = HeroGun.SOUNDSTATE.IDLE;
                    }
                    else if( soundState == SOUNDSTATE.FIRING )
                    {
                        StopSound( ref loopingSound );
                        loopingSound = PlaySoundFull( "FlamethrowerShootFinish" );
                        soundState = SOUNDSTATE.ENDFIRE;
                    }
                    else if( soundState == SOUNDSTATE.ENDFIRE || soundState == SOUNDSTATE.BEGINFIRE )
                    {
                        // A start or finish cue that has run out settles into IDLE. If the cue is
                        // null, the state stays as it is.
                        if( loopingSound != null && !loopingSound.IsPlaying )
                        {
                            StopSound( ref loopingSound );
                            soundState = HeroGun.SOUNDSTATE.IDLE;
                        }
                    }
                    break;
                case HeroGun.STATES.SHOOT:
                    // From any non-firing state the start cue begins. This also restarts the start
                    // cue if shooting resumes while the finish cue is playing.
                    if( soundState == HeroGun.SOUNDSTATE.NONE || soundState == HeroGun.SOUNDSTATE.IDLE || soundState == SOUNDSTATE.ENDFIRE )
                    {
                        StopSound( ref loopingSound );
                        loopingSound = PlaySoundFull( "FlamethrowerStart" );
                        soundState = SOUNDSTATE.BEGINFIRE;
                    }
                    else if( soundState == SOUNDSTATE.BEGINFIRE )
                    {
                        // The looping shoot cue begins only once the start cue has finished.
                        if( loopingSound != null && !loopingSound.IsPlaying )
                        {
                            StopSound( ref loopingSound );
                            loopingSound = PlaySoundFull( "FlamethrowerShoot" );
                            soundState = SOUNDSTATE.FIRING;
                        }
                    }
                    break;
            }
        }
    }
}
