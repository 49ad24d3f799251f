using System;
using GameClasses;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using SSGame;
using Xunit;

/// <summary>
/// The enemies of `level1`: a firecracker soldier and a marshhopper spawner right of the start.
/// Needs a display.
/// </summary>
public class EnemyTests : IDisposable
{
    // The action level's game is one per test process: its shots and effects live in static lists.
    private LevelTests levelTests = new LevelTests();
    private static SSMain game { get { return LevelTests.game; } }

    public void Dispose()
    {
        levelTests.Dispose();
    }

    private static Vector2 LevelFrames(int count)
    {
        return LevelTests.LevelFrames(count);
    }

    private static GameObj Find(int id)
    {
        GameObj found = null;
        game.actionLevel.FindGameObj(id, ref found);
        return found;
    }

    [Fact]
    public void SoldierHitByHeroShotsDies()
    {
        SoldierBase soldier = (SoldierBase)Find(7);
        LevelTests.HeroAt(soldier.Pos.X - 300);
        // The shoot button, aiming right with the right stick.
        game.currentGamePadStates[0] = new GamePadState(Vector2.Zero, Vector2.UnitX, 0, 1, HeroObj.controlConfig[0].buttonShoot);
        LevelFrames(120);
        game.currentGamePadStates[0] = new GamePadState();
        Assert.True(soldier.IsDead());
        Assert.False(game.playerList[0].IsDead());
    }

    [Fact]
    public void SoldierRocketsHurtTheHero()
    {
        Find(8).UpdateDead = true;           // the spawner stays still: only the soldier attacks
        HeroObj hero = LevelTests.HeroAt(Find(7).Pos.X - 300);
        float health = hero.Health;
        LevelFrames(400);
        Assert.Equal(0, Marshhopper.ObjListAccess.CurrentLiving);
        Assert.True(hero.Health < health);
    }

    [Fact]
    public void SpawnerSpawnsMarshhoppers()
    {
        Spawner spawner = (Spawner)Find(8);
        LevelTests.HeroAt(spawner.Pos.X - 600);
        Assert.Null(spawner.LastSpawned);
        LevelFrames(200);
        Assert.IsType<Marshhopper>(spawner.LastSpawned);
    }
}
