/*
 * Level-editor equipment pickup that sets the base pickup's draw node, amount 1, scale, message
 * and pickup type 2.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GameClasses
{
    [LevEditClass]
    public class GunPupTommygun : NewEquipPupBase
    {
        public override void Initialize(Level newLevel, Vector2 startPos, string objName)
        {
            base.Initialize(newLevel, startPos, objName);
            drawNodeName = "hero\\tommygunpup";
            giveAmount = 1;
            powerupScale = 0.5f;
            gotWhat = "Thompson Submachine Gun!";
            pickupType = 2;
        }
    }
}
