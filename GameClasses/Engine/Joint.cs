using System;
using Microsoft.Xna.Framework;

/// <summary>
/// A bone of a Skeleton. Pos, Angle and Scale are relative to the parent joint (the root's to the
/// scene); Tint and Alpha are offsets added down the tree. Placing a joint works out its pose in
/// the skeleton (objPos, objAngle, objScale) and from that, through the scene, DrawPos and
/// drawInfo.
/// </summary>
public class Joint : AnimNode
{
    public JointDrawInfo drawInfo = new JointDrawInfo();

    internal Skeleton skel;
    internal Vector2 objPos;
    internal float objAngle;
    internal Vector2 objScale = Vector2.One;

    internal AnimChannel channel;
    internal AnimChannel layeredChannel;

    // The pose a blend starts from.
    internal Vector2 blendPos;
    internal float blendAngle;
    internal Vector2 blendScale = Vector2.One;

    public Joint(string nodeName) : base(nodeName)
    {
    }

    /// <summary>
    /// The first quad drawn on this joint, or null.
    /// </summary>
    public AnimNode DrawNode
    {
        get
        {
            AnimNode found = null;
            if (skel != null && skel.SceneParent != null)
            {
                for (AnimNode group = skel.SceneParent.StartChild; group != null; group = group.Next)
                {
                    if (group is Mesh)
                    {
                        RecurseFindQuadByJointId(group.StartChild, id, ref found);
                    }
                }
            }
            return found;
        }
    }

    internal void SetPose(Vector2 newPos, float newAngle, Vector2 newScale)
    {
        pos = newPos;
        angle = newAngle;
        scale = newScale;
    }

    internal Vector2 LocalPos
    {
        get { return pos; }
    }

    internal float LocalAngle
    {
        get { return angle; }
    }

    internal Vector2 LocalScale
    {
        get { return scale; }
    }

    protected override void Place()
    {
        PlaceOnParent(parent as Joint);
    }

    internal void PlaceOnParent(Joint parentJoint)
    {
        if (parentJoint != null)
        {
            objPos = parentJoint.objPos + Rotate(pos * parentJoint.objScale, parentJoint.objAngle);
            objAngle = parentJoint.objAngle + angle;
            objScale = parentJoint.objScale * scale;
            drawTint = parentJoint.drawTint + tint;
            drawAlpha = parentJoint.drawAlpha + alpha;
        }
        else
        {
            objPos = pos;
            objAngle = angle;
            objScale = scale;
            drawTint = skel.baseTint + tint;
            drawAlpha = skel.baseAlpha + alpha;
        }
        SetDrawFromObj();
    }

    internal void SetDrawFromObj()
    {
        skel.ToWorld(objPos, objAngle, objScale, out drawPos, out drawAngle, out drawScale);
        drawInfo.angle = skel.mirrored ? -drawAngle : drawAngle;
        drawInfo.scale = new Vector2(Math.Abs(drawScale.X), Math.Abs(drawScale.Y));
    }

    /// <summary>
    /// Takes DrawPos and drawInfo.angle as game code left them back into the skeleton pose, so
    /// the children can be placed from them.
    /// </summary>
    internal void TakeDrawValues()
    {
        objPos = skel.FromWorld(drawPos);
        drawAngle = skel.mirrored ? -drawInfo.angle : drawInfo.angle;
        objAngle = skel.mirrored ? skel.frameAngle - drawAngle : drawAngle - skel.frameAngle;
    }

    /// <summary>
    /// Where a node bound to this joint goes, given its values relative to the joint.
    /// </summary>
    internal void PlaceOnJoint(Vector2 localPos, float localAngle, Vector2 localScale,
        out Vector2 worldPos, out float worldAngle, out Vector2 worldScale)
    {
        skel.ToWorld(
            objPos + Rotate(localPos * objScale, objAngle),
            objAngle + localAngle,
            objScale * localScale,
            out worldPos, out worldAngle, out worldScale);
    }
}
