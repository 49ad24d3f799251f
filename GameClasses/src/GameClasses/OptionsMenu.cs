/*
 * An in-game options menu that is hidden after loading, plays a sound each time it is turned on,
 * and is drawn only while active. Before drawing, it fits itself to the current camera at three
 * quarters scale. Updates pass straight to the base menu.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace GameClasses
{
	[LevEditClass]
	public class OptionsMenu : MenuBase
	{
        public override void Initialize(Level newLevel, Vector2 startPos, String objName)
        {
            base.Initialize(newLevel, startPos, objName);

            CollOn = false;

            drawNodeName = "menus\\ingame_title";
            gameplayName = "menus\\ingame_title";

            A_U = true;
        }

        public override void PostLoad()
        {
            base.PostLoad();

            PlayAnim(0, 0f, 0.6f);
            // Starts hidden; TurnOn brings it up.
            CurrentState = MenuBase.STATES.INACTIVE;
        }

        public override void TurnOn()
        {
            base.TurnOn();

            PlaySound("Armorpickup");
        }

        /// <summary>
        /// Static, so every options menu uses the same scale when it fits itself to the camera.
        /// </summary>
        private static float menuScale = 0.75f;

        public override void Draw(GraphicsDeviceManager graphics, DebugDraw ddraw, CamInfo camInfo)
        {
            // Reads the state once so the whole switch works on a single value.
            MenuBase.STATES drawState = currentState;

            switch (drawState)
            {
                case STATES.INACTIVE:
                    {
                        break;
                    }
                case STATES.ACTIVE:
                    {
                        // Scales and places the menu for the current camera before the base draw.
                        AdjustForCamera(menuScale, camInfo);

                        base.Draw(graphics, ddraw, camInfo);
                        break;
                    }
                // Any state other than active, including inactive, draws nothing.
                default:
                    {
                        break;
                    }
            }
        }

        public static int playerIndex = -1;


		public override void Update( FrameTime frameTime, int newThreadIndex)
		{
            // Passes the game frame time through unchanged.
            base.Update(frameTime, newThreadIndex);
		}
	}
}
