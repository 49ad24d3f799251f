using System;
using System; using System.IO; using System.Collections.Generic;
using Microsoft.Xna.Framework; using Microsoft.Xna.Framework.Graphics; using Microsoft.Xna.Framework.Content;

public class AnimClip {
    public static float playSpeedMult;
    public static Skeleton publicSkel;
    public static int publicListIndex;
    public static LowGame publicGame;
    public static ContentManager CurrentContentMan { get; set; }
    public AnimClip(int newListIndex) { }
    public List<AnimChannel> ChannelList { get { throw new NotImplementedException("5"); } }
    public int FrameStart { get { throw new NotImplementedException("5"); } }
    public int FrameEnd { get { throw new NotImplementedException("5"); } }
    public int ListIndex { get { throw new NotImplementedException("5"); } }
    public bool Looping { get { throw new NotImplementedException("5"); } }
    public void BuildTree(Skeleton refPose, List<AnimChannel> channelList) { throw new NotImplementedException("5"); }
    public void LoadHeader(ByteArray sr) { throw new NotImplementedException("5"); }
    public void Load(ByteArray sr, Skeleton skel, ContentManager contentMan) { throw new NotImplementedException("5"); }
    public void NormalizeFrameBounds() { throw new NotImplementedException("5"); }
}
