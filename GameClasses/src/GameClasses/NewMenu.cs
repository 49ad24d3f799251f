using System;
#if WINDOWS
// System.Windows.Forms brings up a bunch of namespace conflicts,
// not to mention tying this code explicitly to the Windows platform, 
// so we should avoid it if possible
#endif

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Design;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace GameClasses
{
    [LevEditClass]
    public class NewMenu : MenuBase
    {
        #region members
        public static float depthValue = .55f;
        protected MenuBall ball;
        protected MenuCord menuCord;
        public bool drawBall = true;
        #endregion

        #region loading & unloading
        public override void PostLoad()
        {
            base.PostLoad();

            menuTitleOff = menuTitle;

            ball = (MenuBall)GameObj.SpawnObj("GameClasses.MenuBall", this, this, Vector2.Zero, 0, Vector2.One, 1, 1, LevelAccess, Layer, GameObj.AddStyle.DONT_ADD);
            ball.SetPlaySpeed((float)(MenuBall.maxPlaySpeed - MenuBall.minPlaySpeed) * (float)MidGame.Rand.NextDouble() + MenuBall.minPlaySpeed);

            menuCord = (MenuCord)GameObj.SpawnObj("GameClasses.MenuCord", this, this, Vector2.Zero, 0, Vector2.One, 1, 1, LevelAccess, Layer, GameObj.AddStyle.DONT_ADD);
        }
        public void RefreshBallDisc(int newThreadIndex, FrameTime frameTime)
        {
            PauseRefreshBallPos();

            AttachCablePos();

            /// these things are un level managed
            ball.Update(frameTime, newThreadIndex);
            menuCord.Update(frameTime, newThreadIndex);

            // these things are level managed
            ball.RefreshSkel(newThreadIndex);
            menuCord.RefreshSkel(newThreadIndex);
        }

        public override void RefreshBallDiscPos(int newThreadIndex, FrameTime frameTime)
        {
            Pos = (menuSpaceOffset - MenuSpaceCamera) * UniformScale;
            RefreshBallDisc(newThreadIndex, frameTime);

            // recursion
            foreach (MenuBase menu in subMenus)
            {
                if (menu != null && menu is NewMenu)
                {
                    NewMenu otherMenu = (NewMenu)menu;
                    otherMenu.RefreshBallDiscPos(newThreadIndex, frameTime);
                }

            }
        }

        protected void SetStartButtonIndex(int startIndex)
        {
            if (buttons.Count > 0)
            {
                currentButton = (ButtonBase)buttons[startIndex];
                currentButton.alertFocus(true);
                selector.setPosition(translateAboutTopLeftCorner(currentButton.Offset, MidGameAccess), currentButton.Width);
            }
        }
        #endregion

        #region update

        public override void Update(FrameTime frameTime, int newThreadIndex)
        {
            if (level.midGame.useKeyboardControls)
            {
            }
            else
            {
                if (CurrentState == STATES.ACTIVE)
                {
                    menuSpaceCameraModifier = MidGameAccess.pads[0].RightStick.Dir * cameraOffsetMag * CamAccess.Zoom;
                }
            }
            base.Update(frameTime, newThreadIndex);
            /// these things are un level managed
            ball.Update(frameTime, newThreadIndex);
            menuCord.Update(frameTime, newThreadIndex);

            foreach (MenuBase menu in subMenus)
            {
                if (menu.CurrentState == STATES.INACTIVE)
                {
                    menu.Update(frameTime, newThreadIndex);
                }

            }
        }
        public override void Draw(GraphicsDeviceManager graphics, DebugDraw ddraw, CamInfo camInfo)
        {
            thisMenuScale = menuScale * (float)Math.Pow(depthValue, (double)((menuSpaceOffset - MenuSpaceCamera).Length() / SubMenuOffset));
            AdjustForCamera(thisMenuScale, MidGameAccess.camInfo);
            Vector2 startButtonsOffset = menuSpaceOffset - MenuSpaceCamera;
            titleOff = translateAboutCenter((menuSpaceOffset - MenuSpaceCamera) * UniformScale * camInfo.Zoom, MidGameAccess) + extraTitleOffset;

            /// remember that pos has a bad setter...
            Pos += (menuSpaceOffset - MenuSpaceCamera) * UniformScale;

            ball.Pos = Pos;
            ball.Scale = Scale;

            /// this makes it darker color when it doesn't fill the whole screen
            ball.Tint = ball.Tint * (float)Math.Sqrt(UniformScale);

            subMenus.Sort(compareMenus);

            foreach (MenuBase menu in subMenus)
            {
                menu.Layer = Layer;
            }

            switch (CurrentState)
            {
                case STATES.ACTIVE:
                case STATES.LOAD_WAIT:
                case STATES.LOADING:

                    DrawBackground(graphics, ddraw, camInfo);



                    foreach (MenuBase menu in subMenus)
                    {
                        menu.Draw(graphics, ddraw, camInfo);
                    }

                    drawCable(graphics, ddraw, camInfo);

                    DrawBackground(graphics, ddraw, camInfo, .5f);


                    if (drawBall)
                        ball.Draw(graphics, ddraw, camInfo);






                    BitmapFont titleFont = LowGame.fonts[5];
                    LowGame.spriteBatch.End();
                    LowGame.SpriteBatchBegin();

                    string title = (CurrentState == STATES.ACTIVE ? menuTitle : StringsMore.Loading);
                    ShadowDrawString(LowGame.spriteBatch, titleFont.Font, title, titleOff - new Vector2(0, 50), new Vector2(titleDrawSize * thisMenuScale), Color.Yellow, 0);

                    if (currentButton != null)
                    {
                        float tmpDesc = titleDrawSize * thisMenuScale;

                        if (graphics.GraphicsDevice.Viewport.Width <= 1024)
                        {
                            tmpDesc *= .8f;
                        }
                        if (graphics.GraphicsDevice.Viewport.Width <= 800)
                        {
                            tmpDesc *= .7f;
                        }

                        string desc = currentButton.description;
                        if (desc == String.Empty)
                        {
                            desc = menuDescription;
                        }

                        Vector2 descPos = translateAboutCenter((menuSpaceOffset + buttonDescStartOff - MenuSpaceCamera) * UniformScale * camInfo.Zoom, MidGameAccess);
                    }

                    LowGame.spriteBatch.End();
                    LowGame.SpriteBatchBegin();

                    foreach (ButtonBase b in buttons)
                    {
                        if (currentButton == b)
                        {
                            b.Scale = b.cursorOnScale;
                            b.textColor = b.cursorOnColor;
                        }
                        else
                        {
                            b.Scale = b.cursorOffScale;
                            b.textColor = b.cursorOffColor;
                        }

                        b.Draw(graphics, ddraw, camInfo);
                    }

                    if ((menuCameraTarget - menuSpaceCamera).Length() < 1)
                    {
                        selector.Draw(graphics, ddraw, camInfo);
                        if (HeroObj.controlConfig[0].usingMouse)
                            reticule.Draw(graphics, ddraw, camInfo);
                    }
                    break;

                case STATES.IN_SUB_MENU:
                    DrawBackground(graphics, ddraw, camInfo);


                    foreach (MenuBase menu in subMenus)
                    {
                        if (menu.CurrentState != STATES.ACTIVE)
                        {
                            if (currentSubMenu == null || currentSubMenu != menu)
                            {
                                menu.Draw(graphics, ddraw, camInfo);
                            }
                        }
                    }
                    // this is the highlighted one
                    drawCable(graphics, ddraw, camInfo);
                    if (currentSubMenu is NewMenu)
                    {
                        ((NewMenu)(currentSubMenu)).drawCable(graphics, ddraw, camInfo);
                        ((NewMenu)(currentSubMenu)).cableBeenDrawn = true;
                    }

                    if (drawBall)
                        ball.Draw(graphics, ddraw, camInfo);


                    BitmapFont titleFont2 = LowGame.fonts[5];
                    LowGame.spriteBatch.End();
                    LowGame.spriteBatch.Begin();
                    ShadowDrawString(LowGame.spriteBatch, titleFont2.Font, menuTitleOff, titleOff, new Vector2(titleDrawSize * thisMenuScale), Color.Red, 0);
                    LowGame.spriteBatch.End();
                    LowGame.SpriteBatchBegin();

                    // this is here so that the one (submenu) being highlighted should be drawn above everything else
                    if (currentSubMenu != null)
                    {
                        currentSubMenu.Draw(graphics, ddraw, camInfo);
                    }
                    break;

                case STATES.INACTIVE:
                    foreach (MenuBase menu in subMenus)
                    {
                        menu.Draw(graphics, ddraw, camInfo);
                    }

                    drawCable(graphics, ddraw, camInfo);

                    if (drawBall)
                        ball.Draw(graphics, ddraw, camInfo);

                    BitmapFont titleFont3 = LowGame.fonts[5];
                    LowGame.spriteBatch.End();
                    LowGame.spriteBatch.Begin();
                    ShadowDrawString(LowGame.spriteBatch, titleFont3.Font, menuTitleOff, titleOff - extraTitleOffset, new Vector2(titleDrawSize * thisMenuScale), Color.Red, 0);
                    LowGame.spriteBatch.End();
                    LowGame.SpriteBatchBegin();
                    break;
                case STATES.FIRST_PICK:
                    break;
                case STATES.GUIDE_WAIT:
                    break;
            }

            ball.Tint = menuCord.Tint;
            cableBeenDrawn = false; // reset.

        }
        #endregion

        #region helper
        protected bool cableBeenDrawn = false;

        private void PauseRefreshBallPos()
        {
            ball.Pos = (menuSpaceOffset - MenuSpaceCamera) * UniformScale;
        }
        private void AttachCablePos()
        {
            Vector2 parentPos = Vector2.Zero;
            if (parentMenu != null && parentMenu is NewMenu)
            {


                parentPos = parentMenu.Pos;


                // define cable
                menuCord.Pos = (Pos + parentPos) / 2;
                menuCord.Angle = MathHelp.VectorToAng(Pos - parentPos) + MathHelper.PiOver2;
                // vertical cable will be 800 pixels long, so we'll use that to scale the length of a vertical cable to the actual distance between menus
                menuCord.Scale = new Vector2(Scale.X, ((Pos - parentPos).Length() / 800));
            }
        }

        public void drawCable(GraphicsDeviceManager graphics, DebugDraw ddraw, CamInfo camInfo)
        {
            if (cableBeenDrawn == true)
                return;

            Vector2 parentPos = Vector2.Zero;
            if (parentMenu != null && parentMenu is NewMenu)
            {

                Vector3 cordColor = menuCord.Tint;
                //set it the same if highlighted!
                if (menuHighlighted)
                {
                    menuCord.Tint = Vector3.One;
                }


                AttachCablePos();


                menuCord.Draw(graphics, ddraw, camInfo);


                menuCord.Tint = cordColor;




            }




        }


        public override void resetMenu()
        {
            base.resetMenu();
            ball.SetActive();
            menuCord.SetActive();
        }

        public override void unset()
        {
            base.unset();
            ball.SetInActive();
            menuCord.SetInActive();
        }

        #endregion
    }

    [LevEditClass]
    public class NewGameMenu : NewMenu
    {
        #region members
        public static int playerIndex = -1;
        public static int levelIndex = 0;
        NewGameButton[] levelButtons;
        BackButton backButton;

        public static string[] levelStrNames = new string[]{"level1", "level2", "level2more", 
                                     "level3", "level4", "egyptboss", 
                                     "level5", "level6", "level7", 
                                     "level8", "level9", "hamsterboss",
                                     "level10", "level11", "level12", 
                                     "level13", "level14", "finalboss"
                                     };

        /// <summary>
        /// Index into levelStrNames. Level N owns the secrets numbered N*10 and up (SecretsMenu.SECRETS).
        /// </summary>
        public enum LEVELS { TUTORIAL, LABORATORY, ROOFTOPS, SEWERS, CITY, DINO_CHASE, CAVES, DEVILLAIR, TOWERING_SPIRES,
            HIGHRISE, PUMPING_STATION, BARRANCA, CATACOMBS, BATTLEGROUND, SKYWAY, GREWTHORP, CHOPPING_MALL, WAREHOUSE }

        public static string[] cosmeticNames;
        public static String[] cosmeticDesc;
        public static void updateNameList()
        {
            cosmeticNames = new string[levelStrNames.Length];
            cosmeticDesc = new string[levelStrNames.Length];
            int i = 0;

            cosmeticNames[i++] = StringsMore.level1;
            cosmeticNames[i++] = StringsMore.level2;
            cosmeticNames[i++] = StringsMore.level2more;
            cosmeticNames[i++] = StringsMore.level3;
            cosmeticNames[i++] = StringsMore.level4;
            cosmeticNames[i++] = StringsMore.levelEgyptBoss;
            cosmeticNames[i++] = StringsMore.level5;
            cosmeticNames[i++] = StringsMore.level6;
            cosmeticNames[i++] = StringsMore.level7;
            cosmeticNames[i++] = StringsMore.level8;
            cosmeticNames[i++] = StringsMore.level9;
            cosmeticNames[i++] = StringsMore.levelHamsterBoss;
            cosmeticNames[i++] = StringsMore.Level10;
            cosmeticNames[i++] = StringsMore.Level11;
            cosmeticNames[i++] = StringsMore.Level12;
            cosmeticNames[i++] = StringsMore.Level13;
            cosmeticNames[i++] = StringsMore.Level14;
            cosmeticNames[i++] = StringsMore.FinalBossLevel;

            i = 0;
            cosmeticDesc[i++] = StringsMore.Level1Desc;
            cosmeticDesc[i++] = StringsMore.Level2Desc;
            cosmeticDesc[i++] = StringsMore.Level2MoreDesc;
            cosmeticDesc[i++] = StringsMore.Level3Desc;
            cosmeticDesc[i++] = StringsMore.Level4Desc;
            cosmeticDesc[i++] = StringsMore.EgyptBossDesc;
            cosmeticDesc[i++] = StringsMore.Level5Desc;
            cosmeticDesc[i++] = StringsMore.Level6Desc;
            cosmeticDesc[i++] = StringsMore.Level7Desc;
            cosmeticDesc[i++] = StringsMore.Level8Desc;
            cosmeticDesc[i++] = StringsMore.Level9Desc;
            cosmeticDesc[i++] = StringsMore.HamsterBossDesc;
            cosmeticDesc[i++] = StringsMore.Level10Desc;
            cosmeticDesc[i++] = StringsMore.Level11Desc;
            cosmeticDesc[i++] = StringsMore.Level12Desc;
            cosmeticDesc[i++] = StringsMore.Level13Desc;
            cosmeticDesc[i++] = StringsMore.Level14Desc;
            cosmeticDesc[i++] = StringsMore.FinalBossDesc;
        }
        #endregion

        #region constructors
        #endregion

        #region initializers
        public override void Initialize(Level newLevel, Vector2 startPos, string objName)
        {
            base.Initialize(newLevel, startPos, objName);

            CollOn = false;
            drawNodeName = "menus\\ingame_title";
            gameplayName = "menus\\ingame_title";
            A_U = true;
        }
        #endregion

        #region Loading and unloading
        public override void PostLoad()
        {

            menuTitle = StringsMore.LevelSelectMenuTitle;
            base.PostLoad();

            PlayAnim(0, 0, .6f);
            CurrentState = STATES.INACTIVE;


            buttonPosStartPerc = new Vector2(.2f, .15f);
            Vector2 offsetStart = Vector2.Zero;
            Vector2 offsetChange = new Vector2(0, 35);


            levelButtons = new NewGameButton[levelStrNames.Length];
            for (int i = 0; i < levelButtons.Length; i++)
            {
                levelButtons[i] = NewGameButton.buttonFactory(this, levelStrNames[i], offsetStart, i, new NewGameButton.startGame(startGame), new NewGameButton.isLocked(isLocked));
            }

            // The level buttons get added in resetMenu
            backButton = BackButton.buttonFactory(this, StringsMore.BackButtonTitle, StringsMore.DescBack, offsetStart);
            addAndLinkButton(backButton);
            offsetStart += offsetChange;
        }
        #endregion

        #region Button callbacks
        public static bool isLocked(int newLevelIndex)
        {
            return !MidGame.levelsUnlocked[newLevelIndex];
        }

        public void levelStart()
        {
            MidGameAccess.CheckLevelUnlock(levelIndex);
            MidGameAccess.StartNewGameReal(levelStrNames[levelIndex],false);
            CurrentState = STATES.INACTIVE;
        }

        public void levelStartSetup(int newIndex)
        {
            levelIndex = newIndex;
        }
        #endregion

        #region Update and drawing
        public override void resetMenu()
        {
            base.resetMenu();

            // Setup buttons and scrolling thingie
            resetButtons();

            buttonPosStartPerc = new Vector2(.2f, .15f);
            Vector2 offsetStart = new Vector2(0, -35 * 2);
            Vector2 offsetChange = new Vector2(0, 35);

            for (int i = 0; i < levelButtons.Length; i++)
            {
                ButtonBase levelButton = levelButtons[i];
                levelButton.Offset = offsetStart;
                offsetStart += offsetChange;
                levelButton.setName(cosmeticNames[i]);
                levelButton.description = cosmeticDesc[i];
                addAndLinkButton(levelButton);
            }
            backButton.Offset = offsetStart;
            addAndLinkButton(backButton);
        }



        public void startGame(int newLevelIndex)
        {
            if (!isLocked(newLevelIndex))
            {
                levelStartSetup(newLevelIndex);
            }
        }
        #endregion

        #region Level switch
        public override void TurnOn()
        {
            base.TurnOn();
            // Added to override default menu music
            PlaySound("Armorpickup");
        }

        public static int findLevelNumByName(string testName)
        {
            for (int i = 0; i < levelStrNames.Length; i++)
            {
                if (levelStrNames[i] == testName)
                {
                    return i;
                }
            }
            return -1;
        }
        #endregion


        #region Draw and Update
        public override void Draw(GraphicsDeviceManager graphics, DebugDraw ddraw, CamInfo camInfo)
        {
            base.Draw(graphics, ddraw, camInfo);
            if (currentState == STATES.ACTIVE)
            {
            }

        }
        public override void Update(FrameTime frameTime, int newThreadIndex)
        {
            base.Update(frameTime, newThreadIndex);
        }
        #endregion
    }
    [LevEditClass]
    public class MenuDifficulty : NewMenu
    {
        #region members
        public static int playerIndex = -1;
        int chooseLevelIndex = 0;
        BoolButton oneHitKillButton;
        int levelIndex = 0;
        #endregion

        #region constructors
        #endregion

        #region initializers
        public override void Initialize(Level newLevel, Vector2 startPos, string objName)
        {
            base.Initialize(newLevel, startPos, objName);

            CollOn = false;
            drawNodeName = "menus\\ingame_title";
            gameplayName = "menus\\ingame_title";
            A_U = true;
        }
        #endregion

        #region Loading and unloading
        public override void PostLoad()
        {
            menuTitle = StringsMore.CustomizeLevel;
            base.PostLoad();

            Vector2 offsetStart = Vector2.Zero;
            buttonDescStartOff = new Vector2(buttonDescStartOff.X, 0);
            Vector2 offsetChange = new Vector2(0, 40);
            ButtonBase button = null;


            string[] difficultyList = new string[]{StringsMore.DifficultyChilled, StringsMore.DifficultyNormal,
                                                    StringsMore.DifficultySerious};
            chooseLevelIndex = 0;


            button = ButtonBase.buttonFactory(this, StringsMore.StartLevel, String.Empty,
                offsetStart, new ButtonBase.BasicEvent(startGame));

            addAndLinkButton(button);

            offsetStart += offsetChange;

            button = ScrollThroughButton.buttonFactory(this, StringsMore.Difficulty, StringsMore.DescDifficulty, offsetStart,
                        new ScrollThroughButton.Setter(setDifficulty), new ScrollThroughButton.Getter(getDifficulty), difficultyList);

            addAndLinkButton(button);
            offsetStart += offsetChange;


            string[] speedList = new string[]{"50%", "75%", "100%", "125%", "150%", "175%", "200%"};
            button = ScrollThroughButton.buttonFactory(this, StringsMore.Speed, StringsMore.DescGameplaySpeed, offsetStart,
                        new ScrollThroughButton.Setter(setSpeed), new ScrollThroughButton.Getter(getSpeed), speedList);

            addAndLinkButton(button);
            offsetStart += offsetChange;



            if (MidGame.oneHitKillsPossible)
            {
                oneHitKillButton = BoolButton.buttonFactory(this, "One Hit Player Death mode", "One hit and you're dead.", offsetStart,
                            new BoolButton.theSetter(MidGame.setOneHitKillMode), new BoolButton.theGetter(MidGame.getOneHitKillMode));
                addAndLinkButton(oneHitKillButton);
                offsetStart += offsetChange;
            }



            button = BackButton.buttonFactory(
                this,
                    StringsMore.BackButtonTitle,
                    StringsMore.DescBack,
                    offsetStart
                );

            addAndLinkButton(button);
            offsetStart += offsetChange;
        }

        /// Sets the level that will be started from this menu
        public void setLevel(int levelNum)
        {
            levelIndex = levelNum;
        }

        /// the one that gets called from the button controls
        public void startGame()
        {
            // Achievement for replaying a level when the next one is already unlocked
            try
            {
                if (levelIndex < MidGame.levelsUnlocked.Length-1
                && MidGame.levelsUnlocked[levelIndex+1]
                && !MidGame.ChallengeMode)
                {
                    MidGameAccess.unlockAchievement(DALSATIX.SteamFacade.ACH_INDEX.ACH_TIMELINE_CORRECTION);
                }
            }
            catch (IndexOutOfRangeException)
            { 
            }

            MidGameAccess.CheckLevelUnlock(levelIndex);

            CurrentState = STATES.LOAD_WAIT;

        }

        #endregion

        #region Saving and loading
        #endregion

        #region Member Variables (level and engine data)
        #endregion

        #region Update and drawing
        public override void resetMenu()
        {
            base.resetMenu();
            SetStartButtonIndex(chooseLevelIndex);
            
            
        }

        public void setDifficulty(int newDiff)
        {
            /// Hack fix for bad r1 menu switch
            if (newDiff == 0)
                newDiff = 4;

            MidGameAccess.Difficulty = newDiff;
        }

        public int getDifficulty()
        {
            int result = MidGameAccess.Difficulty;

            /// This is so that you can have the "Chilled" state first, like in the options menu
            if (result == 4)
                result = 0;

            return result;

        }

        public void setSpeed(int newSpeed)
        {
            // Converting from [0,6] to [.5,2]
            MidGameAccess.FrameTimeAccess.speedMod = (float)(newSpeed) * .25f + .5f;
        }

        public int getSpeed()
        {
            // Converting from [.5,2] to [0,6]
            return (int)((MidGameAccess.FrameTimeAccess.speedMod - .5f) * 4f);
        }

        public override void TurnOn()
        {
            base.TurnOn();
            // Added to override default menu music
            PlaySound("Armorpickup");
        }

        public void beginGame()
        {
            MidGameAccess.StartNewGameReal(ChooseLevelMenu.levelStrNames[levelIndex],false);


            CurrentState = STATES.INACTIVE;
        }

        public override void Update(FrameTime frameTime, int newThreadIndex)
        {
            base.Update(frameTime, newThreadIndex);

            if (currentState == STATES.LOAD_WAIT
                && currentStateTime > loadWaitTime)
            {
                beginGame();
            }
        }
        #endregion



    }

    [LevEditClass]
    public class MenuSettingsVideo : NewMenu
    {
        #region members
        public static int playerIndex = -1;
        private static string[] resolutions = new string[]{ "1680x1050", "1600x900", "1440x900", "1366x768", "1360x768",
                                     "1280x1024", "1280x960", "1280x800", "1280x768", "1280x720", "1152x864",
                                     "1024x768", "1024x576"};
        public static int[] resolutionsWidth = new int[] {  1680,1600,1440,1366,1360,
                                            1280,1280,1280,1280,1280,1152,
                                            1024,1024};
        public static int[] resolutionsHeight = new int[] {1050,900,900,768,768,
                                            1024,960,800,768,720,864,
                                            768,576};
        private static bool[] supportedResolution = null;
        private static int tempResIndex = 0;
        #endregion

        #region initializers
        public override void Initialize(Level newLevel, Vector2 startPos, string objName)
        {
            base.Initialize(newLevel, startPos, objName);

            CollOn = false;
            drawNodeName = "menus\\ingame_title";
            gameplayName = "menus\\ingame_title";
            A_U = true;
        }
        #endregion

        #region Loading and unloading
        public override void PostLoad()
        {
            /// we need to know what resolutions the user supports:
            if (supportedResolution == null)
            {
                supportedResolution = new bool[resolutions.Length];

                GraphicsDeviceManager graphics = MidGameAccess.graphics;
                for (int r = 0; r < resolutionsHeight.Length; r++)
                {
                    supportedResolution[r] = false;
                    int aResWidth = resolutionsWidth[r];
                    int aResHeight = resolutionsHeight[r];

                    foreach (DisplayMode d in GraphicsAdapter.DefaultAdapter.SupportedDisplayModes)
                    {
                        if (d.Width == aResWidth && d.Height == aResHeight)
                        {
                            supportedResolution[r] = true;
                            break;
                        }
                    }
                }
            }

            menuTitle = StringsMore.VideoSettingsMenuTitle;
            base.PostLoad();

            PlayAnim(0, 0, .6f);
            CurrentState = STATES.INACTIVE;
            Vector2 offsetStart = Vector2.Zero;
            Vector2 offsetChange = new Vector2(0, 40);
            ButtonBase button = null;


            button = BoolButton.buttonFactory
               (
                   this,
                   StringsMore.FullScreen,
                   StringsMore.DescFullScreen,
                   offsetStart,
                   new BoolButton.theSetter(setFullscreenOn),
                   new BoolButton.theGetter(getFullscreenOn)
               );

            addAndLinkButton(button);
            offsetStart += offsetChange;

            button = ScrollThroughButton.buttonFactory
            (
                    this,
                    StringsMore.Resolution,
                    StringsMore.DescScreenRes,
                    offsetStart,
                    new ScrollThroughButton.Setter(setResolution),
                    new ScrollThroughButton.Getter(getResolution),
                    resolutions
            );

            ((ScrollThroughButton)button).validList = supportedResolution;

            addAndLinkButton(button);
            offsetStart += offsetChange;

            button = ApplyResButton.buttonFactory(this, offsetStart);
            addAndLinkButton(button);
            offsetStart += offsetChange;

            button = BoolButton.buttonFactory(this,
                StringsMore.DrawShaders,
                StringsMore.DescDrawShaders,
                offsetStart,
                new BoolButton.theSetter(setShadersOn),
                new BoolButton.theGetter(getShadersOn)
            );

            addAndLinkButton(button);
            offsetStart += offsetChange;

            button = BoolButton.buttonFactory(this,
                 FinalStrings.VSynchEnabled,
                 StringsMore.DescDrawShaders,
                 offsetStart,
                 new BoolButton.theSetter(setVsynchOn),
                 new BoolButton.theGetter(getVsynchOn)
             );

            addAndLinkButton(button);
            offsetStart += offsetChange;

            button = BackButton.buttonFactory(this, StringsMore.BackButtonTitle,
                StringsMore.DescBack,
                offsetStart
            );

            addAndLinkButton(button);
            offsetStart += offsetChange;

            ball.Tint = new Vector3(1, -1, 1);
        }

        /// This is so that you can set the resolution directly from elsewhere in the game...
        public static void setResolutionReal(MidGame midGame)
        {
            int newResIndex = tempResIndex;
            if (supportedResolution[newResIndex] == false)
                return;

            MidGame.startResolutionWidth = resolutionsWidth[newResIndex];
            MidGame.startResolutionHeight = resolutionsHeight[newResIndex];
            if (midGame.debugResolutionX != MidGame.startResolutionWidth || midGame.debugResolutionY != MidGame.startResolutionHeight)
            {
                midGame.debugResolutionX = MidGame.startResolutionWidth;
                midGame.debugResolutionY = MidGame.startResolutionHeight;
                midGame.ResetGraphics();
            }
        }

        public void setResolution(int newI)
        {

            tempResIndex = newI;

        }

        public int getResolution()
        {
            int thisIndex = 0;
            for (int i = 0; i < resolutions.Length; i++)
            {
                if (resolutionsWidth[i] == MidGame.startResolutionWidth &&
                    resolutionsHeight[i] == MidGame.startResolutionHeight)
                {
                    thisIndex = i;
                    break;
                }
            }
            return thisIndex;
        }

        public void setShadersOn(bool newShaderOn)
        {
            MidGameAccess.debugDrawShaders = newShaderOn;
            MidGameAccess.BlurShader.Visible = MidGameAccess.debugDrawShaders;
        }

        public bool getShadersOn()
        {
            return MidGameAccess.debugDrawShaders;
        }


        public void setVsynchOn(bool newShaderOn)
        {
            MidGame.vsynchEnabled = newShaderOn;
            MidGameAccess.graphics.SynchronizeWithVerticalRetrace = newShaderOn;
        }

        public bool getVsynchOn()
        {
            return MidGame.vsynchEnabled;
        }

        public void setFullscreenOn(bool newBool)
        {
            if (newBool != MidGameAccess.graphics.IsFullScreen)
            {
                MidGameAccess.ToggleFullScreen();
            }
            MidGame.startFullScreen = MidGameAccess.graphics.IsFullScreen;
        }

        public bool getFullscreenOn()
        {
            return MidGameAccess.graphics.IsFullScreen;
        }
        #endregion

        #region Saving and loading
        public override void TurnOn()
        {
            base.TurnOn();
            // Added to override default menu music
            PlaySound("Armorpickup");
        }

        public override void unset()
        {
            base.unset();
            MidGameAccess.SaveGameData(0);
        }
        #endregion

        #region Member Variables (level and engine data)
        #endregion

        #region Update and drawing
        public override void Draw(GraphicsDeviceManager graphics, DebugDraw ddraw, CamInfo camInfo)
        {
            base.Draw(graphics, ddraw, camInfo);
        }
        #endregion
    }

    [LevEditClass]
    public class Volume : GameObj
    {
        #region Members
        static public Vector3 debugVolColor = new Vector3(.1f, 1f, .5f);
        #endregion

        #region Properties
        public float Left
        {
            get
            {
                return Pos.X - drawNode.CollNodes.CollStart.HalfSizeX;
            }

        }
        public float Right
        {
            get
            {
                return Pos.X + drawNode.CollNodes.CollStart.HalfSizeX;
            }
        }
        public float Top
        {
            get
            {
                return Pos.Y + drawNode.CollNodes.CollStart.HalfSizeY;
            }
        }
        public float Bottom
        {
            get
            {
                return Pos.Y - drawNode.CollNodes.CollStart.HalfSizeY;
            }
        }
        #endregion

        #region Constuctors
        #endregion

        #region Initializers
        public override void Initialize(Level newLevel, Vector2 startPos, string objName)
        {
            base.Initialize(newLevel, startPos, objName);
            CollOn = false;

            drawNodeName = "rectVol";

        }
        #endregion

        #region Load and Unload Content
        public override void PostLoad()
        {
            base.PostLoad();

            ASSERT(drawNode != null && drawNode.CollNodes.CollStart != null, "Missing drawnode or collnode in Volume.");
            ASSERT(depthFull == 0 || collOn == false, "Collision can't be turned on for objects with depth");

            ASSERT(updateDist >= 1000 || collOn == false, "Update dist must be greater than 1000 for coll objects");
            GatherCollExtents(loadingThreadIndex);
        }
        #endregion

        #region Physics Code
        #endregion

        #region Draw
        public override void DebugDrawLevEditor(ObjScene editorDrawNode, DebugDraw ddraw)
        {
            CollNode.collNodeColor = debugVolColor;
            editorDrawNode.CollNodes.DebugDrawLevEditor(ddraw);
        }

        public override void DebugDraw(DebugDraw ddraw)
        {
            DebugDrawLevEditor(drawNode, ddraw);
        }
        #endregion

        #region Update
        #endregion

        #region Collision Callback Functions
        #endregion

        #region Interaction Callback Functions
        #endregion

        # region User functions
        public Vector2 GetRandomPoint()
        {
            float w = Math.Abs(drawNode.CollNodes.CollStart.HalfSizeX);
            float h = Math.Abs(drawNode.CollNodes.CollStart.HalfSizeY);
            Vector2 pnt = Pos + new Vector2(level.Rand.Next((int)-w, (int)w), level.Rand.Next((int)-h, (int)h));
            return pnt;
        }
        #endregion
    }
}
