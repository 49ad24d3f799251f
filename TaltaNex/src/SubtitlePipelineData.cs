/*
 * Holds a single public file name string and has no methods.
 */
namespace TaltaNex
{
    public class SubtitlePipelineData
    {
        public string fileName;
    }
}
