using System;
using System; using System.IO; using System.Collections.Generic;
using Microsoft.Xna.Framework; using Microsoft.Xna.Framework.Graphics; using Microsoft.Xna.Framework.Content;

public class CollGroup : AnimNode {
    public CollGroup(string nodeName) : base(nodeName) { }
    public CollNode CollStart { get { throw new NotImplementedException("6"); } }
    public void Save(FileStream fs, float fileVersion) { throw new NotImplementedException("6"); }
    public void Load(ByteArray sr, float version, TBox.ONCallback onCollAdjust, ContentManager contentMan) { throw new NotImplementedException("6"); }
    public void Copy(CollGroup source) { throw new NotImplementedException("6"); }
    public void DeleteUnbind() { throw new NotImplementedException("6"); }
    public void OverrideHitFlags(int newHitFlags) { throw new NotImplementedException("6"); }
    public void AddHitFlags(int newHitFlags) { throw new NotImplementedException("6"); }
    public void RemoveHitFlags(int removeHitFlags) { throw new NotImplementedException("6"); }
}
