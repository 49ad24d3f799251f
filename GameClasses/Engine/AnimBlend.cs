using Microsoft.Xna.Framework;

/// <summary>
/// A cross-fade from the pose the skeleton had when a new clip started to the new clip, over
/// blendTime (ms). Skeleton.UpdateTree takes the starting pose on its first update after Setup.
/// </summary>
public class AnimBlend
{
    public static float defaultBlendTime = 100.0f;
    public bool finished = true;

    internal bool poseTaken;
    float blendTime;
    float elapsed;

    public AnimBlend()
    {
    }

    /// <summary>
    /// frameNum is where the old clip was; its pose is taken from the joints themselves.
    /// </summary>
    public void Setup(float newBlendTime, float frameNum)
    {
        blendTime = newBlendTime;
        elapsed = 0.0f;
        poseTaken = false;
        finished = false;
    }

    public void SetFinished()
    {
        finished = true;
    }

    /// <summary>
    /// How much of the new clip shows, from 0 to 1.
    /// </summary>
    internal float Weight
    {
        get { return blendTime > 0.0f ? MathHelper.Clamp(elapsed / blendTime, 0.0f, 1.0f) : 1.0f; }
    }

    /// <summary>
    /// Advances the fade; false once it is over.
    /// </summary>
    public bool Update(float timeStep)
    {
        elapsed += timeStep;
        return elapsed < blendTime;
    }
}
