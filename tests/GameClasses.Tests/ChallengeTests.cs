using System;
using System.IO;
using GameClasses;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using SSGame;
using Xunit;

/// <summary>
/// The challenge levels, started as ChallengeMenu starts them, and the rules of the four kinds
/// (kill quota, kill time, race, time): the win, the loss and the results in `Challenges.sav`.
/// Needs a display.
/// </summary>
public class ChallengeTests : IDisposable
{
    private LevelTests levelTests = new LevelTests();
    private static SSMain game { get { return LevelTests.game; } }
    private string folder = Path.Combine(Path.GetTempPath(), "ChallengeTests_" + Guid.NewGuid().ToString("N"));
    private string oldName = MidGame.challengeFileName;

    public ChallengeTests()
    {
        Directory.CreateDirectory(folder);
        MidGame.challengeFileName = Path.Combine(folder, "Challenges.sav");
        for (int i = 0; i < game.challengeScores.Length; i++)
        {
            game.challengeScores[i] = null;
            game.challengesCompleted[i] = false;
        }
    }

    public void Dispose()
    {
        MidGame.challengeFileName = oldName;
        Directory.Delete(folder, true);
        levelTests.Dispose();
    }

    // Starts challenge `index` as ChallengeMenu does once its wait is over; returns its volume.
    private static T StartChallenge<T>(int index) where T : ChallengeVolumeBase
    {
        ChallengeMenu.levelIndex = index;
        game.LoadState = MidGame.LOAD_STATE.MENU_LOAD_AND_PREP;
        game.StartNewGameReal(ChallengeMenu.challengeStrNames[index], true);
        // The program's first frame after a load: its step holds the load time (at most 500 ms).
        FrameTime frameTime = new FrameTime();
        frameTime.Update(new GameTime(TimeSpan.Zero, TimeSpan.FromMilliseconds(500)));
        game.actionLevel.GameUpdate(frameTime, false);
        game.actionLevel.GamePostUpdate(frameTime, false);
        game.actionLevel.GameUpdateReset();
        LevelTests.LevelFrames(2);
        return (T)game.CurrentChallenge;
    }

    private static HeroObj Hero { get { return game.playerList[0]; } }

    [Fact]
    public void EveryChallengeLevelStartsWithItsVolume()
    {
        for (int i = 0; i < ChallengeMenu.challengeStrNames.Length; i++)
        {
            ChallengeVolumeBase challenge = StartChallenge<ChallengeVolumeBase>(i);
            Assert.Equal(i, challenge.ChallengeId);
            // The hero lands on the floor (top at y 0) and stays alive.
            Assert.InRange(LevelTests.LevelFrames(60).Y, 0f, 100f);
            Assert.False(Hero.IsDead());
        }
    }

    // Frames with the camera on the hero (objects update near the camera), keys held.
    private static void Frames(int count, params Keys[] keys)
    {
        for (int i = 0; i < count; i++)
        {
            game.camInfo.Pos = -Hero.PosSam;
            LevelTests.LevelFrames(1, keys);
        }
    }

    // Shoots left and right in turns (the spawners are on both sides) until the challenge ends.
    private static void ShootUntilComplete(ChallengeVolumeBase challenge)
    {
        for (int k = 0; k < 40 && !challenge.ChallengeComplete; k++)
        {
            game.currentGamePadStates[0] = new GamePadState(Vector2.Zero, (k % 2 == 0 ? 1 : -1) * Vector2.UnitX, 0, 1, HeroObj.controlConfig[0].buttonShoot);
            Frames(50);
        }
        game.currentGamePadStates[0] = new GamePadState();
    }

    // The score of challenge `index` as the next start of the program reads it from Challenges.sav.
    private static ScoreBase SavedScore(int index)
    {
        game.challengeScores[index] = null;
        game.challengesCompleted[index] = false;
        game.LoadGameData();
        Assert.True(game.challengesCompleted[index]);
        return game.challengeScores[index];
    }

    // The hero dies before the challenge is won: the death cover shows the failure, nothing is
    // completed.
    private static void DiesAndFails(ChallengeVolumeBase challenge)
    {
        Hero.killPlayer();
        Frames(200);
        Assert.False(challenge.ChallengeSuccess);
        Assert.False(game.challengesCompleted[challenge.ChallengeId]);
        Assert.Equal(MenuBase.STATES.ACTIVE, HudObj.staticHud.deathCover.CurrentState);
    }

    [Fact]
    public void KillQuotaMetWinsAndSavesTheMostKills()
    {
        ChallengeKillQuota challenge = StartChallenge<ChallengeKillQuota>(0);
        ShootUntilComplete(challenge);
        Assert.True(challenge.ChallengeSuccess);
        Assert.False(Hero.IsDead());
        Assert.True(((KillScore)SavedScore(0)).MostKills >= challenge.KillQuota);
    }

    [Fact]
    public void KillQuotaLostWhenTheHeroDiesFirst()
    {
        DiesAndFails(StartChallenge<ChallengeKillQuota>(1));
    }

    [Fact]
    public void KillTimeQuotaMetInTimeWinsAndSavesTimeAndKills()
    {
        ChallengeKillTime challenge = StartChallenge<ChallengeKillTime>(3);
        ShootUntilComplete(challenge);
        Assert.True(challenge.ChallengeSuccess);
        KillTimeScore score = (KillTimeScore)SavedScore(3);
        Assert.InRange(score.BestTime, 1f, challenge.KillTimeLimit);
        Assert.True(score.MostKills >= challenge.KillQuota);
    }

    [Fact]
    public void KillTimeLostWhenTheTimeRunsOut()
    {
        ChallengeKillTime challenge = StartChallenge<ChallengeKillTime>(6);
        challenge.KillTimeLimit = 1000f;
        Frames(100);
        Assert.True(challenge.ChallengeComplete);
        Assert.False(challenge.ChallengeSuccess);
        Assert.True(Hero.IsDead());
        Assert.False(game.challengesCompleted[6]);
    }

    [Fact]
    public void RaceEndReachedInTimeWinsAndSavesTheTime()
    {
        ChallengeRace challenge = StartChallenge<ChallengeRace>(8);
        Frames(1000, HeroObj.controlConfig[0].keyMoveRight);
        Assert.True(challenge.ChallengeSuccess);
        Assert.True(Hero.IsDead());
        Assert.InRange(((TimeScore)SavedScore(8)).BestTime, 1f, challenge.RaceTimeLimit);
    }

    [Fact]
    public void RaceLostWhenTheTimeRunsOut()
    {
        ChallengeRace challenge = StartChallenge<ChallengeRace>(10);
        challenge.RaceTimeLimit = 1000f;
        Frames(100);
        Assert.True(challenge.ChallengeComplete);
        Assert.False(challenge.ChallengeSuccess);
        Assert.True(Hero.IsDead());
        Assert.False(game.challengesCompleted[10]);
    }

    [Fact]
    public void TimeSurvivedWinsAndSavesTheTime()
    {
        ChallengeTime challenge = StartChallenge<ChallengeTime>(2);
        challenge.TimeLimit = 1000f;
        Frames(100);
        Assert.True(challenge.ChallengeSuccess);
        Assert.False(Hero.IsDead());
        Assert.True(((TimeScore)SavedScore(2)).BestTime > 1000f);
    }

    [Fact]
    public void TimeLostWhenTheHeroDiesFirst()
    {
        DiesAndFails(StartChallenge<ChallengeTime>(5));
    }
}
