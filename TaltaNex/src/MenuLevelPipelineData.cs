/*
 * A plain holder for one public file name string and nothing more.
 */
namespace TaltaNex
{
    public class MenuLevelPipelineData
    {
        public string fileName;
    }
}
