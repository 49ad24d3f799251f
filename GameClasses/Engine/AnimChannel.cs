using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

/// <summary>
/// The keys of one joint in a clip. Each key is a frame and the joint's offset from its
/// reference pose at that frame: position and angle added, scale multiplied. Between two keys the
/// offset is interpolated; before the first and after the last it holds.
/// </summary>
public class AnimChannel
{
    internal int jointId;
    internal Joint refJoint;
    internal readonly List<float> frames = new List<float>();
    internal readonly List<Vector2> posKeys = new List<Vector2>();
    internal readonly List<float> angleKeys = new List<float>();
    internal readonly List<Vector2> scaleKeys = new List<Vector2>();

    internal AnimChannel(Joint newRefJoint)
    {
        refJoint = newRefJoint;
        jointId = newRefJoint.id;
    }

    internal int KeyCount
    {
        get { return frames.Count; }
    }

    internal void AddKey(float frame, Vector2 keyPos, float keyAngle, Vector2 keyScale)
    {
        frames.Add(frame);
        posKeys.Add(keyPos);
        angleKeys.Add(keyAngle);
        scaleKeys.Add(keyScale);
    }

    internal void SortKeys()
    {
        int[] order = new int[frames.Count];
        for (int i = 0; i < order.Length; i++)
        {
            order[i] = i;
        }
        float[] sortFrames = frames.ToArray();
        Array.Sort(sortFrames, order);

        Vector2[] oldPos = posKeys.ToArray();
        float[] oldAngle = angleKeys.ToArray();
        Vector2[] oldScale = scaleKeys.ToArray();
        for (int i = 0; i < order.Length; i++)
        {
            frames[i] = sortFrames[i];
            posKeys[i] = oldPos[order[i]];
            angleKeys[i] = oldAngle[order[i]];
            scaleKeys[i] = oldScale[order[i]];
        }
    }

    /// <summary>
    /// The offset at the frame; with no keys it is none (zero offset, scale one).
    /// </summary>
    internal void Sample(float frame, out Vector2 keyPos, out float keyAngle, out Vector2 keyScale)
    {
        int count = frames.Count;
        if (count == 0)
        {
            keyPos = Vector2.Zero;
            keyAngle = 0.0f;
            keyScale = Vector2.One;
            return;
        }

        int after = frames.BinarySearch(frame);
        if (after < 0)
        {
            after = ~after;
        }
        if (after == 0 || after >= count || frames[after] == frame)
        {
            int index = Math.Min(after, count - 1);
            keyPos = posKeys[index];
            keyAngle = angleKeys[index];
            keyScale = scaleKeys[index];
            return;
        }

        int before = after - 1;
        float amount = (frame - frames[before]) / (frames[after] - frames[before]);
        keyPos = Vector2.Lerp(posKeys[before], posKeys[after], amount);
        keyAngle = MathHelper.Lerp(angleKeys[before], angleKeys[after], amount);
        keyScale = Vector2.Lerp(scaleKeys[before], scaleKeys[after], amount);
    }
}
