/*
 * Carries a single public file name field and has no logic.
 */
namespace TaltaNex
{
    public class DrawNodePipelineData
    {
        public string fileName;
    }
}
