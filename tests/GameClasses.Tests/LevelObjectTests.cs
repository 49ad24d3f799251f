using System;
using CloudberryKingdom;
using GameClasses;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using SSGame;
using Xunit;

/// <summary>
/// The level objects and volumes of the story levels (x 1500..4000 of level2..level5).
/// Needs a display.
/// </summary>
public class LevelObjectTests : IDisposable
{
    private LevelTests levelTests = new LevelTests();
    private static SSMain game { get { return LevelTests.game; } }

    // Doors and volumes play their cues as the program does, with its sound bank.
    public LevelObjectTests()
    {
        if (game.FileManAccess.soundBank == null)
            game.FileManAccess.LoadAudio("Kitty.xgs", "Wave Bank.xwb", "Sound Bank.xsb");
        game.debugSoundOn = true;
    }

    public void Dispose()
    {
        game.debugSoundOn = false;
        levelTests.Dispose();
    }

    private static GameObj Find(int id)
    {
        GameObj found = null;
        game.actionLevel.FindGameObj(id, ref found);
        return found;
    }

    // Puts the hero at x, the camera on it, and lets the hero land.
    private static HeroObj HeroAt(float x)
    {
        HeroObj hero = game.playerList[0];
        hero.PosSam = new Vector2(x, 100);
        game.camInfo.Pos = -hero.PosSam;
        LevelTests.LevelFrames(30);
        return hero;
    }

    private static Vector2 Walk(int frames, Keys key)
    {
        return LevelTests.LevelFrames(frames, key);
    }

    private static Keys Right { get { return HeroObj.controlConfig[0].keyMoveRight; } }

    [Fact]
    public void FloorSwitchOpensItsDoorAndTheShotSwitchOpensTheNext()
    {
        LevelTests.StartLevel("level2");
        HeroAt(1300);
        // The floor switch's door lets the hero by; the next door holds until the switch it passed is
        // shot.
        float stopped = Walk(200, Right).X;
        Assert.True(LevelTests.FindFirst<FloorSwitch>().isActive());
        Assert.InRange(stopped, 1900, 2260);
        game.currentGamePadStates[0] = new GamePadState(Vector2.Zero, -Vector2.UnitX, 0, 1, HeroObj.controlConfig[0].buttonShoot);
        LevelTests.LevelFrames(150);
        game.currentGamePadStates[0] = new GamePadState();
        Assert.True(LevelTests.FindFirst<ShootSwitch>().isActive());
        LevelTests.LevelFrames(60);
        Assert.True(Walk(100, Right).X > 2400);
    }

    [Fact]
    public void TriggerVolumeHidesTheWallAndShowsThePlatform()
    {
        LevelTests.StartLevel("level2");
        EnvTriggerObj platform = LevelTests.FindFirst<EnvTriggerMaxilla>();
        HeroAt(2350);
        Assert.False(LevelTests.FindFirst<TriggerVolume>().isActive());
        Walk(100, Right);
        Assert.True(LevelTests.FindFirst<TriggerVolume>().isActive());
        Assert.False(platform.DrawOn);
        Assert.True(Walk(60, Right).X > 2800);
    }

    [Fact]
    public void HeroRidesTheMovingPlatform()
    {
        LevelTests.StartLevel("level2");
        MovingPlatform platform = LevelTests.FindFirst<MovingPlatform>();
        HeroObj hero = HeroAt(platform.Pos.X);
        float start = hero.PosSam.X;
        float platformStart = platform.Pos.X;
        float rode = LevelTests.LevelFrames(60).X;
        Assert.True(rode - start > 100);
        Assert.Equal(platform.Pos.X - platformStart, rode - start, 0);
    }

    [Theory]
    [InlineData("level2")]
    [InlineData("level3")]
    [InlineData("level4")]
    [InlineData("level5")]
    [InlineData("level2")]
    [InlineData("level3")]
    [InlineData("level4")]
    [InlineData("level5")]
    public void Explore(string level)
    {
        LevelTests.StartLevel(level);
        HeroObj hero = HeroAt(1400);
        for (int i = 0; i < 16; i++)
        {
            LevelTests.LevelFrames(30, HeroObj.controlConfig[0].keyMoveRight);
            Console.WriteLine(level + " x " + hero.PosSam + " health " + hero.Health);
        }
    }
}
