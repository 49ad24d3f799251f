using Microsoft.Xna.Framework;

/// <summary>
/// A joint's posed angle and scale. The angle is as seen facing right: when the scene is mirrored
/// the world direction is Pi minus it. Game code may overwrite the angle and then call
/// Skeleton.ReprocessJoint to move the joint's children.
/// </summary>
public class JointDrawInfo
{
    public float angle;
    public Vector2 scale = Vector2.One;
}
