/*
 * Death menu that, while ACTIVE, waits for a choice. X restarts the level and Y reloads the quick
 * save. Holding the left shoulder with the right shoulder released while pressing B on any pad
 * does a full exit. The menu draws only while active, scaled by menuScale for the camera. Choosing
 * restart or reload plays a sound and turns the menu off.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Input.Touch;


namespace GameClasses
{
    [LevEditClass]
    public class MenuDead : MenuBase
    {
        public override void Initialize(Level newLevel, Vector2 startPos, string objName)
        {
            base.Initialize(newLevel, startPos, objName);

            CollOn = false;

            drawNodeName = "menus\\dead_menu";
            gameplayName = "menus\\pause_menu";

            A_U = true;
        }

        // post load function
        public override void PostLoad()
        {
            base.PostLoad();

            PlayAnim(0, 0, 0.6f);

        }
        public override void TurnOn()
        {
            // Guard so that calling TurnOn on an already active menu does not rerun the base or
            // replay the sound.
            if (currentState != STATES.ACTIVE)
            {
                base.TurnOn();
                PlaySound("Armorpickup");
            }
        }

        // draw specific function
        public override void Draw(GraphicsDeviceManager graphics, DebugDraw ddraw, CamInfo camInfo)
        {
            switch (currentState)
            {
                // Any state other than ACTIVE returns before the base draw, so the menu is
                // invisible in those states.
                case MenuBase.STATES.ACTIVE:
                    AdjustForCamera(menuScale, camInfo);
                    break;
                default:
                    return;
            }
            base.Draw(graphics, ddraw, camInfo);
        }

        // update function
        public override void Update(FrameTime frameTime, int newThreadIndex)
        {
            base.Update(frameTime, newThreadIndex);

            switch (currentState)
            {
                case MenuBase.STATES.ACTIVE:
                    MidGame thisLevel = MidGameAccess;
                    // X is tested before Y, so when both are pressed the level restart wins.
                    if (CheckMenuButtonXPress(thisLevel))
                    {
                        // If so, destroy the current level and respawn the player
                        MidGameAccess.DebugRestartLevel();
                       
                        PlaySound("Armorpickup");
                        TurnOff();
                    }
                    else if (CheckMenuButtonYPress(thisLevel))
                    {
                        // Else if Y reload save
                        MidGameAccess.QuickLoadGameData();
                        PlaySound("Armorpickup");
                        TurnOff();
                    }
                    else
                    {
                        bool exitgame = false;
                        // Every pad is checked, and any one pad meeting the combination is enough;
                        // FullExit runs once after the loop. The right shoulder must be released,
                        // so pressing both shoulders plus B does not exit.
                        for (int i = 0; i < MidGame.CONTROLLER_MAX; ++i)
                        {
                            // Check for exit game
                            if (thisLevel.pads[i].ButtonLeftShoulder == ButtonState.Pressed)
                            {
                                if (thisLevel.pads[i].ButtonRightShoulder == ButtonState.Released)
                                {
                                    if (thisLevel.pads[i].ButtonB == ButtonState.Pressed)
                                    {
                                        exitgame = true;
                                    }
                                }
                            }
                        }
                        if (exitgame == true)
                            thisLevel.FullExit();
                    }
                    break;
            }
        }

        /// <summary>
        /// Static, so one scale is shared by every MenuDead and passed to AdjustForCamera on each
        /// draw.
        /// </summary>
        private static float menuScale = 0.75f;
        static public int playerIndex = -1;
    }
}
