using System;
using Microsoft.Xna.Framework.Content;

public class FileMan
{
    public class HashGroup
    {
        public int maxEntries;
        public int currentIndex;
        public string[] namesList;
        public NameTable table;

        public HashGroup(int max) { throw new NotImplementedException("8"); }
    }

    public class NameTable
    {
        public int FindIndex(string name) { throw new NotImplementedException("8"); }
        public void AddIndex(string name, int index) { throw new NotImplementedException("8"); }
        public void RemoveIndex(string name, int index) { throw new NotImplementedException("8"); }
    }

    public static string folderNameStatic;
    public static string DrawNodeFolder, AnimFolder, GameplayFolder;
    public static bool printLoads, printRepeatLoads;
    public static string foundIndexStr, newIndexStr, gcMemStr, noMoreSpaceStr;
    public string filePathStartAudio;
    public LowGame game;

    public FileMan(LowGame newGame, string startPath, bool usesContentMan) { throw new NotImplementedException("8"); }
    public virtual void Destroy() { throw new NotImplementedException("8"); }
    public virtual void InterLevelReset() { throw new NotImplementedException("8"); }
    public static string GetDrawNodeFolderName() { throw new NotImplementedException("8"); }
    public static string GetAnimFolderName() { throw new NotImplementedException("8"); }
    public static string GetGameplayFolderName() { throw new NotImplementedException("8"); }
    public static string GetLevelFolderName() { throw new NotImplementedException("8"); }
    public string GetFullNodeFileName(string partialPathName) { throw new NotImplementedException("8"); }
    public string GetFullGameplayFileName(string partialPathName) { throw new NotImplementedException("8"); }
    public string GetFullAnimFileName(string partialPathName) { throw new NotImplementedException("8"); }
    public string GetFullLevelFileName(string partialPathName) { throw new NotImplementedException("8"); }
    public static void ASSERT(bool condition, string message) { throw new NotImplementedException("8"); }
}
