using System;
using System.IO;
using System.Text;
using GameClasses;
using Microsoft.Xna.Framework.Content;
using Xunit;

/// <summary>
/// Data loads from raw files (FileMan's names on disk) and through the ContentManager (.xnb files
/// read by the TaltaNex readers), in a content folder of their own beside the test program.
/// </summary>
public class FilesTests : IDisposable
{
    // Relative to the program folder, as MonoGame opens .xnb files by relative path.
    private string rootName = "FilesTests_" + Guid.NewGuid().ToString("N");
    private string root;
    // The readers fill the game's shared byte buffers.
    private static LowGame game = new LowGame();

    public FilesTests()
    {
        root = Path.Combine(AppContext.BaseDirectory, rootName);
        ObjScene.publicGame = game;
    }

    public void Dispose()
    {
        Directory.Delete(root, true);
    }

    private static byte[] Lines(params string[] lines)
    {
        return Encoding.UTF8.GetBytes(string.Join("\r\n", lines) + "\r\n");
    }

    private void WriteFile(string relativeName, byte[] bytes)
    {
        string path = Path.Combine(root, relativeName);
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllBytes(path, bytes);
    }

    /// <summary>
    /// An .xnb as MonoGame reads it: "XNB", platform 'd', version 5, no flags, the file size, one
    /// reader (name and version), no shared resources, then the object (reader index 1, payload).
    /// </summary>
    private void WriteXnb(string relativeName, string readerName, Action<BinaryWriter> writePayload)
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
        WriteFile(relativeName, stream.ToArray());
    }

    // The payload of a single-file reader, as ByteCounter.ReadByteArray reads it from a ContentReader.
    private static Action<BinaryWriter> FileBytes(byte[] bytes)
    {
        return writer => { writer.Write(bytes.Length); writer.Write(bytes); };
    }

    private ContentManager NewContentManager()
    {
        return new ContentManager(game.Services, rootName);
    }

    private static byte[] samGameplay = Lines("hero\\sam__2", "2", "hero\\run", "hero\\jump");

    [Fact]
    public void GameplayDataLoadsFromFileAndThroughContentManager()
    {
        WriteFile("gameplay/hero/sam.gameplay", samGameplay);
        GameFileMan fileMan = new GameFileMan(game, root + "/", false);

        // Names in any case find the lower-case file; a second load is served from the cache
        // until the next level reset.
        GameplayData fromFile = fileMan.LoadGameplayData("Hero\\Sam", null);
        Assert.Equal("hero\\sam__2", fromFile.RefPoseName);
        Assert.Equal(new[] { "hero\\run", "hero\\jump" }, fromFile.animNames);
        Assert.Same(fromFile, fileMan.LoadGameplayData("Hero\\Sam", null));
        fileMan.InterLevelReset();
        Assert.NotSame(fromFile, fileMan.LoadGameplayData("Hero\\Sam", null));

        WriteXnb("gameplay/hero/sam.xnb", "GameplayDataTypeReader", FileBytes(samGameplay));
        GameplayData fromContent = NewContentManager().Load<GameplayData>(FileMan.GetGameplayFolderName() + "hero\\sam");
        Assert.Equal("hero\\sam__2", fromContent.RefPoseName);
        Assert.Equal(fromFile.animNames, fromContent.animNames);
    }

    [Fact]
    public void BigFilesServeTheirEntriesAndMissAbsentNames()
    {
        Action<BinaryWriter> noEntries = writer => writer.Write(0);
        WriteXnb(BigFile.drawNodeFileName + ".xnb", "BigFileTypeReader", noEntries);
        WriteXnb(BigFile.animFileName + ".xnb", "BigFileTypeReader", noEntries);
        WriteXnb(BigFile.gameplayFileName + ".xnb", "BigFileTypeReader", writer =>
        {
            writer.Write(1);
            writer.Write(FileMan.GameplayFolder + "hero\\sam");
            FileBytes(samGameplay)(writer);
        });
        GameFileMan fileMan = new GameFileMan(game, root + "/", true);
        ContentManager contentMan = NewContentManager();
        fileMan.LoadBigFiles(contentMan);

        Assert.Equal(new[] { "hero\\run", "hero\\jump" }, fileMan.LoadGameplayData("hero\\sam", contentMan).animNames);
        Assert.Null(fileMan.LoadGameplayData("hero\\nobody", contentMan));
    }
}
