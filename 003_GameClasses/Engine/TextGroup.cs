using System;
using System; using System.IO; using System.Collections.Generic;
using Microsoft.Xna.Framework; using Microsoft.Xna.Framework.Graphics; using Microsoft.Xna.Framework.Content;

public class TextGroup : AnimNode {
    public TextGroup(string nodeName) : base(nodeName) { }
    public AnimNode TextStart { get { throw new NotImplementedException("5"); } }
    public void Save(FileStream fs, float fileVersion) { throw new NotImplementedException("5"); }
    public void Load(ByteArray sr, float version, TBox.ONCallback onTextAdjust, ContentManager contentMan) { throw new NotImplementedException("5"); }
    public void Copy(TextGroup source) { throw new NotImplementedException("5"); }
    public void DeleteUnbind() { throw new NotImplementedException("5"); }
}
