/*
 * Ammo pickup that sets the laser gun as its gun type, with its own draw node and an amount of 50.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace GameClasses
{
    [LevEditClass]
    public class LaserAmmoPup : AmmoPupBase
    {
        #region Init
        public override void Initialize(Level newLevel, Vector2 startPos, string objName)
        {
            base.Initialize(newLevel, startPos, objName);
            drawNodeName = "hero\\laserammopup";

            // The amount given to the laser gun when the pickup is collected.
            giveAmount = 50;
            gunType = StringsMore.Lasergun;
        }
        #endregion
    }
}
