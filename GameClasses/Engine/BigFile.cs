using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework.Content;

/// <summary>
/// Many files of one kind (draw nodes, animations or gameplay data) in one .xnb, read by
/// BigFileTypeReader. Payload: an Int32 entry count, then for each entry its content name
/// (a BinaryWriter string, folder included, e.g. "drawnodes\\hero\\sam__2"), an Int32 byte count
/// and the bytes of the file.
/// </summary>
public class BigFile
{
    public static string drawNodeFileName = "bigfile_drawnodes";
    public static string animFileName = "bigfile_anims";
    public static string gameplayFileName = "bigfile_gameplay";
    public ByteArray byteArray;

    private string folderName;
    // Names are matched ignoring case, as the files were on Windows.
    private Dictionary<string, byte[]> entries = new Dictionary<string, byte[]>(StringComparer.OrdinalIgnoreCase);

    public static BigFile LoadBigFile(ContentReader input, string folderName)
    {
        BigFile bigFile = new BigFile();
        bigFile.folderName = folderName;
        bigFile.byteArray = new ByteArray();

        int numEntries = input.ReadInt32();
        for (int i = 0; i < numEntries; i++)
        {
            string name = input.ReadString();
            int numBytes = input.ReadInt32();
            bigFile.entries[name] = input.ReadBytes(numBytes);
        }
        return bigFile;
    }

    /// <summary>
    /// Fills byteArray with the entry of the name (given without the folder), read from its start
    /// as a file would be; false when the big file has no such entry.
    /// </summary>
    public static bool LoadWrap(BigFile file, string partialPathName)
    {
        byte[] bytes;
        if (!file.entries.TryGetValue(file.folderName + partialPathName, out bytes))
        {
            return false;
        }

        BinaryReader reader = new BinaryReader(new MemoryStream(bytes));
        ByteCounter.ReadByteArray(file.byteArray, reader, file.folderName + partialPathName);
        reader.Close();
        return true;
    }
}
