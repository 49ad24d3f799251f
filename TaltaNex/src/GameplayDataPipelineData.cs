/*
 * Holds one public file name string and defines nothing else.
 */
namespace TaltaNex
{
    public class GameplayDataPipelineData
    {
        public string fileName;
    }
}
