/*
 * A level-placed background disc animation for menus. It has two states: ACTIVE plays the IDLE
 * animation with the default blend, and INACTIVE blends over 800 into the SLEEP animation. It
 * starts inactive after PostLoad, and callers switch states with SetActive and SetInActive. The
 * current playSpeed is used whenever a state is entered.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;

namespace GameClasses
{
	[LevEditClass]
    public class MenuBall : GameObj
    {
        public enum STATES { ACTIVE, INACTIVE };

        public override void Initialize(Level newLevel, Vector2 startPos, String objName)
        {
            base.Initialize(newLevel, startPos, objName);
            CollOn = false;
            gameplayName = "menus\\backdisc";
            drawNodeName = "menus\\backdisc";
            A_U = true;
        }
        float playSpeed = 0.6f;
        /// <summary>
        /// Shared limits; nothing in this class clamps playSpeed to them.
        /// </summary>
        public static float minPlaySpeed = 0.3f, maxPlaySpeed = 0.8f;
        private enum ANIMS { IDLE = 0, SLEEP = 1 };

        STATES currentState = STATES.ACTIVE;
        /// <summary>
        /// Each assignment restarts the matching animation at the current playSpeed, even when the
        /// state does not change.
        /// </summary>
        STATES CurrentState
        {
            get { return currentState; }
            set
            {
                currentState = value;

                float blendToSpin = 800;

                switch (currentState)
                {
                    case STATES.ACTIVE:
                        PlayAnim((int)ANIMS.IDLE, AnimBlend.defaultBlendTime, playSpeed);
                        break;
                    case STATES.INACTIVE:
                        PlayAnim((int)ANIMS.SLEEP, blendToSpin, playSpeed);
                        break;
                }
            }
        }

        public override void PostLoad()
        {
            base.PostLoad();
            CurrentState = STATES.INACTIVE;
        }

        /// <summary>
        /// Changes the speed of the running animation right away and also stores it for later state
        /// changes.
        /// </summary>
        public void SetPlaySpeed(float newSpeed)
        {
            playSpeed = newSpeed;
            SetAnimSpeed(playSpeed);
        }

        public void SetActive()
        {
            CurrentState = STATES.ACTIVE;
        }

        public void SetInActive()
        {
            CurrentState = STATES.INACTIVE;
        }

        public static int playerIndex = -1;
        
        public override void Draw(GraphicsDeviceManager graphics, DebugDraw ddraw, CamInfo camInfo)
        {
            base.Draw(graphics, ddraw, camInfo);
        }

        public override void Update(FrameTime frameTime, int newThreadIndex)
        {
            base.Update(frameTime, newThreadIndex);
        }
    }
}
