/*
 * Ammo pickup that sets the flamethrower as its gun type, with its own draw node and an amount of
 * 50.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace GameClasses
{
    [LevEditClass]
    public class FlameAmmoPup : AmmoPupBase
    {
        #region Init
        public override void Initialize(Level newLevel, Vector2 startPos, string objName)
        {
            base.Initialize(newLevel, startPos, objName);
            drawNodeName = "hero\\flameammopup";

            // The amount given to the flamethrower gun when the pickup is collected.
            giveAmount = 50;
            gunType = StringsMore.Flamethrower;
        }
        #endregion
    }
}
