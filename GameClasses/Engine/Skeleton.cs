using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

/// <summary>
/// The joint tree of a draw node (or a stand-alone reference pose). Posing samples the connected
/// clip channels into the joints, blends, places every joint through the scene's position, angle
/// and scale, steps the verlet joints and then places the scene's nodes bound to joints.
///
/// Skeleton block of a draw-node file: joint count, then for each joint, parents before
/// children: id, parent id (-1 for a root), name, Pos.X, Pos.Y, Angle, Scale.X, Scale.Y, Tint.X,
/// Tint.Y, Tint.Z, Alpha. Verlet block: count, then the id of each verlet joint.
/// </summary>
public class Skeleton : AnimNode
{
    public Joint jointStartCopy;
    public List<VerletNode> VerletNodes;
    public float LastUpdateTreeFrameNum { get; set; }
    public float LastUpdateTreeLayeredFrameNum { get; set; }

    // The frame the joints are posed in, taken from the scene at each placing.
    internal Vector2 framePos;
    internal float frameAngle;
    internal Vector2 frameScale = Vector2.One;
    internal bool mirrored;
    internal Vector3 baseTint;
    internal float baseAlpha;

    public Skeleton(string nodeName) : base(nodeName)
    {
    }

    public Joint JointStart
    {
        get { return (Joint)startChild; }
    }

    internal Scene SceneParent
    {
        get { return parent as Scene; }
    }

    /// <summary>
    /// A skeleton in a scene is posed in the scene's frame; in the editor the root joint carries
    /// the scene's tint and alpha itself (ObjScene puts them there), in game they are added here.
    /// </summary>
    protected override void Place()
    {
        base.Place();
        Scene scene = SceneParent;
        if (scene != null)
        {
            framePos = scene.Pos;
            frameScale = scene.Scale;
            // A mirrored scene is turned after its flip (a gun facing left at Angle pi - a points
            // at a), which is the flip after a turn the other way.
            frameAngle = frameScale.X * frameScale.Y < 0.0f ? -scene.Angle : scene.Angle;
            baseTint = LowGame.isEditor ? Vector3.Zero : scene.Tint;
            baseAlpha = LowGame.isEditor ? 0.0f : scene.Alpha;
        }
        else
        {
            framePos = Vector2.Zero;
            frameAngle = 0.0f;
            frameScale = Vector2.One;
            baseTint = Vector3.Zero;
            baseAlpha = 0.0f;
        }
        mirrored = frameScale.X * frameScale.Y < 0.0f;
    }

    internal void ToWorld(Vector2 objPos, float objAngle, Vector2 objScale,
        out Vector2 worldPos, out float worldAngle, out Vector2 worldScale)
    {
        worldPos = framePos + Rotate(objPos * frameScale, frameAngle);
        worldAngle = frameAngle + (mirrored ? -objAngle : objAngle);
        worldScale = objScale * frameScale;
    }

    internal Vector2 FromWorld(Vector2 worldPos)
    {
        return Rotate(worldPos - framePos, -frameAngle) / frameScale;
    }

    /// <summary>
    /// All joints, parents before children, in the calling thread's scratch list.
    /// </summary>
    List<Joint> JointOrder(int threadIndex)
    {
        List<Joint> order = JointSpaceInfo.ForThread(threadIndex).stack;
        order.Clear();
        for (AnimNode node = startChild; node != null; node = node.Next)
        {
            order.Add((Joint)node);
        }
        for (int i = 0; i < order.Count; i++)
        {
            for (AnimNode child = order[i].StartChild; child != null; child = child.Next)
            {
                order.Add((Joint)child);
            }
        }
        return order;
    }

    static int CountJoints(AnimNode node)
    {
        int count = 0;
        for (; node != null; node = node.Next)
        {
            count += 1 + CountJoints(node.StartChild);
        }
        return count;
    }

    public void Save(FileStream fs, float fileVersion)
    {
        AddTextLine(fs, CountJoints(startChild).ToString());
        SaveJoints(fs, startChild);
    }

