using System;
using System.IO;
using GameClasses;
using Microsoft.Xna.Framework;
using SSGame;
using Xunit;

/// <summary>
/// The first action level, started as New game starts it, from the shipped `level1` files.
/// Needs a display.
/// </summary>
public class LevelTests : IDisposable
{
    private class LevelGame : SSMain
    {
        public LevelGame() : base(new object[0])
        {
            debugLoadAudio = false;
            debugSoundOn = false;
        }

        public void Frame()
        {
            Update(new GameTime(TimeSpan.Zero, TimeSpan.FromMilliseconds(16)));
        }
    }

    private static LevelGame game;
    private string folder = Path.Combine(Path.GetTempPath(), "LevelTests_" + Guid.NewGuid().ToString("N"));
    private string[] oldNames = { MidGame.optionsFileName, MidGame.persistFileName };

    public LevelTests()
    {
        Directory.CreateDirectory(folder);
        MidGame.optionsFileName = Path.Combine(folder, "Options.sav");
        MidGame.persistFileName = Path.Combine(folder, "Persist.sav");
        if (game == null)
        {
            game = new LevelGame();
            game.RunOneFrame();
            game.LoadState = MidGame.LOAD_STATE.FADE_IN_MIVENOR;
            game.LoadState = MidGame.LOAD_STATE.MENU_LOAD_AND_PREP;
        }
        LowGame.staticGame = game;
        game.StartNewGameReal(ChooseLevelMenu.levelStrNames[0], false);
    }

    public void Dispose()
    {
        MidGame.optionsFileName = oldNames[0];
        MidGame.persistFileName = oldNames[1];
        Directory.Delete(folder, true);
    }

    [Fact]
    public void HeroStandsOnTheGround()
    {
        for (int i = 0; i < 120; i++)
        {
            game.Frame();
        }
        HeroObj hero = game.playerList[0];
        Assert.NotNull(hero);
        Assert.Equal(0f, hero.PosSam.Y, 1);
    }
}
