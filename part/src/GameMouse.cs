/*
 * Polls the XNA mouse and turns raw button states into held, pressed and released queries, plus
 * position and wheel deltas. Edge checks compare a fresh Mouse.GetState against oldState, a
 * snapshot taken at construction and in PostUpdate, so PostUpdate belongs after every query in a
 * frame. Update records the current pixel position and keeps the previous one. The Left and Right
 * helpers honour the static flipButtons swap, while the BUTTONS-based and Abs methods read the
 * physical buttons.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;



using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;


public class GameMouse
{
	BEffect cursor;

    /// <summary>
    /// This is the snapshot that edge checks and ScrollWheel compare against; only the constructor
    /// and PostUpdate change it.
    /// </summary>
    MouseState oldState;

	Vector3 color = new Vector3(1, 1, 1);

	public Vector2 halfSize = new Vector2(4, 4);

	/// <summary>
	/// Because it is static, one setting swaps left and right in LeftHeld, RightHeld, LeftPressed,
	/// LeftReleased and RightPressed for every instance.
	/// </summary>
	public static bool flipButtons=false;

    public MouseState OldState
    {
        get { return oldState; }
    }

	public enum BUTTONS
	{
		LEFT_ = 0,MIDDLE_=1,RIGHT_=2,X1=3, X2=4, NONE=5
	}

    public enum BUTTONS_0981
    {
        LEFT= 0,MIDDLE=1,RIGHT=2,X1=3, X2=4, NONE=5    
    }


	
	/// <summary>
	/// These are pixel positions with Y pointing down, as stored by Update; oldPos holds the value
	/// from the previous Update.
	/// </summary>
	public Vector2 oldPos,pos;

	public GameMouse(BEffect newCursor)
	{
       
		cursor = newCursor;
		// Seeding the snapshot here keeps a button that is already held at start-up from reading
		// as a fresh press.
		oldState = Mouse.GetState();
	}
	
	public static Vector2 MouseScreenPosGame(GraphicsDeviceManager graphics)
	{
		MouseState mouseState = Mouse.GetState();

		// Converts to a centred, Y-up frame: with an 800x600 viewport, pixel (500,100) becomes
		// (100,200). This is the inverse of the mapping DrawLineList applies to points queued with
		// flag 0.
		return new Vector2(-0.5f*graphics.GraphicsDevice.Viewport.Width+mouseState.X,
			0.5f * graphics.GraphicsDevice.Viewport.Height - mouseState.Y);
	}
	public static Vector2 MouseScreenPos(GraphicsDeviceManager graphics)
	{
		MouseState mouseState = Mouse.GetState();
		
		return new Vector2((float)mouseState.X, (float)mouseState.Y);
	}
	public Vector2 PosDiff()
	{
		// Y is subtracted the other way so upward motion is positive; for example, moving from
		// oldPos (5,60) to pos (10,50) gives (5,10).
		return new Vector2(pos.X-oldPos.X,oldPos.Y-pos.Y);
	}

	public void Update(GraphicsDeviceManager graphics)
	{
		//Update
		oldPos = pos;
		// Each call shifts pos into oldPos first, so PosDiff measures motion between consecutive
		// Update calls.
		pos = MouseScreenPos(graphics);
		
	}
	public void PostUpdate(GraphicsDeviceManager graphics)
	{
		oldState = Mouse.GetState();
	}

	
	private bool ButtonPressed(ButtonState bState,ButtonState oldState)
	{
        // Returns true only on the transition into Pressed, meaning the button is pressed now
        // while the snapshot was not.
        return bState == ButtonState.Pressed && bState != oldState;
	}
	private bool ButtonReleased(ButtonState bState, ButtonState oldState)
	{
        return bState == ButtonState.Released && bState != oldState;
	}

	public bool ButtonDown(BUTTONS buttonEnum)
	{
		MouseState currentState=Mouse.GetState();

		switch (buttonEnum)
		{
			case BUTTONS.LEFT_:
                return currentState.LeftButton == ButtonState.Pressed;
			case BUTTONS.MIDDLE_:
                return currentState.MiddleButton == ButtonState.Pressed;
			case BUTTONS.RIGHT_:
                return currentState.RightButton == ButtonState.Pressed;
			case BUTTONS.X1:
                return currentState.XButton1 == ButtonState.Pressed;
			case BUTTONS.X2:
                return currentState.XButton2 == ButtonState.Pressed;

		}

		// NONE and any value outside the enum fall through to false.
		return false;
	}

	public bool ButtonPressed(BUTTONS buttonEnum)
	{
		// A fresh state is read on every call and paired with the stored snapshot, so a press
		// keeps reporting true for every query until PostUpdate refreshes oldState.
		MouseState currentState=Mouse.GetState();

		switch (buttonEnum)
		{
			case BUTTONS.LEFT_:		
				return ButtonPressed(currentState.LeftButton, oldState.LeftButton);
			case BUTTONS.MIDDLE_:
				return ButtonPressed(currentState.MiddleButton, oldState.MiddleButton);
			case BUTTONS.RIGHT_:
				return ButtonPressed(currentState.RightButton, oldState.RightButton);
			case BUTTONS.X1:
				return ButtonPressed(currentState.XButton1, oldState.XButton1);
			case BUTTONS.X2:
				return ButtonPressed(currentState.XButton2, oldState.XButton2);
		}

		return false;
	}

	public bool ButtonReleased(BUTTONS buttonEnum)
	{
		MouseState currentState=Mouse.GetState();

		switch (buttonEnum)
		{
			case BUTTONS.LEFT_:		
				return ButtonReleased(currentState.LeftButton, oldState.LeftButton);
			case BUTTONS.MIDDLE_:
                return ButtonReleased(currentState.MiddleButton, oldState.MiddleButton);
			case BUTTONS.RIGHT_:
                return ButtonReleased(currentState.RightButton, oldState.RightButton);
			case BUTTONS.X1:
                return ButtonReleased(currentState.XButton1, oldState.XButton1);
			case BUTTONS.X2:
                return ButtonReleased(currentState.XButton2, oldState.XButton2);
		}

		return false;
	}


	public bool LeftHeldAbs()
	{
        return Mouse.GetState().LeftButton == ButtonState.Pressed;
	}
	public bool RightHeldAbs()
	{
        return Mouse.GetState().RightButton == ButtonState.Pressed;
	}
	public bool LeftHeld()
	{
		if (!flipButtons)
            return Mouse.GetState().LeftButton == ButtonState.Pressed;
		else
            return Mouse.GetState().RightButton == ButtonState.Pressed;
	}
	public bool RightHeld()
	{
		if (!flipButtons)
            return Mouse.GetState().RightButton == ButtonState.Pressed;
		else
            return Mouse.GetState().LeftButton == ButtonState.Pressed;
	}
	public bool LeftPressed()
	{
		if (!flipButtons)
            return ButtonPressed(Mouse.GetState().LeftButton, oldState.LeftButton);
		else
            return ButtonPressed(Mouse.GetState().RightButton, oldState.RightButton);
	}
	public bool LeftReleased()
	{
		if (!flipButtons)
            return ButtonReleased(Mouse.GetState().LeftButton, oldState.LeftButton);
		else
            return ButtonReleased(Mouse.GetState().RightButton, oldState.RightButton);
	}
	public bool RightPressed()
	{
		if (!flipButtons)
            return ButtonPressed(Mouse.GetState().RightButton, oldState.RightButton);
		else
            return ButtonPressed(Mouse.GetState().LeftButton, oldState.LeftButton);
	}
	public bool MiddlePressed()
	{
        return ButtonPressed(Mouse.GetState().MiddleButton, oldState.MiddleButton);
	}
	public bool MiddleHeld()
	{
        return Mouse.GetState().MiddleButton == ButtonState.Pressed;
	}
	public bool MiddleReleased()
	{
        return ButtonReleased(Mouse.GetState().MiddleButton, oldState.MiddleButton);
	}

	

	public int ScrollWheel()
	{


        // ScrollWheelValue is cumulative, so this difference is the wheel travel since the last
        // PostUpdate or construction.
        return Mouse.GetState().ScrollWheelValue - oldState.ScrollWheelValue;

	}

	
	public void Draw(GraphicsDeviceManager graphics)
	{
		// Size and colour are pushed to the cursor on each draw, so changes to halfSize show on
		// the next Draw.
		cursor.HalfSize = halfSize;
		cursor.color=color;
		cursor.Draw(graphics, pos, 1);

	}
}
