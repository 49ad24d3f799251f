using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

/* The player's ammo. For now, this is for the player only, but all the guns store their ammo in the shot prototypes
 * and not here.*/
public class HeroAmmo
{
	/* Properties
	============================================================================*/
	public int GunType
	{
		get { return gunType; }
		set { gunType = value; }
	}

	public int Amount
	{
		get { return amount; }
		set { amount = value; }
	}

	public int Max
	{
		get { return max; }
		set { max = value; }
	}

	public int ClipSize
	{
		get { return clipSize; }
		set { clipSize = value; }
	}

	/* Fields
	============================================================================*/
	protected int gunType = -1;
	protected int amount = 0;
	protected int max = 100;
	protected int clipSize = 100;

	/* Methods
	============================================================================*/
	public HeroAmmo(int newMax)
	{
		// The constructor fills the ammo to its maximum, with one clip equal to the whole maximum.
		amount = newMax;
		max = newMax;
		clipSize = newMax;
	}

	public bool EmptyClip()
	{
		return (amount <= 0);
	}

	public bool FullClip()
	{
		return (amount >= max);
	}

	public void AddNewClip()
	{
		// Each new clip raises the cap by clipSize, then fills to it; with max 100 and clipSize
		// 100 this gives 200 rounds.
		max += clipSize;
		amount = max;
	}

	public void SetToFull()
	{
		amount = max;
	}

	public void UseShot()
	{
		// -1 means no gun is set, and it must not be used as an index into goldGuns.
		if (gunType != -1)
		{
			if (MidGame.heroPersist.goldGuns[gunType])
			{
				// Gold guns have infinite ammo.
				return;
			}
		}

		// Nothing stops amount from going below zero, and EmptyClip treats any value of zero or
		// less as empty.
		--amount;
	}
}
