using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

/// <summary>
/// Root of a draw node: its groups hang under it, and its position, angle and scale are the frame
/// the skeleton is posed in.
///
/// A draw-node file (ObjScene.Save, read by ObjScene.LoadHeader and Load), one value per line:
/// version, editor save count, the camera block (CamInfo.Save), skin count and each skin path
/// (index = texture index), then the skeleton block, mesh block and verlet block (Skeleton, Mesh),
/// the collision block (CollGroup) and the text block (TextGroup). As the editor saves them, the
/// root joint holds the object's scale, tint and alpha (1, 1 1 1 and 1; the game moves them onto
/// the object and leaves the root at 1, 0 0 0 and 0), other joints and bound nodes hold offsets
/// (tint and alpha 0), and free quads and text hold their own tint and alpha (1).
/// </summary>
public abstract class Scene : AnimNode
{
    public static float oldfileVersion;
    public float fileVersion;
    public LowGame editor;
    public List<TextureFileName> textureFileList = new List<TextureFileName>();
    public GameObj OwnerObj { get; set; }

    public Scene(LowGame newEditor, string nodeName) : base(nodeName)
    {
        editor = newEditor;
    }

    public abstract void Save(FileStream fs);

    public abstract void Load(ByteArray sr, ContentManager contentMan);

    public abstract void FindJoint(int id, ref AnimNode joint);

    /// <summary>
    /// In game only the scene's own place is marked; the skeleton and collision draw their own.
    /// </summary>
    public override void DebugDrawGame(DebugDraw ddraw)
    {
        ddraw.DrawPoint(drawPos, 4.0f, colorWireframe);
    }

    /// <summary>
    /// Places the whole tree, so bound nodes follow the scene and their joints.
    /// </summary>
    public override void Update(GameMouse gameMouse, GraphicsDeviceManager graphics, FrameTime frameTime)
    {
        Place();
        RecursivePlace(startChild);
    }
}
