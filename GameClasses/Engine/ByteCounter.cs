using System;
using System.IO;
using Microsoft.Xna.Framework.Content;

/// <summary>
/// Fills a ByteArray from a reader. A plain BinaryReader (a file, or a big-file entry) gives the
/// rest of its stream; a ContentReader gives an Int32 byte count and then that many bytes, which
/// is what a content type writer stores for an asset file.
/// </summary>
public static class ByteCounter
{
    public static void ReadByteArray(ByteArray dest, BinaryReader reader, string debugName)
    {
        byte[] data;
        if (reader is ContentReader)
        {
            int count = reader.ReadInt32();
            data = reader.ReadBytes(count);
            if (data.Length != count)
            {
                throw new EndOfStreamException(debugName + ": " + count + " bytes announced, " + data.Length + " read");
            }
        }
        else
        {
            MemoryStream rest = new MemoryStream();
            reader.BaseStream.CopyTo(rest);
            data = rest.ToArray();
        }

        // The buffer is shared by every load of one kind, so it is kept and only grown.
        if (dest.bytes.Length < data.Length)
        {
            dest.bytes = new byte[data.Length];
        }
        Buffer.BlockCopy(data, 0, dest.bytes, 0, data.Length);
        dest.length = data.Length;
        dest.pos = 0;
        dest.debugName = debugName;
    }
}
