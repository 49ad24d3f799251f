/*
 * Subclass of HeroWarpBase, marked [LevEditClass], whose Initialize only forwards to the base.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

using GameClasses;

[LevEditClass]
public class HeroWarp : HeroWarpBase
{
    public override void Initialize(Level newLevel, Vector2 startPos, string objName)
    {
        base.Initialize(newLevel, startPos, objName);        
    }  
}
