using System;
using System; using System.IO; using System.Collections.Generic;
using Microsoft.Xna.Framework; using Microsoft.Xna.Framework.Graphics; using Microsoft.Xna.Framework.Content;

public class Joint : AnimNode {
    public JointDrawInfo drawInfo = new JointDrawInfo();
    public AnimNode DrawNode { get { throw new NotImplementedException("5"); } }                               // 1 use, .Angle read
}
