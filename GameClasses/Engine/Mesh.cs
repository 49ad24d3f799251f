using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

/// <summary>
/// The quads of a draw node, drawn in list order. A quad's texture is the scene skin
/// (textureFileList) of its texture index, loaded through the content manager, or read as an
/// image file from that path when there is none.
///
/// Mesh block of a draw-node file: quad count, then for each quad: id, name, bound joint id (-1
/// free), texture index (-1 none: a white quad), blend ((int)Blend), Pos.X, Pos.Y, Angle,
/// Scale.X, Scale.Y, half width, half height, texture region u0, v0, u1, v1 (0 to 1), Tint.X,
/// Tint.Y, Tint.Z, Alpha.
/// </summary>
public class Mesh : AnimNode
{
    static Dictionary<string, Texture2D> fileTextures = new Dictionary<string, Texture2D>();

    CollExtents extents = new CollExtents();
    float vertExtentRadius;

    public Mesh(string nodeName) : base(nodeName)
    {
    }

    public Quad QuadStart
    {
        get { return (Quad)startChild; }
    }

    public CollExtents Extents
    {
        get { return extents; }
    }

    public float VertExtentRadius
    {
        get { return vertExtentRadius; }
    }

    public float VertExtentRadiusSquared
    {
        get { return vertExtentRadius * vertExtentRadius; }
    }

    Scene SceneParent
    {
        get { return ParentNode as Scene; }
    }

    public void Save(FileStream fs, float fileVersion)
    {
        int count = 0;
        for (AnimNode node = startChild; node != null; node = node.Next)
        {
            ++count;
        }
        AddTextLine(fs, count.ToString());
        for (Quad quad = QuadStart; quad != null; quad = (Quad)quad.Next)
        {
            AddTextLine(fs, quad.id.ToString());
            AddTextLine(fs, quad.NodeName);
            AddTextLine(fs, quad.BindJointId.ToString());
            AddTextLine(fs, quad.textureIndex.ToString());
            AddTextLine(fs, ((int)quad.blend).ToString());
            AddTextLine(fs, quad.Pos.X.ToString());
            AddTextLine(fs, quad.Pos.Y.ToString());
            AddTextLine(fs, quad.Angle.ToString());
            AddTextLine(fs, quad.Scale.X.ToString());
            AddTextLine(fs, quad.Scale.Y.ToString());
            AddTextLine(fs, quad.halfSize.X.ToString());
            AddTextLine(fs, quad.halfSize.Y.ToString());
            AddTextLine(fs, quad.uvStart.X.ToString());
            AddTextLine(fs, quad.uvStart.Y.ToString());
            AddTextLine(fs, quad.uvEnd.X.ToString());
            AddTextLine(fs, quad.uvEnd.Y.ToString());
            AddTextLine(fs, quad.Tint.X.ToString());
            AddTextLine(fs, quad.Tint.Y.ToString());
            AddTextLine(fs, quad.Tint.Z.ToString());
            AddTextLine(fs, quad.Alpha.ToString());
        }
    }

    public void Load(ByteArray sr, float version, TBox.ONCallback onQuadAdjust, ContentManager contentMan)
    {
        ClearChildren();
        int count = ReadInt(sr);
        for (int i = 0; i < count; i++)
        {
            int quadId = ReadInt(sr);
            Quad quad = new Quad(ReadString(sr));
            quad.id = quadId;
            int jointId = ReadInt(sr);
            quad.textureIndex = ReadInt(sr);
            quad.blend = (Blend)ReadInt(sr);
            quad.Pos = new Vector2(ReadFloat(sr), ReadFloat(sr));
            quad.Angle = ReadFloat(sr);
            quad.Scale = new Vector2(ReadFloat(sr), ReadFloat(sr));
            quad.halfSize = new Vector2(ReadFloat(sr), ReadFloat(sr));
            quad.uvStart = new Vector2(ReadFloat(sr), ReadFloat(sr));
            quad.uvEnd = new Vector2(ReadFloat(sr), ReadFloat(sr));
            quad.Tint = new Vector3(ReadFloat(sr), ReadFloat(sr), ReadFloat(sr));
            quad.Alpha = ReadFloat(sr);

            Child = quad;
            quad.BindTo(jointId);
            if (contentMan != null)
            {
                quad.texture = LoadSkin(quad.textureIndex, contentMan, null);
            }
            if (onQuadAdjust != null)
            {
                LinkEditorBox(this, quad, onQuadAdjust);
            }
        }
    }

    Texture2D LoadSkin(int textureIndex, ContentManager contentMan, GraphicsDeviceManager graphics)
    {
        Scene scene = SceneParent;
        if (textureIndex < 0 || scene == null || textureIndex >= scene.textureFileList.Count)
        {
            return null;
        }
        return LoadTexture(scene.textureFileList[textureIndex].fileName, contentMan, graphics);
    }

