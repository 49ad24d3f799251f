/*
 * Builds back buttons that, when clicked, reset the menu two levels above them. buttonFactory
 * spawns the button without adding it to the level, attaches it to the given menu and wires its
 * click to goBack.
 */
using System.Xml.Serialization;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace GameClasses
{
	[LevEditClass]
	public class BackButton : ButtonBase

	{
		public MenuBase changeToMenu = null;

		public override void Initialize(Level newLevel, Vector2 startPos, string objName)
		{
			base.Initialize(newLevel, startPos, objName);
		}

		public override void PostLoad()
		{
			base.PostLoad();
		}

		public static BackButton buttonFactory(MenuBase newParent, string name, string newDesc, Vector2 newPos)
		{
			BackButton b = (BackButton)SpawnObj("GameClasses.BackButton", newParent, newParent, Vector2.Zero, 0, Vector2.One, 1, 1,
				newParent.LevelAccess, newParent.Layer, AddStyle.DONT_ADD);
			b.setParent(newParent);
			b.description = newDesc;
			b.onClick += b.goBack;
			b.offset = newPos;
			b.Pos = newPos;
			b.name = name;
			return b;
		}

		public void goBack()
		{
			// Needs both a parent and a grandparent menu; if either is null, the click does
			// nothing and plays no sound.
			if (parentMenu != null)
			{
				if (parentMenu.parentMenu != null)
				{
					PlaySound("MenuBack");
					parentMenu.parentMenu.resetMenu();
				}
			}
		}

	}
}
