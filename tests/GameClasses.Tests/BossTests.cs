using System;
using GameClasses;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using SSGame;
using Xunit;
using Xunit.Abstractions;

public class BossTests : IDisposable
{
    private LevelTests levelTests = new LevelTests();
    private static SSMain game { get { return LevelTests.game; } }
    private readonly ITestOutputHelper output;

    public BossTests(ITestOutputHelper output)
    {
        this.output = output;
        // The bosses keep their looping cues (jets, blades): they run with the sounds loaded.
        game.FileManAccess.LoadAudio("Kitty.xgs", "Wave Bank.xwb", "Sound Bank.xsb");
        game.debugSoundOn = true;
    }

    public void Dispose()
    {
        game.debugSoundOn = false;
        levelTests.Dispose();
    }

    private static HeroObj HeroAt(float x)
    {
        HeroObj hero = game.playerList[0];
        hero.PosSam = new Vector2(x, 100);
        game.camInfo.Pos = -hero.PosSam;
        LevelTests.LevelFrames(30);
        return hero;
    }

    private static void Hit(GameObj target, float amount)
    {
        DamageInfo damage = new DamageInfo();
        damage.Setup(amount, target.Pos + new Vector2(-50, 10), -Vector2.UnitX, null, DamageInfo.Style.CONTACT, game.playerList[0]);
        target.DamageHit(damage);
    }

    [Fact]
    public void ExploreFinal()
    {
        MenuBase.menuPlayerIndex = 0;
        LevelTests.StartLevel("finalboss");
        GeneralBoss general = LevelTests.FindFirst<GeneralBoss>();
        Tharsis.Game.FinalBoss boss = LevelTests.FindFirst<Tharsis.Game.FinalBoss>();
        FinalBossBeacon beacon = LevelTests.FindFirst<FinalBossBeacon>();
        HeroObj hero = HeroAt(6200);
        for (int i = 0; i < 160; i++)
        {
            hero.HeroPersistAccess.TempInvincibleTurnOn();
            LevelTests.LevelFrames(30);
            if (i == 10) Hit(general, 300);
            if (i > 50 && i % 3 == 0 && boss.Health > 0 && boss.CurrentState != Enemy.STATES.SAFE_WAIT) Hit(boss, 1500);
            if (beacon.CurrentState == Enemy.STATES.IDLE) Hit(beacon, 30);
            output.WriteLine(i + " general " + general.CurrentState + " boss " + boss.CurrentState + " hp " + boss.Health + " pos " + boss.Pos + " hero hp " + hero.Health + " movie " + MidGame.MoviePlaying + " beacon " + beacon.CurrentState + " " + beacon.rollCredits + " cur " + (MidGame.BossCurrent == null ? "-" : MidGame.BossCurrent.GetType().Name));
        }
    }

    [Theory]
    [InlineData("level3")]
    [InlineData("level7")]
    public void Explore(string level)
    {
        MenuBase.menuPlayerIndex = 0;
        LevelTests.StartLevel(level);
        Enemy boss = level == "level3" ? LevelTests.FindFirst<BiomechBaseBoss>() : level == "level7" ? LevelTests.FindFirst<ProjectMercury.GameClasses.Thalas>() : level == "finalboss" ? LevelTests.FindFirst<GeneralBoss>() : LevelTests.FindFirst<BossBase>();
        BossBeacon beacon = LevelTests.FindFirst<BossBeacon>();
        HeroObj hero = HeroAt(level == "level3" ? 6700 : 6200);
        Enemy.invincible = false;
        for (int i = 0; i < 120; i++)
        {
            hero.HeroPersistAccess.TempInvincibleTurnOn();
            LevelTests.LevelFrames(30);
            if (i > 20 && i % 3 == 0 && boss.Health > 0) Hit(boss, level == "level3" ? 5 : 500);
            var f = typeof(Enemy).GetField("objToAttack", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            var h = typeof(Enemy).GetField("hasSight", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            output.WriteLine("attack " + f?.GetValue(boss) + " sight " + h?.GetValue(boss));
            if (beacon.CurrentState == Enemy.STATES.IDLE) Hit(beacon, 30);
            output.WriteLine(i + " boss " + boss.CurrentState + " hp " + boss.Health + " pos " + boss.Pos + " hero " + hero.PosSam + " hp " + hero.Health + " movie " + MidGame.MoviePlaying + " beacon " + beacon.CurrentState + " " + beacon.Pos + " next " + game.nextLevelStr);
        }
    }
}
