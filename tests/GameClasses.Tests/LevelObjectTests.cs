/*
 * Runs the story levels' objects and volumes in the one shared game that LevelTests builds,
 * checking how each acts on the hero and the camera. Each test gets a fresh LevelTests, which
 * points the save files at a new temp folder and starts the first level; the test then starts its
 * own level, puts the hero at an x, runs frames with keys or pad buttons held and checks positions
 * and object states. The camera link is swapped in while the test runs and put back afterward.
 * Static switches such as pad state and HeroObj.Invincible are cleared inside each test.
 */
using System;
using System.IO;
using System.Reflection;
using CloudberryKingdom;
using GameClasses;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using SSGame;
using Xunit;

/// <summary>
/// The level objects and volumes of the story levels (x 1500..4000 of level2..level5).
/// Needs a display.
/// </summary>
public class LevelObjectTests : IDisposable
{
    /// <summary>
    /// Field initializers run before the constructor body, so the shared game already exists and
    /// the first level is running once the constructor uses game.
    /// </summary>
    private LevelTests levelTests = new LevelTests();
    private static SSMain game { get { return LevelTests.game; } }

    /// <summary>
    /// Taken before the swap so Dispose can restore whatever camera was set before this test.
    /// </summary>
    private CamInfo oldCamInfo = CamInfo.thisCamInfo;

    // The volumes drive the camera of the game they run in.
    public LevelObjectTests()
    {
        CamInfo.thisCamInfo = game.camInfo;
    }

    public void Dispose()
    {
        // The camera goes back first; LevelTests.Dispose then restores the save file names and
        // deletes the temp folder the quick saves went to.
        CamInfo.thisCamInfo = oldCamInfo;
        levelTests.Dispose();
    }

    /// <summary>
    /// Holds key on every frame and returns where the hero ends up.
    /// </summary>
    private static Vector2 Walk(int frames, Keys key)
    {
        return LevelTests.LevelFrames(frames, key);
    }

    /// <summary>
    /// Read on each use, so it follows whatever key player 0's control config holds at that moment.
    /// </summary>
    private static Keys Right { get { return HeroObj.controlConfig[0].keyMoveRight; } }

    // level3 without its worms: a worm running at the hero starts a looping cue, which the tests'
    // soundless game has none of.
    private static void StartLevel3()
    {
        LevelTests.StartLevel("level3");
        // Visits every object of the running level and deletes each Worm.
        GameObj.RecursiveCall(game.actionLevel.GameObjList, o => { if (o is Worm) o.Delete(); });
    }

    [Fact]
    public void FloorSwitchOpensItsDoorAndTheShotSwitchOpensTheNext()
    {
        LevelTests.StartLevel("level2");
        // The floor switch's door lets the hero by; the next door holds until the target the hero
        // passed on the way is shot.
        LevelTests.HeroAt(1300);
        // From x 1300, 200 frames right take the hero past the floor switch's door and stop it at
        // the next one, between x 2100 and 2260.
        float stopped = Walk(200, Right).X;
        Assert.True(LevelTests.FindFirst<FloorSwitch>().isActive());
        Assert.InRange(stopped, 2100, 2260);
        LevelTests.HeroAt(1300);
        // Right stick along +X aims right, right trigger full and the shoot button held; 150
        // frames give the shots time to reach the target.
        game.currentGamePadStates[0] = new GamePadState(Vector2.Zero, Vector2.UnitX, 0, 1, HeroObj.controlConfig[0].buttonShoot);
        LevelTests.LevelFrames(150);
        // Releases the pad so later frames and tests do not keep firing.
        game.currentGamePadStates[0] = new GamePadState();
        Assert.True(LevelTests.FindFirst<ShootSwitch>().isActive());
        Assert.True(Walk(250, Right).X > 2400);
    }

    [Fact]
    public void TriggerVolumeHidesTheWallAndShowsThePlatform()
    {
        LevelTests.StartLevel("level2");
        // Taken before the volume fires, so its DrawOn can be checked afterward.
        EnvTriggerObj platform = LevelTests.FindFirst<EnvTriggerMaxilla>();
        LevelTests.HeroAt(2350);
        // The hero starts 2350 and lands there without yet touching the volume.
        Assert.False(LevelTests.FindFirst<TriggerVolume>().isActive());
        Walk(100, Right);
        Assert.True(LevelTests.FindFirst<TriggerVolume>().isActive());
        Assert.False(platform.DrawOn);
        Assert.True(Walk(60, Right).X > 2800);
    }

