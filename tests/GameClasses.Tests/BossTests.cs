using System;
using CloudberryKingdom;
using GameClasses;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using ProjectMercury.GameClasses;
using SSGame;
using Tharsis.Game;
using Xunit;

/// <summary>
/// The boss fights right of x 6000 in their story levels: each wakes when the hero walks into its
/// intro movie (x 6200), and when it is dead its beacon flies out; shot down, the beacon sends the
/// hero through the level's exit. Needs a display.
/// </summary>
public class BossTests : IDisposable
{
    private LevelTests levelTests = new LevelTests();
    private static SSMain game { get { return LevelTests.game; } }

    public BossTests()
    {
        // The bosses keep handles on their looping cues (jets, blades): the fights run with the
        // sounds loaded, as the program runs them.
        game.FileManAccess.LoadAudio("Kitty.xgs", "Wave Bank.xwb", "Sound Bank.xsb");
        game.debugSoundOn = true;
        // The title menu sets the player whose buttons answer the movies' talk prompts.
        MenuBase.menuPlayerIndex = 0;
    }

    public void Dispose()
    {
        // The sounds go again, as the test games run without them (an open audio engine keeps
        // others from opening theirs).
        GameFileMan files = game.FileManAccess;
        files.soundBank.Dispose();
        files.soundBank = null;
        files.waveBank.Dispose();
        files.waveBank = null;
        files.audioEngine.Dispose();
        files.audioEngine = null;
        game.debugSoundOn = false;
        game.currentGamePadStates[0] = new GamePadState();
        // As the return to the title clears them: a test may end in the middle of a movie, or
        // with the zoom the dead general locks.
        MidGame.MoviePlaying = false;
        MidGame.BossCurrent = null;
        game.camInfo.UnlockGameZoom();
        levelTests.Dispose();
    }

    // Starts the level with the hero left of the intro, and walks him into it (jumping, as over
    // the hamster's arena wall).
    private static HeroObj WalkIntoIntro(string level)
    {
        LevelTests.StartLevel(level);
        HeroObj hero = game.playerList[0];
        hero.PosSam = new Vector2(5900, 100);
        game.camInfo.Pos = -hero.PosSam;
        LevelTests.LevelFrames(30);
        LevelTests.LevelFrames(60, HeroObj.controlConfig[0].keyMoveRight, HeroObj.controlConfig[0].keyJump);
        LevelTests.LevelFrames(40, HeroObj.controlConfig[0].keyMoveRight);
        return hero;
    }

    // Frames until the condition holds (at most count); true when it did.
    private static bool FramesUntil(int count, Func<bool> condition)
    {
        for (int i = 0; i < count && !condition(); i++)
        {
            LevelTests.LevelFrames(1);
        }
        return condition();
    }

    private static void Hit(GameObj target, float amount)
    {
        DamageInfo damage = new DamageInfo();
        damage.Setup(amount, target.Pos + new Vector2(-50, 10), -Vector2.UnitX, null, DamageInfo.Style.CONTACT, game.playerList[0]);
        target.DamageHit(damage);
    }

    private static BossVolume Stage(string name)
    {
        BossVolume found = null;
        GameObj.RecursiveCall(game.actionLevel.GameObjList, o => { if (o is BossVolume && ((BossVolume)o).Name == name) found = (BossVolume)o; });
        return found;
    }

    // The hero holds the shoot button, aiming with the right stick.
    private static void Shoot(Vector2 aim)
    {
        game.currentGamePadStates[0] = new GamePadState(Vector2.Zero, aim, 0, 1, HeroObj.controlConfig[0].buttonShoot);
    }

    [Fact]
    public void GorillaWakesWhenTheHeroWalksIntoItsIntroAndHurtsHim()
    {
        HeroObj hero = WalkIntoIntro("egyptboss");
        GorillaBoss gorilla = LevelTests.FindFirst<GorillaBoss>();
        Assert.True(FramesUntil(200, () => gorilla.CurrentState != Enemy.STATES.TRIGGER_WAIT));
        Assert.Same(gorilla, MidGame.BossCurrent);
        Assert.True(FramesUntil(1500, () => hero.Health < hero.HealthMax));
    }

    [Fact]
    public void GorillaSwitchesOnAStageVolumeAtEachHealthMark()
    {
        WalkIntoIntro("egyptboss");
        GorillaBoss gorilla = LevelTests.FindFirst<GorillaBoss>();
        FramesUntil(200, () => gorilla.CurrentState != Enemy.STATES.TRIGGER_WAIT);
        Hit(gorilla, gorilla.HealthMax * 0.2f);
        Assert.False(Stage("Stage1Vol").isActive());
        Hit(gorilla, gorilla.HealthMax * 0.1f);
        Assert.True(Stage("Stage1Vol").isActive());
        Assert.False(Stage("Stage2Vol").isActive());
        Hit(gorilla, gorilla.HealthMax * 0.25f);
        Assert.True(Stage("Stage2Vol").isActive());
    }

    [Fact]
    public void HamsterComesOutOfItsTubeRollingAndLeavesItsWheelAtThreeQuartersHealth()
    {
        WalkIntoIntro("hamsterboss");
        HamsterBoss hamster = LevelTests.FindFirst<HamsterBoss>();
        Assert.True(FramesUntil(3000, () => hamster.CurrentState == Enemy.STATES.RUN));
        Assert.Same(hamster, MidGame.BossCurrent);
        Hit(hamster, hamster.HealthMax * 0.2f);
        Assert.Equal(Enemy.STATES.RUN, hamster.CurrentState);
        // Out of its broken wheel, it walks to the tube nearest the hero and crawls up into it
        // (hit on the floor: a wheel bouncing high above the hero aims its barf at him instead).
        Assert.True(FramesUntil(300, () => hamster.Pos.Y < 200));
        Hit(hamster, hamster.HealthMax * 0.1f);
        Assert.True(Stage("Stage1Vol").isActive());
        Assert.True(FramesUntil(1500, () => hamster.CurrentState == Enemy.STATES.ENTERING_TUBE));
        Assert.True(FramesUntil(600, () => hamster.CurrentState == Enemy.STATES.IN_TUBE));
    }

