using System;
using Microsoft.Xna.Framework;


namespace GameClasses
{
    /// <summary>
    /// Pickup that gives the hero one lasergun; pickupType goes into its saved id.
    /// </summary>
    [LevEditClass]
    public class GunPupLasergun : NewEquipPupBase
    {

        public override void Initialize(Level newLevel, Vector2 startPos, String objName)
        {
            base.Initialize(newLevel, startPos, objName);
            drawNodeName = @"hero\lasergunpup";
            giveAmount = 1;
            // Draws the pickup at half size.
            powerupScale = 0.5f;
            // Text shown when the item is collected.
            gotWhat = "XL4 Lasergun!";
            pickupType = (int)PICKUP_TYPE.LASERGUN;
        }
        public GunPupLasergun()
        {
        }
    }
}
