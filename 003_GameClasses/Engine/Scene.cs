using System;
using System; using System.IO; using System.Collections.Generic;
using Microsoft.Xna.Framework; using Microsoft.Xna.Framework.Graphics; using Microsoft.Xna.Framework.Content;

public class Scene : AnimNode {
    public static float oldfileVersion;
    public float fileVersion;
    public LowGame editor;
    public List<TextureFileName> textureFileList = new List<TextureFileName>();
    public GameObj OwnerObj { get; set; }
    public Scene(LowGame newEditor, string nodeName) : base(nodeName) { }
    public virtual void Save(FileStream fs) { throw new NotImplementedException("5"); }
    public virtual void Load(ByteArray sr, ContentManager contentMan) { throw new NotImplementedException("5"); }
    public virtual void FindJoint(int id, ref AnimNode joint) { throw new NotImplementedException("5"); }
}
