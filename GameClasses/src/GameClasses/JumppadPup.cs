/*
 * Level-editor equipment pickup set up as pickup type 9 with its draw node, scale and message.
 * Picking it up unlocks an achievement after the base pickup handling has run.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GameClasses
{
    [LevEditClass]
    public class JumppadPup : NewEquipPupBase
    {
        public override void Initialize(Level newLevel, Vector2 startPos, string objName)
        {
            base.Initialize(newLevel, startPos, objName);
            drawNodeName = "hero\\jumppadpup";
            giveAmount = 1;
            powerupScale = 0.6f;
            gotWhat = "Jump Pad!";
            pickupType = 9;
        }

        public override void PickedUp()
        {
            base.PickedUp();
            MidGameAccess.unlockAchievement( DALSATIX.SteamFacade.ACH_INDEX.ACH_WHITE_MEN_CAN_JUMP );
        }
    }
}
