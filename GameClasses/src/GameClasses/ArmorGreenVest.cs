/*
 * Editor-placeable armor pickup that keeps the base powerup setup, then swaps in its own model,
 * scale and display name, and gives 50 armor.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GameClasses
{
    [LevEditClass]
    public class ArmorGreenVest : ArmorPupBase
    {
        public override void Initialize(Level newLevel, Vector2 startPos, string objName)
        {
            base.Initialize(newLevel, startPos, objName);

            drawNodeName = "hero\\armorpup4";
            giveAmount = 50;
            powerupScale = 0.55f;
            armorName = StringsMore.ArmorGreenVest;
        }
    }
}