    static void SaveJoints(FileStream fs, AnimNode node)
    {
        for (; node != null; node = node.Next)
        {
            Joint joint = (Joint)node;
            Joint parentJoint = joint.ParentNode as Joint;
            AddTextLine(fs, joint.id.ToString());
            AddTextLine(fs, (parentJoint != null ? parentJoint.id : -1).ToString());
            AddTextLine(fs, joint.NodeName);
            AddTextLine(fs, joint.Pos.X.ToString());
            AddTextLine(fs, joint.Pos.Y.ToString());
            AddTextLine(fs, joint.Angle.ToString());
            AddTextLine(fs, joint.Scale.X.ToString());
            AddTextLine(fs, joint.Scale.Y.ToString());
            AddTextLine(fs, joint.Tint.X.ToString());
            AddTextLine(fs, joint.Tint.Y.ToString());
            AddTextLine(fs, joint.Tint.Z.ToString());
            AddTextLine(fs, joint.Alpha.ToString());
            SaveJoints(fs, joint.StartChild);
        }
    }

    public void Load(ByteArray sr, float version, TBox.ONCallback onJointAdjust)
    {
        Load(sr, version, onJointAdjust, null);
    }

    public void Load(ByteArray sr, float version, TBox.ONCallback onJointAdjust, ContentManager contentMan)
    {
        ClearChildren();
        VerletNodes = null;
        int count = ReadInt(sr);
        for (int i = 0; i < count; i++)
        {
            int jointId = ReadInt(sr);
            int parentId = ReadInt(sr);
            Joint joint = new Joint(ReadString(sr));
            joint.id = jointId;
            joint.skel = this;
            joint.Pos = new Vector2(ReadFloat(sr), ReadFloat(sr));
            joint.Angle = ReadFloat(sr);
            joint.Scale = new Vector2(ReadFloat(sr), ReadFloat(sr));
            joint.Tint = new Vector3(ReadFloat(sr), ReadFloat(sr), ReadFloat(sr));
            joint.Alpha = ReadFloat(sr);

            AnimNode parentNode = parentId < 0 ? this : (AnimNode)GetJoint(parentId);
            parentNode.Child = joint;
            if (onJointAdjust != null)
            {
                LinkEditorBox(parentNode, joint, onJointAdjust);
            }
        }
        RefreshSkel(LowGame.loadingThreadIndex);
    }

    public void SaveVerlet(FileStream fs, float fileVersion)
    {
        int count = VerletNodes != null ? VerletNodes.Count : 0;
        AddTextLine(fs, count.ToString());
        for (int i = 0; i < count; i++)
        {
            AddTextLine(fs, VerletNodes[i].joint.id.ToString());
        }
    }

    public void LoadVerlet(ByteArray sr, float version, ContentManager contentMan)
    {
        VerletNodes = null;
        int count = ReadInt(sr);
        for (int i = 0; i < count; i++)
        {
            AddVerlet(GetJoint(ReadInt(sr)));
        }
        SnapVerletToBindJoints();
    }

    // Verlet joints are kept shallowest first, so a verlet joint hanging from another moves after it.
    void AddVerlet(Joint joint)
    {
        if (VerletNodes == null)
        {
            VerletNodes = new List<VerletNode>();
        }
        VerletNode verlet = new VerletNode(joint);
        int index = 0;
        while (index < VerletNodes.Count && VerletNodes[index].depth <= verlet.depth)
        {
            ++index;
        }
        VerletNodes.Insert(index, verlet);
    }

    void RemoveVerlet(Joint joint)
    {
        if (VerletNodes != null)
        {
            VerletNodes.RemoveAll(v => v.joint == joint);
            if (VerletNodes.Count == 0)
            {
                VerletNodes = null;
            }
        }
    }

    public void CopySkel(Skeleton source, int newThreadIndex)
    {
        ClearChildren();
        VerletNodes = null;
        CopyJoints(source.startChild, this);
        LastUpdateTreeFrameNum = source.LastUpdateTreeFrameNum;
        LastUpdateTreeLayeredFrameNum = source.LastUpdateTreeLayeredFrameNum;
        RefreshSkel(newThreadIndex);
    }

