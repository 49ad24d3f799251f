using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using GameClasses;
using GameClasses.Low;
using DALSATIX.SteamFacade;

/// <summary>
/// The game's state between frames: players, levels and menus, options, loading states, audio,
/// saves and unlocks. SSMain derives from it and drives it.
/// Save files live in the program's folder, all in the engine's text-line format:
/// Options.sav (version, OptionsSave, unlocked secrets), Persist.sav (version, level, save pool,
/// HeroPersist long-term data, dialog repeater), Challenges.sav (per challenge: unlocked,
/// completed, score), QuickSave{n}.sav and AutoSave{n}.sav (QuickSave header: version, unix time,
/// level; then HeroPersist mid-level data and the level's objects in list order).
/// </summary>
public class MidGame : LowGame
{
    public enum LOAD_STATE { LOAD_FIRST, FADE_IN_MIVENOR, MENU_LOAD_AND_PREP, LEVEL_LOAD_AND_PREP, FLAG_GAMEDATA_LOADED, LOAD_LAST, LOADING_GAME_DATA, LOADING_LEVEL, LEVEL_POST_LOADING, FADE_OUT_MUSIC, LOAD_COMPLETE }
    public enum LEVEL_INDICES { FRONT_END_MENU_INDEX }
    // A movie sets the flags to 1 and frames its focus with SPECIAL_FOCUS; after it (and after a
    // focus-only camera volume) NO_LOW_PRIORITY frames the hero again, which asks with NORMAL_ALL.
    [Flags] public enum CAM_FLAGS { SPECIAL_FOCUS = 1, HERO_ONLY = 2, NORMAL_ALL = 4, NO_LOW_PRIORITY = SPECIAL_FOCUS | HERO_ONLY | NORMAL_ALL }
    public enum BLOOD_TYPE { RED, GREEN, WHITE, DONUTS, OFF, NONE = OFF, SPARKS, NO_BLOOD }
    public enum HUD_TYPE { BARS, NUMBERS, NONE }
    public enum RETICULE_TYPE { STANDARD, OFF }
    public enum LANGUAGE { ENGLISH }

    /// <summary>
    /// The save folder (the program's folder) as the storage device the menus show.
    /// </summary>
    public class StorageDevice
    {
        public long FreeSpace
        {
            get { return new DriveInfo(Path.GetFullPath(".")).AvailableFreeSpace; }
        }
    }

    // ---------- static state
    public static Random Rand = new Random();
    public static HeroPersist heroPersist;
    public static bool MoviePlaying { get; set; }
    public static bool NonHeroMoviePlaying { get; set; }
    public static bool MenuMoviePlaying { get; set; }
    public static bool videoCaptureModeOn;
    public static bool challengeMode;
    public static Enemy bossCurrent;
    public static bool bossFight;
    public static bool DrawHUD = true;
    public static bool DrawHUDDebug = true;
    public static BLOOD_TYPE bloodType = BLOOD_TYPE.RED;
    public static HUD_TYPE hudType = HUD_TYPE.BARS;
    public static RETICULE_TYPE reticuleType = RETICULE_TYPE.STANDARD;
    public static LANGUAGE languageSet = LANGUAGE.ENGLISH;
    public static string[] languageCultureNames = { "en" };
    public static string[] languageAssetSuffixes = { "" };
    public static bool allowGoreChunks = true;
    public static bool allowLevelCheckpoints = true;
    public static bool gunStackTutorialNextTime = true;
    public static bool showSecretHintTreasureBox;
    public static bool oneHitKillMode;
    public static bool oneHitKillsPossible;
    public static bool startFullScreen;
    public static int startResolutionWidth = 1280;
    public static int startResolutionHeight = 720;
    public static int debugArgResX, debugArgResY;
    public static bool argForceStartWindowed;
    public static bool vsynchEnabled = true;
    public static int defaultResolutionHeight = 720;
    public static int defaultResolutionHeightHalf = defaultResolutionHeight / 2;
    public static int defaultResolutionHeightHalfMax = 1080 / 2;
    public const int CONTROLLER_MAX = 4;
    public const int PLAYER_MAX = 4;
    public const int ALL_DIFFICULTIES = 7;
    public const int CAM_ALL_PRIORITY = (int)(CAM_FLAGS.HERO_ONLY | CAM_FLAGS.NORMAL_ALL | CAM_FLAGS.SPECIAL_FOCUS);
    public static int cameraFlags = CAM_ALL_PRIORITY;
    public static float camShakeDistMax = 2000f;
    public static bool[] levelsUnlocked = new bool[NewGameMenu.levelStrNames.Length];
    public static int levelUnlockCount, challengesUnlockedCount, challengesCompleteCount, GunsCollected, connectorsCollected;
    public static int totalGuns, totalSecrets, totalChallenges, totalConnectors, totalDeaths;
    public static bool[] goldGunsUnlockPending = new bool[8];
    public static int achievementCount = (int)ACH_INDEX.MAX;
    public static bool[] achievmentsPending = new bool[achievementCount];
    public static bool pcDemo, showUpsell, LevelTransferDead, quickLoadActive;
    public static float treasureAroundDist;
    public static string gameSaveVersion = "1.0";
    public static string gameSaveVersionBetaRelease = "0.981";
    public static string checkSaveVersion = gameSaveVersion;
    public static string displayVersion = gameSaveVersion;
    public static int maxSaveIndex = 10;
    public static FxSparkLists fxSparkLists;
    public static FxDecalLists fxDecalLists;
    public static FxListSpecial fxSpecialLists;
    public static bool debugMusicOn = true;
    public static bool debugUseThreading;
    public static bool debugDoColl = true;
    public static bool debugUpdateAnims = true;
    public static bool useContentManager;
    public static int debugCollAllCount, debugCollCallCount, objLoadCount, objLoadMax;
    public static Profiler animProfiler = new Profiler("Anim");

    public static string optionsFileName = "Options.sav";
    public static string persistFileName = "Persist.sav";
    public static string challengeFileName = "Challenges.sav";
    public static string quickSaveFileName = "QuickSave";
    public static string autoSaveFileName = "AutoSave";
    public static string saveFileExtension = ".sav";
    public static string titleMusicCueName = "TitleMusic";
    public static string musicCategoryName = "Music";
    public static string sfxCategoryName = "Default";

