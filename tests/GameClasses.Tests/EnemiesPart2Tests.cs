using System;
using GameClasses;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using SSGame;
using Xunit;

/// <summary>
/// The enemies of part 2 in the story levels (band x 5000..6000): kamikazes (level2), vuvus
/// (level3), scarabs (level4), a giant flea (level5), a big spider (level7), a caterfighter
/// (level9) and fireballs (level12). Several of them play looping cues and use the cue handle, so
/// the sound bank is loaded here. Needs a display.
/// </summary>
public class EnemiesPart2Tests : IDisposable
{
    private LevelTests levelTests = new LevelTests();
    private static SSMain game { get { return LevelTests.game; } }

    public EnemiesPart2Tests()
    {
        game.FileManAccess.LoadAudio("Kitty.xgs", "Wave Bank.xwb", "Sound Bank.xsb");
        game.debugSoundOn = true;
    }

    public void Dispose()
    {
        game.debugSoundOn = false;
        HeroObj.Invincible = false;
        game.currentGamePadStates[0] = new GamePadState();
        levelTests.Dispose();
    }

    // Starts the level, puts the hero at x with the camera on it and lets it land.
    private static HeroObj HeroAt(string level, float x)
    {
        LevelTests.StartLevel(level);
        HeroObj hero = game.playerList[0];
        hero.PosSam = new Vector2(x, 100);
        game.camInfo.Pos = -hero.PosSam;
        LevelTests.LevelFrames(30);
        return hero;
    }

    // Makes the hero invincible and shoots right (the right stick aims) from 600 left of the
    // enemy, stepping back there every second.
    private static void ShootAt(GameObj enemy, int seconds)
    {
        HeroObj.Invincible = true;
        game.currentGamePadStates[0] = new GamePadState(Vector2.Zero, Vector2.UnitX, 0, 1, HeroObj.controlConfig[0].buttonShoot);
        for (int i = 0; i < seconds; i++)
        {
            game.playerList[0].PosSam = new Vector2(enemy.Pos.X - 600, 100);
            LevelTests.LevelFrames(60);
        }
        game.currentGamePadStates[0] = new GamePadState();
    }

    [Fact]
    public void KamikazeRunsAtTheHeroAndExplodes()
    {
        HeroObj hero = HeroAt("level2", 5000);
        float health = hero.Health;
        LevelTests.LevelFrames(260);
        GameObj kamikaze = LevelTests.FindFirst<Spawner>().LastSpawned;
        Assert.IsType<GameplayClasses.Kamikaze>(kamikaze);
        LevelTests.LevelFrames(100);
        Assert.True(kamikaze.UpdateDead);
        Assert.True(hero.Health < health);
    }

    [Fact]
    public void VuvusLandOnTheFloorSwipeTheHeroAndTakeItsShots()
    {
        HeroObj hero = HeroAt("level3", 5000);
        float health = hero.Health;
        LevelTests.LevelFrames(300);
        Spawner spawner = LevelTests.FindFirst<Spawner>();
        Vuvu vuvu = (Vuvu)spawner.LastSpawned;
        Assert.InRange(vuvu.Pos.Y, 0f, 100f);       // stands on the floor (top at y 0)
        Assert.True(hero.Health < health);
        ShootAt(vuvu, 5);
        Assert.True(vuvu.Health < vuvu.HealthMax);
    }

    [Fact]
    public void ScarabChargesTheHeroAndTakesItsShots()
    {
        HeroObj hero = HeroAt("level4", 5000);
        float health = hero.Health;
        LevelTests.LevelFrames(400);
        Assert.True(hero.Health < health);
        Scarab scarab = (Scarab)LevelTests.FindFirst<Spawner>().LastSpawned;
        ShootAt(scarab, 5);
        Assert.True(scarab.Health < scarab.HealthMax);
    }

    [Fact]
    public void FleaWalksToItsTargetOnceTheHeroIsInItsTrigger()
    {
        HeroAt("level5", 5000);
        LevelTests.LevelFrames(150);
        Flea flea = (Flea)LevelTests.FindFirst<Spawner>().LastSpawned;
        Assert.Equal(Enemy.STATES.RUN, flea.CurrentState);
        float x = flea.Pos.X;
        LevelTests.LevelFrames(60);
        Assert.True(flea.Pos.X < x);
    }

    [Fact]
    public void SpiderRocketsHurtTheHero()
    {
        HeroObj hero = HeroAt("level7", 5000);
        float health = hero.Health;
        LevelTests.LevelFrames(600);
        Assert.True(SpiderRocket.ObjListAccess.CurrentLiving > 0);
        Assert.True(hero.Health < health);
    }

    [Fact]
    public void CaterfighterShootsTheHero()
    {
        HeroObj hero = HeroAt("level9", 5000);
        float health = hero.Health;
        LevelTests.LevelFrames(700);
        Assert.True(hero.Health < health);
    }

    [Fact]
    public void FireballsFallOnTheHeroInTheTrigger()
    {
        HeroObj hero = HeroAt("level12", 5000);
        float health = hero.Health;
        LevelTests.LevelFrames(600);
        Assert.True(hero.Health < health);
    }
}
