/*
 * Holds one public file name string and has no other members or logic.
 */
namespace TaltaNex
{
    public class ActionLevelPipelineData
    {
        public string fileName;
    }
}
