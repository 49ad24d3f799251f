using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace GameClasses
{
[LevEditClass]
public class SlidingDoorJumppad : SlidingDoor
{
	/// <summary>
	/// This only ever sets the flags to true and never clears them, so it leaves the base open
	/// test's result alone when no jumppad is held.
	/// </summary>
	public override void OverrideOpenTest( ref bool shouldOpen, ref bool changeSet )
	{
		// set shouldOpen to true if the jumppad is available

		HeroObj hero = GetHero();
		if ( hero.HeroPersistAccess.jumppadAvailable == true )
		{

			// open the doors

			shouldOpen = true;

			changeSet = true;
		}

		return;
	}

}

}
