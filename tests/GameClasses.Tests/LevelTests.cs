using System;
using System.IO;
using GameClasses;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using SSGame;
using Xunit;

/// <summary>
/// The first action level, started as New game starts it, from the shipped `level1` files.
/// Needs a display.
/// </summary>
public class LevelTests : IDisposable
{
    internal class LevelGame : SSMain
    {
        public LevelGame() : base(new object[0])
        {
            debugLoadAudio = false;
            debugSoundOn = false;
        }
    }

    internal static LevelGame game;
    private string folder = Path.Combine(Path.GetTempPath(), "LevelTests_" + Guid.NewGuid().ToString("N"));
    private string[] oldNames = { MidGame.optionsFileName, MidGame.persistFileName, MidGame.quickSaveFileName, MidGame.autoSaveFileName };

    public LevelTests()
    {
        Directory.CreateDirectory(folder);
        MidGame.optionsFileName = Path.Combine(folder, "Options.sav");
        MidGame.persistFileName = Path.Combine(folder, "Persist.sav");
        MidGame.quickSaveFileName = Path.Combine(folder, "QuickSave");
        MidGame.autoSaveFileName = Path.Combine(folder, "AutoSave");
        if (game == null)
        {
            game = new LevelGame();
            game.RunOneFrame();
            game.LoadState = MidGame.LOAD_STATE.FADE_IN_MIVENOR;
        }
        LowGame.staticGame = game;
        ObjScene.publicGame = game;
        // The menus keep static links (pause menu, gun stacker) to the game that loaded them last;
        // another test class's game may have loaded its own front menu since.
        // The player who pressed start on the title (the HUD's talks read their buttons).
        MenuBase.menuPlayerIndex = 0;
        StartLevel(ChooseLevelMenu.levelStrNames[0]);
    }

    // Starts the named level as Choose level starts it (in place of level1), after what the
    // title clears when a level is left for it (SSMain.ReturnToTitleMenu): a test may have ended
    // in a movie.
    internal static void StartLevel(string name)
    {
        MidGame.MoviePlaying = false;
        MidGame.NonHeroMoviePlaying = false;
        MidGame.MenuMoviePlaying = false;
        game.LoadState = MidGame.LOAD_STATE.MENU_LOAD_AND_PREP;
        game.StartNewGameReal(name, false);
    }

    // Puts the hero at x, the camera on it (objects update near the camera), and lets the hero
    // land.
    internal static HeroObj HeroAt(float x)
    {
        HeroObj hero = game.playerList[0];
        hero.PosSam = new Vector2(x, 100);
        game.camInfo.Pos = -hero.PosSam;
        LevelFrames(30);
        return hero;
    }

    // The first object of the running action level that is a T, or null.
    internal static T FindFirst<T>() where T : GameObj
    {
        T found = null;
        GameObj.RecursiveCall(game.actionLevel.GameObjList, o => { if (found == null && o is T) found = (T)o; });
        return found;
    }

    public void Dispose()
    {
        MidGame.optionsFileName = oldNames[0];
        MidGame.persistFileName = oldNames[1];
        MidGame.quickSaveFileName = oldNames[2];
        MidGame.autoSaveFileName = oldNames[3];
        Directory.Delete(folder, true);
    }

    private static void Step(GameObj obj, Keys key)
    {
        game.lastKeyboardState = new KeyboardState();
        game.currentKeyboardState = new KeyboardState(key);
        obj.Update(NewFrameTime(), 0);
        game.currentKeyboardState = new KeyboardState();
    }

    internal static FrameTime NewFrameTime()
    {
        FrameTime frameTime = new FrameTime();
        frameTime.Update(new GameTime(TimeSpan.Zero, TimeSpan.FromMilliseconds(16)));
        return frameTime;
    }

    // The action level's frame as MidGame.GameUpdate and SSMain.PostUpdate run it, with the given
    // keys held.
    internal static Vector2 LevelFrames(int count, params Keys[] keys)
    {
        for (int i = 0; i < count; i++)
        {
            game.lastKeyboardState = game.currentKeyboardState;
            game.currentKeyboardState = new KeyboardState(keys);
            FrameTime frameTime = NewFrameTime();
            game.actionLevel.GameUpdate(frameTime, false);
            game.actionLevel.GamePostUpdate(frameTime, false);
            game.actionLevel.GameUpdateReset();
        }
        game.currentKeyboardState = new KeyboardState();
        return game.playerList[0].PosSam;
    }

    [Fact]
    public void HeroFallsOntoTheGroundAndStays()
    {
        Vector2 start = game.playerList[0].PosSam;
        Vector2 landed = LevelFrames(120);
        Assert.InRange(landed.Y, 0f, start.Y - 1);
        Assert.Equal(landed, LevelFrames(60));
    }

    [Fact]
    public void MoveKeyRunsOnTheGroundAndJumpKeyJumps()
    {
        Vector2 landed = LevelFrames(120);
        Vector2 ran = LevelFrames(60, HeroObj.controlConfig[0].keyMoveRight);
        Assert.True(ran.X > landed.X + 1);
        Assert.Equal(landed.Y, ran.Y, 1);
        Assert.True(LevelFrames(10, HeroObj.controlConfig[0].keyJump).Y > landed.Y + 1);
    }

    [Fact]
    public void ShootButtonFiresTheMachinePistol()
    {
        LevelFrames(120);
        Assert.Equal(0, GameClasses.MPistolShot.shotList.CurrentLiving);
        game.currentGamePadStates[0] = new GamePadState(Vector2.Zero, Vector2.Zero, 0, 1, HeroObj.controlConfig[0].buttonShoot);
        LevelFrames(10);
        game.currentGamePadStates[0] = new GamePadState();
        Assert.True(GameClasses.MPistolShot.shotList.CurrentLiving > 0);
    }