    [Fact]
    public void HeroRidesTheMovingPlatform()
    {
        LevelTests.StartLevel("level2");
        MovingPlatform platform = LevelTests.FindFirst<MovingPlatform>();
        // The hero lands on the platform during HeroAt's 30 frames, so start is already a position
        // on it.
        HeroObj hero = LevelTests.HeroAt(platform.Pos.X);
        float start = hero.PosSam.X;
        float platformStart = platform.Pos.X;
        float rode = LevelTests.LevelFrames(60).X;
        Assert.True(rode - start > 100);
        // Precision 0: the hero's gain in x must match the platform's to the unit, showing it was
        // carried and did not just walk.
        Assert.Equal(platform.Pos.X - platformStart, rode - start, 0);
    }

    // The hero's walk speed and health loss over 60 frames walking right from x.
    private static Vector2 WalkOver(float x)
    {
        HeroObj hero = LevelTests.HeroAt(x);
        float health = hero.Health;
        float start = hero.PosSam.X;
        // X is distance walked, Y is health lost; from x 500 at health 100 to x 800 at health 90
        // gives (300, 10).
        return new Vector2(Walk(60, Right).X - start, health - hero.Health);
    }

    [Fact]
    public void TarAndSyrupSlowTheHeroTarAndLavaHurtIt()
    {
        StartLevel3();
        // Starting 100 short of each patch puts the 60 frames of walking onto it.
        Vector2 tar = WalkOver(LevelTests.FindFirst<Tar>().Pos.X - 100);
        Vector2 syrup = WalkOver(LevelTests.FindFirst<Syrup>().Pos.X - 100);
        Vector2 lava = WalkOver(LevelTests.FindFirst<Lava>().Pos.X - 100);
        Vector2 floor = WalkOver(550);       // between the level's talk (x 400) and its movie (x 1400)
        // Each must cover under 60% of the floor walk: a floor walk of 300 leaves tar and syrup
        // under 180.
        Assert.True(tar.X < floor.X * 0.6f && syrup.X < floor.X * 0.6f);
        Assert.True(tar.Y > 0 && lava.Y > 0);
        Assert.Equal(0, syrup.Y);
        Assert.Equal(0, floor.Y);
    }

    [Fact]
    public void SlidingGroundCarriesTheHero()
    {
        StartLevel3();
        HeroObj hero = LevelTests.HeroAt(LevelTests.FindFirst<SlidingGround>().Pos.X - 100);
        float start = hero.PosSam.X;
        // No key is held, so more than 50 units in 30 frames must come from the ground.
        Assert.True(LevelTests.LevelFrames(30).X > start + 50);
    }

    [Fact]
    public void TrampolineBouncesTheHero()
    {
        StartLevel3();
        Trampoline trampoline = LevelTests.FindFirst<Trampoline>();
        HeroObj hero = LevelTests.HeroAt(trampoline.Pos.X);
        float top = hero.PosSam.Y;
        // Sampled one frame at a time because the bounce peaks and comes down again within 60
        // frames; the end position alone would miss the peak.
        for (int i = 0; i < 60; i++)
            top = Math.Max(top, LevelTests.LevelFrames(1).Y);
        Assert.True(top > 300);
    }

    // Frames with the camera's per-frame preparation and follow, as SSMain runs them, keys held.
    private static void CamFrames(int count, params Keys[] keys)
    {
        for (int i = 0; i < count; i++)
        {
            // PrepView before the level frame and PostUpdate after it, with the same 16 ms step
            // LevelFrames uses.
            game.camInfo.PrepView();
            LevelTests.LevelFrames(1, keys);
            FrameTime frameTime = new FrameTime();
            frameTime.Update(new GameTime(TimeSpan.Zero, TimeSpan.FromMilliseconds(16)));
            game.camInfo.PostUpdate(frameTime);
        }
    }

