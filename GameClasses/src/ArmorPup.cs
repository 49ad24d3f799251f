/*
 * Ammo powerups. The base class tags the pickup as ammo in Initialize and builds a gun-named
 * message on pickup before deferring to PowerupBase. The tommy gun pickup runs base Initialize
 * first, then sets its model, a 125 give amount and its gun name.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using GameClasses;

/*
 * Hero powerups for replenishing ammo.  These are based on PowerupBase.
*/
 
/* Gives ammo.*/
public class AmmoPupBase : PowerupBase
{
    /* Fields
    =================================================================*/
	protected string gunType = "";

    /* Methods
    =================================================================*/
	public override void Initialize(Level newLevel, Vector2 startPos, string objName)
	{
		base.Initialize(newLevel, startPos, objName);
		pupType = PUP_TYPE.AMMO;
	}

	public override void PickedUp()
	{
		// Unlike the armor message, no space separates the ammo-plus text from the amount.
		pickupMessage = gunType + " " + StringsMore.AmmoPlus + GiveAmount;
		base.PickedUp();
	}
}

/* For the tommy gun.*/
[LevEditClass]
public class MGunAmmoPup : AmmoPupBase
{
	public override void Initialize(Level newLevel, Vector2 startPos, string objName)
	{
		base.Initialize(newLevel, startPos, objName);

		drawNodeName = "hero\\mgunammopup";
		giveAmount = 125;
		gunType = StringsMore.TommyGun;
	}
}
