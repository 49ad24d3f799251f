/*
 * Settings-and-more menu. PostLoad sets its title, starts its animation in the INACTIVE state,
 * spawns credits, settings and stats submenus, and adds linked buttons for settings, stats,
 * credits and back. Draw shows the game's version string in faint grey once the menu has been
 * ACTIVE for more than 500 units of currentStateTime. TurnOn plays a sound.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GameClasses
{
    [LevEditClass]
    public class HelpAndOptionsMenu : NewMenu
    {
        #region Declarations
        /// <summary>
        /// Static, so every instance of this menu shares it; -1 is the value that leaves input open
        /// to any player.
        /// </summary>
        static public int playerIndex = -1; // We store our input state with all players for input purposes. For this menu we accept input from anyone.
        HelpAndOptionsMenu optionsMenu;
        SettingsMenu settingsMenu;
        CreditsMenu creditsMenu;
        StatsMenu statsMenu;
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
            menuTitle = StringsMore.MenuSettingsAndMore;
            base.PostLoad();
            PlayAnim(0, GlobalConstAnimStart, 0.6f);
            // The menu starts inactive.
            CurrentState = STATES.INACTIVE;
            optionsMenu = null;

            // Each submenu is spawned with AddStyle.DONT_ADD and this menu as owner, then
            // registered through addSubMenu before a button links to it.
            creditsMenu = (CreditsMenu)GameObj.SpawnObj("GameClasses.CreditsMenu",
                                            this, this,
                                            Vector2.Zero,
                                            GlobalConstAngle, Vector2.One,
                                            1, 1,
                                            LevelAccess, Layer, AddStyle.DONT_ADD);
            addSubMenu(creditsMenu);

            settingsMenu = (SettingsMenu)GameObj.SpawnObj("GameClasses.SettingsMenu",
                                            this, this,
                                            Vector2.Zero,
                                            GlobalConstAngle, Vector2.One,
                                            1, 1,
                                            LevelAccess, Layer, AddStyle.DONT_ADD);
            // Only the settings submenu gets a manual offset of (400, 400).
            settingsMenu.MenuSpaceOffMan = new Vector2(400, 400);
            addSubMenu(settingsMenu);

            statsMenu = (StatsMenu)GameObj.SpawnObj("GameClasses.StatsMenu",
                                            this, this,
                                            Vector2.Zero,
                                            GlobalConstAngle, Vector2.One,
                                            1, 1,
                                            LevelAccess, Layer, AddStyle.DONT_ADD);
            addSubMenu(statsMenu);

            // Only buttons passed to addAndLinkButton advance curPos, so settings, stats, credits
            // and back sit at y 0, 40, 80 and 120.
            Vector2 curPos = Vector2.Zero;
            Vector2 addPos = new Vector2(0, 40);

            ButtonBase btn = null;

            btn = MenuChangeButton.buttonFactory(this, StringsMore.HowToPlay, StringsMore.DescHowToPlay, curPos, optionsMenu);

            btn = MenuChangeButton.buttonFactory(this, StringsMore.SettingsMenuTitle, StringsMore.DescSettings, curPos, settingsMenu);
            addAndLinkButton(btn);
            curPos += addPos;

            btn = MenuChangeButton.buttonFactory(this, ExtraStrings.StatsMenuTitle, ExtraStrings.DescStats, curPos, statsMenu);
            addAndLinkButton(btn);
            curPos += addPos;

            btn = MenuChangeButton.buttonFactory(this, StringsMore.Credits, StringsMore.DescCredits, curPos, creditsMenu);
            addAndLinkButton(btn);
            curPos += addPos;

            btn = BackButton.buttonFactory(this, StringsMore.BackButtonTitle, StringsMore.DescBack, curPos);
            addAndLinkButton(btn);
            curPos += addPos;
        }
        public void startGame()
        {
        }
        #endregion

        #region Update, Draw, TurnOn
        public override void Update(FrameTime frameTime, int newThreadIndex)
        {
            base.Update(frameTime, newThreadIndex);
        }
        //Use this only to do something quick, if anything is nontrivial (ex--sets up multiple spritebatches) add it to a LevObjDraw layer
        //You MUST call spriteBatch.Begin and End if you use it in here, unlike LevObjDraw layers which are already started
        //Things in here should be in local space		
        public override void Draw(GraphicsDeviceManager graphics, DebugDraw ddraw, CamInfo camInfo)
        {
            base.Draw(graphics, ddraw, camInfo);
            // The version string appears only while ACTIVE and after more than 500 units of
            // currentStateTime in that state.
            if (currentState == STATES.ACTIVE && currentStateTime > 500)
            {
                // Ends whatever batch is open and starts the default one for the text, then does
                // the same again after drawing, so a default batch is open when Draw returns.
                LowGame.spriteBatch.End();
                LowGame.SpriteBatchBegin();
                Vector2 addPos = new Vector2(400, 400);
                // Taller-than-default viewports shift the text by HudObj.viewHeightAdd, as the HUD
                // does.
                if (MidGameAccess.GraphicsDevice.Viewport.Height > MidGame.defaultResolutionHeight)
                    addPos += HudObj.viewHeightAdd;
                BitmapFont fnt = LowGame.fonts[4];
                // RGBA (35, 35, 35, 35) draws the version as faint, mostly transparent grey.
                fnt.DrawString(MidGame.displayVersion, addPos, new Color(35, 35, 35, 35), 0, 1);
                LowGame.spriteBatch.End();
                LowGame.SpriteBatchBegin();
            }
        }
        public override void TurnOn()
        {
            // The sound plays on every activation, after the base class turns the menu on.
            base.TurnOn();
            PlaySound("Armorpickup");
        }
        #endregion
    }
}
