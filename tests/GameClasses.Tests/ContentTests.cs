using System;
using System.IO;
using System.Reflection;
using System.Threading;
using Microsoft.Xna.Framework;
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
    public void DesignerClassesReadTheirEmbeddedStringTables()
    {
        Assembly gameClasses = Assembly.Load("GameClasses");
        foreach (var (className, key) in new[] { ("StringsMore", "Loading"), ("CutsceneString", "Boss1Dead_Sam1"), ("ExtraStrings", "NextTip"), ("FinalStrings", "Demo") })
        {
            Type strings = gameClasses.GetType("GameClasses." + className, true);
            PropertyInfo property = strings.GetProperty(key, BindingFlags.Static | BindingFlags.NonPublic);
            Assert.Equal(key, property.GetValue(null));
        }
    }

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
    /// What GameFileMan.LoadAudio and GameObj.PlaySound / PlaySoundFull do, on MonoGame's classes
    /// directly (FileMan is not written yet): prefix "Content/", the three file names SSMain
    /// passes, then PlayCue / GetCue with names from cues.txt. Runs with ALSOFT_DRIVERS=null.
    /// </summary>
    [Fact]
    public void CuesPlayFromTheXactFiles()
    {
        string filePathStartAudio = "Content/";
        using (AudioEngine engine = new AudioEngine(filePathStartAudio + "Kitty.xgs"))
        using (WaveBank waveBank = new WaveBank(engine, filePathStartAudio + "Wave Bank.xwb"))
        using (SoundBank soundBank = new SoundBank(engine, filePathStartAudio + "Sound Bank.xsb"))
        {
            foreach (string cueName in new[] { "Armorpickup", "ArmorXXL", "GnaarBite", "intro_first_encounter", "wormWalk" })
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
        }
    }
}
