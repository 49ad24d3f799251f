using System;
using GameClasses;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using ProjectMercury.GameClasses;
using SSGame;
using Xunit;

/// <summary>
/// The boss fights right of x 6000 in their story levels: each wakes when the hero walks into its
/// intro movie (x 6200). The test games run without sounds, so only the bosses that keep no
/// looping cue are fought here (the gorilla, the final boss and the beacons start theirs). Needs
/// a display.
/// </summary>
public class BossTests : IDisposable
{
    private LevelTests levelTests = new LevelTests();
    private static SSMain game { get { return LevelTests.game; } }

    public BossTests()
    {
        // The title menu sets the player whose buttons answer the movies' talk prompts.
        MenuBase.menuPlayerIndex = 0;
        // The update ranges follow the camera of the game made last (another test class's).
        CamInfo.thisCamInfo = game.camInfo;
        ClearMovies();
    }

    // As the return to the title clears them: a test may end in the middle of a movie, or with
    // a zoom locked.
    private static void ClearMovies()
    {
        MidGame.MoviePlaying = false;
        MidGame.NonHeroMoviePlaying = false;
        MidGame.BossCurrent = null;
        game.camInfo.UnlockGameZoom();
    }

    public void Dispose()
    {
        HeroObj.Invincible = false;
        game.currentGamePadStates[0] = new GamePadState();
        ClearMovies();
        levelTests.Dispose();
    }

