using System;
using System.IO;
using Game;
using GameClasses;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using SSGame;
using Xunit;

/// <summary>
/// The 18 story levels: each exit loads the next level, unlocks it and saves it; the secrets left
/// of each start. Needs a display.
/// </summary>
public class StoryLevelTests : IDisposable
{
    private LevelTests levelTests = new LevelTests();
    private static SSMain game { get { return LevelTests.game; } }

    public void Dispose()
    {
        levelTests.Dispose();
    }

    // Puts the hero at pos with the camera on it (objects update near the camera).
    private static void HeroAt(Vector2 pos)
    {
        game.playerList[0].PosSam = pos;
        game.camInfo.Pos = -pos;
    }

    private static MessageVolume SecretVolume(int secretIndex)
    {
        MessageVolume found = null;
        GameObj.RecursiveCall(game.actionLevel.GameObjList,
                              o => { if (o is MessageVolume m && m.SecretIndex == secretIndex) found = m; });
        return found;
    }

    [Fact]
    public void ExitVolumeLoadsTheNextLevelAndSavesItsUnlockAndTheContinueLevel()
    {
        MidGame.levelsUnlocked[1] = false;
        LoadLevelVolume exit = LevelTests.FindFirst<LoadLevelVolume>();
        HeroAt(exit.Pos);
        LevelTests.LevelFrames(10);
        Assert.Equal("level2", game.nextLevelStr);

        // The game's own frame runs the queued level change.
        FrameTime frameTime = new FrameTime();
        frameTime.Update(new GameTime(TimeSpan.Zero, TimeSpan.FromMilliseconds(16)));
        game.GameUpdate(frameTime);
        Assert.Equal("level2", game.currentLevelStr);
        Assert.Equal("level2more", LevelTests.FindFirst<LoadLevelVolume>().NewLevelName);
        Assert.NotNull(game.playerList[0]);

        // Read back as the next start reads it: the unlock from Options.sav, Continue's level
        // from Persist.sav.
        MidGame.levelsUnlocked[1] = false;
        game.LoadGameData();
        Assert.True(MidGame.levelsUnlocked[1]);
        Assert.True(game.loadValid);
        Assert.Equal("level2", game.loadedLevelStr);
    }

    // level4's update volume (x 3000) halves the update ranges at the program's zoom (1): level4's
    // floor still holds the hero there, and the next level, reached through the exit, starts
    // with the default ranges and its floor holds him.
    [Fact]
    public void Level4sUpdateModifierHoldsItsFloorAndEndsWithTheLevel()
    {
        // The volumes set the modifier of the camera made last (another test class's game's).
        CamInfo.thisCamInfo = game.camInfo;
        LevelTests.StartLevel("level4");
        game.camInfo.Zoom = 1f;
        HeroAt(new Vector2(3000, 100));
        LevelTests.LevelFrames(2);
        Assert.Equal(2f, game.camInfo.UpdateModifier);
        foreach (float x in new[] { 3000f, 5000f, 7000f })
        {
            HeroAt(new Vector2(x, 100));
            Assert.InRange(LevelTests.LevelFrames(60).Y, 0f, 100f);
        }
        HeroAt(LevelTests.FindFirst<LoadLevelVolume>().Pos);
        LevelTests.LevelFrames(10);
        game.GameUpdate(LevelTests.NewFrameTime());
        Assert.Equal("egyptboss", game.currentLevelStr);
        Assert.Equal(1f, game.camInfo.UpdateModifier);
        game.camInfo.Zoom = 1f;
        HeroAt(new Vector2(1000, 100));
        Assert.InRange(LevelTests.LevelFrames(60).Y, 0f, 100f);
    }

    [Fact]
    public void EveryStoryLevelStartsTheHeroAndChainsToTheNextOrEndsTheGame()
    {
        string[] names = ChooseLevelMenu.levelStrNames;
        for (int i = 0; i < names.Length; i++)
        {
            LevelTests.StartLevel(names[i]);
            Assert.Equal(names[i], game.currentLevelStr);
            Assert.True(game.HeroLevelActive, names[i]);
            // The program's first frame after a load: its step holds the load time (at most
            // 500 ms). The hero lands on the floor (top at y 0).
            FrameTime frameTime = new FrameTime();
            frameTime.Update(new GameTime(TimeSpan.Zero, TimeSpan.FromMilliseconds(500)));
            game.actionLevel.GameUpdate(frameTime, false);
            game.actionLevel.GamePostUpdate(frameTime, false);
            game.actionLevel.GameUpdateReset();
            Assert.InRange(LevelTests.LevelFrames(5).Y, 0f, 100f);
            LoadLevelVolume exit = LevelTests.FindFirst<LoadLevelVolume>();
            if (i < names.Length - 1)
            {
                Assert.Equal(names[i + 1], exit.NewLevelName);
            }
            else
            {
                Assert.Null(exit);
                GameEndingVolume ending = LevelTests.FindFirst<GameEndingVolume>();
                HeroAt(ending.Pos);
                LevelTests.LevelFrames(2);
                Assert.True(ending.isActive());
            }
        }
    }

    [Fact]
    public void HeroStandsOnTheFloorAndEscapePausesFarFromTheStart()
    {
        LevelTests.StartLevel("level2");
        HeroAt(new Vector2(6900, 100));
        Assert.InRange(LevelTests.LevelFrames(120).Y, 0f, 99f);
        MenuPause pause = game.frontMenuLevel.MenuTitleAccess.pauseMenu;
        // The menu's frames as SSMain runs them, then with Escape newly pressed.
        foreach (Keys key in new[] { Keys.None, Keys.Escape })
        {
            game.lastKeyboardState = new KeyboardState();
            game.currentKeyboardState = new KeyboardState(key);
            FrameTime frameTime = LevelTests.NewFrameTime();
            game.frontMenuLevel.GameUpdate(frameTime, true);
            game.frontMenuLevel.GamePostUpdate(frameTime, true);
            game.frontMenuLevel.GameUpdateReset();
        }
        Assert.True(game.FrameTimeAccess.Paused);
        game.currentKeyboardState = new KeyboardState();
        pause.CurrentState = MenuBase.STATES.INACTIVE;
        game.FrameTimeAccess.Unpause();
    }

    [Fact]
    public void FoundSecretIsSavedAndStartsItsLevelAtTheSecret()
    {
        LevelTests.StartLevel("level2");
        int secret = (int)SecretsMenu.SECRETS.GUN_STASH;
        game.secretsUnlocked[secret] = false;
        // Walked into from the right, on the floor left of the start.
        MessageVolume volume = SecretVolume(secret);
        HeroAt(volume.Pos + new Vector2(400, 0));
        LevelTests.LevelFrames(150, Keys.A);
        game.secretsUnlocked[secret] = false;
        game.LoadGameData();
        Assert.True(game.secretsUnlocked[secret]);

        // As SecretDetailMenu starts it: the level, with the hero at that secret.
        game.StartNewGameReal("level2", false, secret);
        Assert.True(game.isSecretLoad);
        Assert.Equal(SecretVolume(secret).Pos, game.playerList[0].PosSam);
    }
}
