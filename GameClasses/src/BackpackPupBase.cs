/*
 * A backpack powerup: it marks itself as the BACKPACK type, and on pickup it shows backpackName as
 * the message before the base pickup runs.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

public class BackpackPupBase : PowerupBase
{
    protected string backpackName = "";

    public override void Initialize(Level newLevel, Vector2 startPos, string objName)
    {
        base.Initialize(newLevel, startPos, objName);

        pupType = PowerupBase.PUP_TYPE.BACKPACK;
    }

    public override void PickedUp()
    {
        pickupMessage = backpackName; //set the message from the backpack name
        
        base.PickedUp();
    }
}
