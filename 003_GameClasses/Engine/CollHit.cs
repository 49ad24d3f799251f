using System;
using System; using System.IO; using System.Collections.Generic;
using Microsoft.Xna.Framework; using Microsoft.Xna.Framework.Graphics; using Microsoft.Xna.Framework.Content;

public class CollHit {
    public enum GROUND_FLAGS { JUMPTHROUGH = 1, ENEMY = 2, COSMETIC = 4 }          // used as CollHitGame.GROUND_FLAGS
    public bool hit;
    public GameObj gameObj;
    public CollNode collNode, callerCollNode;
    public Vector2 pos, normal;
    public float t;
    public bool startInside, allInside, allOutside;
    public CollHit() { }
    public void Reset() { throw new NotImplementedException("6"); }
}
