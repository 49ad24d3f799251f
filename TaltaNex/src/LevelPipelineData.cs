/*
 * Carries a single public file name field and has no methods.
 */
namespace TaltaNex
{
    public class LevelPipelineData
    {
        public string fileName;
    }
}
