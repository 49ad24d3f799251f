using System;
using GameClasses;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using SSGame;
using Xunit;

/// <summary>
/// The story levels' talks (MovieDirectorVolume with a HUD talk), movies with actors and the
/// levels' music volumes. Needs a display.
/// </summary>
public class DialogMovieMusicTests : IDisposable
{
    private LevelTests levelTests = new LevelTests();
    private static SSMain game { get { return LevelTests.game; } }

    // The player who pressed start at the title (the HUD reads that pad's buttons to advance a talk).
    public DialogMovieMusicTests()
    {
        MenuBase.menuPlayerIndex = 0;
        DialogController.StopCurrentDialog();         // as the title does
    }

    public void Dispose()
    {
        MenuBase.menuPlayerIndex = -1;
        levelTests.Dispose();
    }

    // level1's talk is above its pickups: the hero jumps into it from the floor.
    private static void JumpAt(float x)
    {
        LevelTests.HeroAt(x);
        LevelTests.LevelFrames(30);
        for (int i = 0; i < 60 && !MidGame.MoviePlaying; i++)
            LevelTests.LevelFrames(1, HeroObj.controlConfig[0].keyJump);
    }

    // Waits for the line to be shown (frames slide in 500 ms, text fades in 800 ms), then presses
    // the menus key once.
    private static void NextLine()
    {
        LevelTests.LevelFrames(90);
        LevelTests.LevelFrames(1, HeroObj.controlConfig[0].keyMenus);
    }

    private static MovieActor Actor(MovieDirectorVolume director, int slot)
    {
        return director.movieActors[slot];
    }

    [Fact]
    public void WalkingIntoTheTalkShowsItsLinesOneByOneAndGivesTheHeroBack()
    {
        JumpAt(1300);
        LevelTests.LevelFrames(30);
        HudObj hud = HudObj.staticHud;
        Assert.True(MidGame.MoviePlaying);
        Assert.True(hud.TalkingWholeActive);
        Assert.Equal(0, hud.TalkingWholeIndex);
        // The dialog volume there is the current one and its repeater asked for its line.
        Assert.Equal(1300, DialogController.currentDialogVolume.Pos.X);
        Assert.Equal(1, DialogController.dialogLineIndex);
        for (int line = 1; line < 7; line++)
        {
            NextLine();
            Assert.Equal(line, hud.TalkingBitIndex);
        }
        NextLine();
        Assert.False(hud.TalkingWholeActive);
        LevelTests.LevelFrames(200);
        Assert.False(MidGame.MoviePlaying);
        Vector2 at = game.playerList[0].PosSam;
        Assert.True(LevelTests.LevelFrames(30, HeroObj.controlConfig[0].keyMoveRight).X > at.X + 1);
    }

    [Fact]
    public void PressesWhileALineFadesInDoNotSkipIt()
    {
        JumpAt(1300);
        LevelTests.LevelFrames(35);                  // frames in, the first line fading in
        LevelTests.LevelFrames(1, HeroObj.controlConfig[0].keyMenus);
        Assert.Equal(0, HudObj.staticHud.TalkingBitIndex);
        NextLine();
        Assert.Equal(1, HudObj.staticHud.TalkingBitIndex);
        // Fire held on shows the next line only: the lines after it wait for a new press.
        LevelTests.LevelFrames(90);
        game.currentGamePadStatesRaw[0] = new GamePadState(Vector2.Zero, Vector2.Zero, 0, 0, HeroObj.controlConfig[0].buttonShoot);
        LevelTests.LevelFrames(200);
        game.currentGamePadStatesRaw[0] = new GamePadState();
        Assert.Equal(2, HudObj.staticHud.TalkingBitIndex);
        // The talk ends, and the gun sees fire let go outside a movie (else it stays blocked).
        for (int line = 3; line < 8; line++)
            NextLine();
        LevelTests.LevelFrames(200);
        Assert.False(MidGame.MoviePlaying);
    }

    [Fact]
    public void MovieDrivesTheHeroAndItsActorsAndTheLevelGoesOn()
    {
        LevelTests.StartLevel("level2");
        HeroObj hero = LevelTests.HeroAt(1000);
        MovieDirectorVolume director = null;
        GameObj.RecursiveCall(game.actionLevel.GameObjList, o => { if (o is MovieDirectorVolume d && d.InUse()) director = d; });
        Assert.True(MidGame.MoviePlaying);
        Assert.Equal(1, Actor(director, 1).CurrentAnimIndex());       // the General talks
        Assert.Equal(0, Actor(director, 2).CurrentAnimIndex());
        NextLine();                                                   // all the others cheer
        Assert.Equal(0, Actor(director, 1).CurrentAnimIndex());
        Assert.Equal(1, Actor(director, 3).CurrentAnimIndex());
        Assert.True(hero.PosSam.X > 1100);                           // driven to the first stop
        for (int line = 2; line < 14; line++)
            NextLine();
        LevelTests.LevelFrames(300);
        Assert.False(MidGame.MoviePlaying);
        Assert.Null(game.nextLevelStr);
    }

    [Fact]
    public void MovieEndsIntoTheExitItLinks()
    {
        LevelTests.StartLevel("level3");
        LevelTests.HeroAt(7800);
        Assert.Equal(15, HudObj.staticHud.TalkingWholeIndex);
        for (int line = 0; line < 5; line++)
            NextLine();
        Assert.Null(game.nextLevelStr);
        LevelTests.LevelFrames(80);                                   // the screen fades 1000 ms
        Assert.Equal("level4", game.nextLevelStr);
    }

    [Fact]
    public void GnarrRunningIntoItsTriggerStartsTheMovieAndVanishesInItsDisappearVolume()
    {
        LevelTests.StartLevel("level2more");
        GnarrMovie gnarr = LevelTests.FindFirst<GnarrMovie>();
        game.playerList[0].PosSam = new Vector2(300, 100);                // left of the talk
        game.camInfo.Pos = -new Vector2(800, 100);
        LevelTests.LevelFrames(50);                                       // it runs at the hero
        Assert.False(MidGame.MoviePlaying);
        LevelTests.LevelFrames(20);
        Assert.True(MidGame.MoviePlaying);
        Assert.Equal(13, HudObj.staticHud.TalkingWholeIndex);
        Assert.False(gnarr.Deleted);
        LevelTests.LevelFrames(60);                                       // and runs off
        Assert.True(gnarr.Deleted);
    }

    [Fact]
    public void EachLevelsMusicVolumeTurnsTheActionMusicOn()
    {
        LevelTests.StartLevel("level2more");
        MusicObjVolume.actionMusicActive = false;
        LevelTests.HeroAt(200);
        Assert.True(MusicObjVolume.actionMusicActive);
    }

    /// <summary>
    /// The subtitle groups DialogController loads from Content/subtitles: a part per dialog line.
    /// </summary>
    [Fact]
    public void DialogControllerLoadsTheSubtitleGroups()
    {
        SubtitlePart[] parts = DialogController.subtitleGroups.List[0].subtitles;
        Assert.Equal(DialogController.dialogLines.Length - 1, parts.Length);
        Assert.Equal(DialogController.dialogLines[1].AudioName, parts[0].subtitle);
        Assert.Equal(3000f, parts[0].displayTime);
    }
}
