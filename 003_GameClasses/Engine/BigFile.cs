using System;
using Microsoft.Xna.Framework.Content;

public class BigFile
{
    public static string drawNodeFileName, animFileName, gameplayFileName;
    public ByteArray byteArray;

    public static BigFile LoadBigFile(ContentReader input, string folderName) { throw new NotImplementedException("8"); }
    public static bool LoadWrap(BigFile file, string partialPathName) { throw new NotImplementedException("8"); }
}
