using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

public class FlashObj : FxObj
{
    public static void PreLoad(ContentManager contentMan, MidGame midGame) { throw new NotImplementedException("4"); }
    public static void LevelDestroyStatic() { throw new NotImplementedException("4"); }
    public static void Launch(MidGame midGame, GameObj newOwner, Vector2 startPos, float startScale, float endScale, float lifeTime, float alpha, Color newColor) { throw new NotImplementedException("4"); }
    public static void LaunchGroupSpread(int countMax, MidGame midGame, GameObj newOwner, Vector2 startPos, float minScale, float maxScale, float lifeTime, Color newColor) { throw new NotImplementedException("4"); }
}