    static Texture2D LoadTexture(string path, ContentManager contentMan, GraphicsDeviceManager graphics)
    {
        if (contentMan != null)
        {
            return contentMan.Load<Texture2D>(path);
        }
        lock (fileTextures)
        {
            Texture2D texture;
            if (!fileTextures.TryGetValue(path, out texture))
            {
                using (Stream stream = File.OpenRead(path))
                {
                    texture = Texture2D.FromStream(graphics.GraphicsDevice, stream);
                }
                fileTextures[path] = texture;
            }
            return texture;
        }
    }

    /// <summary>
    /// A copy of the source's quads, bound to this scene's joints (the skeleton is copied first),
    /// with their skins loaded through contentMan, or from file with graphics when it is null.
    /// </summary>
    public void Copy(Mesh source, GraphicsDeviceManager graphics, ContentManager contentMan, FileMan fileMan, Matrix worldMatrix, Matrix viewMatrix, Matrix projectionMatrix)
    {
        ClearChildren();
        for (Quad sourceQuad = source.QuadStart; sourceQuad != null; sourceQuad = (Quad)sourceQuad.Next)
        {
            Quad quad = new Quad(sourceQuad.NodeName);
            quad.CopyValues(sourceQuad);
            Child = quad;
            quad.BindTo(sourceQuad.BindJointId);
            if (quad.texture == null)
            {
                quad.texture = LoadSkin(quad.textureIndex, contentMan, graphics);
            }
        }
        vertExtentRadius = source.vertExtentRadius;
    }

    public void DeleteUnbind()
    {
        RecursiveDeleteUnbind(startChild);
    }

    public override void Draw(GraphicsDeviceManager graphics, CamInfo camInfo)
    {
        Draw(QuadStart, null, graphics, camInfo);
    }

    /// <summary>
    /// Draws from startQuad up to, not including, endQuad (null: to the last quad).
    /// </summary>
    public void Draw(Quad startQuad, Quad endQuad, GraphicsDeviceManager graphics, CamInfo camInfo)
    {
        for (AnimNode node = startQuad; node != null && node != endQuad; node = node.Next)
        {
            node.Draw(graphics, camInfo);
        }
    }

    public void Draw(Quad startQuad, GraphicsDeviceManager graphics, CamInfo camInfo)
    {
        Draw(startQuad, null, graphics, camInfo);
    }

    public override void DebugDraw(DebugDraw ddraw)
    {
        for (Quad quad = QuadStart; quad != null; quad = (Quad)quad.Next)
        {
            Vector2 half = quad.DrawHalfSize;
            ddraw.DrawRect(quad.DrawPos, half.X, half.Y, quad.DrawAngleValue, colorWireframe);
        }
    }

    /// <summary>
    /// The box around every quad corner as last placed, and the farthest corner's distance from
    /// the scene.
    /// </summary>
    public void GatherExtents(GraphicsDeviceManager graphics)
    {
        extents.Reset();
        vertExtentRadius = 0.0f;
        Vector2 center = SceneParent != null ? SceneParent.DrawPos : Vector2.Zero;
        Vector2[] corners = new Vector2[4];
        for (Quad quad = QuadStart; quad != null; quad = (Quad)quad.Next)
        {
            quad.GetCorners(corners);
            foreach (Vector2 corner in corners)
            {
                extents.Add(corner);
                vertExtentRadius = Math.Max(vertExtentRadius, Vector2.Distance(center, corner));
            }
        }
    }

    public static void RecursiveSetBlendMode(AnimNode node, Blend blend)
    {
        for (; node != null; node = node.Next)
        {
            Quad quad = node as Quad;
            if (quad != null)
            {
                quad.blend = blend;
            }
            RecursiveSetBlendMode(node.StartChild, blend);
        }
    }

    /// <summary>
    /// Points the quads of skin textureIndex at newPath ("" leaves them untextured). With
    /// walkChildren the quads' children are searched too; with keepTexture a quad that already
    /// has a texture keeps it.
    /// </summary>
    public static void RecursiveSetTexturePath(AnimNode node, LowGame game, string newPath, int textureIndex, bool walkChildren, bool keepTexture, ContentManager contentMan)
    {
        for (; node != null; node = node.Next)
        {
            Quad quad = node as Quad;
            if (quad != null && quad.textureIndex == textureIndex && !(keepTexture && quad.texture != null))
            {
                quad.texture = newPath == "" ? null : LoadTexture(newPath, contentMan, game.graphics);
            }
            if (walkChildren)
            {
                RecursiveSetTexturePath(node.StartChild, game, newPath, textureIndex, walkChildren, keepTexture, contentMan);
            }
        }
    }
}
