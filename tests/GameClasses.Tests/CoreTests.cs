/*
 * Tests the frame timer's step arithmetic and the round trip of options through the save file.
 * Each test instance points MidGame's three save file names at a fresh temp folder in its
 * constructor, then restores them and deletes the folder in Dispose. Tests that need a game share
 * one lazily made MidGame, and the assembly attribute runs test classes one at a time because the
 * game state lives in statics.
 */
using System;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

// The game keeps its state in statics (LowGame.staticGame, MidGame options, HeroObj.controlConfig),
// so test classes must not run at the same time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The engine core: FrameTime's step and the options file written and read back through the
/// first commit's OptionsSave and ControlConfig.
/// Tests that make a game need a display (run under Xvfb).
/// </summary>
public class CoreTests : IDisposable
{
    private static MidGame game;
    private string folder = Path.Combine(Path.GetTempPath(), "CoreTests_" + Guid.NewGuid().ToString("N"));
    /// <summary>
    /// Field initializers run before the constructor body, so this captures the file names in force
    /// before the constructor swaps them.
    /// </summary>
    private string[] oldNames = { MidGame.optionsFileName, MidGame.persistFileName, MidGame.challengeFileName };

    public CoreTests()
    {
        Directory.CreateDirectory(folder);
        MidGame.optionsFileName = Path.Combine(folder, "Options.sav");
        MidGame.persistFileName = Path.Combine(folder, "Persist.sav");
        MidGame.challengeFileName = Path.Combine(folder, "Challenges.sav");
    }

    public void Dispose()
    {
        MidGame.optionsFileName = oldNames[0];
        MidGame.persistFileName = oldNames[1];
        MidGame.challengeFileName = oldNames[2];
        Directory.Delete(folder, true);
    }

    /// <summary>
    /// One MidGame for the whole process, made on first use. LowGame.staticGame is set on every
    /// access, so it refers to this game even if another test class changed it.
    /// </summary>
    private static MidGame Game
    {
        get
        {
            if (game == null)
            {
                game = new MidGame();
            }
            LowGame.staticGame = game;
            return game;
        }
    }

    /// <summary>
    /// Only the elapsed time is set; the total game time stays zero.
    /// </summary>
    private static GameTime Frame(double ms)
    {
        return new GameTime(TimeSpan.Zero, TimeSpan.FromMilliseconds(ms));
    }

    [Fact]
    public void StepFollowsSpeedModsAndStopsWhilePaused()
    {
        FrameTime frameTime = new FrameTime();
        frameTime.speedMod = 0.5f;
        frameTime.debugSpeedMod = 2f;
        // The step is elapsed × speedMod × debugSpeedMod: 16 × 0.5 × 2 = 16, then 20 × 1.5 × 2 =
        // 60.
        frameTime.Update(Frame(16));
        Assert.Equal(16f, frameTime.GetStep(), 3);

        frameTime.speedMod = 1.5f;
        frameTime.Update(Frame(20));
        Assert.Equal(60f, frameTime.GetStep(), 3);

        // While paused the step is zero, but the raw step still reports 16 and the speed mod in
        // force is kept in oldSpeedMod.
        frameTime.Pause(false);
        frameTime.Update(Frame(16));
        Assert.Equal(0f, frameTime.GetStep());
        Assert.Equal(16f, frameTime.GetStepNoMod(), 3);
        Assert.Equal(1.5f, frameTime.oldSpeedMod);

        frameTime.Unpause();
        frameTime.Update(Frame(10));
        Assert.Equal(30f, frameTime.GetStep(), 3);
        // totalSeconds sums the modified steps: 16 + 60 + 0 + 30 ms = 0.106 s.
        Assert.Equal(0.106f, frameTime.totalSeconds, 4);
    }

    [Fact]
    public void StepModeRunsOnlyTheGrantedFrames()
    {
        FrameTime frameTime = new FrameTime();
        // Pause(true) enters step mode, and ProgressStepCount(1) grants one frame: the first
        // update steps 16 and the next is frozen.
        frameTime.Pause(true);
        Assert.True(frameTime.StepMode);
        frameTime.ProgressStepCount(1);
        frameTime.Update(Frame(16));
        Assert.Equal(16f, frameTime.GetStep(), 3);
        frameTime.Update(Frame(16));
        Assert.Equal(0f, frameTime.GetStep());
    }

    [Fact]
    public void SettingsFileIsReadBack()
    {
        MidGame midGame = Game;
        midGame.MusicVolumeInt = 3;
        midGame.SFXVolumeInt = 7;
        MidGame.hudType = MidGame.HUD_TYPE.NUMBERS;
        MidGame.bloodType = MidGame.BLOOD_TYPE.OFF;
        MidGame.startResolutionWidth = 1024;
        MidGame.levelsUnlocked[2] = true;
        midGame.secretsUnlocked[11] = true;
        HeroObj.controlConfig[0].keyJump = Keys.Up;
        midGame.SaveGameData(0);

        // Different values are set before loading, so each assertion proves the file restored the
        // value rather than it surviving in memory.
        midGame.MusicVolumeInt = 10;
        midGame.SFXVolumeInt = 10;
        MidGame.hudType = MidGame.HUD_TYPE.BARS;
        MidGame.bloodType = MidGame.BLOOD_TYPE.RED;
        MidGame.startResolutionWidth = 1280;
        MidGame.levelsUnlocked[2] = false;
        midGame.secretsUnlocked[11] = false;
        HeroObj.controlConfig[0].keyJump = Keys.W;
        midGame.LoadGameData();

        Assert.Equal(3, midGame.MusicVolumeInt);
        Assert.Equal(7, midGame.SFXVolumeInt);
        Assert.Equal(MidGame.HUD_TYPE.NUMBERS, MidGame.hudType);
        Assert.Equal(MidGame.BLOOD_TYPE.OFF, MidGame.bloodType);
        Assert.Equal(1024, MidGame.startResolutionWidth);
        Assert.True(MidGame.levelsUnlocked[2]);
        Assert.True(midGame.secretsUnlocked[11]);
        Assert.Equal(Keys.Up, HeroObj.controlConfig[0].keyJump);
    }
}