    void CopyJoints(AnimNode sourceNode, AnimNode destParent)
    {
        for (; sourceNode != null; sourceNode = sourceNode.Next)
        {
            Joint source = (Joint)sourceNode;
            Joint joint = new Joint(source.NodeName);
            joint.CopyValues(source);
            joint.skel = this;
            destParent.Child = joint;
            CopyJoints(source.StartChild, joint);
        }
    }

    public void CopyVerlet(Skeleton source)
    {
        VerletNodes = null;
        if (source.VerletNodes != null)
        {
            foreach (VerletNode verlet in source.VerletNodes)
            {
                AddVerlet(GetJoint(verlet.joint.id));
            }
            SnapVerletToBindJoints();
        }
    }

    /// <summary>
    /// Puts every joint connected to a clip into the reference pose its channel was built from,
    /// the pose the clip's keys are offsets to.
    /// </summary>
    public void CopyZeroSkel()
    {
        RecursiveCopyZero(startChild);
    }

    static void RecursiveCopyZero(AnimNode node)
    {
        for (; node != null; node = node.Next)
        {
            Joint joint = (Joint)node;
            if (joint.channel != null)
            {
                Joint refJoint = joint.channel.refJoint;
                joint.SetPose(refJoint.Pos, refJoint.Angle, refJoint.Scale);
                joint.Tint = refJoint.Tint;
                joint.Alpha = refJoint.Alpha;
            }
            RecursiveCopyZero(joint.StartChild);
        }
    }

    public void MakeJointStartCopy()
    {
        jointStartCopy = null;
        if (JointStart != null)
        {
            jointStartCopy = new Joint(JointStart.NodeName);
            jointStartCopy.CopyValues(JointStart);
        }
    }

    public void CheckVerletUnbind(Joint delJoint)
    {
        RemoveVerlet(delJoint);
    }

    /// <summary>
    /// The children of a joint being deleted lose the joint they hang from, so they stop being
    /// verlet joints.
    /// </summary>
    public void CheckVerletParentDelete(Joint childJoint)
    {
        for (AnimNode node = childJoint; node != null; node = node.Next)
        {
            RemoveVerlet((Joint)node);
        }
    }

    /// <summary>
    /// Joints take the channels (built from refPose) with their ids; every other joint is left
    /// to itself.
    /// </summary>
    public void ConnectToRefChannels(Skeleton refPose, List<AnimChannel> channelList)
    {
        DisconnectRefChannels(refPose);
        foreach (AnimChannel channel in channelList)
        {
            Joint joint = GetJoint(channel.jointId);
            if (joint != null)
            {
                joint.channel = channel;
            }
        }
    }

    public void ConnectLayeredToRefChannels(Skeleton refPose, List<AnimChannel> channelList)
    {
        DisconnectLayeredToRefChannels(refPose);
        foreach (AnimChannel channel in channelList)
        {
            Joint joint = GetJoint(channel.jointId);
            if (joint != null)
            {
                joint.layeredChannel = channel;
            }
        }
    }

    public void DisconnectRefChannels(Skeleton refPose)
    {
        RecursiveDisconnect(startChild, false);
    }

    public void DisconnectLayeredToRefChannels(Skeleton refPose)
    {
        RecursiveDisconnect(startChild, true);
    }

    static void RecursiveDisconnect(AnimNode node, bool layered)
    {
        for (; node != null; node = node.Next)
        {
            Joint joint = (Joint)node;
            if (layered)
            {
                joint.layeredChannel = null;
            }
            else
            {
                joint.channel = null;
            }
            RecursiveDisconnect(joint.StartChild, layered);
        }
    }

    public void DebugDraw(DebugDraw ddraw, Vector3 color)
    {
        RecursiveDebugDraw(startChild, ddraw, color);
    }

    public void DebugDrawGame(DebugDraw ddraw, Vector3 color)
    {
        RecursiveDebugDraw(startChild, ddraw, color);
    }

