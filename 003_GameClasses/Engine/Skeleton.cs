using System;
using System; using System.IO; using System.Collections.Generic;
using Microsoft.Xna.Framework; using Microsoft.Xna.Framework.Graphics; using Microsoft.Xna.Framework.Content;

public class Skeleton : AnimNode {
    public Skeleton(string nodeName) : base(nodeName) { }
    public Joint JointStart { get { throw new NotImplementedException("5"); } }
    public Joint jointStartCopy;
    public List<VerletNode> VerletNodes;
    public float LastUpdateTreeFrameNum { get; set; }
    public float LastUpdateTreeLayeredFrameNum { get; set; }
    public void Save(FileStream fs, float fileVersion) { throw new NotImplementedException("5"); }
    public void SaveVerlet(FileStream fs, float fileVersion) { throw new NotImplementedException("5"); }
    public void Load(ByteArray sr, float version, TBox.ONCallback onJointAdjust) { throw new NotImplementedException("5"); }
    public void Load(ByteArray sr, float version, TBox.ONCallback onJointAdjust, ContentManager contentMan) { throw new NotImplementedException("5"); }
    public void LoadVerlet(ByteArray sr, float version, ContentManager contentMan) { throw new NotImplementedException("5"); }
    public void CopySkel(Skeleton source, int newThreadIndex) { throw new NotImplementedException("5"); }
    public void CopyVerlet(Skeleton source) { throw new NotImplementedException("5"); }
    public void CopyZeroSkel() { throw new NotImplementedException("5"); }
    public void MakeJointStartCopy() { throw new NotImplementedException("5"); }
    public void CheckVerletUnbind(Joint delJoint) { throw new NotImplementedException("5"); }
    public void CheckVerletParentDelete(Joint childJoint) { throw new NotImplementedException("5"); }
    public void ConnectToRefChannels(Skeleton refPose, List<AnimChannel> channelList) { throw new NotImplementedException("5"); }
    public void ConnectLayeredToRefChannels(Skeleton refPose, List<AnimChannel> channelList) { throw new NotImplementedException("5"); }
    public void DisconnectRefChannels(Skeleton refPose) { throw new NotImplementedException("5"); }
    public void DisconnectLayeredToRefChannels(Skeleton refPose) { throw new NotImplementedException("5"); }
    public void DebugDraw(DebugDraw ddraw, Vector3 color) { throw new NotImplementedException("5"); }
    public void DebugDrawGame(DebugDraw ddraw, Vector3 color) { throw new NotImplementedException("5"); }
    public void ForceBendFixup(int bigBendLoopNum, int recoverLoopNum, float timeStep) { throw new NotImplementedException("5"); }
    public Joint GetClosestJoint(Vector2 testPos) => throw new NotImplementedException("5");
    public Joint GetJoint(int jointId) => throw new NotImplementedException("5");
    public void RefreshSkel(int threadIndex) { throw new NotImplementedException("5"); }
    public void ReprocessJoint(Joint joint, float timeStep, float lengthCap, int threadIndex, float frameNum, float layeredFrameNum) { throw new NotImplementedException("5"); }
    public void ReprocessJoint(Joint joint, int threadIndex, float frameNum, float layeredFrameNum) { throw new NotImplementedException("5"); }
    public void SnapVerletToBindJoints() { throw new NotImplementedException("5"); }
    public void UpdateTree(float frameNum, float layeredFrameNum, float timeStep, AnimBlend blend, int threadIndex) { throw new NotImplementedException("5"); }
    public void UpdateTreeEditor(float frameNum, float timeStep, int threadIndex) { throw new NotImplementedException("5"); }
}
