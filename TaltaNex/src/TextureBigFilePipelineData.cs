/*
 * A plain holder with one public file name field and nothing else.
 */
namespace TaltaNex
{
    public class TextureBigFilePipelineData
    {
        public string fileName;
    }
}
