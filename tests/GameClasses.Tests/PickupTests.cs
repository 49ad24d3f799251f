using System;
using GameClasses;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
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

    private static void Shoot(int frames)
    {
        LevelTests.game.currentGamePadStates[0] = new GamePadState(Vector2.Zero, Vector2.Zero, 0, 1, HeroObj.controlConfig[0].buttonShoot);
        LevelTests.LevelFrames(frames);
        LevelTests.game.currentGamePadStates[0] = new GamePadState();
    }

    [Fact]
    public void WalkingOverTheShotgunPickupGivesTheShotgunAndItFiresAndItsAmmoPickupRefillsIt()
    {
        int index = Hero.GetGunPossibleIndex(HeroPersist.WEAPON_SHOTGUN);
        Assert.False(Hero.HeroPersistAccess.gunsCollected[index]);
        WalkRightTo(310);
        Assert.True(Hero.HeroPersistAccess.gunsCollected[index]);
        LevelTests.LevelFrames(1, Keys.D2);
        LevelTests.LevelFrames(30);
        Assert.IsType<ShotGun>(Hero.RightGun);
        int ammo = Hero.RightGun.Ammo.Amount;
        Shoot(10);
        int fired = Hero.RightGun.Ammo.Amount;
        Assert.True(fired < ammo);
        WalkRightTo(770);
        Assert.True(Hero.gunsPossible[index].Ammo.Amount > fired);
    }

    [Fact]
    public void WalkingOverTheTommyGunPickupGivesTheTommyGunWhichFiresItsShotsFromItsAmmoAndItsAmmoPickupRefillsIt()
    {
        int index = Hero.GetGunPossibleIndex(HeroPersist.WEAPON_TOMMYGUN);
        WalkRightTo(365);
        Assert.True(Hero.HeroPersistAccess.gunsCollected[index]);
        LevelTests.LevelFrames(1, Keys.D3);
        LevelTests.LevelFrames(30);
        Assert.IsType<TommyGun>(Hero.RightGun);
        int ammo = Hero.RightGun.Ammo.Amount;
        Shoot(10);
        Assert.True(MgunShot.shotList.CurrentLiving > 0);
        int fired = Hero.RightGun.Ammo.Amount;
        Assert.True(fired < ammo);
        WalkRightTo(700);
        Assert.True(Hero.gunsPossible[index].Ammo.Amount > fired);
    }

    [Fact]
    public void HealthAndArmorPickupsRaiseHealthAndArmor()
    {
        Hero.HeroPersistAccess.health = 50;
        WalkRightTo(1350);
        Assert.True(Hero.HeroPersistAccess.health > 50);
        Assert.True(Hero.HeroPersistAccess.armor > 0);
    }

    [Fact]
    public void SwapKeySwitchesToTheNextGunAndShowGunsKeyOpensTheGunStacker()
    {
        WalkRightTo(310);
        LevelTests.LevelFrames(1, Keys.D1);
        LevelTests.LevelFrames(30);
        Assert.IsType<MachinePistol>(Hero.RightGun);
        LevelTests.LevelFrames(1, HeroObj.controlConfig[0].keySwapGuns);
        LevelTests.LevelFrames(30);
        Assert.IsType<ShotGun>(Hero.RightGun);
        LevelTests.LevelFrames(1, HeroObj.controlConfig[0].keyShowGuns);
        Assert.True(LevelTests.game.FrameTimeAccess.Paused);
        Assert.Equal(MenuBase.STATES.IN_SUB_MENU, LevelTests.game.frontMenuLevel.MenuTitleAccess.pauseMenu.CurrentState);
    }

    // The pause menu's frame while the game is paused, with the given keys held.
    private static void MenuFrame(params Keys[] keys)
    {
        LevelTests.game.lastKeyboardState = LevelTests.game.currentKeyboardState;
        LevelTests.game.currentKeyboardState = new KeyboardState(keys);
        FrameTime frameTime = new FrameTime();
        frameTime.Update(new GameTime(TimeSpan.Zero, TimeSpan.FromMilliseconds(16)));
        LevelTests.game.frontMenuLevel.MenuTitleAccess.pauseMenu.Update(frameTime, 0);
    }

    [Fact]
    public void HoldingSwapOpensQuickSelectAndReleasingTakesTheChosenGun()
    {
        Keys swap = HeroObj.controlConfig[0].keySwapGuns;
        WalkRightTo(400);
        LevelTests.LevelFrames(1, Keys.D1);
        MenuBase.menuPlayerIndex = 0;
        try
        {
            LevelTests.LevelFrames(30, swap);
            Assert.True(LevelTests.game.FrameTimeAccess.Paused);
            Assert.Equal(1, Hero.CurrentGunIndex);
            MenuFrame(swap);
            MenuFrame(swap, HeroObj.controlConfig[0].keyMoveRight);
            MenuFrame();
        }
        finally
        {
            MenuBase.menuPlayerIndex = -1;
        }
        Assert.False(LevelTests.game.FrameTimeAccess.Paused);
        Assert.Equal(2, Hero.CurrentGunIndex);
    }
}
