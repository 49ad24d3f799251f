/*
 * Runs the game's top level on MidGame: it reads command-line switches, builds the graphics state,
 * content managers and fonts, and then drives a loading state machine. That machine first fades in
 * a logo, then sets up files and audio, then loads either the front menu or a level directly.
 * After that, each Update advances the clocks, reads input, runs debug keys and the base game
 * update, then post-updates the action level and menu; each Draw renders the action level, then
 * the active menu, debug lines and any loading overlay. The level-flow methods (start, restart,
 * load, return to menu, exit) share actionLevel, activeMenu, frontMenuLevel and realGameActive, so
 * which path runs depends on those fields.
 */
using System;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace SSGame
{
    public class SSMain : MidGame
    {
        /// <summary>
        /// Shared by every instance; set by the argument constructor or LevEditorInit, and
        /// converted to strings by Initialize for switch matching. When null or empty, Initialize
        /// skips switch parsing.
        /// </summary>
        public static object[] args = null;

        /// <summary>
        /// argExists matches these switch names case-insensitively; the resolution switches take
        /// their value from the argument right after them.
        /// </summary>
        private static string argWindowed = "windowed";
        private static string argResX = "debugResX";
        private static string argResY = "debugResY";
        private static string argBorder = "debugNoBorder";

        /// <summary>
        /// When true, Draw puts fullScreenBorder over the frame; Initialize writes false here when
        /// the border switch is present.
        /// </summary>
        private static bool drawArgBorder = false;

        public static string configFilePathName = "..\\..\\..\\..\\configvalues.txt";

        /// <summary>
        /// Names passed to LoadLevel; FrontMenuLoadAndPrep loads the front name as a non-action
        /// level.
        /// </summary>
        public static string frontMenuLevelName = "front";
        public static string inGameMenuLevelName = "in_game";

        /// <summary>
        /// RestartE3Demo uses this as the level to restart into.
        /// </summary>
        public static string e3DemoStartLevelStr = "level1";
        /// <summary>
        /// StartLoadedGame starts this level when no valid save was loaded; the argument
        /// constructor can replace it only while it is empty.
        /// </summary>
        public static string noSaveLevelStr = "level1";
        /// <summary>
        /// StartNewGameReal overwrites this with the level it starts.
        /// </summary>
        public static string realGameLevelStr = "level2more";

        /// <summary>
        /// Copied into RealGameActive at the end of Initialize; true sends loading to the front
        /// menu, false sends it straight to argStartLevelStr and makes ExitGameCheck quit the
        /// program.
        /// </summary>
        bool realGamePlug = true;

        /// <summary>
        /// The level TestLevelLoadAndPrep starts when loading skips the menu.
        /// </summary>
        public string argStartLevelStr = "test";

        /// <summary>
        /// The game-world clock that Update advances first each frame; menus use menuFrameTime
        /// instead, so they keep running while this clock is paused.
        /// </summary>
        public FrameTime frameTime;

        Texture2D fullScreenBorder;

        /// <summary>
        /// Rebuilt at each screenshot frame to match the back buffer, and disposed by
        /// RecordScreenshot after saving.
        /// </summary>
        RenderTarget2D screenshotRenderTarget;

        /// <summary>
        /// Each profiler times one whole Update or Draw through a ProfileMarker using block.
        /// </summary>
        private static Profiler updateProfiler = new Profiler("Update");

        private static Profiler drawProfiler = new Profiler("Draw");

        /// <summary>
        /// Zoom change per unit of frame step; zooming in uses three times this. If GetStep
        /// returned 16, zoom in adds 0.001 * 3 * 16 = 0.048 per frame and zoom out subtracts 0.016.
        /// </summary>
        private static float camDebugZoomMult = 0.001f;

        /// <summary>
        /// When true, Update calls FullExit at the end of the first frame, so only startup and
        /// loading run.
        /// </summary>
        private static bool debugLoadOnly = false;

        /// <summary>
        /// Setting the state runs that state's entry work at once, inside the setter.
        /// FrontMenuLoadAndPrep sets FLAG_GAMEDATA_LOADED from within this setter; that case does
        /// nothing here, and LoadingUpdate then loads the game data on the next frame.
        /// </summary>
        public override LOAD_STATE LoadState
        {
            set
            {
                base.LoadState = value;
                // The state is stored as an int on crashInfo, so it is recorded before the entry
                // work below, which may throw.
                crashInfo.loadState = (int)loadState;
                switch (loadState)
                {
                    case LOAD_STATE.FADE_IN_MIVENOR:
                        InitFileManAndLoadAudio();
                        break;
                    case LOAD_STATE.MENU_LOAD_AND_PREP:
                        FrontMenuLoadAndPrep();
                        break;
                    case LOAD_STATE.LEVEL_LOAD_AND_PREP:
                        TestLevelLoadAndPrep();
                        break;
                    case LOAD_STATE.LOADING_LEVEL:
                        if (frontMenuLevel != null)
                        {
                        }
                        break;
                    case LOAD_STATE.FLAG_GAMEDATA_LOADED:
                        break;
                }
            }

        }

        /// <summary>
        /// Hands out the game-world clock, not menuFrameTime.
        /// </summary>
        public override FrameTime FrameTimeAccess
        {
            get
            {
                return frameTime;
            }
        }

        /// <summary>
        /// Asks the pause menu of the front menu level, so frontMenuLevel and its title menu must
        /// exist before this is called.
        /// </summary>
        public override bool GunStackMenuTurnedOn()
        {
            if (frontMenuLevel.MenuTitleAccess.pauseMenu.GunStackMenuTurnedOn())
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Toggled by OemPlus in DebugControls, but only while inputUsed is false.
        /// </summary>
        private bool drawGrid = false;

        /// <summary>
        /// RGB components from 0 to 1 for the debug grid and screen box lines.
        /// </summary>
        public Vector3 gridColor = new Vector3(0.2f, 0.2f, 0.2f);

        public Vector3 screenBoxColor = new Vector3(0.4f, 0.2f, 0.2f);

        /// <summary>
        /// Cleared at the start of each Update step; DebugControls only toggles the grid while it
        /// is false.
        /// </summary>
        public bool inputUsed = false;

        /// <summary>
        /// When false, Update runs only base.Update, and skips input-driven debug, game update and
        /// post-update.
        /// </summary>
        private bool debugDoUpdate = true;

        /// <summary>
        /// When false, Draw skips all action-level drawing calls, but still resets effects and
        /// draws the menu.
        /// </summary>
        private bool debugDoDraw = true;

        /// <summary>
        /// The zoom flags exclude each other: turning one on clears the other, and both may be off.
        /// </summary>
        private bool debugZoomedIn = false;

        private bool debugZoomedOut = false;

        /// <summary>
        /// When true, Draw renders the action level 40 more times each frame to load the GPU.
        /// </summary>
        private bool FPSlow_simulate = false;

        /// <summary>
        /// Unlike the argument constructor, this leaves args unset, adds no profiler component and
        /// reads no config.
        /// </summary>
        public SSMain()
        {
            LowGame.allowTBoxes = false;
        }

        public SSMain(object[] newArgs)
        {
            args = newArgs;
            // The first argument must be a string for the cast; it replaces noSaveLevelStr only
            // when that field is empty.
            if (args.Length > 0 && (string)args[0] != "" && noSaveLevelStr == "")
                noSaveLevelStr = (string)args[0];
            LowGame.allowTBoxes = false;
            // The profiler component is registered before the game runs, so it takes part in the
            // component update and draw calls.
            Components.Add(new ProfilerComponent(this));

            ConfigValuesFileRead();
        }

        /// <summary>
        /// startedFromLevEditor later makes InitFileManFull and the content folder setup take the
        /// editor paths.
        /// </summary>
        public override void LevEditorInit(object[] newArgs)
        {
            args = newArgs;
            startedFromLevEditor = true;
        }

        public static void ConfigValuesFileRead()
        {
        }

        /// <summary>
        /// Runs when the load state enters FADE_IN_MIVENOR; the flag decides which file manager
        /// setup is used.
        /// </summary>
        public void InitFileManFull()
        {
            if (startedFromLevEditor == true)
            {
                InitFileManForLevelStartedThroughEditor();
            }
            else
            {
                InitFileMan();
            }
        }
        /// <summary>
        /// Places the camera on the Z axis at viewZ looking at the origin, with an orthographic box
        /// the size of the viewport. One world unit is then one pixel, the origin is the screen
        /// centre, and z = 0 lies inside the near 1 and far viewZ + 1 planes.
        /// </summary>
        private void InitializeTransform()
        {
            worldMatrix = Matrix.CreateRotationX(0f);
            viewMatrix = Matrix.CreateLookAt(new Vector3(0, 0, LowGame.viewZ), Vector3.Zero, Vector3.Up);
            projectionMatrix = Matrix.CreateOrthographic(graphics.GraphicsDevice.Viewport.Width,
                               graphics.GraphicsDevice.Viewport.Height, 1, LowGame.viewZ + 1);
        }

        /// <summary>
        /// Copies the back buffer's width, height, formats and multisample count, so the captured
        /// image matches the screen; DiscardContents means the target holds nothing between uses.
        /// </summary>
        protected void InitScreenshotRenderTarget()
        {
            PresentationParameters pp = GraphicsDevice.PresentationParameters;
            Int32 width = pp.BackBufferWidth;
            Int32 height = pp.BackBufferHeight;
            SurfaceFormat format = pp.BackBufferFormat;

            if (screenshotRenderTarget != null)
            {
                screenshotRenderTarget = null;
            }
            screenshotRenderTarget = new RenderTarget2D (GraphicsDevice, width, height, 
                                                  false,
                                                  format,
                                                  pp.DepthStencilFormat,
                                                  pp.MultiSampleCount,
                                                  RenderTargetUsage.DiscardContents);
        }

        /// <summary>
        /// Three content managers get the same folder setup: Content for lasting assets,
        /// levelContentMan which LoadLevel unloads on every load, and menuContentMan for menu
        /// levels. The transform is built here, because base.Initialize calls LoadContent before
        /// Initialize makes the effects that take these matrices.
        /// </summary>
        protected override void LoadContent()
        {
            LoadContentCulture();
            LowGame.SetUpContentFolderPath(Content, startedFromLevEditor);
            levelContentMan = new Microsoft.Xna.Framework.Content.ContentManager(Services);
            LowGame.SetUpContentFolderPath(levelContentMan, startedFromLevEditor);
            menuContentMan = new Microsoft.Xna.Framework.Content.ContentManager(Services);
            LowGame.SetUpContentFolderPath(menuContentMan, startedFromLevEditor);

            InitializeTransform();

            // The flag makes debug drawing and fonts load only once, even if LoadContent runs
            // again after a device reset.
            if (graphicsContentLoaded == false)
            {
                graphicsContentLoaded = true;
                debugDraw = new DebugDraw();
                debugDraw.InitPoints(graphics, Content );
                debugDraw.InitLineList(graphics);

                LowGame.fontContentMan = new ContentManager(Services);
                LowGame.fontContentMan.RootDirectory = "Content";
                AddFont("data\\A1");
                AddFont("data\\A8");
                AddFont("data\\T12");
                AddFont("data\\T14");
                AddFont("data\\M1");
                AddFont("data\\R1");
                AddFont("data\\K1");
                AddFont("data\\X1");
                AddFont("data\\N1");
            }

            base.LoadContent();
        }

        protected override void UnloadContent()
        {
        }

        /// <summary>
        /// Returns the index of the first argument equal to the switch, ignoring case, or -1 if
        /// there is none. For example, "Windowed" at position 0 returns 0.
        /// </summary>
        private int argExists(string checkArgStr, string[] args)
        {
            for (int i = 0; i < args.Length; i++ )
            {
                if (String.Compare(checkArgStr, args[i], true) == 0)
                {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// The static back-references are set before base.Initialize, which calls LoadContent, so
        /// code reached during loading can already find this game.
        /// </summary>
        protected override void Initialize()
        {
            ObjScene.publicGame = this;
            GameplayData.publicGame = this;
            AnimClip.publicGame = this;
            base.Initialize();

            if (args != null && args.Length > 0)
            {
                // Each argument is converted to a string, so arguments that are not strings can
                // still be matched by name.
                string[] argListing = new string[args.Length];
                for (int i = 0; i < argListing.Length; i++)
                {
                    argListing[i] = Convert.ToString(args[i]);
                }

                int index;

                if (argExists( argWindowed, argListing ) >= 0)
                {
                    argForceStartWindowed = true;
                }

                if (argExists(argBorder, argListing) >= 0)
                {
                    drawArgBorder = false;
                }

                index = argExists(argResX, argListing);
                if (index >= 0)
                {
                    // The value is the next argument, and a switch given last is ignored. For
                    // example, "debugResX 1280" sets debugArgResX to 1280; Convert.ToInt16 throws
                    // on text that is not a number or on a value above 32767.
                    if (index + 1 < args.Length)
                    {
                        debugArgResX = Convert.ToInt16(args[index+1]);
                    }
                }
                index = argExists(argResY, argListing);
                if (index >= 0)
                {
                    if (index + 1 < args.Length)
                    {
                        debugArgResY = Convert.ToInt16(args[index+1]);
                    }
                }
            }
            // Runs after all switches are read, so it sees every parsed value.
            this.FinalizeCommandLineSettings();
            
            Viewport vp = graphics.GraphicsDevice.Viewport;
            graphics.GraphicsDevice.Viewport = vp;

            // ResetGraphics applies the resolution and refreshes Quad.graphicsSize. vp was copied
            // before this call, so later sizes in this method use the viewport from before the
            // reset.
            ResetGraphics();

            // Created after ResetGraphics, so the target matches the back buffer that was just
            // applied.
            InitScreenshotRenderTarget();

            frameTime = new FrameTime();
            menuFrameTime = new FrameTime();
            Window.AllowUserResizing = true;

            // The view is centred on the origin, so half sizes give the screen edges. For a
            // 720-high viewport, the console's y is -360 + 100 = -260.
            float halfHeight = 0.5f * (float)vp.Height;
            float halfWidth = 0.5f * (float)vp.Width;

            LowGame.colorSquare = new BEffect();
            LowGame.colorSquare.InitGraphics(graphics, Content, "textures\\effects\\basic\\colorSquare", worldMatrix, viewMatrix, projectionMatrix);

            // Needs the fonts loaded in LoadContent and the colorSquare effect made just above.
            gameConsole = new GameConsole(new Vector2(ObjScene.borderLeft - halfWidth, -halfHeight + 100), TBox.buttonColor, LowGame.fonts[3], LowGame.colorSquare);
            gameMouse = new GameMouse(LowGame.colorSquare);

            LowGame.specialContentMan = Content;

            mivenorLogo = new BEffect();
            mivenorLogo.InitGraphics(graphics, Content, "textures\\menus\\mivenor_logo_loading", worldMatrix, viewMatrix, projectionMatrix);
            mivenorLogo.SetSizeToTextureSize();
            mivenorLogo.Pos = new Vector2(vp.Width / 2, vp.Height / 2);

            // Used only when drawArgBorder is true in Draw.
            fullScreenBorder = Content.Load<Texture2D>("textures\\menus\\FullScreenBorder");

            LowGame.useBasicEffect = false;

            PrintHelp();
            

            // With a variable time step, Update and Draw run once per presented frame,
            // vsync-limited by ResetGraphics; frameTime measures each real step.
            IsFixedTimeStep = false;

            // Both key arrays start from the same snapshot, so the first frame shows no key change
            // between them.
            pressedKeys = Keyboard.GetState().GetPressedKeys();
            oldPressedKeys = Keyboard.GetState().GetPressedKeys();
            // Set last, after all graphics and menus objects exist.
            RealGameActive = realGamePlug;
        }

        private void InitFileManAndLoadAudio()
        {
            InitFileManFull();

            // The audio banks load only when debugLoadAudio is set, after the file manager is
            // ready.
            if (debugLoadAudio == true)
            {
                FileManAccess.LoadAudio("Kitty.xgs", "Wave Bank.xwb", "Sound Bank.xsb");
            }
        }
        /// <summary>
        /// Alpha follows fadeLerp, clamped to a top of 1, and the texture is centred by taking half
        /// its size off the screen centre. For a 1280x720 viewport and a 400x200 logo, pos is (440,
        /// 260) and fadeLerp 0.5 draws at half opacity.
        /// </summary>
        private void FadeInLogo(FrameTime frameTime, BEffect logo, float fadeLerp)
        {
            logo.alpha = fadeLerp;
            if (logo.alpha > 1)
            {
                logo.alpha = 1;
            }

            Vector2 pos = new Vector2((graphics.GraphicsDevice.Viewport.Width * 0.5f) - (((float)logo.Texture.Width) * 0.5f),
                                (graphics.GraphicsDevice.Viewport.Height * 0.5f) - (((float)logo.Texture.Height) * 0.5f));
            // NonPremultiplied blending makes the colour's alpha fade a texture stored with
            // straight alpha.
            LowGame.spriteBatch.Begin(SpriteSortMode.FrontToBack, BlendState.NonPremultiplied);
            LowGame.spriteBatch.Draw(logo.Texture, pos, new Color(1f, 1f, 1f, logo.alpha));
            LowGame.spriteBatch.End();
        }

        /// <summary>
        /// Order matters: audio is prepared, then the menu level is loaded as a non-action level,
        /// post-loaded, cast to MenuLevel, made the active menu and its title turned on. Setting
        /// FLAG_GAMEDATA_LOADED at the end lets LoadingUpdate load the game data next frame and
        /// move to LOAD_LAST.
        /// </summary>
        private void FrontMenuLoadAndPrep()
        {
            PrepareGameAudio();
            if (debugMakeMenus == true)
            {
                LoadLevel(frontMenuLevelName, LEVEL_INDICES.FRONT_END_MENU_INDEX, false);
                levelLoaded.GamePostLoad();
                frontMenuLevel = (MenuLevel)levelLoaded;
                PostMenuLoad();
                activeMenu = frontMenuLevel;
                frontMenuLevel.MenuTitleAccess.TurnOn();
            }
            ResetActivePlayers();

            FirstLoadFinished();
            LoadState = LOAD_STATE.FLAG_GAMEDATA_LOADED;
        }

        /// <summary>
        /// Used when no front menu is wanted. Game data loads before the level starts; unlike the
        /// menu path, this does not set FLAG_GAMEDATA_LOADED.
        /// </summary>
        private void TestLevelLoadAndPrep()
        {
            if (debugMakeMenus == true)
            {
                PostMenuLoad();
                actionLevelRunning = true;
            }
            PrepareGameAudio();
            LoadGameData();

            StartTestLevel(argStartLevelStr);
            FirstLoadFinished();
        }


        private void FirstLoadFinished()
        {
            FindPlayerControllerIndex();
        }

        /// <summary>
        /// The wanted resolution is applied only if it can be shown. In full screen, the adapter
        /// must list an exact width and height mode; in a window, it must fit the current desktop
        /// mode. Otherwise the earlier preferred size stays.
        /// </summary>
        public override void ResetGraphics()
        {
            int desiredResX = debugResolutionX;
            int desiredResY = debugResolutionY;

            bool desiredChangeRes = (
                (graphics.PreferredBackBufferHeight != desiredResX) ||
                (graphics.PreferredBackBufferWidth != desiredResY) );

            // The ratio is height over width; a wanted 1280x720 gives 720 / 1280 = 0.5625.
            Quad.aspectRatio = (float)desiredResY / (float)desiredResX;

            if (graphics.IsFullScreen == true)
            {
                //See if we have that res
                foreach (DisplayMode disMode in GraphicsAdapter.DefaultAdapter.SupportedDisplayModes)
                {
                    if (disMode.Width == desiredResX && disMode.Height == desiredResY)
                    {
                        graphics.PreferredBackBufferWidth = desiredResX;
                        graphics.PreferredBackBufferHeight = desiredResY;
                    }
                }
            }
            else
            {
                if (desiredResX <= GraphicsAdapter.DefaultAdapter.CurrentDisplayMode.Width &&
                    desiredResY <= GraphicsAdapter.DefaultAdapter.CurrentDisplayMode.Height)
                {
                    graphics.PreferredBackBufferWidth = desiredResX;
                    graphics.PreferredBackBufferHeight = desiredResY;
                }
            }

            graphics.SynchronizeWithVerticalRetrace = true;
            
            // Applies the back buffer and vsync settings together; the blend state and
            // Quad.graphicsSize are set after, from the viewport that results.
            graphics.ApplyChanges();

            graphics.GraphicsDevice.BlendState = BlendState.AlphaBlend;

            Quad.graphicsSize = new Vector2(graphics.GraphicsDevice.Viewport.Width,
                                            graphics.GraphicsDevice.Viewport.Height);
        }

        /// <summary>
        /// The device is toggled first, so ResetGraphics checks IsFullScreen for the new mode; Quad
        /// then rebuilds its state for the new device settings.
        /// </summary>
        public override void ToggleFullScreen()
        {
            graphics.ToggleFullScreen();

            ResetGraphics();

            Quad.ResetGraphics();
            Quad.PostDrawString(graphics);
        }

        private void PrintHelp()
        {
            Console.Write("===============Game controls==============\n");
            Console.Write("=======Other controls=======\n");
            Console.Write("Alt-Tab toggles fullscreen.\n");
            Console.Write("Music volume use , or . keys.\n");
            Console.Write("SFX volume hold right-shift and use , or . keys.\n");
            Console.Write("Start pauses.\n");
            Console.Write("Escape (or back button) exits\n");
            Console.Write("=======Notes=======\n");
        }

        /// <summary>
        /// CurrentLevelStr is set first, because DebugRestartLevel restarts whichever level is
        /// current.
        /// </summary>
        public override void RestartE3Demo()
        {
            base.RestartE3Demo();
            CurrentLevelStr = e3DemoStartLevelStr;
            DebugRestartLevel();
        }

        /// <summary>
        /// A challenge level forces the game speed to normal; otherwise speedMod keeps whatever
        /// value it had. The front menu must exist, since its sound is played first.
        /// </summary>
        public override void StartNewGameReal(string useLevelStrName, bool isChallengeLevel)
        {
            frontMenuLevel.MenuTitleAccess.PlaySound("ArmorXXL");
            challengeMode = isChallengeLevel;
            if (isChallengeLevel == true)
            {
                frameTime.speedMod = 1f;
            }
            realGameLevelStr = useLevelStrName;
            StartTestLevel(realGameLevelStr);
        }
        /// <summary>
        /// A valid save queues its level through SetNextActionLevel. Otherwise any running action
        /// level is destroyed and noSaveLevelStr starts fresh.
        /// </summary>
        public override void StartLoadedGame()
        {
            this.LoadGameData();

            if (loadValid == true)
            {
                SetNextActionLevel(loadedLevelStr, -1, -1, nextSavePoolId);
            }
            else
            {
                TryActionLevelDestroy();
                CurrentLevelStr = noSaveLevelStr;
                StartTestLevel(currentLevelStr);
            }
        }

        /// <summary>
        /// After the level reloads, the restart request is cleared, the hero's carried state is
        /// reset, and each player present gets the preset powerups for the level chosen in the new
        /// game menu.
        /// </summary>
        public override void DebugRestartLevel()
        {
            TryActionLevelDestroy();
            StartTestLevel(currentLevelStr);
            RequestLevelRestart = false;
            heroPersist.Reset(false);

            // Slots that are null in playerList are skipped.
            for (int i = 0; i < playerList.Length; i++)
            {
                if (playerList[i] != null)
                {
                    playerList[i].LevelPresetPowerups(NewGameMenu.levelIndex);
                }
            }
        }

        /// <summary>
        /// The base call runs first; then the level loads as an action level, is cast to
        /// ActionLevel, post-loaded and started, and the title menu is set inactive. The last step
        /// needs frontMenuLevel to exist.
        /// </summary>
        public override void StartTestLevel(string newLevelName)
        {
            base.StartTestLevel(newLevelName);

            CurrentLevelStr = newLevelName;
            LoadLevel(currentLevelStr, currentLevelIndex, true);
            actionLevel = (ActionLevel)actionLevelLoaded;
            actionLevelLoaded.GamePostLoad();
            StartFirstActionLevel();
            frontMenuLevel.MenuTitleAccess.CurrentState = MenuBase.STATES.INACTIVE;
        }

        /// <summary>
        /// Unlike StartLoadedGame, this always queues currentLevelStr, whether or not the save data
        /// was valid.
        /// </summary>
        public void DebugStartLoadedGame()
        {
            if (actionLevel != null)
            {
                actionLevel.Destroy();
            }
            LoadGameData();
            SetNextActionLevel(currentLevelStr, -1, -1, nextSavePoolId);
        }
        /// <summary>
        /// Clears boss, movie and special-camera state and loadValid, so a later StartLoadedGame
        /// reads the save again. It also resets camera zoom and audio and unpauses the clock. With
        /// the real game active, the front menu takes over; otherwise the current level restarts,
        /// since there is no menu to return to.
        /// </summary>
        public override void ReturnToTitleMenu()
        {
            Level.specialCamOnly = false;

            BossCurrent = null;
            MoviePlaying = false;
            NonHeroMoviePlaying = false;
            MenuMoviePlaying = false;
            DrawHUD = true;
            
            loadValid = false;

            camInfo.UnlockGameZoom();
            SetCamAllPriority();

            ResetGameAudio();
            DialogController.StopCurrentDialog();

            if (frameTime.Paused == true)
            {
                frameTime.Unpause();
            }

            if (realGameActive == true)
            {
                if (debugMakeMenus == true)
                {
                    activeMenu = frontMenuLevel;

                    actionLevelRunning = false;
                    frontMenuLevel.MenuTitleAccess.TurnOn();
                }
                ResetActivePlayers();
                ResetLevelStatus();
            }
            else
            {
                StartTestLevel(currentLevelStr);
            }
        }

        /// <summary>
        /// Only sets the request; ExitGameCheck acts on it later, not inside the caller.
        /// </summary>
        public override void ExitGame(int newThreadIndex)
        {
            requestExit = true;
        }

        /// <summary>
        /// The request is cleared before acting, so it runs once. In the real game, exiting means
        /// leaving the level for the title menu; without it, the program ends.
        /// </summary>
        public override void ExitGameCheck()
        {
            if (requestExit == true)
            {
                requestExit = false;
                if (realGameActive == true)
                {
                    TryActionLevelDestroy();
                    ReturnToTitleMenu();
                }
                else
                {
                    FullExit();
                }
            }
        }

        /// <summary>
        /// Object ids restart at 0 for each level. With the content manager, levelContentMan is
        /// unloaded on every load, menu loads included, and menu levels come from menuContentMan.
        /// Otherwise the level file is read into the shared byte buffer and parsed by GameLoad. The
        /// autosave index changes only if the new game menu knows the level name.
        /// </summary>
        public override void LoadLevel(string fname, LEVEL_INDICES newIndex, bool isActionLevel)
        {
            LowObj.objIdNum = 0;

            System.Console.WriteLine("load level " + fname);
            Level.publicMidGame = this;
            Level.publicLevelName = "Level";

            if (useContentManager == true)
            {
                levelContentMan.Unload();
                if (isActionLevel == true)
                {
                    // Only action levels update actionLevelLoaded and call
                    // DisposeLastLevelContent; menu loads leave both alone.
                    actionLevelLoaded = levelContentMan.Load<ActionLevel>(FileMan.GetLevelFolderName() + fname);
                    levelLoaded = actionLevelLoaded;
                    DisposeLastLevelContent();
                }
                else
                {
                    levelLoaded = menuContentMan.Load<Level>(FileMan.GetLevelFolderName() + fname);
                }
            }
            else
            {
                if (isActionLevel == true)
                {
                    actionLevelLoaded = new ActionLevel();
                    levelLoaded = actionLevelLoaded;
                    DisposeLastLevelContent();
                }
                else
                {
                    levelLoaded = new MenuLevel();
                }

                string pathName = fileMan.GetFullLevelFileName(fname);

                FileStream stream = new FileStream(pathName, FileMode.Open, FileAccess.Read, FileShare.Read);
                BinaryReader inStream = new BinaryReader(stream);

                // The whole file goes into the buffer from GetLevelByteArray, and GameLoad then
                // parses that same buffer.
                ByteCounter.ReadByteArray( GetLevelByteArray(), inStream, pathName);

                levelLoaded.GameLoad(GetLevelByteArray());

                inStream.Close();
            }

            levelLoaded.Name = fname;

            // A negative result means the name is not a listed level, so currentAutoSaveIndex
            // keeps its earlier value.
            int levelNum = NewGameMenu.findLevelNumByName(fname);
            if (levelNum >= 0)
            {
                currentAutoSaveIndex = levelNum;
            }
        }

        public override bool AllowJointLines()
        {
            return true;
        }

        public override bool AllowQuadLines()
        {
            return true;
        }

        public override bool AllowCollLines()
        {
            return true;
        }

        
        /// <summary>
        /// Runs only while an action level is running or the clock is paused. Speed keys use exact
        /// float compares, which work because the values only ever come from these literals.
        /// Pressing minus cycles 0.5 to 0.1 to 1 and back to 0.5; any other value, such as 2, goes
        /// to 0.5. Pressing plus switches between 2 and 1.
        /// </summary>
        public void DebugControls(FrameTime frameTime)
        {
            if (actionLevelRunning == true || frameTime.Paused == true)
            {
                if (NewKeyPressed(Keys.OemMinus) == true)
                {
                    float newSlowMod = 0.5f;
                    float newSlowModExtra = 0.1f;
                    if (frameTime.debugSpeedMod == newSlowMod)
                    {
                        frameTime.debugSpeedMod = newSlowModExtra;
                    }
                    else if (frameTime.debugSpeedMod == newSlowModExtra)
                    {
                        frameTime.debugSpeedMod = 1;
                    }
                    else
                    {
                        frameTime.debugSpeedMod = newSlowMod;
                    }
                }
                if (NewKeyPressed(Keys.OemPlus) == true)
                {
                    float newSpeedMod = 2;
                    if (frameTime.debugSpeedMod == newSpeedMod)
                    {
                        frameTime.debugSpeedMod = 1;
                    }
                    else
                    {
                        frameTime.debugSpeedMod = newSpeedMod;
                    }
                }

                // Start toggles the debug pause only when there is no menu system to take that
                // button.
                if (debugMakeMenus == false ||
                    frontMenuLevel == null || frontMenuLevel.MenuTitleAccess == null)
                {
                    if (LowGame.ButtonPressed(pads[0].ButtonStart, oldPads[0].ButtonStart) == true)
                    {
                        if (frameTime.Paused == true)
                        {
                            InGameActionUnpauseDebug();
                        }
                        else
                        {
                            InGameActionPauseDebug();
                        }
                    }
                }

                // Step mode checks if A is held, not if it was just pressed, so holding A advances
                // one step every frame.
                if (frameTime.StepMode == true && pads[0].ButtonA == ButtonState.Pressed)
                {
                    frameTime.ProgressStepCount(1);
                }

                if (inputUsed == false && NewKeyPressed(Keys.OemPlus) == true)
                {
                    drawGrid = !drawGrid;
                }
                if (NewKeyPressed(Keys.T) == true)
                {
                    debugDrawLayerExtents = !debugDrawLayerExtents;
                }
                if (NewKeyPressed(Keys.Y) == true)
                {
                    debugDrawVertExtents = !debugDrawVertExtents;
                }
                if (NewKeyPressed(Keys.E) == true)
                {
                    debugDrawCollExtents = !debugDrawCollExtents;
                }
                // Pad 1's B press toggles both collision drawing and debug lines in the same
                // frame.
                if (NewKeyPressed(Keys.C) == true || LowGame.ButtonPressed(pads[1].ButtonB, oldPads[1].ButtonB) == true)
                {
                    debugDrawColl = !debugDrawColl;
                }
                if (NewKeyPressed(Keys.J) == true)
                {
                    debugDrawSkel = !debugDrawSkel;
                }
                if (NewKeyPressed(Keys.O) == true || LowGame.ButtonPressed(pads[1].ButtonB, oldPads[1].ButtonB) == true)
                {
                    drawDebugLines = !drawDebugLines;
                }
                if (NewKeyPressed(Keys.P) == true)
                {
                    DrawHUDDebug = !DrawHUDDebug;
                }
                Controls currPad = pads[0];
                if (NewKeyPressed(Keys.L) == true)
                {
                    HeroObj.Invincible = !HeroObj.Invincible;
                }
                if (NewKeyPressed(Keys.M) == true)
                {
                    FPSlow_simulate = !FPSlow_simulate;
                }
                if (NewKeyPressed(Keys.Z) == true)
                {
                    debugZoomedIn = !debugZoomedIn;
                    if (debugZoomedIn == true)
                    {
                        debugZoomedOut = false;
                    }
                }
                if (NewKeyPressed(Keys.X) == true)
                {
                    debugZoomedOut = !debugZoomedOut;
                    if (debugZoomedOut == true)
                    {
                        debugZoomedIn = false;
                    }
                }
                // Zoom moves every frame while a flag is on, and is clamped to the debug limits.
                // The maximum is set to 0.8 each frame before it is checked.
                if (debugZoomedIn == true)
                {
                    float mod = (camDebugZoomMult * 3f * frameTime.GetStep());
                    camInfo.Zoom += mod;
                    CamInfo.gameZoomMaxDebug = 0.8f;
                    if (camInfo.Zoom > CamInfo.gameZoomMaxDebug)
                    {
                        camInfo.Zoom = CamInfo.gameZoomMaxDebug;
                    }
                }
                else if (debugZoomedOut == true)
                {
                    float mod = (camDebugZoomMult * 1f * frameTime.GetStep());
                    camInfo.Zoom -= mod;
                    if (camInfo.Zoom < CamInfo.gameZoomMinDebug)
                    {
                        camInfo.Zoom = CamInfo.gameZoomMinDebug;
                    }
                }
                if (currPad.DPad.Dir.Y > 0.7f &&
                    LowGame.ButtonPressed(pads[0].ButtonBack, oldPads[0].ButtonBack) == true)
                {
                }
                else if (NewKeyPressed(Keys.I) == true || (currPad.DPad.Dir.Y < -0.7f && LowGame.ButtonPressed(pads[0].ButtonBack, oldPads[0].ButtonBack) == true))
                {
                }
                else if (LowGame.ButtonPressed(currPad.ButtonBack, oldPads[0].ButtonBack) == true)
                {
                    if (realGameActive == false)
                    {
                        ExitGame(0);
                    }
                }

                // Without menus, both shoulders held plus a Back press also exit.
                if (debugMakeMenus == false)
                {
                    if (currPad.ButtonLeftShoulder == ButtonState.Pressed &&
                        currPad.ButtonRightShoulder == ButtonState.Pressed &&
                        LowGame.ButtonPressed(currPad.ButtonBack, oldPads[0].ButtonBack) == true)
                    {
                        ExitGame(0);
                    }
                }
            }
        }

        /// <summary>
        /// Both timers grow by the game clock's step. LOAD_FIRST waits for the buffer time plus the
        /// fade time before the logo state; FADE_IN_MIVENOR then waits for the buffer time before
        /// choosing menu or level loading. Each state change runs its entry work through the
        /// LoadState setter.
        /// </summary>
        private void LoadingUpdate()
        {
            currentLoadStateTime += frameTime.GetStep();
            volumeLoadTimer += frameTime.GetStep();


            switch (loadState)
            {
                case LOAD_STATE.LOAD_FIRST:
                    if (currentLoadStateTime > loadStateBufferTime + loadFadeInTime)
                    {
                        LoadState = LOAD_STATE.FADE_IN_MIVENOR;
                    }
                    break;
                case LOAD_STATE.FADE_IN_MIVENOR:
                    if (currentLoadStateTime > loadStateBufferTime)
                    {
                        if (realGameActive == true)
                        {
                            LoadState = LOAD_STATE.MENU_LOAD_AND_PREP;
                        }
                        else
                        {
                            LoadState = LOAD_STATE.LEVEL_LOAD_AND_PREP;
                        }
                    }
                    break;
                case LOAD_STATE.FLAG_GAMEDATA_LOADED:
                    LoadGameData();
                    LoadState = LOAD_STATE.LOAD_LAST;
                    break;
                // Each time volumeLoadTimer passes volumeLoadTimeChange, music volume drops by 0.1
                // and is clamped at 0. For example, 0.35 falls to 0.25, 0.15, 0.05, then 0; the
                // fade stops once the cue has stopped or the volume reaches 0.
                case LOAD_STATE.FADE_OUT_MUSIC:
                    if (midLevelVolumeChange == true)
                    {
                        if (volumeLoadTimer > volumeLoadTimeChange)
                        {
                            volumeLoadTimer = 0;
                            if (musicCue.IsStopped == false && musicVolumeMidLevel > 0)
                            {
                                musicVolumeMidLevel -= 0.1f;
                                if (musicVolumeMidLevel < 0)
                                {
                                    musicVolumeMidLevel = 0;
                                }
                                musicCategory.SetVolume(musicVolumeMidLevel);
                            }
                        }
                    }
                    break;

            }
        }

        /// <summary>
        /// The last states are copied before the new reads, and oldPads before pads are set, so
        /// press checks compare this frame with the last. Keyboard mode fills pad 0 from the
        /// keyboard. With a front menu, all pads are polled until a player controller is found;
        /// after that only that one is polled, and a disconnect starts the search again.
        /// </summary>
        private void InputUpdate()
        {
            lastKeyboardState = currentKeyboardState;
            for (int i = 0; i < lastGamePadStates.Length; i++)
            {
                lastGamePadStates[i] = currentGamePadStates[i];
            }
            for (int i = 0; i < lastGamePadStatesRaw.Length; i++)
            {
                lastGamePadStatesRaw[i] = currentGamePadStatesRaw[i];
            }

            currentKeyboardState = Keyboard.GetState();
            for (int r = 0; r < currentGamePadStatesRaw.Length; r++)
            {
                // Raw states are read for every index each frame, whatever input mode is set.
                currentGamePadStatesRaw[r] = GamePad.GetState((PlayerIndex)r, GamePadDeadZone.Circular);
            }
            for (int r = 0; r < pads.Length; r++)
            {
                oldPads[r].Set(pads[r]);
            }

            if (useKeyboardControls == true)
            {
                int denombutton = 1;
                pads[0].Set(keyboardControls, denombutton, graphics);
            }
            else if (frontMenuLevel != null)
            {
                if (playerControllerIndex == -1)
                {
                    //Find one
                    GamePadState padState;
                    for (int r = 0; r < pads.Length; r++)
                    {
                        padState = GamePad.GetState((PlayerIndex)r, GamePadDeadZone.Circular);
                        pads[r].Set(padState);
                        pads[r].Update(frameTime);
                    }
                    FindPlayerControllerIndex();
                }
                else
                {
                    GamePadState padState = GamePad.GetState((PlayerIndex)playerControllerIndex, GamePadDeadZone.Circular);
                    if (padState.IsConnected == true)
                    {
                        pads[playerControllerIndex].Set(padState);
                        pads[playerControllerIndex].Update(frameTime);
                    }
                    else
                    {
                        playerControllerIndex = -1;
                        FindPlayerControllerIndex();
                    }
                }
            }
            else
            {
                // Without a front menu, the chosen controller feeds pads[0] and controller index 1
                // always feeds pads[1].
                if (playerControllerIndex == -1)
                {
                    //Find one
                    GamePadState padState;
                    for (int r = 0; r < pads.Length; r++)
                    {
                        padState = GamePad.GetState((PlayerIndex)r, GamePadDeadZone.Circular);
                        pads[r].Set(padState);
                        pads[r].Update(frameTime);
                    }
                }
                else
                {
                    GamePadState padState;
                    //Set up player 1
                    padState = GamePad.GetState((PlayerIndex)playerControllerIndex, GamePadDeadZone.Circular);
                    pads[0].Set(padState);
                    pads[0].Update(frameTime);
                    //Set up player 2
                    padState = GamePad.GetState((PlayerIndex)1, GamePadDeadZone.Circular);
                    pads[1].Set(padState);
                    pads[1].Update(frameTime);
                }
            }
            // Every slot of currentGamePadStates gets the chosen controller's state; if no
            // controller is chosen, the slots keep their last values.
            if (useKeyboardControls == false)
            {
                for (int r = 0; r < currentGamePadStates.Length; r++)
                {
                    if (playerControllerIndex > -1)
                    {
                        currentGamePadStates[r] = GamePad.GetState((PlayerIndex)playerControllerIndex, GamePadDeadZone.Circular);
                    }
                }
            }
        }
        /// <summary>
        /// Order matters: the clock advances first, so loading and input use this frame's step;
        /// then come the base update, debug keys, game update and post-update, all inside the
        /// update profiler.
        /// </summary>
        protected override void Update(GameTime gameTime)
        {
            using (ProfileMarker marker = new ProfileMarker(updateProfiler))
            {
                frameTime.Update(gameTime);

                LoadingUpdate();
                InputUpdate();

                if (debugDoUpdate == true)
                {
                    camInfo.PrepView();

                    base.Update(gameTime);

                    menuFrameTime.Update(gameTime);
                    gameMouse.Update(graphics);

                    pressedKeys = Keyboard.GetState().GetPressedKeys();
                    inputUsed = false;


                    if (inputUsed == false)
                    {
                        // Alt+Enter toggles full screen once per press: allowFullscreenChange is
                        // cleared after a toggle and set again only after the keys are released.
                        bool fullScreenModePlug = (Keyboard.GetState().IsKeyDown(Keys.LeftAlt) || Keyboard.GetState().IsKeyDown(Keys.RightAlt)) && Keyboard.GetState().IsKeyDown(Keys.Enter);
                        if (fullScreenModePlug == true)
                        {
                            if (allowFullscreenChange == true)
                            {
                                isFullscreen = !isFullscreen;
                                ToggleFullScreen();
                                allowFullscreenChange = false;
                            }
                        }
                        else
                        {
                            allowFullscreenChange = true;
                        }
                    }
                    // Debug keys are skipped while the cheat menu is open or debug controls are
                    // off.
                    if (CheatMenu.isOn == false && CheatMenu.debugControlsActive == true)
                    {
                        DebugControls(frameTime);
                    }
                    base.DebugUpdate(frameTime);
                    // Once programExiting is set, game update and post-update stop running, but
                    // the shader control below still updates.
                    if (LowGame.programExiting == false)
                    {
                        base.GameUpdate(frameTime);


                        PostUpdate(frameTime);
                    }
                }
                else
                {
                    base.Update(gameTime);
                }
                GBShaderControl.Update(frameTime);

                // Exits after one full frame when only loading is being tested.
                if (debugLoadOnly == true)
                {
                    FullExit();
                    return;
                }
            }
        }

        /// <summary>
        /// The action level post-updates unless a menu blocks it. The menu post-updates on
        /// menuFrameTime only when no action level is running or the game is paused, which keeps
        /// the pause menu running. oldPressedKeys is copied here, so key changes are measured
        /// across exactly one frame.
        /// </summary>
        private void PostUpdate(FrameTime frameTime)
        {
            gameMouse.PostUpdate(graphics);
            if (actionLevel != null && (activeMenu == null || activeMenu.ActionLevelCanUpdate() == true))
            {
                actionLevel.GamePostUpdate(frameTime, false);
                actionLevel.GameUpdateReset();
            }
            if (activeMenu != null)
            {
                if (actionLevelRunning == false || frameTime.Paused == true)
                {
                    activeMenu.GamePostUpdate(menuFrameTime, true);
                    activeMenu.GameUpdateReset();
                }
            }

            oldPressedKeys = pressedKeys;

            // The camera's post-update is skipped while paused, and uses the menu clock when it
            // runs.
            if (frameTime.Paused == false)
            {
                camInfo.PostUpdate(menuFrameTime);
            }
        }

        /// <summary>
        /// Draws the two axes through the origin, each stretched a full screen size both ways, so
        /// they cross the screen even when the view is moved.
        /// </summary>
        private void DrawGrid(DebugDraw ddraw)
        {
            float height = graphics.GraphicsDevice.Viewport.Height;
            float width = graphics.GraphicsDevice.Viewport.Width;

            //Horz line
            ddraw.DrawLine(new Vector2 ( - width, 0), new Vector2( width,  0), gridColor);
            //Vert line
            ddraw.DrawLine(new Vector2(0, - height), new Vector2(0, height), gridColor);
        }

        /// <summary>
        /// A fixed 640x480 outline, placed at the negated camera position.
        /// </summary>
        private void DrawScreenBox(DebugDraw ddraw)
        {
            float screenHeight = 480f;
            float screenWidth = 640f;

            ddraw.DrawRect(-camInfo.Pos, screenWidth, screenHeight, 0, screenBoxColor);
        }

        /// <summary>
        /// The label is drawn at x = 50 and the values from x = 150, 15 pixels apart, in red
        /// (Vector3.UnitX). For [true, false, true], "1" goes at 150, "0" at 165 and "1" at 180.
        /// fpos is a copy, so the caller's vector does not change.
        /// </summary>
        private void DebugDrawBools(Vector2 fpos, bool[] barray, string preStr)
        {
            Quad.PreDrawString(graphics);

            Color drawColor = new Color(Vector3.UnitX);

            fpos.X = 50;
            LowGame.fonts[3].DrawString(preStr, fpos, drawColor);
            fpos.X = 150;

            for (int i = 0; i < barray.Length; i++)
            {
                int bit = (barray[i] == true) ? 1 : 0;
                LowGame.fonts[3].DrawString( bit.ToString(), fpos, drawColor);
                fpos.X += 15;
            }

            Quad.PostDrawString(graphics);
        }

        /// <summary>
        /// Laid out like DebugDrawBools, but each int is printed with its ToString.
        /// </summary>
        private void DebugDrawInts(Vector2 fpos, int[] barray, string preStr)
        {
            Quad.PreDrawString(graphics);

            Color drawColor = new Color(Vector3.UnitX);

            fpos.X = 50;
            LowGame.fonts[3].DrawString(preStr, fpos, drawColor);
            fpos.X = 150;

            for (int i = 0; i < barray.Length; i++)
            {
                LowGame.fonts[3].DrawString( barray[i].ToString(), fpos, drawColor);
                fpos.X += 15;
            }

            Quad.PostDrawString(graphics);
        }
        private void DebugDraw()
        {
        }

        /// <summary>
        /// In LOAD_FIRST the logo fades by elapsed time over the fade time; with a fade time of 2
        /// and 1 elapsed, alpha is 0.5. The same change to the logo state is made here as in
        /// LoadingUpdate. In the listed loading states, the screen is cleared and the logo drawn at
        /// full alpha, over anything drawn earlier this frame.
        /// </summary>
        private void LoadingDraw()
        {
            switch (loadState)
            {
                case LOAD_STATE.LOAD_FIRST:
                    graphics.GraphicsDevice.Clear(Color.Black);
                    FadeInLogo(frameTime, mivenorLogo, currentLoadStateTime / loadFadeInTime);
                    if (currentLoadStateTime > loadStateBufferTime + loadFadeInTime)
                    {
                        LoadState = LOAD_STATE.FADE_IN_MIVENOR;
                    }
                    break;
            }
            bool loadingActive = (
                loadState == LOAD_STATE.LOAD_COMPLETE ||
                loadState == LOAD_STATE.FADE_IN_MIVENOR || 
                loadState == LOAD_STATE.FADE_OUT_MUSIC || 
                loadState == LOAD_STATE.FLAG_GAMEDATA_LOADED || 
                loadState == LOAD_STATE.MENU_LOAD_AND_PREP );
            if (loadingActive == true)
            {
                graphics.GraphicsDevice.Clear(Color.Black);
                FadeInLogo(frameTime, mivenorLogo, 1);
            }
        }



        /// <summary>
        /// The render target is unbound so it can be read. File names count up from ScreenShot0.jpg
        /// until one is free in the working folder, and the image is saved as a full-size JPEG. The
        /// target is disposed afterwards, and Draw rebuilds it the next time a screenshot is asked
        /// for.
        /// </summary>
        public void RecordScreenshot(GraphicsDevice device)
        {
            device.SetRenderTarget(null);

            Texture2D textureFromDrawSurface = screenshotRenderTarget;

            int fileNum = 0;
            string pathName = "ScreenShot" + fileNum + ".jpg";
            while (File.Exists( pathName ) == true)
            {
                fileNum++;
                pathName = "ScreenShot" + fileNum + ".jpg";
            }
            Stream stream = new FileStream(
                pathName,
                FileMode.Create);
            textureFromDrawSurface.SaveAsJpeg(
                stream,
                textureFromDrawSurface.Width,
                textureFromDrawSurface.Height);
            stream.Close();
            textureFromDrawSurface.Dispose();
            textureFromDrawSurface.Dispose();
        }

        

        /// <summary>
        /// On a screenshot frame, rendering goes into the screenshot target; otherwise the blur
        /// shader starts drawing the back layer, except during a quick load. All drawing after the
        /// clear shares one sprite batch.
        /// </summary>
        protected override void Draw(GameTime gameTimeIn)
        {
            using (ProfileMarker marker = new ProfileMarker(drawProfiler))
            {
                if (recordScreenshot == true)
                {
                    InitScreenshotRenderTarget();

                    graphics.GraphicsDevice.SetRenderTarget(screenshotRenderTarget);
                }
                else
                {
                    if (BlurShaderObj.thisObj != null)
                    {
                        if (quickLoadActive == false)
                        {
                            BlurShaderObj.thisObj.BeginDrawBack();
                        }
                    }
                }
                // Each frame starts from a cleared back buffer, so nothing of a closed menu or
                // message stays on screen.
                graphics.GraphicsDevice.Clear(Color.Black);
                HudObj.UpdateViewAdd( graphics );
                LowGame.SpriteBatchBegin();
                // The action level draws only when no menu is active or the menu allows it.
                if (actionLevel != null && (activeMenu == null || activeMenu.ActionLevelCanDraw() == true))
                {
                    if (debugDoDraw == true)
                    {
                        actionLevel.GameDraw(graphics, debugDraw, camInfo);
                        // The capture happens right after the action level draws, so the saved
                        // image holds no blur overlay, HUD or menu.
                        if (recordScreenshot == true)
                        {
                            graphics.GraphicsDevice.SetRenderTarget(null);
                            recordScreenshot = false;
                            RecordScreenshot(graphics.GraphicsDevice);
                        }

                        if (FPSlow_simulate == true)
                        {
                            for (int i = 0; i < 40; i++ )
                            {
                                actionLevel.GameDraw(graphics, debugDraw, camInfo);
                            }
                        }

                        if (debugDrawShaders == true && recordScreenshot == false)
                        {
                            if (BlurShaderObj.thisObj != null)
                            {
                                if (quickLoadActive == false)
                                {
                                    BlurShaderObj.thisObj.DrawTop(graphics, debugDraw, camInfo);
                                }
                            }
                        }

                        if (HudObj.staticHud != null)
                        {
                            HudObj.staticHud.DrawDirect( graphics, debugDraw, camInfo);
                        }
                    }

                    // Effect state and alpha blending are reset after the level, so the menu draws
                    // with the state it expects.
                    BEffect.ResetGraphics(graphics);
                    graphics.GraphicsDevice.BlendState = BlendState.AlphaBlend;
                }

                if (activeMenu != null)
                {
                    activeMenu.GameDraw(graphics, debugDraw, camInfo);
                }

                // The border is moved up by defaultResolutionHeightHalfMax minus half the viewport
                // height; for a 720-high viewport, that is the value minus 360.
                if (drawArgBorder == true)
                {
                    int half = graphics.GraphicsDevice.Viewport.Height / 2;
                    LowGame.spriteBatch.Draw( fullScreenBorder, new Vector2(0, -( defaultResolutionHeightHalfMax - half)), Color.White);
                }

                // The sprite batch ends before the debug lines, so the lines draw on top of all
                // sprites.
                LowGame.spriteBatch.End();





                DebugDraw();
                if (drawDebugLines == true)
                {
                    Quad.PreDrawString(graphics);
                    debugDraw.DrawLineList(graphics, viewMatrix, projectionMatrix, camInfo.Pos, camInfo.Zoom);
                    Quad.PostDrawString(graphics);
                }
                // Called every frame, whether or not lines were drawn.
                debugDraw.ResetDraw();

                // The loading overlay comes last, so its clear and logo cover everything else
                // drawn this frame.
                LoadingDraw();
                base.Draw(gameTimeIn);
            }
            // The frame's GameTime is stored only after all drawing is done.
            this.gameTime = gameTimeIn;
        }
    }
}
