/*
 * Sets up a level-editor health pickup with its own draw node, give amount and display name,
 * layered over the base pickup's setup.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace GameClasses
{
	[LevEditClass]
	public class HealthVial : HealthPupBase
	{
		public override void Initialize( Level newLevel, Vector2 startPos, string objName )
		{
			// The base runs first, so the values set below replace any that it assigned.
			base.Initialize( newLevel, startPos, objName );

			drawNodeName = "hero\\healthpup2";

			// Each vial restores 10 health.
			giveAmount = 10;
			healthName = StringsMore.HealthVial;
		}
	}
}