    [Fact]
    public void WalkingIntoTheDamageVolumeKillsAndShowsTheDeathCover()
    {
        LevelFrames(120);
        LevelFrames(200, HeroObj.controlConfig[0].keyMoveLeft);
        Assert.True(game.playerList[0].IsDead());
        LevelFrames(200);
        Assert.Equal(MenuBase.STATES.ACTIVE, HudObj.staticHud.deathCover.CurrentState);
    }

    [Fact]
    public void AfterDeathTheLevelRestartsFromItsAutoSave()
    {
        Vector2 landed = LevelFrames(120);
        LevelFrames(200, HeroObj.controlConfig[0].keyMoveLeft);
        Assert.True(game.playerList[0].IsDead());
        // What the death cover does on the shoot button, then the next frame's update.
        Assert.True(game.QuickLoadGameData());
        game.GameUpdate(NewFrameTime());
        Assert.False(game.playerList[0].IsDead());
        Assert.Equal(landed.X, game.playerList[0].PosSam.X);
    }

    [Fact]
    public void AQuickSaveStillReachesItsObjectsAfterAnEnemyDiedAndTheLevelWasRebuilt()
    {
        Vector2 saved = LevelFrames(120);
        int heroId = game.playerList[0].id;
        game.QuickSaveThreaded(false);
        LevelFrames(30, HeroObj.controlConfig[0].keyMoveRight);
        // A killed enemy is deleted, so the level's destroy reaches it only as a dead object.
        FindFirst<FirecrackerSoldier>().Die();
        Assert.True(game.QuickLoadGameData(0));
        game.GameUpdate(NewFrameTime());
        Assert.Equal(heroId, game.playerList[0].id);
        Assert.Equal(saved, game.playerList[0].PosSam);
    }

    // The buttons of a menu, in their linked order.
    private static System.Collections.Generic.List<ButtonBase> Buttons(MenuBase menu)
    {
        System.Collections.Generic.List<ButtonBase> list = new System.Collections.Generic.List<ButtonBase>();
        for (ButtonBase b = menu.StartButton; !list.Contains(b); b = b.getNext(1))
        {
            list.Add(b);
        }
        return list;
    }

    private static MenuBase Open(MenuBase menu, Type subMenuType)
    {
        MenuChangeButton button = (MenuChangeButton)Buttons(menu).Find(b => b is MenuChangeButton && subMenuType.IsInstanceOfType(((MenuChangeButton)b).changeToMenu));
        button.onClick();
        return button.changeToMenu;
    }

    [Fact]
    public void PauseLoadGameListsAQuickSaveUnderItsLevelNameAndLoadsIt()
    {
        Vector2 saved = LevelFrames(120);
        game.QuickSaveThreaded(false);
        LevelFrames(30, HeroObj.controlConfig[0].keyMoveRight);
        NewGameMenu.cosmeticNames = null;   // as at the program's start
        MenuPause pause = game.frontMenuLevel.MenuTitleAccess.pauseMenu;
        Step(pause, Keys.None);
        Step(pause, Keys.Escape);
        QuickSaveButton listed = (QuickSaveButton)Open(pause, typeof(LoadQuickSaveMenu)).StartButton;
        // The list draws each save with its level's name (through this game's sprite batch: another
        // test class may have put its own in the shared one).
        LowGame.spriteBatch = new Microsoft.Xna.Framework.Graphics.SpriteBatch(game.GraphicsDevice);
        LowGame.SpriteBatchBegin();
        listed.Draw(game.graphics, game.debugDraw, game.camInfo);
        LowGame.spriteBatch.End();
        Assert.True(listed.loadQuickSave());
        game.GameUpdate(NewFrameTime());
        Assert.Equal(saved, game.playerList[0].PosSam);
    }

    [Fact]
    public void ContinueLoadLastQuickSaveLoadsTheNewestSaveOfTheContinuedLevel()
    {
        Vector2 saved = LevelFrames(120);
        game.QuickSaveThreaded(false);
        game.SavePersistData();
        game.ReturnToTitleMenu();
        game.CurrentLevelStr = "";          // as on the title after the program's start
        MenuTitle title = game.frontMenuLevel.MenuTitleAccess;
        Step(title, Keys.None);
        title.frontMenu.resetMenu();
        MenuBase continueMenu = Open(title.frontMenu, typeof(ContinueMenu));
        continueMenu.StartButton.onClick();
        FrameTime wait = new FrameTime();
        wait.Update(new GameTime(TimeSpan.Zero, TimeSpan.FromMilliseconds(300)));
        continueMenu.Update(wait, 0);
        game.GameUpdate(NewFrameTime());
        Assert.Equal(ChooseLevelMenu.levelStrNames[0], game.CurrentLevelStr);
        Assert.Equal(saved, game.playerList[0].PosSam);
    }

    [Fact]
    public void EscapePausesAndResumes()
    {
        MenuPause pause = game.frontMenuLevel.MenuTitleAccess.pauseMenu;
        Step(pause, Keys.None);
        Step(pause, Keys.Escape);
        Assert.True(game.FrameTimeAccess.Paused);
        Assert.Equal(MenuBase.STATES.ACTIVE, pause.CurrentState);
        Step(pause, Keys.None);
        Step(pause, Keys.Escape);
        Assert.False(game.FrameTimeAccess.Paused);
        Assert.Equal(MenuBase.STATES.INACTIVE, pause.CurrentState);
    }
}