    [Fact]
    public void BiomechBossShotByTheHeroDiesAndItsBeaconShotDownLeadsToTheNextLevel()
    {
        LevelTests.StartLevel("level3");
        BiomechBaseBoss biomech = LevelTests.FindFirst<BiomechBaseBoss>();
        BossBeacon beacon = LevelTests.FindFirst<BossBeacon>();
        HeroObj hero = game.playerList[0];
        hero.PosSam = new Vector2(6300, 100);
        game.camInfo.Pos = -hero.PosSam;
        LevelTests.LevelFrames(30);
        Shoot(Vector2.UnitX);
        Assert.True(FramesUntil(600, () => biomech.IsDead()));
        game.currentGamePadStates[0] = new GamePadState();
        // The beacon flies out of the boss to its spot (shots still flying may bring it down on
        // the way); the hero shoots it there.
        Assert.True(FramesUntil(300, () => beacon.CurrentState == Enemy.STATES.IDLE || beacon.CurrentState == Enemy.STATES.DIE));
        Assert.Null(game.nextLevelStr);
        Shoot(Vector2.UnitX);
        Assert.True(FramesUntil(3000, () => beacon.CurrentState != Enemy.STATES.IDLE));
        game.currentGamePadStates[0] = new GamePadState();
        Assert.True(FramesUntil(600, () => game.nextLevelStr != null));
        Assert.Equal("level4", game.nextLevelStr);
    }

    [Fact]
    public void ArmoredThalasFliesAtTheHeroAndThrowsGrenades()
    {
        HeroObj hero = WalkIntoIntro("level7");
        Thalas thalas = LevelTests.FindFirst<Thalas>();
        Assert.True(FramesUntil(200, () => thalas.CurrentState != Enemy.STATES.TRIGGER_WAIT));
        Assert.True(FramesUntil(3000, () => thalas.CurrentState == Enemy.STATES.SHOOT));
        Assert.True(FramesUntil(300, () => GrenaderGrenade.ObjListAccess.CurrentLiving > 0));
    }

    [Fact]
    public void SheMechWalksInToTauntThenSwitchesOnAStageVolumeAtEachHealthMark()
    {
        WalkIntoIntro("level9");
        SheMech shemech = LevelTests.FindFirst<SheMech>();
        Assert.True(FramesUntil(300, () => shemech.CurrentState == Enemy.STATES.TAUNT_INTRO));
        Assert.True(FramesUntil(600, () => shemech.CurrentState != Enemy.STATES.TAUNT_INTRO));
        Hit(shemech, shemech.HealthMax * 0.3f);
        Assert.True(Stage("Stage1Vol").isActive());
        Assert.False(Stage("Stage2Vol").isActive());
        Hit(shemech, shemech.HealthMax * 0.3f);
        Assert.True(Stage("Stage2Vol").isActive());
    }

    [Fact]
    public void DeadGeneralFliesIntoTheFinalBossAndWakesIt()
    {
        WalkIntoIntro("finalboss");
        GeneralBoss general = LevelTests.FindFirst<GeneralBoss>();
        FinalBoss final = LevelTests.FindFirst<FinalBoss>();
        Assert.True(FramesUntil(300, () => MidGame.BossCurrent == general));
        Hit(general, general.HealthMax);
        Assert.Equal(Enemy.STATES.TRIGGER_WAIT, final.CurrentState);
        Assert.True(FramesUntil(2000, () => MidGame.BossCurrent == final));
        Assert.True(FramesUntil(60, () => general.CurrentState == Enemy.STATES.DEAD));
        Assert.True(FramesUntil(600, () => final.CurrentState != Enemy.STATES.SAFE_WAIT));
    }

    [Fact]
    public void FinalBossLosesItsMaskAtItsFirstHealthMarkAndItsBeaconRollsTheCredits()
    {
        WalkIntoIntro("finalboss");
        GeneralBoss general = LevelTests.FindFirst<GeneralBoss>();
        FinalBoss final = LevelTests.FindFirst<FinalBoss>();
        FinalBossBeacon beacon = LevelTests.FindFirst<FinalBossBeacon>();
        FramesUntil(300, () => MidGame.BossCurrent == general);
        Hit(general, general.HealthMax);
        FramesUntil(2000, () => MidGame.BossCurrent == final);
        FramesUntil(600, () => final.CurrentState != Enemy.STATES.SAFE_WAIT);
        Hit(final, final.HealthMax * 0.05f);
        Assert.NotEqual(Enemy.STATES.KNOCK_BACK, final.CurrentState);
        Hit(final, final.HealthMax * 0.06f);
        Assert.Equal(Enemy.STATES.KNOCK_BACK, final.CurrentState);
        Assert.True(Stage("Stage1Vol").isActive());
        Hit(final, final.HealthMax);
        Assert.True(FramesUntil(1000, () => beacon.CurrentState == Enemy.STATES.IDLE));
        int beaten = MidGame.heroPersist.BeatGameCount;
        Hit(beacon, beacon.HealthMax);
        Assert.True(FramesUntil(1000, () => beacon.rollCredits));
        Assert.Equal(beaten + 1, MidGame.heroPersist.BeatGameCount);
        Assert.True(Stage("CreditsFightTrigger").isActive());
    }
}