    public static bool ChallengeMode
    {
        get { return challengeMode; }
    }

    public static Enemy BossCurrent
    {
        get { return bossCurrent; }
        set
        {
            bossCurrent = value;
            bossFight = (value != null);
        }
    }

    public static bool getOneHitKillMode()
    {
        return oneHitKillMode;
    }

    public static void setOneHitKillMode(bool value)
    {
        oneHitKillMode = value;
    }

    public static void SetCamNoLowPriority()
    {
        cameraFlags = (int)CAM_FLAGS.NO_LOW_PRIORITY;
    }

    public static void SetCamAllPriority()
    {
        cameraFlags = CAM_ALL_PRIORITY;
    }

    public static DateTime ConvertFromUnixTimestamp(double timestamp)
    {
        return DateTime.UnixEpoch.AddSeconds(timestamp);
    }

    /// <summary>
    /// Points the string tables at the culture of the chosen language.
    /// </summary>
    public static void LoadContentCulture()
    {
        CultureInfo culture = CultureInfo.GetCultureInfo(languageCultureNames[(int)languageSet]);
        StringsMore.Culture = culture;
        ExtraStrings.Culture = culture;
        FinalStrings.Culture = culture;
        CutsceneString.Culture = culture;
    }

    public static bool IsKeyDown(Keys key, KeyboardState state)
    {
        return state.IsKeyDown(key);
    }

    /// <summary>
    /// Movement of one player: the move stick chosen in the player's ControlConfig, the D-pad and
    /// the movement keys, +Y up, each axis within -1..1.
    /// </summary>
    public static Vector2 GetPadMoveInput(MidGame game, int padIndex, bool controlsAllowed = true)
    {
        if (controlsAllowed == false)
        {
            return Vector2.Zero;
        }

        ControlConfig config = HeroObj.controlConfig[padIndex];
        GamePadState state = game.currentGamePadStates[padIndex];
        Vector2 move = (config.moveStickIndex == 0) ? state.ThumbSticks.Left : state.ThumbSticks.Right;
        move += PadDPadDir(state);
        move += KeysDir(game.currentKeyboardState, config.keyMoveLeft, config.keyMoveRight, Keys.None, config.keyMoveDown);
        return Vector2.Clamp(move, -Vector2.One, Vector2.One);
    }

    /// <summary>
    /// Menu navigation of one pad: its left stick and D-pad, and with allowKeys the arrow keys and
    /// player one's movement keys (jump key for up).
    /// </summary>
    public static Vector2 GetPadMoveInputMenus(Controls pad, MidGame game, int padIndex, bool allowKeys)
    {
        GamePadState state = game.currentGamePadStatesRaw[padIndex];
        Vector2 move = state.ThumbSticks.Left + pad.DPad.Dir;
        if (allowKeys == true)
        {
            ControlConfig config = HeroObj.controlConfig[0];
            KeyboardState keys = game.currentKeyboardState;
            move += KeysDir(keys, Keys.Left, Keys.Right, Keys.Up, Keys.Down);
            move += KeysDir(keys, config.keyMoveLeft, config.keyMoveRight, config.keyJump, config.keyMoveDown);
        }
        return Vector2.Clamp(move, -Vector2.One, Vector2.One);
    }

    private static Vector2 PadDPadDir(GamePadState state)
    {
        return new Vector2((state.DPad.Right == ButtonState.Pressed ? 1 : 0) - (state.DPad.Left == ButtonState.Pressed ? 1 : 0),
                           (state.DPad.Up == ButtonState.Pressed ? 1 : 0) - (state.DPad.Down == ButtonState.Pressed ? 1 : 0));
    }

    private static Vector2 KeysDir(KeyboardState keys, Keys left, Keys right, Keys up, Keys down)
    {
        return new Vector2((keys.IsKeyDown(right) ? 1 : 0) - (keys.IsKeyDown(left) ? 1 : 0),
                           (keys.IsKeyDown(up) ? 1 : 0) - (keys.IsKeyDown(down) ? 1 : 0));
    }

    // ---------- instance: time, loading state
    public FrameTime menuFrameTime;
    public GameTime gameTime;
    protected LOAD_STATE loadState = LOAD_STATE.LOAD_FIRST;
    protected float currentLoadStateTime;
    protected float loadFadeInTime = 1000f;
    protected float loadStateBufferTime = 250f;
    protected float volumeLoadTimer;
    protected float volumeLoadTimeChange = 50f;
    protected float musicVolumeMidLevel;
    protected bool midLevelVolumeChange;
    protected AudioCategory musicCategory;
    protected AudioCategory sfxCategory;
    protected Cue musicCue;
    public MusicPlayer musicPlayer = new MusicPlayer();
    public CrashInfo crashInfo = new CrashInfo();

    private FrameTime gameFrameTime = new FrameTime();

    public virtual FrameTime FrameTimeAccess
    {
        get { return gameFrameTime; }
    }

    public FrameTime MenuFrameTimeAccess
    {
        get { return menuFrameTime; }
    }

    public GameTime GameTimeAccess
    {
        get { return gameTime; }
    }

    public virtual LOAD_STATE LoadState
    {
        get { return loadState; }
        set
        {
            loadState = value;
            currentLoadStateTime = 0;
        }
    }

    // ---------- instance: input
    public Controls[] pads = NewControls();
    public Controls[] oldPads = NewControls();
    public GamePadState[] currentGamePadStates = new GamePadState[PLAYER_MAX];
    public GamePadState[] lastGamePadStates = new GamePadState[PLAYER_MAX];
    public GamePadState[] currentGamePadStatesRaw = new GamePadState[CONTROLLER_MAX];
    public GamePadState[] lastGamePadStatesRaw = new GamePadState[CONTROLLER_MAX];
    public KeyboardState currentKeyboardState, lastKeyboardState;
    public Keys[] pressedKeys, oldPressedKeys;
    public bool useKeyboardControls;
    protected KeyboardState keyboardControls;
    protected int playerControllerIndex = -1;
    public bool allowControllerVibration = true;

    private float vibrateTime;

