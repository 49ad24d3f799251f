/*
 * Holds one public file name string; the class defines no methods.
 */
namespace TaltaNex
{
    public class DrawNodeBigFilePipelineData
    {
        public string fileName;
    }
}