    // Starts the level with the hero left of the intro, and walks him into it (jumping, as over
    // the hamster's arena wall).
    private static HeroObj WalkIntoIntro(string level)
    {
        LevelTests.StartLevel(level);
        HudObj.staticHud.ClearTalkingWhole();
        HeroObj hero = LevelTests.HeroAt(5900);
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

    // Quick saved as it starts to die, then quick loaded, a boss does not take the boss bar back.
    // (Its own entry, as MidGame.QuickLoadObjects reads it: the boss levels' beacons play cues on
    // a load, which the test game, sound off, has not.)
    private static void DiesAndQuickLoadsWithoutTheBossBar(Enemy boss)
    {
        Hit(boss, boss.HealthMax);
        Assert.Equal(Enemy.STATES.DIE, boss.CurrentState);
        System.IO.MemoryStream save = new System.IO.MemoryStream();
        boss.QuickSave(new System.IO.BinaryWriter(save));
        save.Position = 0;
        System.IO.BinaryReader load = new System.IO.BinaryReader(save);
        int id = -1;
        string type = null;
        GameObj.loadId(load, ref id, ref type);
        boss.QuickLoad(load);
        Assert.Equal(Enemy.STATES.DIE, boss.CurrentState);
        Assert.Null(MidGame.BossCurrent);
    }

    private static BossVolume Stage(string name)
    {
        BossVolume found = null;
        GameObj.RecursiveCall(game.actionLevel.GameObjList, o => { if (o is BossVolume && ((BossVolume)o).Name == name) found = (BossVolume)o; });
        return found;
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

    // The wheel turns at either arena wall, also at the one far from a hero standing by the
    // other (out of the camera's update range a wall would not collide). The program's camera
    // holds the level's zoom, 1 (its least), which sets that range.
    [Fact]
    public void HamsterWheelTurnsAtTheWallFarFromTheHero()
    {
        WalkIntoIntro("hamsterboss");
        HamsterBoss hamster = LevelTests.FindFirst<HamsterBoss>();
        Assert.True(FramesUntil(3000, () => hamster.CurrentState == Enemy.STATES.RUN));
        Assert.Equal(-1, hamster.FacingDirX);
        game.camInfo.Zoom = 1f;
        LevelTests.HeroAt(7850);
        Assert.True(FramesUntil(1500, () => hamster.FacingDirX == 1));
        Assert.True(hamster.Pos.X > 6100);
        DiesAndQuickLoadsWithoutTheBossBar(hamster);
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
        // Many small hits, as the laser's: the health steps onto each mark (75, 50, 25 %) and on
        // below it.
        string[] stages = { "Stage1Vol", "Stage2Vol", "Stage3Vol" };
        for (int i = 0; i < stages.Length; i++)
        {
            float mark = shemech.HealthMax * (0.75f - 0.25f * i);
            for (int hits = 0; hits < 200 && shemech.Health >= mark; hits++)
                Hit(shemech, 5);
            Assert.True(Stage(stages[i]).isActive(), stages[i]);
            if (i + 1 < stages.Length)
                Assert.False(Stage(stages[i + 1]).isActive());
        }
        DiesAndQuickLoadsWithoutTheBossBar(shemech);
    }

    [Fact]
    public void BiomechBossShootsItsLaserAtTheHero()
    {
        // Near it, past the worms (they play a cue the test game has not).
        LevelTests.StartLevel("level3");
        HudObj.staticHud.ClearTalkingWhole();
        game.playerList[0].PosSam = new Vector2(6600, 100);
        game.camInfo.Pos = -game.playerList[0].PosSam;
        BiomechBaseBoss boss = LevelTests.FindFirst<BiomechBaseBoss>();
        Assert.True(FramesUntil(1500, () => boss.CurrentState == Enemy.STATES.SHOOT));
        Assert.True(FramesUntil(200, () => BiomechLaser.ObjListAccess.CurrentLiving > 0));
    }

    [Fact]
    public void GeneralFloatsThenShootsAnExplosionAtTheHero()
    {
        WalkIntoIntro("finalboss");
        GeneralBoss general = LevelTests.FindFirst<GeneralBoss>();
        Assert.True(FramesUntil(1500, () => general.CurrentState == Enemy.STATES.FLY));
        Assert.True(FramesUntil(600, () => general.CurrentState == Enemy.STATES.SHOOT));
        Assert.True(FramesUntil(200, () => BananaExplosion.explodeList.CurrentLiving > 0));
    }

    // The gorilla's attack cycle widens at its first health mark: above three quarters it shoots
    // its eye laser, swipes and throws grenades; below, it also shoots its saw blade. (Woken here
    // without its intro, which starts its jet cue: the test game has no sounds.)
    [Fact]
    public void GorillaShootsItsLaserThenAddsItsSawBladeAtThreeQuartersHealth()
    {
        LevelTests.StartLevel("egyptboss");
        LevelTests.HeroAt(5900);
        HeroObj.Invincible = true;
        CloudberryKingdom.GorillaBoss gorilla = LevelTests.FindFirst<CloudberryKingdom.GorillaBoss>();
        gorilla.CurrentState = Enemy.STATES.HOVER;
        Assert.True(FramesUntil(600, () => GorillaLaser.ObjListAccess.CurrentLiving > 0));
        Assert.True(FramesUntil(3000, () => gorilla.CurrentAttack == CloudberryKingdom.GorillaBoss.ATTACKS.SHOOT_GRENADES));
        Assert.False(FramesUntil(1500, () => gorilla.CurrentAttack == CloudberryKingdom.GorillaBoss.ATTACKS.SHOOT_BLADE));
        Hit(gorilla, gorilla.HealthMax * 0.3f);
        Assert.True(Stage("Stage1Vol").isActive());
        Assert.True(FramesUntil(3000, () => gorilla.CurrentAttack == CloudberryKingdom.GorillaBoss.ATTACKS.SHOOT_BLADE));
        Assert.True(FramesUntil(300, () => Game.GorillaSawBlade.ObjListAccess.CurrentLiving > 0));
        DiesAndQuickLoadsWithoutTheBossBar(gorilla);
    }

    // Shot dead by the hero's rockets (level with his gun), the general plays its dying movie,
    // then its fly movie, and warps the final boss in as it flies into its chest (the fight
    // starts on arrival, with jet and blade cues the test game, sound off, has not).
    [Fact]
    public void GeneralShotDeadWarpsTheFinalBossIn()
    {
        LevelTests.StartLevel("finalboss");
        HudObj.staticHud.ClearTalkingWhole();
        HeroObj hero = LevelTests.HeroAt(6300);
        GeneralBoss general = LevelTests.FindFirst<GeneralBoss>();
        Tharsis.Game.FinalBoss boss = LevelTests.FindFirst<Tharsis.Game.FinalBoss>();
        HeroObj.Invincible = true;
        hero.TurnOnCheats();
        hero.SetWeapon(HeroPersist.WEAPON_ROCKETLAUNCHER, true);
        game.currentGamePadStates[0] = new GamePadState(Vector2.Zero, Vector2.UnitX, 0, 1, HeroObj.controlConfig[0].buttonShoot);
        Assert.True(FramesUntil(900, () => general.IsDead()));
        game.currentGamePadStates[0] = new GamePadState();
        Assert.Equal(Enemy.STATES.TRIGGER_WAIT, boss.CurrentState);
        Assert.True(FramesUntil(900, () => boss.CurrentState != Enemy.STATES.TRIGGER_WAIT));
        Assert.Equal(Enemy.STATES.SAFE_WAIT, boss.CurrentState);
        Assert.Equal(Enemy.STATES.MOVIE_WARP, general.CurrentState);
    }

    // Warped in, the final boss takes its mask off at 90 % health (knocked back, its face movie
    // on) and switches on a stage volume at each health mark.
    [Fact]
    public void FinalBossTakesItsMaskOffAtItsFirstHealthMarkAndSwitchesOnAStageVolumeAtEach()
    {
        LevelTests.StartLevel("finalboss");
        HudObj.staticHud.ClearTalkingWhole();
        LevelTests.HeroAt(6000);
        Tharsis.Game.FinalBoss boss = LevelTests.FindFirst<Tharsis.Game.FinalBoss>();
        boss.WarpIn();
        Hit(boss, boss.HealthMax * 0.11f);
        Assert.Equal(Enemy.STATES.KNOCK_BACK, boss.CurrentState);
        Assert.True(Stage("Stage1Vol").isActive());
        Assert.False(Stage("Stage2Vol").isActive());
        Assert.True(FramesUntil(10, () => MidGame.MoviePlaying || MidGame.NonHeroMoviePlaying));
        Hit(boss, boss.HealthMax * 0.5f);
        Assert.True(Stage("Stage2Vol").isActive());
    }

    // The final beacon shot down plays its closing movie, counts the game beaten, then rolls the
    // credits and switches on its credits-fight volume.
    [Fact]
    public void FinalBeaconShotDownCountsTheGameBeatenAndRollsTheCredits()
    {
        LevelTests.StartLevel("finalboss");
        HudObj.staticHud.ClearTalkingWhole();
        LevelTests.HeroAt(6000);
        FinalBossBeacon beacon = LevelTests.FindFirst<FinalBossBeacon>();
        int beaten = MidGame.heroPersist.BeatGameCount;
        Hit(beacon, 100);
        Assert.True(FramesUntil(600, () => beacon.rollCredits));
        Assert.Equal(beaten + 1, MidGame.heroPersist.BeatGameCount);
        Assert.True(Stage("CreditsFightTrigger").isActive());
    }

    // A boss level's exit starts shut: the hero standing in it goes nowhere until the beaten
    // boss's beacon opens it (BossBeacon calls LoadLevelVolume.changeLevel; the beacon itself
    // plays cues, which the test game, sound off, has not).
    [Fact]
    public void BossLevelExitLoadsTheNextLevelOnlyOnceOpened()
    {
        LevelTests.StartLevel("level7");
        LoadLevelVolume exit = LevelTests.FindFirst<LoadLevelVolume>();
        game.playerList[0].PosSam = exit.Pos;
        game.camInfo.Pos = -exit.Pos;
        LevelTests.LevelFrames(10);
        Assert.Null(game.nextLevelStr);
        exit.changeLevel();
        LevelTests.LevelFrames(10);
        Assert.Equal("level8", game.nextLevelStr);
    }

    // The boss fights on the ground: a heavy burst of damage knocks it back, and it dies when its
    // health runs out (its beacon, which plays cues, is left out).
    [Fact]
    public void BiomechBossIsKnockedBackByHalfItsHealthAndDiesAtNone()
    {
        LevelTests.StartLevel("level3");
        HudObj.staticHud.ClearTalkingWhole();
        game.playerList[0].PosSam = new Vector2(6600, 100);
        game.camInfo.Pos = -game.playerList[0].PosSam;
        BiomechBaseBoss boss = LevelTests.FindFirst<BiomechBaseBoss>();
        Assert.True(FramesUntil(600, () => boss.GetGroundInfo().OnGround));
        Hit(boss, boss.HealthMax * 0.6f);
        Assert.Equal(Enemy.STATES.KNOCK_BACK, boss.CurrentState);
        Hit(boss, boss.HealthMax * 0.6f);
        Assert.Equal(Enemy.STATES.DIE, boss.CurrentState);
        Assert.True(boss.IsDead());
    }

    // The Thalas flies above the hero, left of him: his shots must go where the stick aims them
    // (a gun facing left is turned after its flip).
    [Fact]
    public void ArmoredThalasTakesTheShotsTheHeroAimsUpAtIt()
    {
        HeroObj hero = WalkIntoIntro("level7");
        Thalas thalas = LevelTests.FindFirst<Thalas>();
        Assert.True(FramesUntil(200, () => thalas.CurrentState != Enemy.STATES.TRIGGER_WAIT));
        ClearMovies();
        HudObj.staticHud.ClearTalkingWhole();
        HeroObj.controlConfig[0].usingMouse = false;
        hero.PosSam = new Vector2(thalas.Pos.X + 600, hero.PosSam.Y);
        for (int i = 0; i < 12 && thalas.Health == thalas.HealthMax; i++)
        {
            Vector2 aim = thalas.Pos - hero.PosSam;
            aim.Normalize();
            game.currentGamePadStates[0] = new GamePadState(Vector2.Zero, aim, 0, 0, new Buttons[0]);
            LevelTests.LevelFrames(10);
            hero.RightGun.FireShot(0);
            LevelTests.LevelFrames(20);
        }
        Assert.True(thalas.Health < thalas.HealthMax);
    }
}
