using System;
using GameClasses;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using SSGame;
using Xunit;

/// <summary>
/// The enemies of part 2 in the story levels (band x 5000..6000): kamikazes (level8), vuvus
/// (level10), scarabs (level11), a giant flea (level13), a big spider (level7), a caterfighter
/// (level9) and fireballs (level12). Needs a display.
///
/// The test game runs without sound (a second user of the sound device in the test process fails
/// to open it), and the scarab and the running kamikazes use the cue that PlaySoundFull returns,
/// null without sound: the scarab is left to the program run, the kamikaze meets the hero where it
/// lands.
/// </summary>
public class EnemiesPart2Tests : IDisposable
{
    private LevelTests levelTests = new LevelTests();
    private static SSMain game { get { return LevelTests.game; } }

    public void Dispose()
    {
        HeroObj.Invincible = false;
        game.currentGamePadStates[0] = new GamePadState();
        levelTests.Dispose();
    }

    // Starts the level, puts the hero at x with the camera on it and lets it land.
    private static HeroObj HeroAt(string level, float x)
    {
        LevelTests.StartLevel(level);
        return LevelTests.HeroAt(x);
    }

    // The spawner nearest the hero (other sections place their own in the same levels).
    private static Spawner NearSpawner()
    {
        Spawner near = null;
        float x = game.playerList[0].PosSam.X;
        GameObj.RecursiveCall(game.actionLevel.GameObjList, o =>
        {
            if (o is Spawner s && (near == null || Math.Abs(s.Pos.X - x) < Math.Abs(near.Pos.X - x)))
                near = s;
        });
        return near;
    }

    // The enemy the spawner nearest the hero spawned last, once it has spawned.
    private static Enemy Spawned(int frames)
    {
        LevelTests.LevelFrames(frames);
        return (Enemy)NearSpawner().LastSpawned;
    }

    // Makes the hero invincible and shoots the rocket launcher (the cheat's guns) right at the
    // enemy from 600 left of it, stepping back there every second, until it dies.
    private static void ShootDead(Enemy enemy, int seconds)
    {
        HeroObj hero = game.playerList[0];
        HeroObj.Invincible = true;
        hero.TurnOnCheats();
        hero.SetWeapon(HeroPersist.WEAPON_ROCKETLAUNCHER, true);
        game.currentGamePadStates[0] = new GamePadState(Vector2.Zero, Vector2.UnitX, 0, 1, HeroObj.controlConfig[0].buttonShoot);
        // Frame by frame: a spawner may take the dead enemy back from its pool and send it again.
        for (int i = 0; i < seconds * 60 && !enemy.IsDead(); i++)
        {
            if (i % 60 == 0)
                hero.PosSam = new Vector2(enemy.Pos.X - 600, 100);
            LevelTests.LevelFrames(1);
        }
        game.currentGamePadStates[0] = new GamePadState();
        Assert.True(enemy.IsDead());
    }

    // Runs the level until the hero's health or armor falls (or the frames run out).
    private static void UntilHurt(HeroObj hero, int frames)
    {
        float health = hero.Health + hero.Armor;
        for (int i = 0; i < frames && hero.Health + hero.Armor >= health; i += 30)
        {
            LevelTests.LevelFrames(30);
        }
        Assert.True(hero.Health + hero.Armor < health);
    }

    // The spawner spawns another of its kind once the last one is dead.
    private static void SpawnsAgain(Enemy dead)
    {
        LevelTests.LevelFrames(300);
        Assert.NotSame(dead, NearSpawner().LastSpawned);
        Assert.IsType(dead.GetType(), NearSpawner().LastSpawned);
    }

    [Fact]
    public void KamikazeExplodesNextToTheHero()
    {
        HeroObj hero = HeroAt("level8", 5300);          // at the kamikaze spawner
        float health = hero.Health;
        GameObj.RecursiveCall(game.actionLevel.GameObjList, o => { if (o is Spawner && o.Pos.X > 5500) o.UpdateDead = true; });
        Enemy kamikaze = Spawned(260);                 // the femikaze spawner stays still
        Assert.IsType<GameplayClasses.Kamikaze>(kamikaze);
        LevelTests.LevelFrames(100);
        Assert.True(kamikaze.UpdateDead);
        Assert.True(hero.Health < health);
        SpawnsAgain(kamikaze);
    }

