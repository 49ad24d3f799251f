using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using GameClasses;
using GameClasses.Low;

public class MidGame : LowGame {
  public enum LOAD_STATE { LOAD_FIRST, FADE_IN_MIVENOR, MENU_LOAD_AND_PREP, LEVEL_LOAD_AND_PREP, FLAG_GAMEDATA_LOADED, LOAD_LAST, LOADING_GAME_DATA, LOADING_LEVEL, LEVEL_POST_LOADING, FADE_OUT_MUSIC, LOAD_COMPLETE }
  public enum LEVEL_INDICES { FRONT_END_MENU_INDEX }
  [Flags] public enum CAM_FLAGS { HERO_ONLY = 1, NORMAL_ALL = 2, SPECIAL_FOCUS = 4, NO_LOW_PRIORITY = HERO_ONLY | SPECIAL_FOCUS }
  public enum BLOOD_TYPE { RED, GREEN, WHITE, DONUTS, OFF, NONE = OFF, SPARKS, NO_BLOOD }
  public enum HUD_TYPE { BARS, NUMBERS, NONE }
  public enum RETICULE_TYPE { STANDARD /*, <Off: name unknown> */ }
  public enum LANGUAGE { ENGLISH /* placeholder: no member is named in the repo */ }
  // ---------- static state
  public static Random Rand;
  public static HeroPersist heroPersist;
  public static bool MoviePlaying { get; set; }
  public static bool NonHeroMoviePlaying { get; set; }
  public static bool MenuMoviePlaying { get; set; }
  public static bool videoCaptureModeOn;
  public static bool ChallengeMode { get { return challengeMode; } }
  public static bool challengeMode;
  public static Enemy BossCurrent { get; set; }
  public static Enemy bossCurrent;
  public static bool bossFight;
  public static bool DrawHUD;
  public static bool DrawHUDDebug;
  public static BLOOD_TYPE bloodType;
  public static HUD_TYPE hudType;
  public static RETICULE_TYPE reticuleType;
  public static LANGUAGE languageSet;
  public static bool allowGoreChunks;
  public static bool allowLevelCheckpoints;
  public static bool gunStackTutorialNextTime;
  public static bool showSecretHintTreasureBox;
  public static bool oneHitKillMode;
  public static bool oneHitKillsPossible;
  public static bool getOneHitKillMode() => throw new NotImplementedException("7");
  public static void setOneHitKillMode(bool value) { throw new NotImplementedException("7"); }
  public static bool startFullScreen;
  public static int startResolutionWidth, startResolutionHeight;
  public static int debugArgResX, debugArgResY;
  public static bool argForceStartWindowed;
  public static bool vsynchEnabled;
  public static int defaultResolutionHeight, defaultResolutionHeightHalf, defaultResolutionHeightHalfMax;
  public const int CONTROLLER_MAX = 4;
  public const int PLAYER_MAX = 4;
  public const int ALL_DIFFICULTIES = 7;
  public static int cameraFlags;
  public static void SetCamNoLowPriority() { throw new NotImplementedException("7"); }
  public static void SetCamAllPriority() { throw new NotImplementedException("7"); }
  public static float camShakeDistMax;
  public static bool[] levelsUnlocked;
  public static int levelUnlockCount, challengesUnlockedCount, challengesCompleteCount, GunsCollected, connectorsCollected;
  public static int totalGuns, totalSecrets, totalChallenges, totalConnectors, totalDeaths;
  public static bool[] goldGunsUnlockPending, achievmentsPending;
  public static int achievementCount;
  public static bool pcDemo, showUpsell, LevelTransferDead, quickLoadActive;
  public static float treasureAroundDist;
  public static string gameSaveVersion, gameSaveVersionBetaRelease, checkSaveVersion, displayVersion;
  public static int maxSaveIndex;
  public static FxSparkLists fxSparkLists;
  public static FxDecalLists fxDecalLists;
  public static FxListSpecial fxSpecialLists;
  public static bool debugMusicOn, debugUseThreading, debugDoColl, debugUpdateAnims, useContentManager;
  public static int debugCollAllCount, debugCollCallCount, objLoadCount, objLoadMax;
  public static Profiler animProfiler;
  public static Vector2 GetPadMoveInput(MidGame game, int padIndex, bool controlsAllowed = true) => throw new NotImplementedException("7");
  public static Vector2 GetPadMoveInputMenus(Controls pad, MidGame game, int padIndex, bool allowKeys) => throw new NotImplementedException("7");
  public static bool IsKeyDown(Keys key, KeyboardState state) => throw new NotImplementedException("7");
  public static DateTime ConvertFromUnixTimestamp(double timestamp) => throw new NotImplementedException("7");
  public static void LoadContentCulture() { throw new NotImplementedException("7"); }
  // ---------- instance: time, loading state
  public virtual FrameTime FrameTimeAccess { get { throw new NotImplementedException("7"); } }
  public FrameTime menuFrameTime;
  public FrameTime MenuFrameTimeAccess { get { return menuFrameTime; } }
  public GameTime gameTime;
  public GameTime GameTimeAccess { get { return gameTime; } }
  protected LOAD_STATE loadState;
  public virtual LOAD_STATE LoadState { get { return loadState; } set { loadState = value; } }
  protected float currentLoadStateTime, loadFadeInTime, loadStateBufferTime;
  protected float volumeLoadTimer, volumeLoadTimeChange, musicVolumeMidLevel;
  protected bool midLevelVolumeChange;
  protected AudioCategory musicCategory;
  protected Cue musicCue;
  public CrashInfo crashInfo;
  // ---------- instance: input
  public Controls[] pads, oldPads;
  public GamePadState[] currentGamePadStates, lastGamePadStates, currentGamePadStatesRaw, lastGamePadStatesRaw;
  public KeyboardState currentKeyboardState, lastKeyboardState;
  public Keys[] pressedKeys, oldPressedKeys;
  public bool useKeyboardControls;
  protected KeyboardState keyboardControls;
  protected int playerControllerIndex;
  public int PlayerControllerIndex { get; set; }
  public bool NewKeyPressed(Keys key) => throw new NotImplementedException("7");
  public bool IsKeyDown(Keys key) => throw new NotImplementedException("7");
  public bool CheckPause() => throw new NotImplementedException("7");
  public void FindPlayerControllerIndex() { throw new NotImplementedException("7"); }
  public bool allowControllerVibration;
  public void CamShakeAndControllerVibration(Random rand, float newSpeed, float newDist, float newShakeTime, float leftMotor, float rightMotor, float vibrateTime) { throw new NotImplementedException("7"); }
  public void StopAllVibration() { throw new NotImplementedException("7"); }
  // ---------- instance: graphics/debug
  public DebugDraw debugDraw;
  protected bool graphicsContentLoaded;
  protected BEffect mivenorLogo;
  public GameConsole gameConsole;
  public BloomComponent BlurShader;
  public bool blurShaderVisible, debugDrawShaders, recordScreenshot;
  public int debugResolutionX, debugResolutionY;
  protected bool isFullscreen, allowFullscreenChange;
  public virtual void ResetGraphics() { throw new NotImplementedException("7"); }
  public virtual void ToggleFullScreen() { throw new NotImplementedException("7"); }
  public void FinalizeCommandLineSettings() { throw new NotImplementedException("7"); }
  public bool drawDebugLines, debugDrawColl, debugDrawCollExtents, debugDrawSkel, debugDrawVertExtents, debugDrawLayerExtents, debugAlwaysUpdate, debugSoundOn;
  protected bool debugMakeMenus, debugLoadAudio;
  public ClockWatch updateAnimsClock;
  public void DebugUpdate(FrameTime frameTime) { throw new NotImplementedException("7"); }
  public void InGameActionPauseDebug() { throw new NotImplementedException("7"); }
  public void InGameActionUnpauseDebug() { throw new NotImplementedException("7"); }
  // ---------- instance: levels and flow
  public ContentManager levelContentMan, menuContentMan;
  public ContentManager LevelContentMan { get { return levelContentMan; } }
  public GameFileMan FileManAccess { get { throw new NotImplementedException("7"); } }
  public bool startedFromLevEditor;
  public virtual void LevEditorInit(object[] args) { throw new NotImplementedException("7"); }
  public void InitFileMan() { throw new NotImplementedException("7"); }
  public void InitFileManForLevelStartedThroughEditor() { throw new NotImplementedException("7"); }
  public Level levelLoaded;
  public ActionLevel actionLevelLoaded;
  public ActionLevel actionLevel;
  public MenuLevel frontMenuLevel;
  public Level activeMenu;
  public bool actionLevelRunning;
  public bool ActionLevelRunning() => throw new NotImplementedException("7");
  public bool realGameActive;
  public bool RealGameActive { get; set; }
  public string currentLevelStr;
  public string CurrentLevelStr { get; set; }
  public LEVEL_INDICES currentLevelIndex;
  public string loadedLevelStr;
  public bool loadValid;
  public int nextSavePoolId, currentAutoSaveIndex;
  public bool requestExit;
  public bool requestLevelRestart;
  public bool RequestLevelRestart { get; set; }
  public bool HeroLevelActive;
  public HeroObj[] playerList;
  public bool[] activePlayers;
  public Vector2 avgPlayerPos;
  public Vector2 HeroStartOverride;
  public int SecretNumber;
  public bool isSecretLoad;
  public int Difficulty { get; set; }
  public bool HardDifficulty() => throw new NotImplementedException("7");
  public virtual void LoadLevel(string fname, LEVEL_INDICES newIndex, bool isActionLevel) { throw new NotImplementedException("7"); }
  public void DisposeLastLevelContent() { throw new NotImplementedException("7"); }
  public void PostMenuLoad() { throw new NotImplementedException("7"); }
  public void ResetActivePlayers() { throw new NotImplementedException("7"); }
  public void ResetLevelStatus() { throw new NotImplementedException("7"); }
  public void StartFirstActionLevel() { throw new NotImplementedException("7"); }
  public void TryActionLevelDestroy() { throw new NotImplementedException("7"); }
  public void SetNextActionLevel(string levelName, int loadVolId, int fromVolId, int savePoolId) { throw new NotImplementedException("7"); }
  public int FindLevelIndexByStr(string levelName) => throw new NotImplementedException("7");
  public void CheckLevelUnlock(int levelIndex) { throw new NotImplementedException("7"); }
  public void NewHeroSpawn(int playerIndex, ActionLevel level, HeroWarp warp, bool firstSpawn, bool doTimeWarp, int threadIndex) { throw new NotImplementedException("7"); }
  public virtual void StartTestLevel(string newLevelName) { throw new NotImplementedException("7"); }
  public virtual void StartNewGameReal(string useLevelStrName, bool isChallengeLevel) { throw new NotImplementedException("7"); }
  public void StartNewGameReal(string useLevelStrName, bool isChallengeLevel, int secretNumber) { throw new NotImplementedException("7"); }
  public virtual void StartLoadedGame() { throw new NotImplementedException("7"); }
  public virtual void DebugRestartLevel() { throw new NotImplementedException("7"); }
  public virtual void RestartE3Demo() { throw new NotImplementedException("7"); }
  public virtual void ReturnToTitleMenu() { throw new NotImplementedException("7"); }
  public virtual void ExitGame(int newThreadIndex) { throw new NotImplementedException("7"); }
  public virtual void ExitGameCheck() { throw new NotImplementedException("7"); }
  public void FullExit() { throw new NotImplementedException("7"); }
  public void BeginBrandNewGame() { throw new NotImplementedException("7"); }
  public virtual bool GunStackMenuTurnedOn() => throw new NotImplementedException("7");
  public void GameUpdate(FrameTime frameTime) { throw new NotImplementedException("7"); }
  public void GamePause(FrameTime frameTime) { throw new NotImplementedException("7"); }
  public void GameUnpause(FrameTime frameTime) { throw new NotImplementedException("7"); }
  public bool NewFxSpark(FxObj newFx) => throw new NotImplementedException("7");
  public bool NewFxDecal(FxObj newFx) => throw new NotImplementedException("7");
  public bool NewFxSpecial(FxObj newFx) => throw new NotImplementedException("7");
  // ---------- instance: audio
  public int MusicVolumeInt { get; set; }
  public int SFXVolumeInt { get; set; }
  public void PrepareGameAudio() { throw new NotImplementedException("7"); }
  public void ResetGameAudio() { throw new NotImplementedException("7"); }
  public void StartTitleMusic() { throw new NotImplementedException("7"); }
  public string GetLocalizedAssetName(string assetName) => throw new NotImplementedException("7");
  // ---------- instance: saves, persistence, storage
  public void LoadGameData() { throw new NotImplementedException("7"); }
  public void SaveGameData(int slot) { throw new NotImplementedException("7"); }
  public bool QuickLoadGameData() => throw new NotImplementedException("7");
  public bool QuickLoadGameData(int saveIndex) => throw new NotImplementedException("7");
  public bool AutoLoadGameData(int saveIndex) => throw new NotImplementedException("7");
  public void QuickSaveGameDataStart() { throw new NotImplementedException("7"); }
  public void AutoSaveGameDataStart() { throw new NotImplementedException("7"); }
  public void QuickSaveThreaded(bool doAutoSave) { throw new NotImplementedException("7"); }
  public QuickSave LastQuickSave;
  public QuickSave[] getListofQuickSaves() => throw new NotImplementedException("7");
  public bool GameCanContinue { get { throw new NotImplementedException("7"); } }
  public void checkForPersistanceFile() { throw new NotImplementedException("7"); }
  public void loadPersistData() { throw new NotImplementedException("7"); }
  public void SavePersistData() { throw new NotImplementedException("7"); }
  public void resetPersistance() { throw new NotImplementedException("7"); }
  public GamePlayTime totalGameplayTime;
  public StorageDevice StorageDeviceAccess;
  public class StorageDevice { public long FreeSpace { get { throw new NotImplementedException("7"); } } }
  public bool StorageDeviceSkipped, guideWasUp;
  public bool StorageDeviceValid() => throw new NotImplementedException("7");
  public void ClearStorageDevice() { throw new NotImplementedException("7"); }
  // ---------- instance: achievements, challenges, secrets
  public void unlockAchievement(DALSATIX.SteamFacade.ACH_INDEX achievement) { throw new NotImplementedException("7"); }
  public void ClearAllAchievements() { throw new NotImplementedException("7"); }
  public void PerfectlyPerfectAchievementCheck() { throw new NotImplementedException("7"); }
  public ScoreBase[] challengeScores;
  public bool[] challengesUnlocked, challengesCompleted, secretsUnlocked;
  public int secretsUnlockCount;
  public ChallengeVolumeBase CurrentChallenge { get { throw new NotImplementedException("7"); } }
  public void setChallenge(ChallengeVolumeBase challenge) { throw new NotImplementedException("7"); }
  public void unlockChallenge(int challengeIndex) { throw new NotImplementedException("7"); }
  public void completeChallenge(int challengeId) { throw new NotImplementedException("7"); }
  public void saveChallengeData() { throw new NotImplementedException("7"); }
  public void unlockSecret(int secretIndex) { throw new NotImplementedException("7"); }
}
