using System.Collections.Generic;

/// <summary>
/// Per-thread scratch for walking joint trees: each update thread walks with its own stack, so
/// several skeletons can be posed at once.
/// </summary>
public class JointSpaceInfo
{
    public static JointSpaceInfo[] jointStatics;
    static readonly object growLock = new object();

    internal readonly List<Joint> stack = new List<Joint>();

    internal static JointSpaceInfo ForThread(int threadIndex)
    {
        JointSpaceInfo[] statics = jointStatics;
        if (statics == null || threadIndex >= statics.Length)
        {
            lock (growLock)
            {
                statics = jointStatics;
                if (statics == null || threadIndex >= statics.Length)
                {
                    JointSpaceInfo[] grown = new JointSpaceInfo[threadIndex + 1];
                    for (int i = 0; i < grown.Length; i++)
                    {
                        grown[i] = (statics != null && i < statics.Length) ? statics[i] : new JointSpaceInfo();
                    }
                    jointStatics = grown;
                    statics = grown;
                }
            }
        }
        return statics[threadIndex];
    }

    /// <summary>
    /// Drops whatever a walk on that thread still holds, so the joints of a destroyed level are
    /// not kept alive by the scratch.
    /// </summary>
    public void FinishedRecursion(int threadIndex)
    {
        stack.Clear();
    }
}