    /// <summary>
    /// Pulls each verlet joint recoverLoopNum steps back to where the animation puts it, then
    /// runs bigBendLoopNum extra passes keeping each at its length from its parent.
    /// </summary>
    public void ForceBendFixup(int bigBendLoopNum, int recoverLoopNum, float timeStep)
    {
        if (VerletNodes == null)
        {
            return;
        }
        for (int i = 0; i < recoverLoopNum; i++)
        {
            foreach (VerletNode verlet in VerletNodes)
            {
                verlet.pos += (RigidPos(verlet.joint) - verlet.pos) / (recoverLoopNum - i);
                ApplyVerlet(verlet);
            }
        }
        for (int i = 0; i < bigBendLoopNum; i++)
        {
            foreach (VerletNode verlet in VerletNodes)
            {
                Vector2 target = RigidPos(verlet.joint);
                verlet.Constrain(Anchor(verlet.joint, target), target, float.MaxValue);
                ApplyVerlet(verlet);
            }
        }
        PlaceBoundNodes();
    }

    // Where the joint would be with no verlet motion.
    static Vector2 RigidPos(Joint joint)
    {
        joint.PlaceOnParent(joint.ParentNode as Joint);
        return joint.DrawPos;
    }

    static Vector2 Anchor(Joint joint, Vector2 target)
    {
        Joint parentJoint = joint.ParentNode as Joint;
        return parentJoint != null ? parentJoint.DrawPos : target;
    }

    static void StepVerlet(VerletNode verlet, float timeStep, float maxTrail)
    {
        Vector2 target = RigidPos(verlet.joint);
        verlet.Step(Anchor(verlet.joint, target), target, timeStep, maxTrail);
        ApplyVerlet(verlet);
    }

    // The joint goes where the verlet point is and its children are placed from there.
    static void ApplyVerlet(VerletNode verlet)
    {
        verlet.joint.DrawPos = verlet.pos;
        verlet.joint.TakeDrawValues();
        RecursivePlace(verlet.joint.StartChild);
    }

    public Joint GetClosestJoint(Vector2 testPos)
    {
        Joint closest = null;
        float closestDist = float.MaxValue;
        RecursiveClosest(startChild, testPos, ref closest, ref closestDist);
        return closest;
    }

    static void RecursiveClosest(AnimNode node, Vector2 testPos, ref Joint closest, ref float closestDist)
    {
        for (; node != null; node = node.Next)
        {
            float dist = Vector2.DistanceSquared(node.DrawPos, testPos);
            if (dist < closestDist)
            {
                closestDist = dist;
                closest = (Joint)node;
            }
            RecursiveClosest(node.StartChild, testPos, ref closest, ref closestDist);
        }
    }

    public Joint GetJoint(int jointId)
    {
        AnimNode found = null;
        RecursiveFindNodeById(startChild, jointId, ref found);
        return (Joint)found;
    }

    /// <summary>
    /// Poses the skeleton at the frames of its last update (or of the clip just started) without
    /// advancing time.
    /// </summary>
    public void RefreshSkel(int threadIndex)
    {
        Pose(LastUpdateTreeFrameNum, LastUpdateTreeLayeredFrameNum, 0.0f, null, threadIndex);
    }

    /// <summary>
    /// Game code has set the joint's drawInfo.angle (or DrawPos): its children are sampled at the
    /// given frames and placed from it again, then the bound nodes follow.
    /// </summary>
    public void ReprocessJoint(Joint joint, int threadIndex, float frameNum, float layeredFrameNum)
    {
        joint.TakeDrawValues();
        RecursiveSampleAndPlace(joint.StartChild, frameNum, layeredFrameNum);
        PlaceBoundNodes();
    }

    /// <summary>
    /// As above, and the verlet joints under it step by timeStep, none trailing more than
    /// lengthCap from where the animation puts it.
    /// </summary>
    public void ReprocessJoint(Joint joint, float timeStep, float lengthCap, int threadIndex, float frameNum, float layeredFrameNum)
    {
        joint.TakeDrawValues();
        RecursiveSampleAndPlace(joint.StartChild, frameNum, layeredFrameNum);
        if (VerletNodes != null)
        {
            foreach (VerletNode verlet in VerletNodes)
            {
                if (IsBelow(verlet.joint, joint))
                {
                    StepVerlet(verlet, timeStep, lengthCap);
                }
            }
        }
        PlaceBoundNodes();
    }

    static bool IsBelow(AnimNode node, AnimNode ancestor)
    {
        for (node = node.ParentNode; node != null; node = node.ParentNode)
        {
            if (node == ancestor)
            {
                return true;
            }
        }
        return false;
    }

