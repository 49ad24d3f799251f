/*
 * Sets up a level-editor armor pickup. After the base Initialize runs, it overrides the draw node,
 * sets a give amount of 100, and sets the over-max flag, scale and name.
 */
using Microsoft.Xna.Framework;

namespace GameClasses
{
    [LevEditClass]
    public class ArmorBigVest : ArmorPupBase
    {
        public override void Initialize(Level newLevel, Vector2 startPos, string objName)
        {
            base.Initialize(newLevel, startPos, objName);
            drawNodeName = "hero\\armorpup6";
            giveAmount = 100;
            canExceedMax = true;
            powerupScale = 0.6f;
            armorName = GameClasses.StringsMore.ArmorBigVest;
        }
    }
}