    private static Controls[] NewControls()
    {
        Controls[] newPads = new Controls[CONTROLLER_MAX];
        for (int i = 0; i < newPads.Length; i++)
        {
            newPads[i] = new Controls();
        }
        return newPads;
    }

    public int PlayerControllerIndex
    {
        get { return playerControllerIndex; }
        set { playerControllerIndex = value; }
    }

    public bool NewKeyPressed(Keys key)
    {
        return currentKeyboardState.IsKeyDown(key) && lastKeyboardState.IsKeyUp(key);
    }

    public bool IsKeyDown(Keys key)
    {
        return currentKeyboardState.IsKeyDown(key);
    }

    /// <summary>
    /// Escape, or Start on any pad, pressed this frame.
    /// </summary>
    public bool CheckPause()
    {
        if (NewKeyPressed(Keys.Escape) == true)
        {
            return true;
        }
        for (int r = 0; r < CONTROLLER_MAX; r++)
        {
            if (Controls.PadButtonPressed(currentGamePadStatesRaw[r], lastGamePadStatesRaw[r], Buttons.Start) == true)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// The player's pad is the first one showing Start or A; until one does it stays -1.
    /// </summary>
    public void FindPlayerControllerIndex()
    {
        for (int r = 0; r < pads.Length; r++)
        {
            if (pads[r].ButtonStart == ButtonState.Pressed || pads[r].ButtonA == ButtonState.Pressed)
            {
                playerControllerIndex = r;
                return;
            }
        }
    }

    /// <summary>
    /// Shakes the camera (speed in radians per 16 ms, distance in world units, time in ms) and runs
    /// the player's pad motors (0..10 each) for vibrateTime ms.
    /// </summary>
    public void CamShakeAndControllerVibration(Random rand, float newSpeed, float newDist, float newShakeTime, float leftMotor, float rightMotor, float vibrateTime)
    {
        camInfo.Shake(rand, newSpeed, newDist, newShakeTime);
        if (allowControllerVibration == true && vibrateTime > 0)
        {
            this.vibrateTime = vibrateTime;
            GamePad.SetVibration(Math.Max(playerControllerIndex, 0), MathHelper.Clamp(leftMotor * 0.1f, 0, 1), MathHelper.Clamp(rightMotor * 0.1f, 0, 1));
        }
    }

    public void StopAllVibration()
    {
        vibrateTime = 0;
        for (int r = 0; r < CONTROLLER_MAX; r++)
        {
            GamePad.SetVibration(r, 0, 0);
        }
    }

    // ---------- instance: graphics/debug
    public DebugDraw debugDraw;
    protected bool graphicsContentLoaded;
    protected BEffect mivenorLogo;
    public GameConsole gameConsole;
    public BloomComponent BlurShader;
    public bool blurShaderVisible, debugDrawShaders, recordScreenshot;
    public int debugResolutionX = startResolutionWidth;
    public int debugResolutionY = startResolutionHeight;
    protected bool isFullscreen, allowFullscreenChange = true;
    public bool drawDebugLines, debugDrawColl, debugDrawCollExtents, debugDrawSkel, debugDrawVertExtents, debugDrawLayerExtents, debugAlwaysUpdate;
    public bool debugSoundOn = true;
    protected bool debugMakeMenus = true;
    protected bool debugLoadAudio = true;
    public ClockWatch updateAnimsClock = new ClockWatch();

    public virtual void ResetGraphics()
    {
        graphics.PreferredBackBufferWidth = debugResolutionX;
        graphics.PreferredBackBufferHeight = debugResolutionY;
        graphics.SynchronizeWithVerticalRetrace = vsynchEnabled;
        graphics.ApplyChanges();
    }

    public virtual void ToggleFullScreen()
    {
        graphics.ToggleFullScreen();
        ResetGraphics();
    }

    /// <summary>
    /// Reads the options file (which takes the command-line window and resolution overrides) and
    /// applies the start-up screen settings before the first ResetGraphics.
    /// </summary>
    public void FinalizeCommandLineSettings()
    {
        if (File.Exists(optionsFileName) == true)
        {
            LoadOptions();
        }
        else
        {
            if (argForceStartWindowed == true)
            {
                startFullScreen = false;
                argForceStartWindowed = false;
            }
            if (debugArgResX > 0)
            {
                startResolutionWidth = debugArgResX;
                debugArgResX = 0;
            }
            if (debugArgResY > 0)
            {
                startResolutionHeight = debugArgResY;
                debugArgResY = 0;
            }
        }
        debugResolutionX = startResolutionWidth;
        debugResolutionY = startResolutionHeight;
        graphics.IsFullScreen = startFullScreen;
    }

    /// <summary>
    /// Keys that work all the time: music volume on ',' and '.', sound volume the same with right
    /// shift held, and a screenshot on Print Screen in a level. Also runs the pad vibration timer.
    /// </summary>
    public void DebugUpdate(FrameTime frameTime)
    {
        int volumeChange = (NewKeyPressed(Keys.OemPeriod) ? 1 : 0) - (NewKeyPressed(Keys.OemComma) ? 1 : 0);
        if (volumeChange != 0)
        {
            if (IsKeyDown(Keys.RightShift) == true)
            {
                SFXVolumeInt = MathHelper.Clamp(SFXVolumeInt + volumeChange, 0, 10);
            }
            else
            {
                MusicVolumeInt = MathHelper.Clamp(MusicVolumeInt + volumeChange, 0, 10);
            }
        }
        // SSMain's Draw takes the capture right after the action level, so the key works only
        // while an action level is drawn.
        if (NewKeyPressed(Keys.PrintScreen) == true && actionLevel != null && (activeMenu == null || activeMenu.ActionLevelCanDraw() == true))
        {
            recordScreenshot = true;
        }

        if (vibrateTime > 0)
        {
            vibrateTime -= frameTime.GetStepNoMod();
            if (vibrateTime <= 0)
            {
                StopAllVibration();
            }
        }
    }

    public void InGameActionPauseDebug()
    {
        FrameTimeAccess.Pause(true);
    }

    public void InGameActionUnpauseDebug()
    {
        FrameTimeAccess.Unpause();
    }

    // ---------- instance: levels and flow
    public ContentManager levelContentMan, menuContentMan;
    public bool startedFromLevEditor;
    public object[] levEditorArgs;
    public Level levelLoaded;
    public ActionLevel actionLevelLoaded;
    public ActionLevel actionLevel;
    public MenuLevel frontMenuLevel;
    public Level activeMenu;
    public bool actionLevelRunning;
    public bool realGameActive;
    public string currentLevelStr;
    public LEVEL_INDICES currentLevelIndex;
    public string loadedLevelStr;
    public bool loadValid;
    public int nextSavePoolId = -1, currentAutoSaveIndex;
    public bool requestExit;
    public bool requestLevelRestart;
    public bool HeroLevelActive;
    public HeroObj[] playerList = new HeroObj[PLAYER_MAX];
    public bool[] activePlayers = new bool[PLAYER_MAX];
    public Vector2 avgPlayerPos;
    public Vector2 HeroStartOverride;
    public int SecretNumber = -1;
    public bool isSecretLoad;
    public int Difficulty { get; set; }

    // The level change asked for by SetNextActionLevel: level, load volume, volume that asked,
    // save pool.
    public string nextLevelStr;
    public int nextLoadVolId = -1, nextFromVolId = -1;

    public ContentManager LevelContentMan
    {
        get { return levelContentMan; }
    }

    public GameFileMan FileManAccess
    {
        get { return (GameFileMan)fileMan; }
    }

    public bool RealGameActive
    {
        get { return realGameActive; }
        set { realGameActive = value; }
    }

    public string CurrentLevelStr
    {
        get { return currentLevelStr; }
        set { currentLevelStr = value; }
    }

    public bool RequestLevelRestart
    {
        get { return requestLevelRestart; }
        set { requestLevelRestart = value; }
    }

    public bool ActionLevelRunning()
    {
        return actionLevelRunning;
    }

    public bool HardDifficulty()
    {
        return (Difficulty & 2) != 0;
    }

    public virtual void LevEditorInit(object[] args)
    {
        levEditorArgs = args;
        startedFromLevEditor = true;
    }

    public void InitFileMan()
    {
        fileMan = new GameFileMan(this, contentFolderName + "/", useContentManager);
    }

    public void InitFileManForLevelStartedThroughEditor()
    {
        fileMan = new GameFileMan(this, Path.Combine(AppContext.BaseDirectory, contentFolderName) + "/", useContentManager);
    }

    /// <summary>
    /// Loads a level file through the file manager's level folder.
    /// </summary>
    public virtual void LoadLevel(string fname, LEVEL_INDICES newIndex, bool isActionLevel)
    {
        Level.publicMidGame = this;
        Level.publicLevelName = fname;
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
        using (BinaryReader inStream = new BinaryReader(new FileStream(pathName, FileMode.Open, FileAccess.Read, FileShare.Read)))
        {
            ByteCounter.ReadByteArray(GetLevelByteArray(), inStream, pathName);
        }
        levelLoaded.GameLoad(GetLevelByteArray());
        levelLoaded.Name = fname;
    }

    /// <summary>
    /// Drops the file manager's caches of the last level's draw nodes, gameplay data and anims.
    /// </summary>
    public void DisposeLastLevelContent()
    {
        FileManAccess.InterLevelReset();
    }

    /// <summary>
    /// With the menus there, the totals the stats and achievements compare against are known.
    /// </summary>
    public void PostMenuLoad()
    {
        totalGuns = heroPersist.gunsCollected.Length;
        totalConnectors = heroPersist.gunsQuickselect.Length * (GunStack.stackMax - 1);
        totalChallenges = challengesUnlocked.Length;
    }

    public void ResetActivePlayers()
    {
        for (int i = 0; i < activePlayers.Length; i++)
        {
            activePlayers[i] = (i == 0);
        }
    }

    /// <summary>
    /// Clears what one run through the levels leaves behind.
    /// </summary>
    public void ResetLevelStatus()
    {
        BossCurrent = null;
        HeroLevelActive = false;
        challengeMode = false;
        isSecretLoad = false;
        SecretNumber = -1;
        HeroStartOverride = Vector2.Zero;
        nextLevelStr = null;
        setChallenge(null);
        for (int i = 0; i < playerList.Length; i++)
        {
            playerList[i] = null;
        }
    }

    /// <summary>
    /// Spawns the players in the loaded action level and hands the screen to it; the title menu
    /// stays the active menu (it holds the pause and death menus) but goes inactive.
    /// </summary>
    public void StartFirstActionLevel()
    {
        actionLevelRunning = true;
        // The hero spawns as part of the level's post load: SpawnObj only works while it runs.
        GameObj.postLoading = true;
        actionLevel.SpawnStartHero();
        GameObj.postLoading = false;
        if (frontMenuLevel != null)
        {
            activeMenu = frontMenuLevel;
            frontMenuLevel.MenuTitleAccess.CurrentState = MenuBase.STATES.INACTIVE;
        }
        if (FrameTimeAccess.Paused == true)
        {
            FrameTimeAccess.Unpause();
        }
    }

    public void TryActionLevelDestroy()
    {
        if (actionLevel != null)
        {
            actionLevel.Destroy();
            actionLevel = null;
            actionLevelLoaded = null;
            actionLevelRunning = false;
            HeroLevelActive = false;
            for (int i = 0; i < playerList.Length; i++)
            {
                playerList[i] = null;
            }
        }
    }

    /// <summary>
    /// Asks for a change of action level. The music fades (FADE_OUT_MUSIC), then GameUpdate loads
    /// the level (LOADING_LEVEL, LEVEL_POST_LOADING) and starts it (LOAD_COMPLETE, then LOAD_LAST).
    /// An exit asks again at each of its overlap tests: while the music fades, the fade goes on.
    /// </summary>
    public void SetNextActionLevel(string levelName, int loadVolId, int fromVolId, int savePoolId)
    {
        if (loadState == LOAD_STATE.FADE_OUT_MUSIC && nextLevelStr == levelName)
            return;
        nextLevelStr = levelName;
        nextLoadVolId = loadVolId;
        nextFromVolId = fromVolId;
        nextSavePoolId = savePoolId;
        musicVolumeMidLevel = MusicVolumeInt * 0.1f;
        midLevelVolumeChange = (musicCue != null);
        LoadState = LOAD_STATE.FADE_OUT_MUSIC;
    }

    private void LevelTransitionUpdate()
    {
        switch (loadState)
        {
            case LOAD_STATE.LOADING_GAME_DATA:
                LoadGameData();
                LoadState = LOAD_STATE.LOAD_LAST;
                break;
            case LOAD_STATE.LEVEL_LOAD_AND_PREP:
                LoadState = LOAD_STATE.LOAD_LAST;
                break;
            case LOAD_STATE.FADE_OUT_MUSIC:
                if (midLevelVolumeChange == false || musicCue.IsStopped == true || musicVolumeMidLevel <= 0)
                {
                    string levelName = nextLevelStr;
                    ClearForNewLevel();
                    LoadState = LOAD_STATE.LOADING_LEVEL;
                    currentLevelStr = levelName;
                    LoadLevel(currentLevelStr, currentLevelIndex, true);
                    LoadState = LOAD_STATE.LEVEL_POST_LOADING;
                    StartLoadedActionLevel();
                    if (audioPrepared == true)
                    {
                        musicCategory.SetVolume(MusicVolumeInt * 0.1f);
                    }
                    if (challengeMode == false)
                    {
                        SavePersistData();
                    }
                    LoadState = LOAD_STATE.LOAD_COMPLETE;
                }
                break;
            case LOAD_STATE.LOAD_COMPLETE:
                LoadState = LOAD_STATE.LOAD_LAST;
                break;
        }
    }

    public int FindLevelIndexByStr(string levelName)
    {
        return NewGameMenu.findLevelNumByName(levelName);
    }

    public void CheckLevelUnlock(int levelIndex)
    {
        if (levelIndex >= 0 && levelIndex < levelsUnlocked.Length && levelsUnlocked[levelIndex] == false)
        {
            levelsUnlocked[levelIndex] = true;
            SaveGameData(0);
        }
    }

    public void NewHeroSpawn(int playerIndex, ActionLevel level, HeroWarp warp, bool firstSpawn, bool doTimeWarp, int threadIndex)
    {
        HeroObj hero = (HeroObj)GameObj.SpawnObj("HeroObj", null, warp.Layer, warp.Pos, 0f, Vector2.One, 1, 1,
                                                 level, warp.Layer, GameObj.AddStyle.IN_SPECIFIC_LAYER, threadIndex);
        hero.playerPadIndex = playerIndex;
        playerList[playerIndex] = hero;
        if (firstSpawn == true)
        {
            hero.NextLevelStart(doTimeWarp);
        }
    }

    /// <summary>
    /// Clears the last level before a new one is loaded and started.
    /// </summary>
    private void ClearForNewLevel()
    {
        TryActionLevelDestroy();
        musicPlayer.StopMusicNow();
        BossCurrent = null;
        // A movie that hands on to a level exit ends in the old level: the new one starts with
        // the hero's controls and the camera's priorities (as ReturnToTitleMenu clears them).
        MoviePlaying = false;
        NonHeroMoviePlaying = false;
        MenuMoviePlaying = false;
        Level.specialCamOnly = false;
        camInfo.Reset();
        SetCamAllPriority();
        nextLevelStr = null;
    }

    /// <summary>
    /// Runs the post-load of the action level LoadLevel made and starts it.
    /// </summary>
    private void StartLoadedActionLevel()
    {
        actionLevel = actionLevelLoaded;
        actionLevel.GamePostLoad();
        StartFirstActionLevel();
    }

    private void LoadAndStartActionLevel(string levelName)
    {
        CurrentLevelStr = levelName;
        LoadLevel(currentLevelStr, currentLevelIndex, true);
        StartLoadedActionLevel();
    }

    public virtual void StartTestLevel(string newLevelName)
    {
        ClearForNewLevel();
    }

    public virtual void StartNewGameReal(string useLevelStrName, bool isChallengeLevel)
    {
        challengeMode = isChallengeLevel;
        ClearForNewLevel();
        LoadAndStartActionLevel(useLevelStrName);
    }

    /// <summary>
    /// A new game from a secret: the hero starts at the secret numbered secretNumber.
    /// </summary>
    public void StartNewGameReal(string useLevelStrName, bool isChallengeLevel, int secretNumber)
    {
        SecretNumber = secretNumber;
        isSecretLoad = (secretNumber != -1);
        StartNewGameReal(useLevelStrName, isChallengeLevel);
    }

    public virtual void StartLoadedGame()
    {
        LoadGameData();
        if (loadValid == true)
        {
            SetNextActionLevel(loadedLevelStr, -1, -1, nextSavePoolId);
        }
        else
        {
            StartNewGameReal(NewGameMenu.levelStrNames[0], false);
        }
    }

    public virtual void DebugRestartLevel()
    {
        RequestLevelRestart = false;
        ClearForNewLevel();
        LoadAndStartActionLevel(currentLevelStr);
    }

    /// <summary>
    /// The demo starts over with fresh persistence and level status.
    /// </summary>
    public virtual void RestartE3Demo()
    {
        resetPersistance();
        ResetLevelStatus();
    }

    public virtual void ReturnToTitleMenu()
    {
        TryActionLevelDestroy();
        ResetGameAudio();
        activeMenu = frontMenuLevel;
        frontMenuLevel.MenuTitleAccess.TurnOn();
        ResetActivePlayers();
        ResetLevelStatus();
    }

    public virtual void ExitGame(int newThreadIndex)
    {
        requestExit = true;
    }

    public virtual void ExitGameCheck()
    {
        if (requestExit == true)
        {
            requestExit = false;
            FullExit();
        }
    }

    public void FullExit()
    {
        programExiting = true;
        StopAllVibration();
        Exit();
    }

    /// <summary>
    /// A new game after the difficulty choice: no challenge, no secret start, persistence wiped,
    /// hero data reset and the first level unlocked.
    /// </summary>
    public void BeginBrandNewGame()
    {
        ResetLevelStatus();
        heroPersist.Reset(false);
        CheckLevelUnlock(0);
    }

    public virtual bool GunStackMenuTurnedOn()
    {
        return false;
    }

    /// <summary>
    /// The frame's game update: the exit and restart requests, level changes, the action level and
    /// the active menu, then the values read back by the objects next frame.
    /// </summary>
    public void GameUpdate(FrameTime frameTime)
    {
        ExitGameCheck();
        if (pendingSaveFile != null)
        {
            string fileName = pendingSaveFile;
            pendingSaveFile = null;
            LoadSaveFile(fileName);
        }
        if (requestLevelRestart == true)
        {
            DebugRestartLevel();
        }
        LevelTransitionUpdate();

        treasureAroundDist = 0;
        if (actionLevel != null && (activeMenu == null || activeMenu.ActionLevelCanUpdate() == true))
        {
            actionLevel.GameUpdate(frameTime, false);
        }
        // A story level's music ("<Level>Music") fades in while the action music is on
        // (MusicObjVolume) and out while it is off.
        if (actionLevel != null && challengeMode == false && audioPrepared == true)
        {
            if (MusicObjVolume.actionMusicActive == true)
            {
                musicPlayer.PlayMusicBlend(char.ToUpperInvariant(currentLevelStr[0]) + currentLevelStr.Substring(1) + "Music", FileManAccess);
            }
            else
            {
                musicPlayer.StopMusicBlend();
            }
        }
        musicPlayer.Update(frameTime);
        if (activeMenu != null)
        {
            activeMenu.GameUpdate(menuFrameTime, true);
        }

        UpdatePlayerAverage();
        UpdateCounts();
    }

    private void UpdatePlayerAverage()
    {
        Vector2 sum = Vector2.Zero;
        int count = 0;
        for (int i = 0; i < playerList.Length; i++)
        {
            if (playerList[i] != null)
            {
                sum += playerList[i].Pos;
                count++;
            }
        }
        if (count > 0)
        {
            avgPlayerPos = sum / count;
        }
    }

    private static int CountTrue(bool[] flags)
    {
        int count = 0;
        for (int i = 0; i < flags.Length; i++)
        {
            if (flags[i] == true)
            {
                count++;
            }
        }
        return count;
    }

    private void UpdateCounts()
    {
        levelUnlockCount = CountTrue(levelsUnlocked);
        challengesUnlockedCount = CountTrue(challengesUnlocked);
        challengesCompleteCount = CountTrue(challengesCompleted);
        secretsUnlockCount = CountTrue(secretsUnlocked);
        GunsCollected = heroPersist.gunsCollectedCount();
        connectorsCollected = heroPersist.gunStackerConnecterCount;
    }

    public void GamePause(FrameTime frameTime)
    {
        frameTime.Pause(false);
        if (audioPrepared == true)
        {
            sfxCategory.Pause();
        }
    }

    public void GameUnpause(FrameTime frameTime)
    {
        frameTime.Unpause();
        if (audioPrepared == true)
        {
            sfxCategory.Resume();
        }
    }

    public bool NewFxSpark(FxObj newFx)
    {
        return fxSparkLists.NewFxSpark(newFx);
    }

    public bool NewFxDecal(FxObj newFx)
    {
        return fxDecalLists.NewFxDecal(newFx);
    }

    public bool NewFxSpecial(FxObj newFx)
    {
        return fxSpecialLists.NewFxSpecial(newFx);
    }

    // ---------- instance: audio
    private int musicVolumeInt = 10;
    private int sfxVolumeInt = 10;
    private bool audioPrepared;

    public int MusicVolumeInt
    {
        get { return musicVolumeInt; }
        set
        {
            musicVolumeInt = value;
            if (audioPrepared == true)
            {
                musicCategory.SetVolume(musicVolumeInt * 0.1f);
            }
        }
    }

    public int SFXVolumeInt
    {
        get { return sfxVolumeInt; }
        set
        {
            sfxVolumeInt = value;
            if (audioPrepared == true)
            {
                sfxCategory.SetVolume(sfxVolumeInt * 0.1f);
            }
        }
    }

    /// <summary>
    /// Takes the music and sound categories of the loaded XACT project and sets their volumes.
    /// </summary>
    public void PrepareGameAudio()
    {
        if (debugLoadAudio == true)
        {
            musicCategory = FileManAccess.audioEngine.GetCategory(musicCategoryName);
            sfxCategory = FileManAccess.audioEngine.GetCategory(sfxCategoryName);
            audioPrepared = true;
            MusicVolumeInt = musicVolumeInt;
            SFXVolumeInt = sfxVolumeInt;
        }
    }

    public void ResetGameAudio()
    {
        if (audioPrepared == true)
        {
            sfxCategory.Stop(AudioStopOptions.Immediate);
            musicPlayer.StopMusicNow();
            sfxCategory.SetVolume(sfxVolumeInt * 0.1f);
            musicCategory.SetVolume(musicVolumeInt * 0.1f);
        }
    }

    public void StartTitleMusic()
    {
        if (audioPrepared == true && debugMusicOn == true && (musicCue == null || musicCue.IsPlaying == false))
        {
            musicCue = FileManAccess.soundBank.GetCue(titleMusicCueName);
            musicCue.Play();
        }
    }

    public string GetLocalizedAssetName(string assetName)
    {
        return assetName + languageAssetSuffixes[(int)languageSet];
    }

    // ---------- instance: saves, persistence, storage
    public OptionsSave optionsSave = new OptionsSave();
    public QuickSave LastQuickSave;
    public GamePlayTime totalGameplayTime = new GamePlayTime();
    public StorageDevice StorageDeviceAccess = new StorageDevice();
    public bool StorageDeviceSkipped, guideWasUp;
    private bool gameCanContinue;
    private string pendingSaveFile;

    public bool GameCanContinue
    {
        get { return gameCanContinue; }
    }

    public static string QuickSaveName(int saveIndex)
    {
        return quickSaveFileName + saveIndex + saveFileExtension;
    }

    public static string AutoSaveName(int saveIndex)
    {
        return autoSaveFileName + saveIndex + saveFileExtension;
    }

    /// <summary>
    /// Loads the options, the challenge data and the persistence header (the level to continue
    /// at); loadValid tells whether there was one.
    /// </summary>
    public void LoadGameData()
    {
        if (File.Exists(optionsFileName) == true)
        {
            LoadOptions();
        }
        if (File.Exists(challengeFileName) == true)
        {
            LoadChallengeData();
        }
        loadValid = false;
        if (File.Exists(persistFileName) == true)
        {
            using (BinaryReader sr = new BinaryReader(File.OpenRead(persistFileName)))
            {
                checkSaveVersion = AnimNode.ReadString(sr);
                loadedLevelStr = AnimNode.ReadString(sr);
                nextSavePoolId = AnimNode.ReadIntInternational(sr);
            }
            loadValid = true;
        }
        UpdateCounts();
    }

    private void LoadOptions()
    {
        using (BinaryReader sr = new BinaryReader(File.OpenRead(optionsFileName)))
        {
            checkSaveVersion = AnimNode.ReadString(sr);
            optionsSave.LoadGameData(sr, this);
            for (int i = 0; i < secretsUnlocked.Length; i++)
            {
                secretsUnlocked[i] = AnimNode.ReadBoolInternational(sr);
            }
        }
        checkSaveVersion = gameSaveVersion;
    }

    /// <summary>
    /// Slot 0 is the preferences file; any other slot is the persistence of the game in progress.
    /// </summary>
    public void SaveGameData(int slot)
    {
        if (slot != 0)
        {
            SavePersistData();
            return;
        }
        using (FileStream fs = File.Create(optionsFileName))
        {
            AnimNode.AddTextLine(fs, gameSaveVersion);
            optionsSave.SaveGameData(fs, this);
            for (int i = 0; i < secretsUnlocked.Length; i++)
            {
                AnimNode.AddTextLine(fs, secretsUnlocked[i].ToString());
            }
        }
    }

    /// <summary>
    /// Loads the newest save (quick or auto) made in the current level, or from the title (Continue)
    /// in the level of the game being continued (loadPersistData reads it); false when there is none.
    /// </summary>
    public bool QuickLoadGameData()
    {
        string levelName = actionLevelRunning ? currentLevelStr : loadedLevelStr;
        foreach (QuickSave save in getListofQuickSaves())
        {
            if (save.LevelName == levelName)
            {
                return save.load(this);
            }
        }
        return false;
    }

    public bool QuickLoadGameData(int saveIndex)
    {
        return RequestSaveLoad(QuickSaveName(saveIndex));
    }

    public bool AutoLoadGameData(int saveIndex)
    {
        return RequestSaveLoad(AutoSaveName(saveIndex));
    }

    /// <summary>
    /// Loads are asked for from inside the running level's update, so the save is loaded at the
    /// start of the next GameUpdate; false when there is no such save.
    /// </summary>
    private bool RequestSaveLoad(string fileName)
    {
        if (File.Exists(fileName) == false)
        {
            return false;
        }
        pendingSaveFile = fileName;
        return true;
    }

    public void QuickSaveGameDataStart()
    {
        MenuPause.staticPauseMenu.startQuickSave(false);
    }

    public void AutoSaveGameDataStart()
    {
        MenuPause.staticPauseMenu.startAutoSave(false);
    }

    /// <summary>
    /// Writes a quick save into an empty quick-save slot (else over the oldest), or the auto save
    /// of the current level.
    /// </summary>
    public void QuickSaveThreaded(bool doAutoSave)
    {
        string fileName;
        if (doAutoSave == true)
        {
            fileName = AutoSaveName(currentAutoSaveIndex);
        }
        else
        {
            fileName = QuickSaveName(FreeOrOldestQuickSave());
        }
        using (BinaryWriter fs = new BinaryWriter(File.Create(fileName)))
        {
            AnimNode.AddTextLine(fs, Level.fullSaveVersion.ToString(CultureInfo.InvariantCulture));
            AnimNode.AddTextLine(fs, DateTimeOffset.UtcNow.ToUnixTimeSeconds().ToString(CultureInfo.InvariantCulture));
            AnimNode.AddTextLine(fs, currentLevelStr);
            heroPersist.SaveGameData(fs, this);
            actionLevel.GameQuickSave(fs);
        }
    }

    /// <summary>
    /// Starts the save's level again and puts the hero's and the objects' saved state back.
    /// </summary>
    private void LoadSaveFile(string fileName)
    {
        using (BinaryReader sr = new BinaryReader(File.OpenRead(fileName)))
        {
            AnimNode.ReadFloat(sr);
            AnimNode.ReadString(sr);
            string levelName = AnimNode.ReadString(sr);

            quickLoadActive = true;
            ClearForNewLevel();
            LoadAndStartActionLevel(levelName);
            heroPersist.LoadGameData(sr, this);
            QuickLoadObjects(sr);
            quickLoadActive = false;
        }
    }

    // Only objects with saved state write (GameObj.saveId first: id, type), so each entry names
    // the object that reads the rest.
    private void QuickLoadObjects(BinaryReader sr)
    {
        while (sr.BaseStream.Position < sr.BaseStream.Length)
        {
            int id = -1;
            string typeStr = null;
            GameObj.loadId(sr, ref id, ref typeStr);
            GameObj gameObj = null;
            actionLevel.FindGameObjQuickSave(id, ref gameObj);
            gameObj.QuickLoad(sr);
        }
    }

    private static int FreeOrOldestQuickSave()
    {
        int oldest = 0;
        for (int i = 0; i < maxSaveIndex; i++)
        {
            if (File.Exists(QuickSaveName(i)) == false)
            {
                return i;
            }
            if (File.GetLastWriteTimeUtc(QuickSaveName(i)) < File.GetLastWriteTimeUtc(QuickSaveName(oldest)))
            {
                oldest = i;
            }
        }
        return oldest;
    }

    /// <summary>
    /// Every quick save and auto save on disk, newest first.
    /// </summary>
    public QuickSave[] getListofQuickSaves()
    {
        List<QuickSave> saves = new List<QuickSave>();
        for (int i = 0; i < Math.Max(maxSaveIndex, levelsUnlocked.Length); i++)
        {
            if (i < maxSaveIndex && File.Exists(QuickSaveName(i)) == true)
            {
                using (FileStream fs = File.OpenRead(QuickSaveName(i)))
                {
                    saves.Add(new QuickSave(i, fs));
                }
            }
            if (i < levelsUnlocked.Length && File.Exists(AutoSaveName(i)) == true)
            {
                using (FileStream fs = File.OpenRead(AutoSaveName(i)))
                {
                    QuickSave save = new QuickSave(i, fs);
                    save.isAutoSave = true;
                    saves.Add(save);
                }
            }
        }
        saves.Sort(QuickSave.compareQuickSaves);
        return saves.ToArray();
    }

    public void checkForPersistanceFile()
    {
        gameCanContinue = File.Exists(persistFileName);
    }

    public void loadPersistData()
    {
        if (File.Exists(persistFileName) == true)
        {
            using (BinaryReader sr = new BinaryReader(File.OpenRead(persistFileName)))
            {
                checkSaveVersion = AnimNode.ReadString(sr);
                loadedLevelStr = AnimNode.ReadString(sr);
                AnimNode.ReadIntInternational(sr);
                heroPersist.loadPersistInternal(sr, this);
                if (AnimNode.ReadBoolInternational(sr) == true && Enemy.dialogRepeater != null)
                {
                    Enemy.dialogRepeater.LoadGameData(sr, this);
                }
            }
            checkSaveVersion = gameSaveVersion;
        }
    }

    public void SavePersistData()
    {
        using (BinaryWriter fs = new BinaryWriter(File.Create(persistFileName)))
        {
            AnimNode.AddTextLine(fs, gameSaveVersion);
            AnimNode.AddTextLine(fs, currentLevelStr);
            AnimNode.AddTextLine(fs, nextSavePoolId.ToString());
            heroPersist.savePersistInternal(fs, this);
            AnimNode.AddTextLine(fs, (Enemy.dialogRepeater != null).ToString());
            if (Enemy.dialogRepeater != null)
            {
                Enemy.dialogRepeater.SaveGameData(fs.BaseStream, this);
            }
        }
        gameCanContinue = true;
    }

    public void resetPersistance()
    {
        File.Delete(persistFileName);
        gameCanContinue = false;
        heroPersist.Reset(false);
    }

    public bool StorageDeviceValid()
    {
        return StorageDeviceAccess != null;
    }

    /// <summary>
    /// The PC has one storage place, the program's folder: clearing picks it again.
    /// </summary>
    public void ClearStorageDevice()
    {
        StorageDeviceAccess = new StorageDevice();
    }

    // ---------- instance: achievements, challenges, secrets
    public ScoreBase[] challengeScores = new ScoreBase[ChallengeMenu.challengeStrNames.Length];
    public bool[] challengesUnlocked = new bool[ChallengeMenu.challengeStrNames.Length];
    public bool[] challengesCompleted = new bool[ChallengeMenu.challengeStrNames.Length];
    public bool[] secretsUnlocked = new bool[SecretsMenu.secretStrNames.Length];
    public int secretsUnlockCount;
    private ChallengeVolumeBase currentChallenge;

    public ChallengeVolumeBase CurrentChallenge
    {
        get { return currentChallenge; }
    }

    public void unlockAchievement(ACH_INDEX achievement)
    {
        int i = (int)achievement;
        if (SteamStuff.achievements[i].achieved == false)
        {
            SteamStuff.achievements[i].achieved = true;
            achievmentsPending[i] = true;
            SaveGameData(0);
        }
    }

    public void ClearAllAchievements()
    {
        for (int i = 0; i < SteamStuff.achievements.Length; i++)
        {
            SteamStuff.achievements[i].achieved = false;
            achievmentsPending[i] = false;
        }
        SaveGameData(0);
    }

    /// <summary>
    /// Every gun-stack connector collected and every challenge unlocked.
    /// </summary>
    public void PerfectlyPerfectAchievementCheck()
    {
        UpdateCounts();
        if (connectorsCollected >= totalConnectors && challengesUnlockedCount == challengesUnlocked.Length)
        {
            unlockAchievement(ACH_INDEX.ACH_PERFECTLY_PERFECT);
        }
    }

    public void setChallenge(ChallengeVolumeBase challenge)
    {
        currentChallenge = challenge;
    }

    public void unlockChallenge(int challengeIndex)
    {
        challengesUnlocked[challengeIndex] = true;
        saveChallengeData();
    }

    public void completeChallenge(int challengeId)
    {
        challengesCompleted[challengeId] = true;
        challengesCompleteCount = CountTrue(challengesCompleted);
        saveChallengeData();
    }

    public void saveChallengeData()
    {
        using (BinaryWriter fs = new BinaryWriter(File.Create(challengeFileName)))
        {
            for (int i = 0; i < challengesUnlocked.Length; i++)
            {
                AnimNode.AddTextLine(fs, challengesUnlocked[i].ToString());
                AnimNode.AddTextLine(fs, challengesCompleted[i].ToString());
                AnimNode.AddTextLine(fs, (challengeScores[i] != null).ToString());
                if (challengeScores[i] != null)
                {
                    challengeScores[i].saveState(fs);
                }
            }
        }
    }

    private void LoadChallengeData()
    {
        using (BinaryReader sr = new BinaryReader(File.OpenRead(challengeFileName)))
        {
            for (int i = 0; i < challengesUnlocked.Length; i++)
            {
                challengesUnlocked[i] = AnimNode.ReadBoolInternational(sr);
                challengesCompleted[i] = AnimNode.ReadBoolInternational(sr);
                challengeScores[i] = AnimNode.ReadBoolInternational(sr) ? ScoreBase.factory(sr) : null;
            }
        }
    }

    public void unlockSecret(int secretIndex)
    {
        if (secretsUnlocked[secretIndex] == false)
        {
            secretsUnlocked[secretIndex] = true;
            SaveGameData(0);
        }
    }

    public MidGame()
    {
        Difficulty = 1;
        HeroObj.StaticInit();
        CollSharedInfo.InitStatics();
        heroPersist = new HeroPersist();
    }

    /// <summary>
    /// The blur post-process is drawn by BlurShaderObj, not as a game component, so it is made
    /// and set up here with the other graphics content.
    /// </summary>
    protected override void LoadContent()
    {
        base.LoadContent();
        // Loads the subtitle groups (Content/subtitles).
        new DialogController(this);
        BlurShader = new BloomComponent(this);
        BlurShader.Initialize();
        BlurShader.Visible = debugDrawShaders;
        GBShaderControl.Initialize(BlurShader);
    }
}
