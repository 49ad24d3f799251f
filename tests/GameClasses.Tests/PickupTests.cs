using System;
using GameClasses;
using Microsoft.Xna.Framework;
using Xunit;

/// <summary>
/// The weapons and pickups right of level1's start, reached by walking right. Needs a display.
/// </summary>
public class PickupTests : IDisposable
{
    private LevelTests level = new LevelTests();

    public void Dispose()
    {
        level.Dispose();
    }

    private static HeroObj Hero
    {
        get { return LevelTests.game.playerList[0]; }
    }

    // Walks right until the hero's x passes the given x.
    private static void WalkRightTo(float x)
    {
        LevelTests.LevelFrames(120);
        for (int i = 0; i < 600 && Hero.PosSam.X < x; i++)
        {
            LevelTests.LevelFrames(1, HeroObj.controlConfig[0].keyMoveRight);
        }
    }

    [Fact]
    public void WalkingOverTheShotgunPickupGivesTheShotgun()
    {
        int index = Hero.GetGunPossibleIndex(HeroPersist.WEAPON_SHOTGUN);
        Assert.False(Hero.HeroPersistAccess.gunsCollected[index]);
        WalkRightTo(310);
        Console.WriteLine("pos " + Hero.PosSam);
        Assert.True(Hero.HeroPersistAccess.gunsCollected[index]);
    }
}
