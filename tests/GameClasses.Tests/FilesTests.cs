using System;
using System.Globalization;
using System.IO;
using System.Text;
using GameClasses;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Xunit;

/// <summary>
/// Data loads from raw files (FileMan's names on disk) and through the ContentManager (.xnb files
/// read by the TaltaNex readers), from a content folder of the test's own beside the test program.
/// Makes a game, so it needs a display (run under Xvfb).
/// </summary>
public class FilesTests : IDisposable
{
    private string rootName = "FilesTests_" + Guid.NewGuid().ToString("N");
    private string root;
    private MidGame game;
    private string oldContentFolderName = LowGame.contentFolderName;
    private LowGame oldStaticGame = LowGame.staticGame;
    private CamInfo oldCamInfo = CamInfo.thisCamInfo;

    public FilesTests()
    {
        root = Path.Combine(AppContext.BaseDirectory, rootName);
        game = new MidGame();
        ObjScene.publicGame = game;
        LowGame.contentFolderName = rootName;
        game.InitFileMan();
        WriteData();
    }

    public void Dispose()
    {
        MidGame.useContentManager = false;
        LowGame.contentFolderName = oldContentFolderName;
        LowGame.staticGame = oldStaticGame;
        CamInfo.thisCamInfo = oldCamInfo;
        game.Dispose();
        Directory.Delete(root, true);
    }

    private static void Lines(FileStream fs, params object[] values)
    {
        foreach (object value in values)
        {
            AnimNode.AddTextLine(fs, Convert.ToString(value, CultureInfo.InvariantCulture));
        }
    }

    /// <summary>
    /// An .xnb as MonoGame reads it: "XNB", platform 'd', version 5, no flags, the file size, one
    /// reader (name and version), no shared resources, then the object (reader index 1, payload).
    /// </summary>
    private void WriteXnb(string name, string readerName, Action<BinaryWriter> writePayload)
    {
        MemoryStream stream = new MemoryStream();
        BinaryWriter writer = new BinaryWriter(stream);
        writer.Write(Encoding.ASCII.GetBytes("XNBd"));
        writer.Write((byte)5);
        writer.Write((byte)0);
        writer.Write(0);
        writer.Write7BitEncodedInt(1);
        writer.Write("TaltaNex." + readerName + ", GameClasses");
        writer.Write(0);
        writer.Write7BitEncodedInt(0);
        writer.Write7BitEncodedInt(1);
        writePayload(writer);
        writer.Seek(6, SeekOrigin.Begin);
        writer.Write((int)stream.Length);
        File.WriteAllBytes(Path.Combine(root, name + ".xnb"), stream.ToArray());
    }

    // A file as a content type writer stores it: an Int32 byte count, then the bytes.
    private void WriteFileBytes(BinaryWriter writer, string fileName)
    {
        byte[] bytes = File.ReadAllBytes(Path.Combine(root, fileName));
        writer.Write(bytes.Length);
        writer.Write(bytes);
    }