    [Fact]
    public void CameraFollowsTheHeroAgainAfterTheLevelsTalk()
    {
        StartLevel3();
        LevelTests.HeroAt(400);
        // The hero's 30 landing frames at x 400 start the level's talk.
        Assert.True(MidGame.MoviePlaying);
        // Up to 20 rounds of 90 frames plus one frame pressing keyMenus to page the talk, stopping
        // once the movie ends.
        for (int i = 0; i < 20 && MidGame.MoviePlaying; i++)
        {
            CamFrames(90);
            CamFrames(1, HeroObj.controlConfig[0].keyMenus);
        }
        Assert.False(MidGame.MoviePlaying);
        // The camera moves on with the hero (the mouse's lean aside).
        Vector2 cam = game.camInfo.Pos, hero = game.playerList[0].PosSam;
        CamFrames(200, Right);
        // The camera must follow more than 70% of the hero's walk: a 1000 unit walk needs a camera
        // move above 700.
        Assert.True(cam.X - game.camInfo.Pos.X > 0.7f * (game.playerList[0].PosSam.X - hero.X));
    }

    [Fact]
    public void CamVolumeZoomsTheCameraWhileTheHeroIsInside()
    {
        LevelTests.StartLevel("level4");
        CamVolume volume = LevelTests.FindFirst<CamVolume>();
        LevelTests.HeroAt(volume.Pos.X);
        CamFrames(120);
        // Two decimal places, after 120 frames of easing.
        Assert.Equal(volume.Zoom, game.camInfo.Zoom, 2);
        // Negated as camera positions are; the camera centres on the volume's y.
        Assert.Equal(-volume.Pos.Y, game.camInfo.Pos.Y, 0);
        // 500 units to the right is outside the volume, so the zoom must ease back above it.
        LevelTests.HeroAt(volume.Pos.X + 500);
        CamFrames(120);
        Assert.True(game.camInfo.Zoom > volume.Zoom + 0.05f);
    }

    [Fact]
    public void CheckpointSavesAndDeathRestartsThere()
    {
        LevelTests.StartLevel("level4");
        CheckpointGlow checkpoint = LevelTests.FindFirst<CheckpointGlow>();
        PhoenixSecret phoenix = LevelTests.FindFirst<PhoenixSecret>();
        Assert.False(phoenix.DrawOn);
        // Bounds kept for the final check of where the hero restarts.
        float left = checkpoint.Left, right = checkpoint.Right;
        LevelTests.HeroAt(checkpoint.Pos.X - 200);
        Walk(40, Right);
        Assert.True(checkpoint.isActive());
        // The quick save name points into LevelTests' temp folder; slot 0 gets the checkpoint
        // save.
        Assert.True(File.Exists(MidGame.quickSaveFileName + "0.sav"));
        game.frontMenuLevel.MenuTitleAccess.pauseMenu.exitPauseSubMenu();
        LevelTests.LevelFrames(2);
        Assert.True(phoenix.DrawOn);
        // Walks on past the checkpoint so the restart position differs from where the hero dies.
        Walk(60, Right);
        HeroObj hero = game.playerList[0];
        DamageInfo damage = new DamageInfo();
        // One hit of 1000 at the hero's own position against its first collision node.
        damage.Setup(1000, hero.Pos, Vector2.UnitY, hero.DrawNode.CollNodes.CollStart, DamageInfo.Style.STATIC, hero);
        hero.DamageHit(damage);
        LevelTests.LevelFrames(2);
        Assert.True(game.playerList[0].IsDead());
        // The load takes effect in the next GameUpdate, after which the hero is back inside the
        // checkpoint's bounds.
        Assert.True(game.QuickLoadGameData());
        game.GameUpdate(new FrameTime());
        // The hero starts again where it entered the checkpoint.
        Assert.InRange(game.playerList[0].PosSam.X, left, right);
    }

    [Fact]
    public void MessageVolumeShowsItsText()
    {
        LevelTests.StartLevel("level4");
        MessageVolume volume = LevelTests.FindFirst<MessageVolume>();
        // The HUD's private text field, read through reflection from the shared staticHud.
        FieldInfo text = typeof(HudObj).GetField("hudString", BindingFlags.NonPublic | BindingFlags.Instance);
        LevelTests.HeroAt(volume.Pos.X - 200);
        Assert.Equal("", text.GetValue(HudObj.staticHud));
        Walk(40, Right);
        Assert.NotEqual("", text.GetValue(HudObj.staticHud));
    }

