using System;
using CloudberryKingdom;
using GameClasses;
using GameClasses.Low;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using SSGame;
using Xunit;

/// <summary>
/// The enemies of part 1 in the story levels (band x 4000..5000): soldiers on the rooftops
/// (level2more), biomechs in the laboratory (level2), worms and gnarrs in the sewers (level3),
/// chimputees in the city (level4), dinos (egyptboss), gollems in the caves (level5) and horses
/// (level6). The tests' game loads no sound, and a running worm or horse holds a looping cue: those
/// two stay out of them. Needs a display.
/// </summary>
public class EnemiesPart1Tests : IDisposable
{
    private LevelTests levelTests = new LevelTests();
    private static SSMain game { get { return LevelTests.game; } }

    public void Dispose()
    {
        HeroObj.Invincible = false;
        game.currentGamePadStates[0] = new GamePadState();
        levelTests.Dispose();
    }

    // Starts the level with the hero at x (the camera on it: objects update near the camera).
    private static HeroObj Start(string level, float x)
    {
        LevelTests.StartLevel(level);
        return HeroAt(x);
    }

    private static HeroObj HeroAt(float x)
    {
        HeroObj hero = game.playerList[0];
        hero.PosSam = new Vector2(x, 100);
        game.camInfo.Pos = -hero.PosSam;
        return hero;
    }

    // Runs frames until the condition holds (at most count); true if it did.
    private static bool Until(Func<bool> done, int count)
    {
        for (int i = 0; i < count && !done(); i++)
        {
            LevelTests.LevelFrames(1);
        }
        return done();
    }

    // Holds the hero's shoot button (the right stick toward the target) until the condition holds
    // (at most count frames); true if it did.
    private static bool ShootUntil(GameObj target, Func<bool> done, int count)
    {
        bool result = Until(() =>
        {
            Vector2 aim = target.Pos - game.playerList[0].PosSam;
            aim.Normalize();
            game.currentGamePadStates[0] = new GamePadState(Vector2.Zero, aim, 0, 1, HeroObj.controlConfig[0].buttonShoot);
            return done();
        }, count);
        game.currentGamePadStates[0] = new GamePadState();
        return result;
    }

    [Fact]
    public void GnarrSpawnerSendsAnotherOnceItsGnarrIsKilled()
    {
        HeroObj.Invincible = true;
        Start("level3", 4650);
        GameObj.RecursiveCall(game.actionLevel.GameObjList, o => { if (o is Worm || o is WormSpawner) o.UpdateDead = true; });
        SpawnerGnarr spawner = LevelTests.FindFirst<SpawnerGnarr>();
        Assert.True(Until(() => spawner.LastSpawned is Enemy, 300));
        Enemy gnarr = (Enemy)spawner.LastSpawned;
        Assert.True(ShootUntil(gnarr, () => gnarr.IsDead(), 1000));
        // Its corpse stays, only ground now: shots pass it.
        Assert.True(Until(() => gnarr.DrawNode.CollNodes.CollStart.HitFlags == CollNode.ONE_SIDED_PASSTHROUGH, 100));
        // The next one comes from the pool and is hit by the hero's shots.
        Assert.True(Until(() => spawner.LastSpawned != gnarr && spawner.LastSpawned != null, 600));
        Enemy next = (Enemy)spawner.LastSpawned;
        Assert.Equal(CollNode.ALL_ENEMY, next.DrawNode.CollNodes.CollStart.HitFlags);
        float health = next.Health;
        Assert.True(ShootUntil(next, () => next.Health < health, 600));
    }

    // The first object of the running level whose class is exactly the type.
    private static GameObj FindType(Type type)
    {
        GameObj found = null;
        GameObj.RecursiveCall(game.actionLevel.GameObjList, o => { if (found == null && o.GetType() == type) found = o; });
        return found;
    }

    [Theory]
    [InlineData("level2", typeof(SpawnerBiomech), typeof(BiomechLarge))]
    [InlineData("level2more", typeof(SpawnerSoldier), typeof(RocketerSoldier))]
    [InlineData("level4", typeof(SpawnerChimputee), typeof(Chimputee))]
    [InlineData("egyptboss", typeof(SpawnerDino), typeof(Spino))]
    [InlineData("level5", typeof(SpawnerGollem), typeof(Boxer2dTest.LavaGollem))]
    public void SpawnerSendsItsKindWhichHurtsTheHero(string level, Type spawnerType, Type kind)
    {
        LevelTests.StartLevel(level);
        // The placed enemies stay still: only what the spawner sends attacks.
        GameObj.RecursiveCall(game.actionLevel.GameObjList, o => { if (o is Enemy) o.UpdateDead = true; });
        Spawner spawner = (Spawner)FindType(spawnerType);
        HeroObj hero = HeroAt(spawner.Pos.X - 300);
        float health = hero.Health;
        Assert.True(Until(() => spawner.LastSpawned != null, 300));
        Assert.IsType(kind, spawner.LastSpawned);
        Assert.True(Until(() => hero.Health < health, 3000));
    }

    [Fact]
    public void PlacedChimputeeHurtsTheHeroAndDiesToItsGun()
    {
        // The hero spawns after the level's post load, where the monkey first looks for it.
        HeroObj hero = Start("level4", 4200);
        GameObj.RecursiveCall(game.actionLevel.GameObjList, o => { if (o is Spawner) o.UpdateDead = true; });
        float health = hero.Health;
        Assert.True(Until(() => hero.Health < health, 3000));
        HeroObj.Invincible = true;
        Chimputee chimputee = LevelTests.FindFirst<Chimputee>();
        Assert.True(ShootUntil(chimputee, () => chimputee.IsDead(), 1500));
    }

    [Fact]
    public void SoldierSpawnerSendsAnotherAfterTheHeroKillsOne()
    {
        HeroObj.Invincible = true;
        Start("level2more", 4500);
        Spawner spawner = LevelTests.FindFirst<SpawnerSoldier>();
        Assert.True(Until(() => spawner.LastSpawned != null, 300));
        GameObj first = spawner.LastSpawned;
        Assert.True(ShootUntil(first, () => first.IsDead(), 1000));
        Assert.True(Until(() => spawner.LastSpawned != first && !spawner.LastSpawned.IsDead(), 600));
        Assert.IsType<RocketerSoldier>(spawner.LastSpawned);
    }

    [Fact]
    public void ArmoredTherizHelmetTakesTheHeroShotsFirst()
    {
        // Armor on a dino takes the hit first; once it breaks, the theriz turns friend.
        HeroObj.Invincible = true;
        Start("egyptboss", 4000);
        GameObj.RecursiveCall(game.actionLevel.GameObjList, o => { if ((o is Enemy || o is Spawner) && !(o is Theriz)) o.UpdateDead = true; });
        Theriz theriz = LevelTests.FindFirst<Theriz>();
        TherizHelmet helmet = null;
        Assert.True(Until(() =>
        {
            for (GameCollNode n = game.actionLevel.GameCollListAccess.head; n != null; n = n.next)
                if (n.gameObj is TherizHelmet) helmet = (TherizHelmet)n.gameObj;
            return helmet != null;
        }, 100));
        Assert.True(ShootUntil(helmet, () => helmet.Health < helmet.HealthMax, 600));
        Assert.Equal(theriz.HealthMax, theriz.Health);
        helmet.Health = 1;
        Assert.True(ShootUntil(helmet, () => helmet.IsDead(), 600));
        Assert.True(Until(() => theriz.IsPlayerFriend, 300));
    }
}
