using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

/// <summary>
/// One frame of one controller: the buttons, the right trigger, the D-pad and the right stick
/// (directions with +Y up), read from a gamepad or from the keyboard and mouse.
/// </summary>
public class Controls
{
    public static float minStickMove = 0.25f;
    public static float minStickMoveRun = 0.75f;
    public static float minStickMoveRestrained = 0.6f;
    public static float triggerFudge = 0.3f;

    public class Stick
    {
        public Vector2 Dir;
    }

    public ButtonState ButtonA, ButtonB, ButtonX, ButtonStart, ButtonBack, ButtonLeftShoulder, ButtonRightShoulder;
    public float RightTrigger;
    public Stick DPad = new Stick();
    public Stick RightStick = new Stick();

    public static bool PadButtonPressed(GamePadState current, GamePadState last, Buttons button)
    {
        return current.IsButtonDown(button) && last.IsButtonUp(button);
    }

    public static bool PadButtonDown(GamePadState current, Buttons button)
    {
        return current.IsButtonDown(button);
    }

    public void Set(GamePadState padState)
    {
        ButtonA = padState.Buttons.A;
        ButtonB = padState.Buttons.B;
        ButtonX = padState.Buttons.X;
        ButtonStart = padState.Buttons.Start;
        ButtonBack = padState.Buttons.Back;
        ButtonLeftShoulder = padState.Buttons.LeftShoulder;
        ButtonRightShoulder = padState.Buttons.RightShoulder;
        RightTrigger = padState.Triggers.Right;
        DPad.Dir = AxisDir(padState.DPad.Left == ButtonState.Pressed, padState.DPad.Right == ButtonState.Pressed,
                           padState.DPad.Up == ButtonState.Pressed, padState.DPad.Down == ButtonState.Pressed);
        RightStick.Dir = padState.ThumbSticks.Right;
    }

    public void Set(Controls other)
    {
        ButtonA = other.ButtonA;
        ButtonB = other.ButtonB;
        ButtonX = other.ButtonX;
        ButtonStart = other.ButtonStart;
        ButtonBack = other.ButtonBack;
        ButtonLeftShoulder = other.ButtonLeftShoulder;
        ButtonRightShoulder = other.ButtonRightShoulder;
        RightTrigger = other.RightTrigger;
        DPad.Dir = other.DPad.Dir;
        RightStick.Dir = other.RightStick.Dir;
    }

    /// <summary>
    /// Keyboard and mouse as a pad, with the keys of player one's ControlConfig. The right stick
    /// points from the middle of the screen to the mouse; a stick of length 1 is reached at
    /// denomButton times half the screen height.
    /// </summary>
    public void Set(KeyboardState keyboardControls, int denomButton, GraphicsDeviceManager graphics)
    {
        ControlConfig config = HeroObj.controlConfig[0];

        ButtonA = KeyState(keyboardControls, config.keyMenus);
        ButtonB = KeyState(keyboardControls, config.keyMenusCancel);
        ButtonX = KeyState(keyboardControls, config.keyShowGuns);
        ButtonStart = KeyState(keyboardControls, Keys.Escape);
        ButtonBack = KeyState(keyboardControls, Keys.Back);
        ButtonLeftShoulder = KeyState(keyboardControls, config.keyJumpPad);
        ButtonRightShoulder = KeyState(keyboardControls, config.keySwapGuns);
        RightTrigger = keyboardControls.IsKeyDown(config.keyShoot) ? 1f : 0f;
        DPad.Dir = AxisDir(keyboardControls.IsKeyDown(config.keyMoveLeft), keyboardControls.IsKeyDown(config.keyMoveRight),
                           keyboardControls.IsKeyDown(config.keyJump), keyboardControls.IsKeyDown(config.keyMoveDown));

        Viewport vp = graphics.GraphicsDevice.Viewport;
        MouseState mouse = Mouse.GetState();
        Vector2 dir = new Vector2(mouse.X - vp.Width * 0.5f, vp.Height * 0.5f - mouse.Y) / (denomButton * vp.Height * 0.5f);
        if (dir.Length() > 1)
        {
            dir.Normalize();
        }
        RightStick.Dir = dir;
    }

    /// <summary>
    /// Drops a right-stick deflection inside the dead zone.
    /// </summary>
    public void Update(FrameTime frameTime)
    {
        if (RightStick.Dir.Length() < minStickMove)
        {
            RightStick.Dir = Vector2.Zero;
        }
    }

    private static ButtonState KeyState(KeyboardState state, Keys key)
    {
        return state.IsKeyDown(key) ? ButtonState.Pressed : ButtonState.Released;
    }

    private static Vector2 AxisDir(bool left, bool right, bool up, bool down)
    {
        return new Vector2((right ? 1 : 0) - (left ? 1 : 0), (up ? 1 : 0) - (down ? 1 : 0));
    }
}
