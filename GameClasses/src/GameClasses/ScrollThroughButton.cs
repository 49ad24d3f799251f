/*
 * Menu button that cycles through a list of text values and reports the chosen index to a
 * caller-supplied setter. buttonFactory spawns the button, wires its labels, getter, setter and
 * mouse click, and takes the starting index from the getter. While the button has focus, Update
 * reads left and right from the parent menu and moves once per press. Draw briefly appends the
 * current value to name so the base draw shows "name  < value >".
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace GameClasses
{
[ LevEditClass() ]
public class ScrollThroughButton : ButtonBase
{
	public bool allowKeys = true;
	public MenuBase changeToMenu = null;
	/// <summary>
	/// A label's position in this array is the int handed to the setter and read back from the
	/// getter.
	/// </summary>
	private string[] valueList;
	
	// This class scrolls through all the values of an enum.  When enter is pressed on
	// it or it is clicked on, then it will scroll through the possible enum values for
	// those things.

	// need a getter and setter
	public delegate void Setter( int newValue );
	public delegate int Getter();
	
	public Setter theSetter;
	public Getter theGetter;       // gets the int of the currently selected enum value
	/// <summary>
	/// Optional. It is indexed like valueList, and a false entry draws the current value in
	/// DarkGoldenrod instead of Wheat.
	/// </summary>
	public bool[] validList = null;

	public override void Initialize( Level newLevel, Vector2 startPos, string objName )
	{
		base.Initialize( newLevel, startPos, objName );
	}

	public override void PostLoad()
	{
		base.PostLoad();
	}

	public int currentSelectionIndex = 0;

	/// <summary>
	/// Moves the index and wraps at both ends, then calls the setter on every move. Example: with 3
	/// values, index 0 and dir −1 gives 2, and index 2 and dir +1 gives 0.
	/// </summary>
	public void scroll( int dir )
	{
		currentSelectionIndex += dir;
		if ( currentSelectionIndex < 0 )
			currentSelectionIndex = valueList.Length - 1;			
		if ( currentSelectionIndex >= valueList.Length )
			currentSelectionIndex = 0;
		theSetter( currentSelectionIndex );
	}

	public override float Width
	{
		// Allows 20 units per character of the composed label. Example: "Music" + "  < " + "On" +
		// " >" is 13 characters, so the width is 260.
		get { return ( name + "  < " + valueList[ currentSelectionIndex ] + " >" ).Length * 20.0f; }
	}


	public void scrollLeft()
	{
		scroll( -1 );
	}

	public static ScrollThroughButton buttonFactory( MenuBase newParent, string name, string newDesc, Vector2 newPos, 
																		  Setter setr, Getter getr, string[] newMessages )
	{
		ScrollThroughButton scrollButton = (ScrollThroughButton)GameObj.SpawnObj( "GameClasses.ScrollThroughButton", 
																														newParent, newParent, Vector2.Zero, 0.0f,
																														Vector2.One, 1, 1, newParent.LevelAccess, 
																														newParent.Layer, GameObj.AddStyle.DONT_ADD );
		scrollButton.description = newDesc;
		scrollButton.setParent( newParent );
		scrollButton.onClick += scrollButton.clickForMouse;
		scrollButton.valueList = newMessages;
		scrollButton.theGetter = getr;
		scrollButton.theSetter = setr;
		scrollButton.offset = newPos;
		scrollButton.Pos = newPos;
		scrollButton.name = name;
		// The getter's value is used directly as an index into valueList, so it must lie within
		// that array.
		scrollButton.currentSelectionIndex = getr();

		return scrollButton;
	}

	public void clickForMouse()
	{
		// Clicks to the right of drawPosition.X plus 10 units per character of the current value
		// move forward, and all other clicks move back. Example: for "On", the split is at
		// drawPosition.X + 20.
		if ( parentMenu.retPos.X > drawPosition.X + valueList[ currentSelectionIndex ].Length * 10.0f )
			scroll( 1 );
		else
			scroll( -1 );
	}

	/// <summary>
	/// Latch that is true while either direction is held, so holding a key scrolls only one step.
	/// It is only updated while the button has focus.
	/// </summary>
	bool scrolling = false;
	
	public override void resetValues()
	{
		base.resetValues();
		// Re-reads the value from the getter so the button matches settings changed elsewhere.
		currentSelectionIndex = theGetter();
 	}

	public override void Draw( GraphicsDeviceManager graphics, DebugDraw ddraw, CamInfo camInfo )
 	{
		string tempName = name;

		if ( validList != null && validList[ currentSelectionIndex ] == false )
			cursorOnColor = Color.DarkGoldenrod;
		else
			cursorOnColor = Color.Wheat;

		name = name + "  < " + valueList[ currentSelectionIndex ] + " >";
		base.Draw( graphics, ddraw, camInfo );
		// Restores the plain name so the value suffix does not pile up over frames.
		name = tempName;

 	}

	public override void Update( FrameTime frameTime, int newThreadIndex )
	{
		base.Update( frameTime, newThreadIndex );

		if ( hasFocus == true )
		{
			bool leftPressed = false;

			if ( parentMenu.CheckSelectionLeft( allowKeys ) )
			{
				if ( scrolling == false )
				{
					scroll( -1 );
					PlaySound( "MenuMoveNew" );
				}
			
				leftPressed = true;
			}

			if ( parentMenu.CheckSelectionRight( allowKeys ) )
			{
				if ( scrolling == false )
				{
					scroll( 1 );
					PlaySound( "MenuMoveNew" );
				}
			
				leftPressed = true;
			}

			// leftPressed is set by either direction; it only records that some key is still held.
			if ( leftPressed == true )
				scrolling = true;
			else
				scrolling = false;
		}

	}

}


}
