using System;
using System; using System.IO; using System.Collections.Generic;
using Microsoft.Xna.Framework; using Microsoft.Xna.Framework.Graphics; using Microsoft.Xna.Framework.Content;

public class Mesh : AnimNode {
    public Mesh(string nodeName) : base(nodeName) { }
    public Quad QuadStart { get { throw new NotImplementedException("5"); } }
    public CollExtents Extents { get { throw new NotImplementedException("5"); } }
    public float VertExtentRadius { get { throw new NotImplementedException("5"); } }
    public float VertExtentRadiusSquared { get { throw new NotImplementedException("5"); } }
    public void Save(FileStream fs, float fileVersion) { throw new NotImplementedException("5"); }
    public void Load(ByteArray sr, float version, TBox.ONCallback onQuadAdjust, ContentManager contentMan) { throw new NotImplementedException("5"); }
    public void Copy(Mesh source, GraphicsDeviceManager graphics, ContentManager contentMan, FileMan fileMan, Matrix worldMatrix, Matrix viewMatrix, Matrix projectionMatrix) { throw new NotImplementedException("5"); }
    public void DeleteUnbind() { throw new NotImplementedException("5"); }
    public void Draw(Quad startQuad, Quad endQuad, GraphicsDeviceManager graphics, CamInfo camInfo) { throw new NotImplementedException("5"); }
    public void Draw(Quad startQuad, GraphicsDeviceManager graphics, CamInfo camInfo) { throw new NotImplementedException("5"); }
    public void GatherExtents(GraphicsDeviceManager graphics) { throw new NotImplementedException("5"); }
    public static void RecursiveSetBlendMode(AnimNode node, Blend blend) { throw new NotImplementedException("5"); }
    public static void RecursiveSetTexturePath(AnimNode node, LowGame game, string newPath, int textureIndex, bool flagA, bool flagB, ContentManager contentMan) { throw new NotImplementedException("5"); }
}
