/*
 * Health pickups set their type to HEALTH. On pickup, they build a message from their name, the
 * HealthPlus text and the give amount before the base pickup runs; HealthFlask gives 25.
 */
using Microsoft.Xna.Framework;

namespace GameClasses
{
    public class HealthPupBase : PowerupBase
    {
        protected string healthName = "";

        public override void Initialize(Level newLevel, Vector2 startPos, string objName)
        {
            base.Initialize(newLevel, startPos, objName);
            pupType = PUP_TYPE.HEALTH;
        }

        public override void PickedUp()
        {
            // For a flask the message is its name, then "! ", then HealthPlus followed by 25.
            pickupMessage = healthName + "! " + GameClasses.StringsMore.HealthPlus + GiveAmount.ToString();
            base.PickedUp();
        }
    }

    [LevEditClass]
    public class HealthFlask : HealthPupBase
    {
        public override void Initialize(Level newLevel, Vector2 startPos, string objName)
        {
            base.Initialize(newLevel, startPos, objName);
            drawNodeName = "hero\\healthpup3";
            giveAmount = 25;
            healthName = GameClasses.StringsMore.HealthFlask;
        }
    }
}
