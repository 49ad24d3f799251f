using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;

/// <summary>
/// The base of the game: the graphics device manager, the shared sprite batch and fonts, the
/// content folder, the shared load buffers and the hooks the scene editor asks.
/// </summary>
public class LowGame : Microsoft.Xna.Framework.Game
{
    // Indices into fonts, in the order SSMain adds them: A1, A8, T12, T14, M1, R1, K1, X1, N1.
    public enum FONT { HUD = 2 }
    public enum FONTS { COMIC_36 = 5 }
    public enum FONT_INDEX { CASTLESCHRONICALS = 4 }
    public enum TOOL_BOX { TOOL_BOX_JOINT, TOOL_BOX_QUAD, TOOL_BOX_COLLISION, TOOL_BOX_TEXT }

    public static LowGame staticGame;
    public static SpriteBatch spriteBatch;
    public static List<BitmapFont> fonts = new List<BitmapFont>();
    public static ContentManager fontContentMan;
    public static ContentManager specialContentMan;
    public static BEffect colorSquare;

    // Worker threads use the slots 0..maxThreads-1; the main update, the loads (run between
    // updates) and the editor share slot maxThreads.
    public static int maxThreads = 3;
    public static int loadingThreadIndex = maxThreads;
    public static int editorThreadIndex = maxThreads;
    public static int loadingProcessorIndex;

    public static float viewZ = 1000f;
    public static bool programExiting;
    public static bool isEditor;
    public static bool DRAW_IN_ORDER;
    public static bool allowTBoxes;
    public static bool useBasicEffect;

    public static string contentFolderName = "Content";
    public static string errorFileName = "ErrorLog.txt";

    public GraphicsDeviceManager graphics;
    public FileMan fileMan;
    public Matrix worldMatrix, viewMatrix, projectionMatrix;
    public GameMouse gameMouse;
    public CamInfo camInfo;
    public int EasySaverIteration;

    private ByteArray animByteArray = new ByteArray();
    private ByteArray levelByteArray = new ByteArray();
    private ByteArray skelByteArray = new ByteArray();
    private ByteArray gameplayByteArray = new ByteArray();
    private ByteArray drawNodeByteArray = new ByteArray();
    private ByteArray subtitleByteArray = new ByteArray();

    public LowGame()
    {
        staticGame = this;
        // The frame after a level load or its first draw took 300..500 ms and carried the falling
        // hero through the floor at the level start, and a 100 ms frame the hamster boss landing
        // from its tube (2.6 per ms, past its ground probe of 105..140): a frame's step is at
        // most 40 ms.
        MaxElapsedTime = TimeSpan.FromMilliseconds(40);
        graphics = new GraphicsDeviceManager(this);
        camInfo = new CamInfo();
        CamInfo.thisCamInfo = camInfo;
    }

    protected override void LoadContent()
    {
        spriteBatch = new SpriteBatch(GraphicsDevice);
        BitmapFont.InitSpriteBatch(GraphicsDevice);
        base.LoadContent();
    }

    protected override void OnExiting(object sender, ExitingEventArgs args)
    {
        programExiting = true;
        base.OnExiting(sender, args);
    }

    public static void SpriteBatchBegin()
    {
        spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend);
    }

    public static bool ButtonPressed(ButtonState current, ButtonState last)
    {
        return current == ButtonState.Pressed && last == ButtonState.Released;
    }

    /// <summary>
    /// The game loads from Content in the working directory (the program's folder); a game started
    /// by the level editor runs in the editor's folder, so it takes the program's own folder.
    /// </summary>
    public static void SetUpContentFolderPath(ContentManager contentMan, bool startedFromLevEditor)
    {
        if (startedFromLevEditor == true)
        {
            contentMan.RootDirectory = Path.Combine(AppContext.BaseDirectory, contentFolderName);
        }
        else
        {
            contentMan.RootDirectory = contentFolderName;
        }
    }

    public static void SaveToErrorFile(string text)
    {
        File.AppendAllText(errorFileName, DateTime.Now.ToString("s") + " " + text + Environment.NewLine);
    }

    protected void AddFont(string assetName)
    {
        fonts.Add(new BitmapFont(fontContentMan.Load<SpriteFont>(assetName)));
    }

    public ByteArray GetAnimByteArray()
    {
        return animByteArray;
    }

    public ByteArray GetLevelByteArray()
    {
        return levelByteArray;
    }

    public ByteArray GetSkelByteArray()
    {
        return skelByteArray;
    }

    public ByteArray GetGameplayByteArray()
    {
        return gameplayByteArray;
    }

    public ByteArray GetDrawNodeByteArray()
    {
        return drawNodeByteArray;
    }

    public ByteArray GetSubtitleByteArray()
    {
        return subtitleByteArray;
    }

    // Scene editor hooks: the game has no editor tools, so it draws no tool lines, keeps no skin
    // list and runs the verlet step.
    public virtual bool AnimToolActive()
    {
        return false;
    }

    public virtual bool AllowVerletUpdate()
    {
        return true;
    }

    public virtual bool AllowJointLines()
    {
        return false;
    }

    public virtual bool AllowQuadLines()
    {
        return false;
    }

    public virtual bool AllowCollLines()
    {
        return false;
    }

    public virtual void HackDrawCurveToolLines()
    {
    }

    public virtual void SkinToolClearList()
    {
    }

    public virtual void SkinToolAddNewSkin(string fileName)
    {
    }

    public virtual void NewNodeSelected(Joint node)
    {
    }

    public virtual TBox.ONCallback GetToolCallback(TOOL_BOX toolBox)
    {
        return null;
    }
}
