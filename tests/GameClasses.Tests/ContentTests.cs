using System;
using System.IO;
using System.Threading;
using Microsoft.Xna.Framework;
using GameClasses;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

/// <summary>
/// The shipped content, read the way the program reads it: from the output folder (the SSGame
/// project reference copies Content/ there), with the asset names as the code spells them.
/// </summary>
public class ContentTests
{
    static readonly string[] fontNames = { "data\\A1", "data\\A8", "data\\T12", "data\\T14", "data\\M1", "data\\R1", "data\\K1", "data\\X1", "data\\N1" };

    [Fact]
    public void FontsTexturesLoadThroughTheContentManager()
    {
        using (Microsoft.Xna.Framework.Game game = new Microsoft.Xna.Framework.Game())
        {
            new GraphicsDeviceManager(game);
            game.RunOneFrame();
            ContentManager content = new ContentManager(game.Services) { RootDirectory = "Content" };

            foreach (string name in fontNames)
            {
                BitmapFont font = new BitmapFont(content.Load<SpriteFont>(name));
                Assert.InRange(font.MeasureString("Health 100"), 40f, 400f);
                Assert.True(font.LineHeight > 10f, name);
                // Characters outside the font fall back to its DefaultCharacter.
                Assert.Equal(font.MeasureString("a?b"), font.MeasureString("a\u20acb"));
            }
            Assert.True(content.Load<SpriteFont>("data\\R1").LineSpacing > content.Load<SpriteFont>("data\\T12").LineSpacing);

            // Raw PNGs (no .xnb), loaded by the names the code uses.
            string root = Path.Combine(AppContext.BaseDirectory, "Content");
            string[] pngs = Directory.GetFiles(root, "*.png", SearchOption.AllDirectories);
            Assert.True(pngs.Length >= 37);
            foreach (string png in pngs)
            {
                string asset = Path.GetRelativePath(root, png).Replace(".png", "").Replace('/', '\\');
                Assert.NotNull(content.Load<Texture2D>(asset));
            }
            Texture2D sheet = content.Load<Texture2D>("textures\\effects\\effectsbig");
            Assert.True(sheet.Width >= 999 && sheet.Height >= 999);

            content.Unload();
        }
    }

    /// <summary>
    /// The XACT files loaded as the program loads them (GameFileMan.LoadAudio with the three file
    /// names SSMain passes, prefix "Content/"), cues played as GameObj.PlaySound / PlaySoundFull
    /// play them and the categories the volume keys set; Destroy disposes them. Runs with
    /// ALSOFT_DRIVERS=null.
    /// </summary>
    [Fact]
    public void CuesPlayFromTheXactFiles()
    {
        GameFileMan fileMan = new GameFileMan(null, "Content/", false);
        fileMan.LoadAudio("Kitty.xgs", "Wave Bank.xwb", "Sound Bank.xsb");
        AudioEngine engine = fileMan.audioEngine;
        SoundBank soundBank = fileMan.soundBank;
        try
        {
            foreach (string cueName in new[] { "Armorpickup", "ArmorXXL", "GnaarBite", "intro_first_encounter", "wormWalk", "Level2Music" })
            {
                soundBank.PlayCue(cueName);
            }

            Cue loop = soundBank.GetCue("BiomechBigWalk");
            loop.Play();
            Assert.True(loop.IsPlaying);
            loop.SetVariable("setVolume", 0.5f);
            engine.GetCategory("Default").SetVolume(0.8f);
            engine.GetCategory("Music").SetVolume(0.5f);
            engine.Update();

            // Each wave is 50 ms of silence.
            for (int i = 0; i < 40 && !loop.IsStopped; i++)
            {
                Thread.Sleep(50);
                engine.Update();
            }
            Assert.True(loop.IsStopped);
            Assert.Throws<ArgumentException>(() => soundBank.PlayCue("NoSuchCue"));

            // Each story level's music cue ("<Level>Music", as MidGame names it) fades in through
            // the MusicPlayer, plays and fades out (one audio engine in the test process).
            foreach (string level in NewGameMenu.levelStrNames)
            {
                MusicPlayer music = new MusicPlayer();
                music.PlayMusicBlend(char.ToUpperInvariant(level[0]) + level.Substring(1) + "Music", fileMan);
                Assert.False(music.IsPlaying());
                for (int i = 0; i < 130; i++)
                    music.Update(LevelTests.NewFrameTime());
                Assert.True(music.IsPlaying());
                music.StopMusicBlend();
                Assert.False(music.IsPlaying());
            }
        }
        finally
        {
            fileMan.Destroy();
        }
    }
}
