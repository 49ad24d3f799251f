using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;


namespace GameClasses
{
    [LevEditClass]
    public class GunPupMachinePistol : NewEquipPupBase
    {
        #region Init, Reset
        public override void Initialize(Level newLevel, Vector2 startPos, string objName)
        {
            //can't put any object initializations here, they are executed after spawning, thus clearing all settings
            base.Initialize(newLevel, startPos, objName);

            drawNodeName = "hero\\mpistolgunpup";

            giveAmount = 1;
            powerupScale = 0.5f;
            gotWhat = "Type II Machine Pistol";
            // Pickup category index, kept in the 0 to 9 range.
            pickupType = 0; //0-9
        }
        #endregion
    }
}
