using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

public class BloodDecal : FxObj
{
    public static void PreLoad(ContentManager contentMan, MidGame midGame) { throw new NotImplementedException("4"); }
    public static void LevelDestroyStatic() { throw new NotImplementedException("4"); }
    public static void Launch(MidGame midGame, GameObj newOwner, Vector2 startPos, float angle, Vector2 scale) { throw new NotImplementedException("4"); }
    public static void LaunchDrips(MidGame midGame, GameObj newOwner, Vector2 startPos, float angle, Vector2 scale) { throw new NotImplementedException("4"); }
}
