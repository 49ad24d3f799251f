using System;
using Microsoft.Xna.Framework;

public class BloomComponent : DrawableGameComponent
{
    public BloomSettings Settings { get; set; }

    public BloomComponent(Microsoft.Xna.Framework.Game game) : base(game) { throw new NotImplementedException("8"); }

    public void BeginDraw() { throw new NotImplementedException("8"); }
}