    [Fact]
    public void ControlsVolumeDrawsItsHintWhileTheHeroIsInside()
    {
        LevelTests.StartLevel("level4");
        ShowControlsVolume volume = LevelTests.FindFirst<ShowControlsVolume>();
        // The private hint backing object, read through reflection so its position can be watched
        // across a draw.
        GameObj back = (GameObj)typeof(ShowControlsVolume).GetField("menuSelectionBack", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(volume);
        LevelTests.HeroAt(volume.Pos.X);
        Vector2 before = back.Pos;
        // A sprite batch of this game's device, since LowGame.spriteBatch is static and shared
        // with other test classes.
        LowGame.spriteBatch = new Microsoft.Xna.Framework.Graphics.SpriteBatch(game.GraphicsDevice);
        LowGame.SpriteBatchBegin();
        volume.Draw(game.graphics, game.debugDraw, game.camInfo);
        LowGame.spriteBatch.End();
        Assert.NotEqual(before, back.Pos);
    }

    [Fact]
    public void KillTrackerOpensItsDoorWhenTheSpawnedAreDead()
    {
        LevelTests.StartLevel("level5");
        KillTrackerVolume tracker = LevelTests.FindFirst<KillTrackerVolume>();
        HeroObj hero = LevelTests.HeroAt(tracker.Pos.X - 200);
        // Invincible is static; it is cleared before the asserts so a failed check leaves it off
        // for other tests.
        HeroObj.Invincible = true;
        LevelTests.LevelFrames(60);
        Assert.False(tracker.isActive());
        // With the spawned enemies alive, the door keeps the hero short of x 2000.
        Assert.True(Walk(100, Right).X < 2000);
        game.currentGamePadStates[0] = new GamePadState(Vector2.Zero, Vector2.UnitX, 0, 1, HeroObj.controlConfig[0].buttonShoot);
        // Aiming and shooting right for 600 frames to kill what the tracker spawned.
        LevelTests.LevelFrames(600);
        game.currentGamePadStates[0] = new GamePadState();
        HeroObj.Invincible = false;
        Assert.True(tracker.isActive());
        Assert.True(Walk(100, Right).X > 2100);
    }
    [Fact]
    public void PurgeVolumeKillsTheEnemiesLeftBehind()
    {
        LevelTests.StartLevel("level5");
        PurgeVolume purge = LevelTests.FindFirst<PurgeVolume>();
        HeroObj.Invincible = true;
        // 150 invincible frames at x 2100 let the hoppers spawn and stay alive behind the hero.
        LevelTests.HeroAt(2100);
        LevelTests.LevelFrames(150);
        HeroObj.Invincible = false;
        Assert.True(Marshhopper.ObjListAccess.CurrentLiving > 0);
        // HeroAt's landing frames put the hero inside the purge volume, firing it.
        LevelTests.HeroAt(purge.Pos.X);
        Assert.True(purge.isActive());
        Assert.Equal(0, Marshhopper.ObjListAccess.CurrentLiving);
    }

    [Fact]
    public void JumppadDoorOpensOnceTheHeroHoldsTheJumppad()
    {
        LevelTests.StartLevel("level5");
        SlidingDoorJumppad door = LevelTests.FindFirst<SlidingDoorJumppad>();
        HeroObj hero = LevelTests.HeroAt(door.Pos.X - 150);
        Assert.False(hero.HeroPersistAccess.jumppadAvailable);
        // Without the jumppad the door holds the hero short of its x.
        Assert.True(Walk(60, Right).X < door.Pos.X);
        // 100 units short of the pickup; 30 frames of walking collect it.
        LevelTests.HeroAt(LevelTests.FindFirst<JumppadPup>().Pos.X - 100);
        Walk(30, Right);
        Assert.True(hero.HeroPersistAccess.jumppadAvailable);
        Assert.True(Walk(100, Right).X > door.Pos.X + 100);
    }
}
