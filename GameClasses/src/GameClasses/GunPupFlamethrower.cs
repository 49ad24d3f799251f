/*
 * Pickup that gives the hero one flamethrower; after base initialization it sets the draw node,
 * scale, pickup message and pickup type.
 */
using System;
using Microsoft.Xna.Framework;


namespace GameClasses
{
    [LevEditClass]
    public class GunPupFlamethrower : NewEquipPupBase
    {

        public override void Initialize(Level newLevel, Vector2 startPos, String objName)
        {
            base.Initialize(newLevel, startPos, objName);
            drawNodeName = @"hero\flamethrowerpup";
            giveAmount = 1;
            powerupScale = 0.5f;
            gotWhat = "O-4377 Flamethrower!";
            pickupType = (int)PICKUP_TYPE.FLAME;
        }
        public GunPupFlamethrower()
        {
        }
    }
}
