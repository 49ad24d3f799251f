using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

/// <summary>
/// An animation: one channel per joint of the reference pose it was built from, keyed by frame.
/// GameAnimData plays it: frameNum += playSpeedMult * playSpeed * timeStep (ms), within
/// [FrameStart, FrameEnd].
///
/// Clip file: FrameStart (int), FrameEnd (int), Looping (bool), then the number of keyed
/// channels and for each: joint id, key count, and per key: frame, Pos.X, Pos.Y, Angle, Scale.X,
/// Scale.Y (offsets from the reference pose; scale multiplies). Channels whose joint the
/// reference pose lacks are read and dropped.
/// </summary>
public class AnimClip
{
    // Frames per ms at play speed 1: the clips run at 60 frames a second.
    public static float playSpeedMult = 0.06f;
    public static Skeleton publicSkel;
    public static int publicListIndex;
    public static LowGame publicGame;
    public static ContentManager CurrentContentMan { get; set; }

    readonly List<AnimChannel> channelList = new List<AnimChannel>();
    readonly int listIndex;
    int frameStart;
    int frameEnd;
    bool looping;

    public AnimClip(int newListIndex)
    {
        listIndex = newListIndex;
    }

    public List<AnimChannel> ChannelList
    {
        get { return channelList; }
    }

    public int FrameStart
    {
        get { return frameStart; }
    }

    public int FrameEnd
    {
        get { return frameEnd; }
    }

    public int ListIndex
    {
        get { return listIndex; }
    }

    public bool Looping
    {
        get { return looping; }
    }

    /// <summary>
    /// One empty channel for each joint of refPose, parents before children.
    /// </summary>
    public void BuildTree(Skeleton refPose, List<AnimChannel> channelList)
    {
        channelList.Clear();
        AddChannels(refPose.JointStart, channelList);
    }

    static void AddChannels(AnimNode node, List<AnimChannel> channelList)
    {
        for (; node != null; node = node.Next)
        {
            channelList.Add(new AnimChannel((Joint)node));
            AddChannels(node.StartChild, channelList);
        }
    }

    public void LoadHeader(ByteArray sr)
    {
        frameStart = AnimNode.ReadInt(sr);
        frameEnd = AnimNode.ReadInt(sr);
        looping = AnimNode.ReadBool(sr);
    }

    public void Load(ByteArray sr, Skeleton skel, ContentManager contentMan)
    {
        int channelCount = AnimNode.ReadInt(sr);
        for (int c = 0; c < channelCount; c++)
        {
            int jointId = AnimNode.ReadInt(sr);
            AnimChannel channel = channelList.Find(ch => ch.jointId == jointId);
            int keyCount = AnimNode.ReadInt(sr);
            for (int k = 0; k < keyCount; k++)
            {
                float frame = AnimNode.ReadFloat(sr);
                Vector2 keyPos = new Vector2(AnimNode.ReadFloat(sr), AnimNode.ReadFloat(sr));
                float keyAngle = AnimNode.ReadFloat(sr);
                Vector2 keyScale = new Vector2(AnimNode.ReadFloat(sr), AnimNode.ReadFloat(sr));
                if (channel != null)
                {
                    channel.AddKey(frame, keyPos, keyAngle, keyScale);
                }
            }
        }
    }

    /// <summary>
    /// Puts the keys of every channel in frame order and the frame range the right way round.
    /// </summary>
    public void NormalizeFrameBounds()
    {
        if (frameEnd < frameStart)
        {
            int swap = frameStart;
            frameStart = frameEnd;
            frameEnd = swap;
        }
        foreach (AnimChannel channel in channelList)
        {
            channel.SortKeys();
        }
    }
}
