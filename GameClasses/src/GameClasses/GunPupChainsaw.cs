/*
 * Pickup that gives one chainsaw. It sets the chainsaw model path, a half-size pickup scale, the
 * gotWhat text and the pickup type.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace GameClasses
{
    [LevEditClass]
    public class GunPupChainsaw : NewEquipPupBase
    {
        public override void Initialize(Level newLevel,
            Vector2 startPos, string objName)
        {
            base.Initialize(newLevel, startPos, objName);

            drawNodeName = "hero\\chainsawpup";

            // One unit is given per pickup.
            giveAmount = 1;

            powerupScale = 0.5f;

            gotWhat = "Insanesaw-brand Chainsaw!";

            // The pickup type goes into the saved pickup id (NewEquipPupBase.createNumber).
            pickupType = (int)PICKUP_TYPE.CHAINSAW;
        }
    }
}