    void RecursiveSampleAndPlace(AnimNode node, float frameNum, float layeredFrameNum)
    {
        for (; node != null; node = node.Next)
        {
            Joint joint = (Joint)node;
            Sample(joint, frameNum, layeredFrameNum);
            joint.PlaceOnParent(joint.ParentNode as Joint);
            RecursiveSampleAndPlace(joint.StartChild, frameNum, layeredFrameNum);
        }
    }

    public void SnapVerletToBindJoints()
    {
        if (VerletNodes != null)
        {
            foreach (VerletNode verlet in VerletNodes)
            {
                verlet.pos = verlet.joint.DrawPos;
                verlet.oldPos = verlet.pos;
            }
        }
    }

    public void UpdateTree(float frameNum, float layeredFrameNum, float timeStep, AnimBlend blend, int threadIndex)
    {
        LastUpdateTreeFrameNum = frameNum;
        LastUpdateTreeLayeredFrameNum = layeredFrameNum;
        Pose(frameNum, layeredFrameNum, timeStep, blend, threadIndex);
    }

    public void UpdateTreeEditor(float frameNum, float timeStep, int threadIndex)
    {
        UpdateTree(frameNum, 0.0f, timeStep, null, threadIndex);
    }

    /// <summary>
    /// A joint with a layered channel that has keys follows the layered clip, otherwise its main
    /// channel; the keys are offsets to the reference pose. A joint with no channel keeps its
    /// values.
    /// </summary>
    static void Sample(Joint joint, float frameNum, float layeredFrameNum)
    {
        AnimChannel channel = joint.channel;
        float frame = frameNum;
        if (joint.layeredChannel != null && joint.layeredChannel.KeyCount > 0)
        {
            channel = joint.layeredChannel;
            frame = layeredFrameNum;
        }
        if (channel != null)
        {
            Vector2 keyPos;
            float keyAngle;
            Vector2 keyScale;
            channel.Sample(frame, out keyPos, out keyAngle, out keyScale);
            Joint refJoint = channel.refJoint;
            joint.SetPose(refJoint.Pos + keyPos, refJoint.Angle + keyAngle, refJoint.Scale * keyScale);
        }
    }

    void Pose(float frameNum, float layeredFrameNum, float timeStep, AnimBlend blend, int threadIndex)
    {
        Place();
        bool blending = blend != null && !blend.finished;
        float weight = blending ? blend.Weight : 1.0f;

        List<Joint> order = JointOrder(threadIndex);
        foreach (Joint joint in order)
        {
            // Only joints a clip drives blend; the others keep whatever game code gave them.
            bool blendJoint = blending && (joint.channel != null || joint.layeredChannel != null);
            if (blendJoint && !blend.poseTaken)
            {
                joint.blendPos = joint.LocalPos;
                joint.blendAngle = joint.LocalAngle;
                joint.blendScale = joint.LocalScale;
            }
            Sample(joint, frameNum, layeredFrameNum);
            if (blendJoint)
            {
                joint.SetPose(
                    Vector2.Lerp(joint.blendPos, joint.LocalPos, weight),
                    MathHelper.Lerp(joint.blendAngle, joint.LocalAngle, weight),
                    Vector2.Lerp(joint.blendScale, joint.LocalScale, weight));
            }
            joint.PlaceOnParent(joint.ParentNode as Joint);
        }
        order.Clear();
        if (blending)
        {
            blend.poseTaken = true;
        }

        if (VerletNodes != null)
        {
            foreach (VerletNode verlet in VerletNodes)
            {
                StepVerlet(verlet, timeStep, float.MaxValue);
            }
        }
        PlaceBoundNodes();
    }

    /// <summary>
    /// Places the scene's other groups, so nodes bound to joints follow the new pose.
    /// </summary>
    void PlaceBoundNodes()
    {
        Scene scene = SceneParent;
        if (scene != null)
        {
            for (AnimNode group = scene.StartChild; group != null; group = group.Next)
            {
                if (group != this)
                {
                    RecursivePlace(group.StartChild);
                }
            }
        }
    }
}
