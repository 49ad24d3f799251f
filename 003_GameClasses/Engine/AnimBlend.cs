using System;
using System; using System.IO; using System.Collections.Generic;
using Microsoft.Xna.Framework; using Microsoft.Xna.Framework.Graphics; using Microsoft.Xna.Framework.Content;

public class AnimBlend {
    public static float defaultBlendTime;
    public bool finished = true;
    public AnimBlend() { }
    public void Setup(float blendTime, float frameNum) { throw new NotImplementedException("5"); }
    public void SetFinished() { throw new NotImplementedException("5"); }
    public bool Update(float timeStep) => throw new NotImplementedException("5");
}
