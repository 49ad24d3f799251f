/*
 * Asks the player to confirm a restart with two presses before opening the difficulty submenu.
 * PostLoad builds the menu: the title, an inactive starting state, the NewGameDifficulty submenu,
 * and two stacked buttons, Yes wired to tryRestart and a back button for No. The first Yes press
 * only arms sureRestart and swaps the title; the second calls doRestart. resetMenu disarms it, and
 * Draw adds a headline while the menu is active.
 */
using Microsoft.Xna.Framework;

namespace GameClasses
{
    [LevEditClass]
    public class StartNewGameMenu : GameClasses.NewMenu
    {
        bool sureRestart = false;
        NewGameDifficulty newGameDiff;

        public override void Initialize(Level newLevel, Vector2 startPos, string objName)
        {
            base.Initialize(newLevel, startPos, objName);

            CollOn = false;

            drawNodeName = "menus\\ingame_title";
            gameplayName = "menus\\ingame_title";

            A_U = true;
        }

        public override void resetMenu()
        {
            base.resetMenu();
            // Clearing sureRestart here means a reopened menu again needs two Yes presses.
            menuTitle = GameClasses.StringsMore.SureYouWantToRestart;
            sureRestart = false;
        }


        public override void PostLoad()
        {
            // The title is set before base.PostLoad so it is already in place while the base sets
            // up.
            menuTitle = GameClasses.StringsMore.SureYouWantToRestart;
            base.PostLoad();

            PlayAnim(0, 0, 0.6f);

            CurrentState = STATES.INACTIVE;

            newGameDiff = (NewGameDifficulty)GameObj.SpawnObj("GameClasses.NewGameDifficulty", this, this, Vector2.Zero, 0, Vector2.One, 1, 1, this.LevelAccess, Layer, GameObj.AddStyle.DONT_ADD);
            addSubMenu(newGameDiff);

            Vector2 buttonGo = Vector2.Zero;
            Vector2 addButtonPos = new Vector2(0, 40);
            ButtonBase someButton = null;

            someButton = ButtonBase.buttonFactory(this, GameClasses.StringsMore.Yes, GameClasses.StringsMore.NewGameWarning, buttonGo, new ButtonBase.BasicEvent(tryRestart));
            addAndLinkButton(someButton);
            // Buttons step down by 40 units: Yes sits at (0,0) and No at (0,40).
            buttonGo += addButtonPos;

            someButton = BackButton.buttonFactory(this, GameClasses.StringsMore.No, "", buttonGo);
            addAndLinkButton(someButton);
            buttonGo += addButtonPos;
        }

        public void tryRestart()
        {
            if (!sureRestart)
            {
                sureRestart = true;
                menuTitle = GameClasses.StringsMore.SureYouWantToRestart2;
                PlaySound("Samhead4");
            }
            else
            {
                doRestart();
            }

        }

        public void doRestart()
        {
            gotoSubMenu(newGameDiff);
        }

        public void startGame()
        {
        }


        public override void TurnOn()
        {
            base.TurnOn();
            PlaySound("Armorpickup");
        }

        public override void Draw(GraphicsDeviceManager graphics, DebugDraw ddraw, CamInfo camInfo)
        {
            // This offset is taken away for this Draw call only and restored after the base draw.
            buttonDescStartOff -= new Vector2(0, 100);
            
            base.Draw(graphics, ddraw, camInfo);
            buttonDescStartOff += new Vector2(0, 100);

            if (currentState == STATES.ACTIVE)
            {

                // The headline is anchored at half the viewport width and 30% of its height, for
                // example (640, 216) on a 1280 by 720 viewport.
                Vector2 pointRight = new Vector2(graphics.GraphicsDevice.Viewport.Width * 0.5f, graphics.GraphicsDevice.Viewport.Height * 0.3f);
                Vector2 offsetAdd = new Vector2(0, 30);
                BitmapFont bigFont = LowGame.fonts[(int)LowGame.FONTS.COMIC_36];

                // The headline gets its own Begin/End pair. The shared batch is ended first and
                // reopened with LowGame.SpriteBatchBegin so drawing after this call continues in
                // it.
                LowGame.spriteBatch.End();
                LowGame.spriteBatch.Begin();
                bigFont.DrawStringShadowed(GameClasses.StringsMore.StartNewGame, pointRight, Microsoft.Xna.Framework.Color.Yellow);
                LowGame.spriteBatch.End();
                LowGame.SpriteBatchBegin();
            }
        }

        public static int playerIndex = -1;
    }
}
