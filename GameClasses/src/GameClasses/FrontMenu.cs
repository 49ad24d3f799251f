/*
 * Builds and runs the front menu. PostLoad spawns each sub-menu without adding it to the level,
 * registers it with addSubMenu, and creates the buttons that open them; resetMenu then rebuilds
 * the visible button list, showing Continue plus New Game when a saved game can continue and a
 * single fresh New Game button otherwise. gameNewStart starts the first level from a reset save
 * state, and Draw adds a bouncing demo label in demo builds.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using LevelEditor;


namespace GameClasses
{
    [LevEditClass()]
    public class FrontMenu : NewMenu
    {
        public static int playerIndex = -1;

        private HelpAndOptionsMenu optionsMenu;
        public AchievementMenu achievementMenu;
        private ContinueMenu loadQuickSaveMenu;
        private ExitMenu exitMenu;
        private MenuDemoUpsell demoUpsellMenu;
        private StartNewGameMenu menuDifficulty;
        private ChallengeMenu challengeMenu;
        private SecretsMenu secretsMenu;
        /// <summary>
        /// Snapshot of the linked buttons at the end of PostLoad; resetMenu re-adds these after the
        /// start buttons on every reset.
        /// </summary>
        ButtonBase[] remainingButtons = null;
        /// <summary>
        /// These three start buttons are created in PostLoad but not linked there; resetMenu links
        /// either continueButton and newGameButton, or freshGameButton alone.
        /// </summary>
        ButtonBase continueButton = null;
        ButtonBase newGameButton = null;
        ButtonBase freshGameButton = null;
        /// <summary>
        /// Sub-menu opened by freshGameButton, while newGameButton opens menuDifficulty instead.
        /// </summary>
        NewGameDifficulty newGameDiff = null;

        public override void Initialize(Level newLevel, Vector2 startPos, string objName)
        {
            base.Initialize(newLevel, startPos, objName);
            CollOn = false;
            drawNodeName = "menus\\ingame_title";
            gameplayName = "menus\\ingame_title";
            A_U = true;
        }

        public override void PostLoad()
        {
            // The title is cleared before base.PostLoad runs, and the main menu title text is set
            // through menuTitleOff afterwards.
            menuTitle = "";
            base.PostLoad();
            // Each sub-menu is spawned with AddStyle.DONT_ADD and reached through this menu's
            // addSubMenu instead of being added to the level.
            newGameDiff = (NewGameDifficulty)(GameObj.SpawnObj(
                "GameClasses.NewGameDifficulty",
                this,
                this,
                Vector2.Zero,
                0.0f,
                Vector2.One,
                1,//layer
                1,//timeFreez
                LevelAccess,
                Layer,
                GameObj.AddStyle.DONT_ADD));
            addSubMenu(newGameDiff);
                
            menuTitleOff = GameClasses.StringsMore.MainMenuTitle;

             PlayAnim(0, 0, .6f);

            CurrentState = STATES.ACTIVE;

            DALSATIX.SteamFacade.SteamStuff.SpawnStatic(this);

            optionsMenu = ((HelpAndOptionsMenu)(GameObj.SpawnObj(
                "GameClasses.HelpAndOptionsMenu",
                this,
                this,
                Vector2.Zero,
                0.0f,
                Vector2.One,
                1,//layer
                1,//timeFreez
                LevelAccess,
                Layer,
                GameObj.AddStyle.DONT_ADD)));
            addSubMenu(optionsMenu);

            secretsMenu = (SecretsMenu)(GameObj.SpawnObj(
                "Game.SecretsMenu",
                this,
                this,
                Vector2.Zero,
                0.0f,
                Vector2.One,
                1,
                1,
                LevelAccess,
                Layer,
                GameObj.AddStyle.DONT_ADD));
            addSubMenu(secretsMenu);
           
            achievementMenu = (AchievementMenu)(GameObj.SpawnObj(
                "GameClasses.AchievementMenu",
                this,
                this,
                Vector2.Zero,
                0.0f,
                Vector2.One,
                1,
                1,
                LevelAccess,
                Layer,
                GameObj.AddStyle.DONT_ADD));
            addSubMenu(achievementMenu);

            challengeMenu = (ChallengeMenu)(GameObj.SpawnObj(
                "GameClasses.ChallengeMenu",
                this,
                this,
                Vector2.Zero,
                0.0f,
                Vector2.One,
                1,
                1,
                LevelAccess,
                Layer,
                GameObj.AddStyle.DONT_ADD));
            // The challenge menu is the only sub-menu here given a manual menu-space offset.
            challengeMenu.MenuSpaceOffMan = new Vector2(-1000f, 500f);
            addSubMenu(challengeMenu);
            

            loadQuickSaveMenu = (ContinueMenu)GameObj.SpawnObj(
                "GameClasses.ContinueMenu",
                this,
                this,
                Vector2.Zero,
                0.0f,
                Vector2.One,
                1,//layer
                1,//timeFreez
                LevelAccess,
                Layer,
                GameObj.AddStyle.DONT_ADD);
            addSubMenu(loadQuickSaveMenu);

            menuDifficulty = (StartNewGameMenu)(GameObj.SpawnObj(
                "GameClasses.StartNewGameMenu",
                this,
                this,
                Vector2.Zero,
                0.0f,
                Vector2.One,
                1,//layer
                1,//timeFreez
                LevelAccess,
                Layer,
                GameObj.AddStyle.DONT_ADD));
            addSubMenu(menuDifficulty);

            exitMenu = (ExitMenu)GameObj.SpawnObj(
                "GameClasses.ExitMenu",
                this,
                this,
                Vector2.Zero,
                0.0f,
                Vector2.One,
                1,//layer
                1,//timeFreez
                LevelAccess,
                Layer,
                GameObj.AddStyle.DONT_ADD);
                addSubMenu(exitMenu);

            // The upsell menu exists only in demo builds; elsewhere demoUpsellMenu stays null,
            // which the checks in PostLoad and resetMenu rely on.
            if (MidGame.pcDemo)
            {
                demoUpsellMenu = (MenuDemoUpsell)GameObj.SpawnObj(
                    "GameClasses.MenuDemoUpsell",
                    this,
                    this,
                    Vector2.Zero,
                    0.0f,
                    Vector2.One,
                    1,//layer
                    1,//timeFreez
                    LevelAccess,
                    Layer,
                    GameObj.AddStyle.DONT_ADD);
                addSubMenu(demoUpsellMenu);
            }

            
            Vector2 menuOffset = new Vector2(0,  0);
            Vector2 menuIncrement = new Vector2(0, 40);

            ButtonBase temp = null;
            
            #region Normal menu buttons
            // The offsets given here are replaced by resetMenu, which sets the final order and
            // spacing.
            newGameButton = MenuChangeButton.buttonFactory(this, GameClasses.StringsMore.StartNewGame, GameClasses.StringsMore.DescStartGame, menuOffset, menuDifficulty);
            menuOffset += menuIncrement;

            freshGameButton = MenuChangeButton.buttonFactory(this, GameClasses.StringsMore.StartNewGame, " ", menuOffset, newGameDiff);
            menuOffset += menuIncrement;
            continueButton = MenuChangeButton.buttonFactory(this, GameClasses.StringsMore.ContinueGame, GameClasses.StringsMore.DescContinueGame, menuOffset, loadQuickSaveMenu);
            menuOffset += menuIncrement;

            ButtonBase temp2 = null;
            temp = MenuChangeButton.buttonFactory(this, GameClasses.StringsMore.ChallengeLevelsMenuTitle, GameClasses.StringsMore.DescChallenges, menuOffset, challengeMenu);
            addAndLinkButton(temp);
            menuOffset += menuIncrement;

            temp2 = MenuChangeButton.buttonFactory(this, GameClasses.StringsMore.Secrets, GameClasses.StringsMore.DescSecretsMenu, menuOffset, secretsMenu);
            addAndLinkButton(temp2);
            menuOffset += menuIncrement;


            temp = MenuChangeButton.buttonFactory(this, GameClasses.ExtraStrings.Achievements, string.Empty, menuOffset, achievementMenu);
            addAndLinkButton(temp);
            menuOffset += menuIncrement;

            temp2 = MenuChangeButton.buttonFactory(this, GameClasses.StringsMore.MenuSettingsAndMore, GameClasses.StringsMore.DescHelpAndOptions, menuOffset, optionsMenu);
            addAndLinkButton(temp2);
            menuOffset += menuIncrement;

            temp = MenuChangeButton.buttonFactory(this, GameClasses.StringsMore.ExitButtonTitle, GameClasses.StringsMore.DescExitGame, menuOffset, exitMenu);
            addAndLinkButton(temp);
            menuOffset += menuIncrement;

            if (MidGame.pcDemo && demoUpsellMenu != null)
            {
                temp = MenuChangeButton.buttonFactory(
                    this,
                    GameClasses.FinalStrings.FullGameMenuLink,
                    StringsMore.DescHelpAndOptions,
                    menuOffset,
                    demoUpsellMenu);
                // The upsell button is coloured wheat when the cursor is on it and yellow
                // otherwise.
                temp.cursorOnColor = Color.Wheat;
                temp.cursorOffColor = Color.Yellow;
                addAndLinkButton(temp);

                menuOffset += menuIncrement;
            }
            // ToArray comes from System.Linq; taken after every linked button is added, so it
            // includes the challenges, secrets, achievements, settings and exit buttons and, in
            // demo builds, the upsell button.
            remainingButtons = buttons.ToArray();
            #endregion

            doBlackout = true;
        }

        public override void resetMenu()
        {
            base.resetMenu();
            MidGameAccess.checkForPersistanceFile();
            resetButtons();
            
            Vector2 menuOffset = new Vector2(0, 0);
            Vector2 menuIncrement = new Vector2(0, 40);
            // Returning to the front menu clears these static run flags, including one-hit-kill
            // mode.
            HeroObj.validLevelStart = false;
            HeroObj.timerNeedReset = false;
            MidGame.oneHitKillMode = false;
            #region Offline menu buttons
            // With a saved game, Continue sits at 0 and New Game at 40, then the remaining buttons
            // run from 80 down to exit at 240; without one, the fresh New Game button takes 0 and
            // the rest run from 40 to 200.
            if (MidGameAccess.GameCanContinue)
            {
                addAndLinkButton(continueButton);
                continueButton.Offset = menuOffset;
                menuOffset += menuIncrement;
                addAndLinkButton(newGameButton);
                newGameButton.Offset = menuOffset;
            }
            else
            {
                addAndLinkButton(freshGameButton);
                freshGameButton.Offset = menuOffset;
            }             

            
            foreach (ButtonBase button in remainingButtons)
            {
                // The increment comes before each placement, so the first remaining button lands
                // one step below the last start button.
                menuOffset += menuIncrement;
                addAndLinkButton(button);
                button.Offset = menuOffset;
            }
            // showUpsell is cleared before jumping to the upsell menu, so each request causes one
            // jump.
            if (MidGame.showUpsell && demoUpsellMenu != null)
            {
                MidGame.showUpsell = false;
                gotoSubMenu(demoUpsellMenu);
            }
            #endregion
        }

        /// <summary>
        /// Resets persistence, runs the unlock check for level 0, starts the first entry of
        /// ChooseLevelMenu.levelStrNames, and then deactivates this menu.
        /// </summary>
        public void gameNewStart()
        {
            

            MidGameAccess.resetPersistance();
            MidGameAccess.CheckLevelUnlock(0);
            MidGameAccess.StartNewGameReal(
                ChooseLevelMenu.levelStrNames[0], false);


            CurrentState = STATES.INACTIVE;
        }


        

        public override void Update(FrameTime frameTime, int newThreadIndex)
        {
            base.Update(frameTime, newThreadIndex);
        }

        public override void TurnOn()
        {
            base.TurnOn();
            PlaySound("Armorpickup");
        }

        public override void Draw(GraphicsDeviceManager graphics, DebugDraw ddraw, CamInfo camInfo)
        {
            base.Draw(graphics, ddraw, camInfo);
            if (MidGame.pcDemo && currentState == STATES.ACTIVE)
            {
                // The label is drawn in its own batch, and the game's batch is begun again
                // afterwards.
                LowGame.spriteBatch.End();

                LowGame.SpriteBatchBegin();
                // The label bounces between 0 and 50 px below the viewport's centre line; the
                // absolute sine repeats about every 1257 units of currentStateTime (pi / 0.0025).
                float offBounce = (float)Math.Abs(50.0f * Math.Sin(0.0025f * currentStateTime));
                // E.g. on 1280 x 720 the label sits at x = 890 and y between 360 and 410.
                Vector2 drawPos = new Vector2(
                    MidGameAccess.GraphicsDevice.Viewport.Width / 2 + 250,
                    MidGameAccess.GraphicsDevice.Viewport.Height / 2 + offBounce);
                if (MidGameAccess.GraphicsDevice.Viewport.Height > MidGame.defaultResolutionHeight)
                {
                }
                BitmapFont fonty = LowGame.fonts[4];
                fonty.DrawStringShadowed(
                    GameClasses.FinalStrings.Demo,
                    drawPos,
                    Color.Yellow,
                    0.25f,
                    1.25f);
                LowGame.spriteBatch.End();

                LowGame.SpriteBatchBegin();
            }
        }
    }
}
