using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Media;

namespace TaltaNex
{
    // This class is used to read files into the *TypeWriter* at runtime
    // MUST MATCH POSITIONS WITH *BigFileTypeWriter.cs* class file!!!
    // TRead is the nodes type.
    public class BigFileTypeReader : ContentTypeReader<BigFile>
    {
        /// <summary>
        /// The whole read goes to BigFile.LoadBigFile; it uses the static folderNameStatic, so that
        /// must be set before loading.
        /// </summary>
        protected override BigFile Read(ContentReader input, BigFile existingInstance)
        {
            BigFile bigFile = BigFile.LoadBigFile( input, FileMan.folderNameStatic );

            return bigFile;
        }
    }
}