    /// <summary>
    /// Writes a file with the game's own writers, and its .xnb beside it.
    /// </summary>
    private void WriteFileAndXnb(string name, string extension, string readerName, Action<FileStream> write)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(root, name)));
        using (FileStream fs = File.Create(Path.Combine(root, name + extension)))
        {
            write(fs);
        }
        WriteXnb(name, readerName, writer => WriteFileBytes(writer, name + extension));
    }

    /// <summary>
    /// A level with one object whose gameplay data names its draw node (a root joint and an arm
    /// joint) and one clip turning the arm.
    /// </summary>
    private void WriteData()
    {
        WriteFileAndXnb("levels/test", ".level", "ActionLevelDataTypeReader", fs =>
        {
            Lines(fs, Level.fullSaveVersion, 0);
            new CamInfo().Save(fs);
            Lines(fs, 6, 1, 1, "EditLayer", 0, "Layer0", true, 0, 0, 1, 1, 0, 1,
                "GameObj", 0, 0, (int)Quad.defaultNonSetBlend, 5, "", true, "hero\\sam", false,
                1024, 100, 200, -1, 0);
        });
        WriteFileAndXnb("gameplay/hero/sam", ".gameplay", "GameplayDataTypeReader", fs => Lines(fs, "hero\\sam__2", 1, "hero\\run"));
        WriteFileAndXnb("drawnodes/hero/sam__2", ".drawnode", "DrawNodeTypeReader", fs =>
        {
            Lines(fs, 0.4f, 0);
            new CamInfo().Save(fs);
            Lines(fs, 0, 2,
                1, -1, "root", 0, 0, 0, 1, 1, 0, 0, 0, 0,
                2, 1, "arm", 10, 0, 0, 1, 1, 0, 0, 0, 0);
            Lines(fs, 0, 0);
            new CollGroup("Collision").Save(fs, 0.4f);
            Lines(fs, 0);
        });
        WriteFileAndXnb("anims/hero/run", ".anim", "AnimTypeReader", fs => Lines(fs, 10, 0, true, 1, 2, 2, 0, 10, 0, 0, 1, 1, 10, 10, 0, 1, 1, 1));
    }

    private ContentManager NewContentManager()
    {
        ContentManager contentMan = new ContentManager(game.Services);
        LowGame.SetUpContentFolderPath(contentMan, false);
        return contentMan;
    }

    [Fact]
    public void LevelObjectsLoadFromFilesAndThroughContentManager()
    {
        foreach (bool useContentManager in new[] { false, true })
        {
            MidGame.useContentManager = useContentManager;
            ActionLevel level;
            if (useContentManager)
            {
                // As SSMain.LoadLevel; the reader names the level after the asset, less its folder.
                level = NewContentManager().Load<ActionLevel>(FileMan.GetLevelFolderName() + "test");
                Assert.Equal("test", level.Name);
            }
            else
            {
                game.LoadLevel("test", MidGame.LEVEL_INDICES.FRONT_END_MENU_INDEX, true);
                level = game.actionLevelLoaded;
            }

            GameObj obj = level.GameObjList.StartChild.StartChild;
            Assert.Equal(new Vector2(100, 200), obj.Pos);
            Assert.Equal("hero\\sam__2", obj.GameplayDataProp.RefPoseName);
            Assert.NotNull(obj.DrawNode.Skel.GetJoint(2));
            Assert.Equal(10, obj.AnimClips[0].FrameEnd);
        }
    }

    [Fact]
    public void CachedGameplayDataLastsUntilLevelResetAndNamesIgnoreCase()
    {
        GameFileMan fileMan = game.FileManAccess;
        GameplayData gameplay = fileMan.LoadGameplayData("Hero\\Sam", null);
        Assert.Equal(new[] { "hero\\run" }, gameplay.animNames);
        Assert.Same(gameplay, fileMan.LoadGameplayData("Hero\\Sam", null));
        fileMan.InterLevelReset();
        Assert.NotSame(gameplay, fileMan.LoadGameplayData("Hero\\Sam", null));
    }

    [Fact]
    public void BigFilesServeTheirEntriesAndMissAbsentNames()
    {
        Action<BinaryWriter> noEntries = writer => writer.Write(0);
        WriteXnb(BigFile.drawNodeFileName, "BigFileTypeReader", noEntries);
        WriteXnb(BigFile.animFileName, "BigFileTypeReader", noEntries);
        WriteXnb(BigFile.gameplayFileName, "BigFileTypeReader", writer =>
        {
            writer.Write(1);
            writer.Write(FileMan.GameplayFolder + "hero\\sam");
            WriteFileBytes(writer, "gameplay/hero/sam.gameplay");
        });
        GameFileMan fileMan = game.FileManAccess;
        ContentManager contentMan = NewContentManager();
        fileMan.LoadBigFiles(contentMan);

        Assert.Equal("hero\\sam__2", fileMan.LoadGameplayData("hero\\sam", contentMan).RefPoseName);
        Assert.Null(fileMan.LoadGameplayData("hero\\nobody", contentMan));
    }
}
