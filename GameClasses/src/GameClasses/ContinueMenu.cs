/*
 * Builds the continue-game menu and handles its quick-load request. PostLoad spawns a level-choice
 * submenu and a quick-save-load submenu, registers both, and stacks four buttons: quick load, the
 * two submenu links, and back. Pressing quick load only plays a sound and enters LOAD_WAIT. Update
 * then waits until that state has lasted longer than loadWaitTime and calls
 * MidGameAccess.QuickLoadGameData, turning the menu off on success or going back to ACTIVE on
 * failure. resetMenu rebuilds the shared hero persistence from saved data, and while ACTIVE, Draw
 * shows that inventory through the static drawPersist.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GameClasses
{
    [LevEditClass]
    public class ContinueMenu : NewMenu
    {
        #region Declarations
        /// <summary>
        /// Static, so every instance of this menu shares it; -1 is the value that leaves input open
        /// to any player.
        /// </summary>
        static public int playerIndex = -1; // We store our input state with all players for input purposes. For this menu we accept input from anyone.
        /// <summary>
        /// Kept as fields so the menu-change buttons built in PostLoad can target these submenus.
        /// </summary>
        ChooseLevelMenu chooseLevelMenu;
        LoadQuickSaveMenu continueGameMenu;
        #endregion

        #region Init
        //For the level editor use
        public override void Initialize(Level newLevel, Vector2 startPos, string objName)
        {
            //can't put any object initializations here, they are executed after spawning, thus clearing all settings
            base.Initialize(newLevel, startPos, objName);
            // The menu takes no part in collision.
            CollOn = false;
            drawNodeName = "menus\\ingame_title";
            gameplayName = "menus\\ingame_title";
            A_U = true; //Check this boolean during draw method
        }
        public override void PostLoad()
        {
            base.PostLoad();

            menuTitle = StringsMore.ContinueGame;
            // Spawned with AddStyle.DONT_ADD and this menu as owner, then registered through
            // addSubMenu before a MenuChangeButton links to it.
            chooseLevelMenu = (ChooseLevelMenu)GameObj.SpawnObj("GameClasses.ChooseLevelMenu",
                                            this, this,
                                            Vector2.Zero,
                                            GlobalConstAngle, Vector2.One,
                                            1, 1,
                                            LevelAccess, Layer, AddStyle.DONT_ADD);
            addSubMenu(chooseLevelMenu);

            continueGameMenu = (LoadQuickSaveMenu)GameObj.SpawnObj("GameClasses.LoadQuickSaveMenu",
                                            this, this,
                                            Vector2.Zero,
                                            GlobalConstAngle, Vector2.One,
                                            1, 1,
                                            LevelAccess, Layer, AddStyle.DONT_ADD);
            addSubMenu(continueGameMenu);

            // Buttons go top to bottom from the local origin, each 40 units below the last, so y
            // is 0, 40, 80 and 120.
            Vector2 curPos = Vector2.Zero;
            Vector2 addPos = new Vector2(0, 40);

            ButtonBase btn = null;

            // quickLoad is the click callback; it only switches state, and the load itself runs
            // later in Update.
            btn = ButtonBase.buttonFactory(this, StringsMore.LoadLastQuickSave, StringsMore.DescLoadLastGame, curPos, quickLoad);
            addAndLinkButton(btn);
            curPos += addPos;

            btn = MenuChangeButton.buttonFactory(this, StringsMore.ChooseLevel, StringsMore.ChooseLevelMessage, curPos, chooseLevelMenu);
            addAndLinkButton(btn);
            curPos += addPos;

            btn = MenuChangeButton.buttonFactory(this, StringsMore.LoadGame, StringsMore.DescLoadGame, curPos, continueGameMenu);
            addAndLinkButton(btn);
            curPos += addPos;

            btn = BackButton.buttonFactory(this, StringsMore.BackButtonTitle, StringsMore.DescBack, curPos);
            addAndLinkButton(btn);
            curPos += addPos;
        }
        public override void resetMenu()
        {
            base.resetMenu();
            // The shared hero persistence is cleared first and then reloaded from saved data, so
            // drawPersist shows the stored values rather than what is left over from play.
            MidGame.heroPersist.Reset(false);
            MidGameAccess.loadPersistData();
        }
        public void startGame()
        {
        }
        #endregion

        #region Update, Draw, TurnOn
        public override void TurnOn()
        {
            base.TurnOn();
            PlaySound("Armorpickup");
        }
        public override void Update(FrameTime frameTime, int newThreadIndex)
        {
            base.Update(frameTime, newThreadIndex);
            // LOAD_WAIT is the only state handled here; every other state is left to base.Update.
            switch (currentState)
            {
                case STATES.LOAD_WAIT:
                    // currentStateTime counts from the quickLoad click, so the load runs on the
                    // first frame after loadWaitTime has passed.
                    if (currentStateTime > loadWaitTime)
                    {
                        // A failed quick load returns the menu to ACTIVE, so the player can pick
                        // another option.
                        if (MidGameAccess.QuickLoadGameData() == true)
                            TurnOff();
                        else
                            CurrentState = STATES.ACTIVE;
                    }
                    break;
            }
        }
        //Use this only to do something quick, if anything is nontrivial (ex--sets up multiple spritebatches) add it to a LevObjDraw layer
        //You MUST call spriteBatch.Begin and End if you use it in here, unlike LevObjDraw layers which are already started
        //Things in here should be in local space
        public override void Draw(GraphicsDeviceManager graphics, DebugDraw ddraw, CamInfo camInfo)
        {
            base.Draw(graphics, ddraw, camInfo);
            // The inventory shows only in ACTIVE, so it is hidden during LOAD_WAIT.
            if (currentState == STATES.ACTIVE)
            {
                drawPersist(graphics, ddraw, camInfo);
            }
        }
        public void quickLoad()
        {
            PlaySound("Armorpickup");
            CurrentState = STATES.LOAD_WAIT;
        }
        /// <summary>
        /// Static and instance-free: it reads MidGame.heroPersist and draws five lines with
        /// fonts[4]. The column starts 150 px left of the right edge and 50 px down, and each line
        /// is 30 px lower. For a 1280-wide viewport the lines sit at x 1130, y 50, 80, 110, 140 and
        /// 170.
        /// </summary>
        static public void drawPersist(GraphicsDeviceManager graphics, DebugDraw ddraw, CamInfo camInfo)
        {
            Vector2 addPos = new Vector2(graphics.GraphicsDevice.Viewport.Width - 150, 50);
            Vector2 addVal = new Vector2(0, 30);
            float subScale = 1.0f;
            // Taller-than-default viewports shift the column by HudObj.viewHeightAdd, and
            // viewports under 600 high shrink the text to 0.7. Heights in between keep scale 1
            // with no shift.
            if (graphics.GraphicsDevice.Viewport.Height > MidGame.defaultResolutionHeight)
            {
                addPos += HudObj.viewHeightAdd;
            }
            else if (graphics.GraphicsDevice.Viewport.Height < 600)
            {
                subScale = 0.7f;
            }
            LowGame.fonts[4].DrawStringShadowed(StringsMore.Inventory, addPos, Color.Red, 0, subScale);
            addPos += addVal;
            LowGame.fonts[4].DrawStringShadowed(StringsMore.HealthMax + ":" + MidGame.heroPersist.healthMax.ToString(), addPos, Color.Goldenrod, 0, subScale);
            addPos += addVal;

            int gunCount = 0;
            // Counts the true entries of gunsCollected, so the number is the collected guns, not
            // the array length.
            foreach (bool gun in MidGame.heroPersist.gunsCollected)
            {
                if (gun) gunCount++;
            }
            LowGame.fonts[4].DrawStringShadowed(StringsMore.TotalGuns + gunCount.ToString(), addPos, Color.Goldenrod, 0, subScale);
            addPos += addVal;

            LowGame.fonts[4].DrawStringShadowed(StringsMore.ConnectorCount + MidGame.heroPersist.gunStackerConnecterCount.ToString(), addPos, Color.Goldenrod, 0, subScale);
            addPos += addVal;

            string jumppadStatus = StringsMore.NotUnlocked;
            if (MidGame.heroPersist.jumppadAvailable) jumppadStatus = StringsMore.Unlocked;
            LowGame.fonts[4].DrawStringShadowed("Jump Pad:" + jumppadStatus, addPos, Color.Goldenrod, 0, subScale);
            addPos += addVal;
        }
        #endregion
    }
}
