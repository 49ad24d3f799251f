/*
 * A plain holder for one public file name field and nothing else.
 */
namespace TaltaNex
{
    public class AnimPipelineData
    {
        public string fileName;
    }
}
