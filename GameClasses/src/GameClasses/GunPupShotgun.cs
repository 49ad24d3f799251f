using Microsoft.Xna.Framework;

namespace GameClasses
{
    [LevEditClass]
    public class GunPupShotgun : NewEquipPupBase
    {
        public override void Initialize(Level newLevel, Vector2 startPos, string objName)
        {
            base.Initialize(newLevel, startPos, objName);
            drawNodeName = "hero\\shotgunpup";

            // A weapon pickup grants one item, and pickupType (the shotgun's PICKUP_TYPE) goes into its saved id.
            giveAmount = 1;
            powerupScale = 0.5f;
            gotWhat = "12 Gauge Shotgun!";
            pickupType = (int)PICKUP_TYPE.SHOTGUN;
        }
    }
}