    [Fact]
    public void VuvusLandOnTheFloorSwipeTheHeroDieAndComeAgain()
    {
        UntilHurt(HeroAt("level10", 5000), 600);
        // Two vuvus swiping soon kill a hero without armor, and a dead hero shoots no more.
        HeroObj.Invincible = true;
        Enemy vuvu = Spawned(120);
        Assert.InRange(vuvu.Pos.Y, 0f, 100f);       // stands on the floor (top at y 0)
        ShootDead(vuvu, 10);
        for (int i = 0; i < 150 && !vuvu.UpdateDead; i++)
            LevelTests.LevelFrames(1);
        Assert.True(vuvu.UpdateDead);               // blown up
        SpawnsAgain(vuvu);
    }

    [Fact]
    public void FleaWalksToItsTargetOnceTheHeroIsInItsTriggerDiesAndComesAgain()
    {
        HeroAt("level13", 5000);
        Enemy flea = Spawned(150);
        Assert.Equal(Enemy.STATES.RUN, flea.CurrentState);
        float x = flea.Pos.X;
        LevelTests.LevelFrames(60);
        Assert.True(flea.Pos.X < x);
        ShootDead(flea, 60);
        SpawnsAgain(flea);
    }

    [Fact]
    public void SpiderDiesComesAgainAndItsRocketsHurtTheHero()
    {
        HeroObj hero = HeroAt("level7", 5000);
        Enemy spider = Spawned(120);
        ShootDead(spider, 60);
        SpawnsAgain(spider);
        // A volley takes the whole health: the rockets are let loose last.
        HeroObj.Invincible = false;
        UntilHurt(hero, 2400);
        Assert.True(SpiderRocket.ObjListAccess.CurrentLiving > 0);
        // A rocket the hero's bullets hit for its health (10) explodes.
        GameObj rocket = SpiderRocket.ObjListAccess.Live.head.obj;
        DamageInfo bullet = new DamageInfo();
        for (int i = 0; i < 10; i++)
        {
            bullet.Setup(1, rocket.Pos, Vector2.UnitY, null, DamageInfo.Style.BULLET, hero);
            rocket.DamageHit(bullet);
        }
        LevelTests.LevelFrames(1);
        Assert.True(rocket.UpdateDead);
    }

    // Leaping at a hero too far away, the spider rises about 1500 above the floor and comes
    // down again, at the program's zoom (1).
    [Fact]
    public void SpiderLandsAfterItsLeapAtTheProgramsZoom()
    {
        HeroAt("level7", 5000);
        Enemy spider = Spawned(120);
        game.camInfo.Zoom = 1f;
        LevelTests.HeroAt(spider.Pos.X - 1200);
        for (int i = 0; i < 900 && spider.Pos.Y < 1200; i++)
            LevelTests.LevelFrames(1);
        Assert.True(spider.Pos.Y >= 1200);
        for (int i = 0; i < 300 && spider.CurrentState == Enemy.STATES.FALLING; i++)
            LevelTests.LevelFrames(1);
        Assert.NotEqual(Enemy.STATES.FALLING, spider.CurrentState);
        Assert.InRange(spider.Pos.Y, 0f, 300f);
    }

    [Fact]
    public void CaterfighterShootsTheHeroDiesAndComesAgain()
    {
        HeroObj hero = HeroAt("level9", 5000);
        hero.Armor = 200;               // a volley may take a bare hero's whole health, and a dead hero shoots no more
        UntilHurt(hero, 2400);
        Enemy caterfighter = Spawned(0);
        ShootDead(caterfighter, 60);
        SpawnsAgain(caterfighter);
        for (int i = 0; i < 600 && !caterfighter.UpdateDead; i++)
            LevelTests.LevelFrames(1);
        Assert.True(caterfighter.UpdateDead);      // faded (8 s) and back in the pool
    }

    [Fact]
    public void FireballsFallOnTheHeroInTheTrigger()
    {
        UntilHurt(HeroAt("level12", 5000), 1200);
        Assert.True(Boxer2dTest.FireBall.ObjListAccess.CurrentLiving > 0);
    }

    [Fact]
    public void Level13QuickSaveWithAFleaOutLoadsBack()
    {
        HeroObj hero = HeroAt("level13", 5000);
        Spawned(150);                                  // a flea is out
        Vector2 saved = hero.PosSam;
        game.QuickSaveThreaded(false);
        hero.PosSam = new Vector2(4000, 100);
        // A pool left over from the old level shifted the rebuilt level's ids off the saved ones.
        Assert.True(game.QuickLoadGameData(0));
        game.GameUpdate(LevelTests.NewFrameTime());
        Assert.Equal(saved.X, game.playerList[0].PosSam.X);
    }
}
