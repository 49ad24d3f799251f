/*
 * A plain data holder with just one public file name string.
 */
namespace TaltaNex
{
    public class GameplayDataBigFilePipelineData
    {
        public string fileName;
    }
}
