/*
 * Carries a single public file name string, with no behavior of its own.
 */
namespace TaltaNex
{
    public class AnimBigFilePipelineData
    {
        public string fileName;
    }
}
