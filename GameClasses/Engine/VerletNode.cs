using Microsoft.Xna.Framework;

/// <summary>
/// A joint that swings instead of following its animation rigidly: its point keeps the motion of
/// the last step and is then held at the joint's length from the joint it hangs from.
/// </summary>
public class VerletNode
{
    internal Joint joint;
    internal int depth;
    internal Vector2 pos;
    internal Vector2 oldPos;

    internal VerletNode(Joint newJoint)
    {
        joint = newJoint;
        for (AnimNode node = joint.ParentNode; node is Joint; node = node.ParentNode)
        {
            ++depth;
        }
        pos = joint.DrawPos;
        oldPos = pos;
    }

    internal void Step(Vector2 anchor, Vector2 target, float timeStep, float maxTrail)
    {
        if (timeStep > 0.0f)
        {
            Vector2 moved = pos - oldPos;
            oldPos = pos;
            pos += moved;
        }
        Constrain(anchor, target, maxTrail);
    }

    /// <summary>
    /// Back to the joint's length from anchor (where its parent is), and no farther than maxTrail
    /// from target (where the animation puts it).
    /// </summary>
    internal void Constrain(Vector2 anchor, Vector2 target, float maxTrail)
    {
        float length = Vector2.Distance(anchor, target);
        Vector2 dir = pos - anchor;
        float dist = dir.Length();
        pos = dist > 0.0f ? anchor + dir * (length / dist) : target;

        Vector2 trail = pos - target;
        float trailLength = trail.Length();
        if (trailLength > maxTrail)
        {
            pos = target + trail * (maxTrail / trailLength);
        }
    }
}
