/*
 * Creates a menu button that switches its parent menu to a target submenu when clicked. While the
 * button has focus, it also marks that target menu as highlighted. buttonFactory builds the button
 * fully wired up.
 */
using System;
using Microsoft.Xna.Framework;

[LevEditClass]
public class MenuChangeButton : ButtonBase
	{
    public MenuBase changeToMenu = null;

	public override void Initialize( Level newLevel, Vector2 startPos, String objName )
		{
		base.Initialize( newLevel, startPos, objName );
		}

	public override void PostLoad()
		{
		base.PostLoad();
		}

	/// <summary>
	/// Requires changeToMenu to be set: both focus handlers write to it without a null check.
	/// </summary>
	public override void onLooseFocus()
		{
		base.onLooseFocus();

		changeToMenu.menuHighlighted = false;
		}

	public override void onGainFocus()
		{
		base.onGainFocus();

		changeToMenu.menuHighlighted = true;
		}

	public override void Update( FrameTime frameTime, int newThreadIndex )
		{
		base.Update( frameTime, newThreadIndex );

		}


	/// <summary>
	/// Spawns the button with DONT_ADD. It then sets the parent, the target menu, the click
	/// handler, the position and the offset in one place, so callers get a button that is ready to
	/// use.
	/// </summary>
	public static MenuChangeButton buttonFactory( MenuBase newParent, string name, string newDesc, Vector2 newPos, MenuBase newNextMenu )
		{
		MenuChangeButton newButton;
		newButton = ( MenuChangeButton )GameObj.SpawnObj( "MenuChangeButton",
			newParent, newParent,
			Vector2.Zero, 0.0f, Vector2.One, 1, 1,
			newParent.LevelAccess, newParent.Layer, AddStyle.DONT_ADD );

		newButton.description = newDesc;
		newButton.setParent( newParent );
		newButton.changeToMenu = newNextMenu;
		newButton.onClick += newButton.changeMenu;
		newButton.Pos = newPos; newButton.offset = newPos;
		newButton.name = name;

		return newButton;

		}

    /// <summary>
    /// Does nothing unless both the parent menu and the target menu are set.
    /// </summary>
    public void changeMenu()
		{
		if ( parentMenu != null && changeToMenu != null )
			parentMenu.gotoSubMenu( changeToMenu );

		}
	}
