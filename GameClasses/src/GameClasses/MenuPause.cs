/*
 * The in-game pause menu. PostLoad keeps a static reference, spawns the submenus and creates the
 * buttons. resetMenu, run on every TurnOn, rebuilds the visible list depending on challenge mode.
 * Update is a state machine: while inactive it watches for the pause or cheat input; while open it
 * closes, unpausing the game clock, on pause or back; LOAD_WAIT carries out a quick load or a
 * challenge restart after a delay. Apart from the quick-save cover, the menu draws only while
 * frame time is paused.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace GameClasses
{
    [LevEditClass]
    public class MenuPause : NewMenu
    {
        public static int playerIndex = -1;
        static float menuScale = 0.75f;

        public static MenuPause staticPauseMenu = null;

        GunStackMenu gunstackMenu;
        HelpAndOptionsMenu optionsMenu;
        LoadQuickSaveMenu loadMenu;
        ExitMenu exitMenu;
        QuickSelectMenu quickSelectMenu;
        QuickSaveCover quickSaveCover;
        CheatMenu cheatMenu;

        ButtonBase resumeGame;
        ButtonBase loadGame;
        ButtonBase restartChallenge;
        ButtonBase loadLastQuicksave;
        ButtonBase options;
        ButtonBase gunStack;
        ButtonBase exit;

        public override void Initialize(Level newLevel, Vector2 startPos, String objName) {
            base.Initialize(newLevel, startPos, objName);

            CollOn = false;

            drawNodeName = "menus\\ingame_title";
            gameplayName = "menus\\ingame_title";

            A_U = true;
        }//end Initialize

        public override void PostLoad()
        {
            menuTitle = "Paused";

            base.PostLoad();

            doBlackout = true;

            PlayAnim(0, 0, 0.6f);

            // Other code reaches the menu through this field; the last instance loaded replaces
            // any earlier one.
            staticPauseMenu = this;

            //turn off
            CurrentState = STATES.INACTIVE;

            // The menus are laid out at this offset. Opening from in-game pause, quick select or
            // the gun stacker puts the camera at 0.8 of it, (40000,40000).
            menuSpaceOffset = new Vector2(50000, 50000);

            // These are spawned with DONT_ADD and kept in fields. Only the options, load and exit
            // menus are registered with addSubMenu; the others just get parentMenu set, or nothing
            // in the cheat menu's case.
            gunstackMenu = (GunStackMenu)GameObj.SpawnObj("GunStackMenu", this, this, Vector2.Zero, 0, Vector2.One, 1, 1, LevelAccess, Layer, GameObj.AddStyle.DONT_ADD);
            gunstackMenu.parentMenu = this;

            quickSaveCover = (QuickSaveCover)GameObj.SpawnObj("GameClasses.QuickSaveCover", this, this, Vector2.Zero, 0, Vector2.One, 1, 1, LevelAccess, Layer, GameObj.AddStyle.DONT_ADD);
            quickSaveCover.parentMenu = this;

            quickSelectMenu = (QuickSelectMenu)GameObj.SpawnObj("GameClasses.QuickSelectMenu", this, this, Vector2.Zero, 0, Vector2.One, 1, 1, LevelAccess, Layer, GameObj.AddStyle.DONT_ADD);
            quickSelectMenu.parentMenu = this;

            optionsMenu = (HelpAndOptionsMenu)GameObj.SpawnObj("GameClasses.HelpAndOptionsMenu", this, this, Vector2.Zero, 0, Vector2.One, 1, 1, LevelAccess, Layer, GameObj.AddStyle.DONT_ADD);
            addSubMenu(optionsMenu);

            loadMenu = (LoadQuickSaveMenu)GameObj.SpawnObj("GameClasses.LoadQuickSaveMenu", this, this, Vector2.Zero, 0, Vector2.One, 1, 1, LevelAccess, Layer, GameObj.AddStyle.DONT_ADD);
            addSubMenu(loadMenu);

            exitMenu = (ExitMenu)GameObj.SpawnObj("GameClasses.ExitMenu", this, this, Vector2.Zero, 0, Vector2.One, 1, 1, LevelAccess, Layer, GameObj.AddStyle.DONT_ADD);
            addSubMenu(exitMenu);

            cheatMenu = (CheatMenu)GameObj.SpawnObj("CheatMenu", this, this, Vector2.Zero, 0, Vector2.One, 1, 1, LevelAccess, Layer, GameObj.AddStyle.DONT_ADD);


            // These layout values and offsets are provisional, because resetMenu sets them again
            // on every TurnOn.
            buttonPosStartPerc = new Vector2(0.3f, 0.35f);
            Vector2 buttonOffset = Vector2.Zero;
            buttonDescStartOff = new Vector2(buttonDescStartOff.X, 0);
            Vector2 buttonYOffset = new Vector2(0, 40f);

            resumeGame = ButtonBase.buttonFactory(this, StringsMore.ResumeGame, StringsMore.DescResumeGame, buttonOffset, new ButtonBase.BasicEvent(TurnOff));
            addAndLinkButton(resumeGame);
            buttonOffset += buttonYOffset;

            gunStack = MenuChangeButton.buttonFactory(this, StringsMore.GunStack, StringsMore.DescGunStack, buttonOffset, gunstackMenu);
            addAndLinkButton(gunStack);
            buttonOffset += buttonYOffset;

            loadGame = MenuChangeButton.buttonFactory(this, StringsMore.LoadGame, StringsMore.DescLoadGame, buttonOffset, loadMenu);
            addAndLinkButton(loadGame);
            buttonOffset += buttonYOffset;

            // Both this button and restartChallenge call quickLoad. Which action follows is
            // decided in Update's LOAD_WAIT branch by ChallengeMode.
            loadLastQuicksave = ButtonBase.buttonFactory(this, StringsMore.LoadLastQuickSave, StringsMore.DescLoadLastGame, buttonOffset, new ButtonBase.BasicEvent(quickLoad));
            addAndLinkButton(loadLastQuicksave);
            buttonOffset += buttonYOffset;
           
            restartChallenge = ButtonBase.buttonFactory(this, ExtraStrings.RestartChallenge, StringsMore.DescLoadLastGame, buttonOffset, new ButtonBase.BasicEvent(quickLoad));
            addAndLinkButton(restartChallenge);
            buttonOffset += buttonYOffset;

            options = MenuChangeButton.buttonFactory(this, StringsMore.MenuSettingsAndMore, StringsMore.DescHelpAndOptions, buttonOffset, optionsMenu);
            addAndLinkButton(options);
            buttonOffset += buttonYOffset;

            exit = MenuChangeButton.buttonFactory(this, StringsMore.ExitButtonTitle, StringsMore.DescExitAction, buttonOffset, exitMenu);
            addAndLinkButton(exit);
            buttonOffset += buttonYOffset;

        }

        public bool GunStackMenuTurnedOn() {
            return gunstackMenu.TurnedOn();
        }//end GunStackMenuTurnedOn

        public override void TurnOn()
        {
            base.TurnOn();
            PlaySound("Armorpickup");
            // The button list is rebuilt on every opening, so it follows the current
            // ChallengeMode.
            resetMenu();
        }

        public override void resetMenu()
        {
            base.resetMenu();

            // Buttons are re-added in display order, which also sets the navigation order. Normal
            // mode shows Resume, Load last quicksave, Load game, Gun stack, Options and Exit at
            // offsets 0 to 200 in steps of 40. Challenge mode puts Restart challenge in place of
            // the two load buttons, ending at 160.
            resetButtons();

            buttonPosStartPerc = new Vector2(0.3f, 0.35f);
            Vector2 buttonOffset = Vector2.Zero;
            buttonDescStartOff = new Vector2(buttonDescStartOff.X, 0);
            Vector2 buttonYOffset = new Vector2(0, 40f);

            addAndLinkButton(resumeGame);
            resumeGame.Offset = buttonOffset;
            buttonOffset += buttonYOffset;

            if (MidGame.ChallengeMode)
            {
                addAndLinkButton(restartChallenge);
                restartChallenge.Offset = buttonOffset;
                buttonOffset += buttonYOffset;
            }
            else
            {
                addAndLinkButton(loadLastQuicksave);
                loadLastQuicksave.Offset = buttonOffset;
                buttonOffset += buttonYOffset;

                addAndLinkButton(loadGame);
                loadGame.Offset = buttonOffset;
                buttonOffset += buttonYOffset;
            }

            addAndLinkButton(gunStack);
            gunStack.Offset = buttonOffset;
            buttonOffset += buttonYOffset;

            addAndLinkButton(options);
            options.Offset = buttonOffset;
            buttonOffset += buttonYOffset;


            addAndLinkButton(exit);
            exit.Offset = buttonOffset;


            // Selection always starts on Resume.
            SetStartButtonIndex(0);
        }

        public void turnOnCheatMenu(int newThreadIndex) {
            // The cheat menu is never opened in the PC demo build.
            if (!MidGame.pcDemo)
            {
                InGameActionPause(this.MidGameAccess.FrameTimeAccess, this.MidGameAccess, newThreadIndex);
                gotoSubMenu(cheatMenu);
            }
        }

        public override void Draw(GraphicsDeviceManager graphics, DebugDraw ddraw, CamInfo camInfo)
        {
            // The quick-save cover is drawn every frame, paused or not, so an autosave can show
            // over gameplay.
            quickSaveCover.Draw(graphics, ddraw, camInfo);

            if (MidGameAccess.FrameTimeAccess.Paused)
            {
                AdjustForCamera(menuScale, camInfo);

                // While saving, only the cover is drawn, not the button list.
                if (currentSubMenu == quickSaveCover)
                {
                    currentSubMenu.Draw(graphics, ddraw, camInfo);
                }
                else
                {
                    base.Draw(graphics, ddraw, camInfo);
                }

            }

        }//end Draw


        public void gotoQuickSelect() {
            // TurnOn, which also runs resetMenu, comes before the pause and the switch to the
            // submenu.
            this.TurnOn();
            MidGameAccess.GamePause(MidGameAccess.FrameTimeAccess);
            gotoSubMenu(quickSelectMenu);
            menuSpaceCamera = menuSpaceOffset * 0.8f;
        }

        public void gotoGunStacker(bool retToMenu) {
            this.TurnOn();
            MidGameAccess.GamePause(MidGameAccess.FrameTimeAccess);
            gotoSubMenu(gunstackMenu);
            menuSpaceCamera = menuSpaceOffset * 0.8f;
        }

        /// <summary>
        /// Unlike the quick-select and gun-stack paths, this does not pause the game clock itself.
        /// </summary>
        public void startQuickSave(bool retToMenu) {
            this.TurnOn();
            gotoSubMenu(quickSaveCover);
            quickSaveCover.DoAutoSave = false;
            quickSaveCover.StartSave();
        }

        public void startAutoSave(bool retToMenu) {
            this.TurnOn();
            gotoSubMenu(quickSaveCover);
            quickSaveCover.DoAutoSave = true;
            quickSaveCover.StartSave();
        }

        public void exitPauseSubMenu() {
            MidGame midGame = MidGameAccess;

            // The clock is unpaused and the submenu cleared before TurnOff, which unpauses and
            // plays the sound as well.
            midGame.GameUnpause(midGame.FrameTimeAccess);

            this.unset();

            PlaySound("Armorpickup");           

            this.TurnOff();
        }

        public void InGameActionPause(FrameTime frameTime, MidGame midGame, int newThreadIndex) {
            unset();
            // Opens only if the game is not already paused, so a second pause press while paused
            // does not reopen the menu. parentMenu must be set, because it is refreshed here.
            if (!midGame.FrameTimeAccess.Paused)
            {
                midGame.GamePause(midGame.FrameTimeAccess);

                TurnOn();
                menuSpaceCamera = menuSpaceOffset * 0.8f;

                parentMenu.RefreshBallDiscPos(newThreadIndex, frameTime);
            }

        }//end InGameActionPause

        public override void Update(FrameTime frameTime, int newThreadIndex)
        {
            switch (currentState)
            {
                case STATES.LOAD_WAIT:

                    // After loadWaitTime, normal mode tries the quick load: it closes on success
                    // and returns to ACTIVE on failure. Challenge mode requests a level restart
                    // and closes.
                    if (currentStateTime > loadWaitTime)
                    {
                        if (!MidGame.ChallengeMode && MidGameAccess.QuickLoadGameData())
                        {
                            TurnOff();
                        }
                        else if(MidGame.ChallengeMode)
                        {
                            MidGameAccess.requestLevelRestart = true;
                            TurnOff();
                        }
                        else
                        {
                            CurrentState = STATES.ACTIVE;
                        }
                    }
                    break;
                case STATES.INACTIVE:

                    MidGame midGame = MidGameAccess;
                    KeyboardState keyState = Keyboard.GetState();
                    // The save cover keeps updating while the menu is closed, so autosaves run
                    // during play.
                    quickSaveCover.Update(frameTime, newThreadIndex);

                    if (midGame.ActionLevelRunning()) {

                        // Shift plus tilde opens the cheat menu, both while closed and while open.
                        if (keyState.IsKeyDown(Keys.OemTilde) && keyState.IsKeyDown(Keys.LeftShift))
                        {
                            turnOnCheatMenu(newThreadIndex);
                        }

                        // Only checked while an action level is running, so pausing is unavailable
                        // elsewhere.
                        if (midGame.CheckPause())
                        {
                            InGameActionPause(frameTime, midGame, newThreadIndex);
                        }

                    }

                    break;
                case STATES.ACTIVE:

                    keyState = Keyboard.GetState();

                    if (keyState.IsKeyDown(Keys.OemTilde) && keyState.IsKeyDown(Keys.LeftShift))
                    {
                        turnOnCheatMenu(newThreadIndex);
                    }

                    midGame = MidGameAccess;
                    
                    //! catching bad stuff, if this turns off, pause too!
                    if (!midGame.FrameTimeAccess.Paused)
                    {
                        unset();
                        TurnOff();
                        break;
                    }

                    // Pause, or back at the top level with no submenu, closes the menu and resumes
                    // the game.
                    if (midGame.CheckPause() || (MenuBase.CheckMenuButtonBPress(midGame) && currentSubMenu == null))
                    {
                        if (midGame.FrameTimeAccess.Paused)
                        {
                            selectionProtection = true;
                            midGame.GameUnpause(midGame.FrameTimeAccess);

                            unset();

                            PlaySound("Armorpickup");                        
                            TurnOff();
                        }
                    }
                    break;
                case STATES.IN_SUB_MENU:

                    midGame = MidGameAccess;

                    //! catching bad stuff, if this turns off, pause too!
                    if (!midGame.FrameTimeAccess.Paused)
                    {
                        // If something else unpaused the clock while a submenu was open, the whole
                        // menu closes.
                        unset();
                        TurnOff();
                        break;
                    }

                    if (midGame.CheckPause() || (MenuBase.CheckMenuButtonBPress(midGame) && currentSubMenu == null))
                    {
                        if(midGame.FrameTimeAccess.Paused)
                        {
                            selectionProtection = true;
                            midGame.GameUnpause(midGame.FrameTimeAccess);

                            unset();

                            PlaySound("Armorpickup");

                            TurnOff();
                        }
                    }
                    break;
            }//end switch
            // Runs after every branch, including the early breaks above.
            base.Update(frameTime, newThreadIndex);
        }//end Update

        /// <summary>
        /// Every close path unsets the open submenu and unpauses the game clock, so closing always
        /// resumes play.
        /// </summary>
        public override void TurnOff() {
            base.TurnOff();
            if (currentSubMenu != null) {
                currentSubMenu.unset();
            }
            MidGameAccess.GameUnpause(MidGameAccess.FrameTimeAccess);
            PlaySound("Armorpickup");
        }

        public void quickLoad() {
            PlaySound("Armorpickup");
            // Only starts the wait; the load or restart happens in Update once currentStateTime
            // passes loadWaitTime.
            this.CurrentState = STATES.LOAD_WAIT;
        }


    }
}
