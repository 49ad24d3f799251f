/*
 * Models a machine that sits idle until it is hit and then plays a switch-on clip before going
 * back to idle. DamageHit moves it to STAND. The STAND setter picks whether the SWITCH_ON clip
 * starts or keeps running. Update clicks at frame 15 of that clip and returns to IDLE when the
 * clip ends. The state and its timers are paused while any movie plays.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;

namespace GameClasses
{
    [LevEditClass]
    public class UselessMachine : Enemy
    {
        enum ANIMS
        {
            IDLE = 0,
            SWITCH_OFF = 1,
            SWITCH_ON = 2
        };

        float playSpeed = 1.0f;
        
        public override STATES CurrentState
        {
            get { return state; }
            set
            {
                STATES oldState = CurrentState;
                state = value;
                switch (CurrentState)
                {
                    case STATES.IDLE:
                        vel = Vector2.Zero;
                        PlayAnim((int)ANIMS.IDLE, AnimBlend.defaultBlendTime, playSpeed);
                        break;

                    case STATES.STAND:
                        vel = Vector2.Zero;
                        // The frame is read before any new clip starts, so it belongs to the clip
                        // running when the hit came; for example, frame 10 of SWITCH_ON lets that
                        // clip carry on.
                        float frame = GetAnimFrame();
                        // A hit during SWITCH_ON before frame 15 leaves the clip running, and from
                        // frame 15 on it starts again.
                        if (oldState == STATES.STAND == true)
                        {
                            if (frame < 15.0f)
                            {
                                // This break leaves only the switch, so the stateTime reset below
                                // still runs even though the clip is not restarted.
                                break;
                            }
                            else
                            {
                                PlaySound("uselessopen");
                                PlayAnim((int)ANIMS.SWITCH_ON, AnimBlend.defaultBlendTime, playSpeed);
                            }
                        }
                        else
                        {    
                            PlaySound("uselessopen");
                            PlayAnim((int)ANIMS.SWITCH_ON, AnimBlend.defaultBlendTime, playSpeed);
                        }
                        break;      
                }
                stateTime = 0.0f;
            }
        }

        public override void Initialize(Level newLevel, Vector2 startPos, String objName)
        {
            base.Initialize(newLevel, startPos, objName);
            drawNodeName = "";
            gameplayName = "environment\\useless";
            healthMax = 12.0f;
            changesMusic = false;   
        }

        public override void PostLoad()
        {
            base.PostLoad();            
            health = healthMax;
            // Health is set after base.PostLoad, and the machine starts idle with collision on so
            // hits can reach DamageHit.
            CurrentState = STATES.IDLE;
            CollOn = true;            
                     
        }

        public override void Update(FrameTime frameTime, int newThreadIndex)
        {
            base.Update(frameTime, newThreadIndex);
            // The early return comes before the state timer, ground timer and GatherCollExtents,
            // so all three stop while a movie plays.
            if (MidGame.MoviePlaying || MidGame.NonHeroMoviePlaying) return;

            float step = frameTime.GetStep();

            stateTime += step;
            // The ground timer is advanced here directly; this object never runs a ground test.
            groundInfo.GroundTimer += step;

            switch (CurrentState)
            {                
                case STATES.IDLE:
                    break;
                case STATES.STAND:
                    // Frame 15 is where the arm flips the switch back, matching the restart check
                    // in the STAND setter.
                    if (JustPastFrame(15.0f))
                    {
                        PlaySound("uselessclick");                        
                    }

                    if (AnimDone())
                    {
                        // Returning to IDLE replays the idle clip, so the next hit always goes
                        // through the setter's not-STAND branch and starts SWITCH_ON from its
                        // beginning.
                        CurrentState = STATES.IDLE;
                    }
                    break;
            }
            GatherCollExtents(newThreadIndex);
        }

        public override bool DamageHit(DamageInfo damage)
        {
            // Zero or negative damage is turned away before the invincible check.
            if (damage.amount <= 0.0f) return false;           

            if (invincible == false)
            {
                base.DamageHit(damage);
                // The setter runs first, so a hit that starts the clip plays both the open sound
                // and this click.
                CurrentState = STATES.STAND;
                PlaySound("uselessclick");
            }
            // It always reports no damage, so hits only start the switch-off and never hurt it.
            return false;
        }
    }
}
