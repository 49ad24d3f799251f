using System;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// Knows where the game's data lies: the content folders under the start path (the program's
/// Content folder) and, for the raw-file load path, the file of each name on disk. Names are
/// content-relative in Windows form ("hero\\sam__2"); on disk they are lower case under
/// start path/folder/name + one extension per kind (.level, .drawnode, .anim, .gameplay).
/// </summary>
public class FileMan
{
    /// <summary>
    /// Name-to-slot cache of one kind: slots are handed out in order through currentIndex.
    /// </summary>
    public class HashGroup
    {
        public int maxEntries;
        public int currentIndex;
        public string[] namesList;
        public NameTable table;

        public HashGroup(int max)
        {
            maxEntries = max;
            currentIndex = 0;
            namesList = new string[max];
            table = new NameTable();
        }
    }

    public class NameTable
    {
        private Dictionary<string, int> indices = new Dictionary<string, int>();

        /// <summary>
        /// The slot of the name, or -1 when the name has none.
        /// </summary>
        public int FindIndex(string name)
        {
            int index;
            if (indices.TryGetValue(name, out index))
            {
                return index;
            }
            return -1;
        }

        public void AddIndex(string name, int index)
        {
            indices[name] = index;
        }

        /// <summary>
        /// The name is dropped only while it still points at that slot.
        /// </summary>
        public void RemoveIndex(string name, int index)
        {
            if (FindIndex(name) == index)
            {
                indices.Remove(name);
            }
        }
    }

    // Set before each big file is loaded; BigFileTypeReader hands it to BigFile.LoadBigFile.
    public static string folderNameStatic;
    public static string DrawNodeFolder = "drawnodes\\";
    public static string AnimFolder = "anims\\";
    public static string GameplayFolder = "gameplay\\";
    public static bool printLoads = true, printRepeatLoads = false;
    public static string foundIndexStr = "Found at index ", newIndexStr = "New at index ";
    public static string gcMemStr = ". GCMem: ", noMoreSpaceStr = ". No more space.";
    public string filePathStartAudio;
    public LowGame game;

    private string filePathStart;

    /// <summary>
    /// startPath is the folder holding the content folders and the audio files, ending in '/'; the
    /// audio engine wants it relative to the program's folder. The load mode needs nothing here:
    /// the callers pick the content manager, a big file or the raw files themselves.
    /// </summary>
    public FileMan(LowGame newGame, string startPath, bool usesContentMan)
    {
        game = newGame;
        filePathStart = startPath;
        filePathStartAudio = startPath;
    }

    public virtual void Destroy()
    {
        game = null;
    }

    /// <summary>
    /// The caches of the last level have just been dropped by the caller, so their memory is
    /// taken back before the next level loads.
    /// </summary>
    public virtual void InterLevelReset()
    {
        GC.Collect();
    }

    public static string GetDrawNodeFolderName()
    {
        return DrawNodeFolder;
    }

    public static string GetAnimFolderName()
    {
        return AnimFolder;
    }

    public static string GetGameplayFolderName()
    {
        return GameplayFolder;
    }

    public static string GetLevelFolderName()
    {
        return "levels\\";
    }

    public string GetFullNodeFileName(string partialPathName)
    {
        return GetFullFileName(GetDrawNodeFolderName(), partialPathName, ".drawnode");
    }

    public string GetFullGameplayFileName(string partialPathName)
    {
        return GetFullFileName(GetGameplayFolderName(), partialPathName, ".gameplay");
    }

    public string GetFullAnimFileName(string partialPathName)
    {
        return GetFullFileName(GetAnimFolderName(), partialPathName, ".anim");
    }

    public string GetFullLevelFileName(string partialPathName)
    {
        return GetFullFileName(GetLevelFolderName(), partialPathName, ".level");
    }

    /// <summary>
    /// The game names its files in any case with '\\' (it was made on Windows); the files on disk
    /// are lower case and the path uses '/'.
    /// </summary>
    private string GetFullFileName(string folderName, string partialPathName, string extension)
    {
        string relativeName = (folderName + partialPathName).ToLowerInvariant().Replace('\\', '/');
        return Path.Combine(filePathStart, relativeName + extension);
    }

    public static void ASSERT(bool condition, string message)
    {
        if (!condition)
        {
            string fullError = "\nFileMan error: " + message;
            Console.WriteLine(fullError);
            LowGame.SaveToErrorFile(fullError);
            throw new Exception(fullError);
        }
    }
}
