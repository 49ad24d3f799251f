/*
 * Plain public counters and a flag about loading, autosaving and the last find and quicksave ids.
 */
namespace GameClasses.Low
{
    public class CrashInfo
    {
        public int loadState = 0;
        public bool autoSaving = false;

        public int lastFindId = 0;
        public int lastQuicksaveId = 0;
    }
}
