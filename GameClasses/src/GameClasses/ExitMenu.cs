/*
 * Yes/No confirmation menu for leaving the game. PostLoad sets the title, leaves the menu INACTIVE
 * and adds two buttons: Yes runs exitGame and No is a back button. exitGame does a full exit when
 * the menu was opened from a FrontMenu, and otherwise calls ExitGame(0).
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
    public class ExitMenu : NewMenu
    {
        public override void Initialize(Level newLevel, Vector2 startPos, string objName)
        {
            base.Initialize(newLevel, startPos, objName);

            CollOn = false;

            drawNodeName = "menus\\ingame_title";
            gameplayName = "menus\\ingame_title";

            A_U = true;
        }

        // post load function
        public override void PostLoad()
        {
            menuTitle = StringsMore.ExitMenuTitle;
            base.PostLoad();

            PlayAnim(0, 0, 0.6f);

            CurrentState = STATES.INACTIVE;

            // Creates all the buttons.
            Vector2 nextPos = Vector2.Zero;
            // Buttons stack downward 40 units apart: Yes at (0,0) and No at (0,40).
            Vector2 offset = new Vector2(0, 40);
            ButtonBase newButton = null;

            newButton = ButtonBase.buttonFactory(this, StringsMore.Yes, StringsMore.DescExitGame, nextPos, new ButtonBase.BasicEvent(exitGame));
            addAndLinkButton(newButton);
            nextPos += offset;

            newButton = BackButton.buttonFactory(this, StringsMore.No, "", nextPos);
            addAndLinkButton(newButton);
            nextPos += offset;
        }

        public void exitGame()
        {
            // A null parent fails this check and takes the ExitGame(0) branch.
            if (parentMenu != null && parentMenu is FrontMenu)
                MidGameAccess.FullExit();
            else
                MidGameAccess.ExitGame(0);
        }

        public void startGame()
        {

        }

        public override void TurnOn()
        {
            base.TurnOn();
            // The open sound plays every time the menu is turned on, after the base TurnOn has
            // run.
            PlaySound("Armorpickup");
        }

        // draw specific function
        public override void Draw(GraphicsDeviceManager graphics, DebugDraw ddraw, CamInfo camInfo)
        {
            base.Draw(graphics, ddraw, camInfo);

        }

        static public int playerIndex = -1;
    }
}
