using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using GameClasses;
using GameClasses.Low;

public class Controls {
  public static float minStickMove, minStickMoveRun, minStickMoveRestrained, triggerFudge;
  public static bool PadButtonPressed(GamePadState current, GamePadState last, Buttons button) => throw new NotImplementedException("7");
  public static bool PadButtonDown(GamePadState current, Buttons button) => throw new NotImplementedException("7");
  public ButtonState ButtonA, ButtonB, ButtonX, ButtonStart, ButtonBack, ButtonLeftShoulder, ButtonRightShoulder;
  public float RightTrigger;
  public Stick DPad, RightStick;
  public class Stick { public Vector2 Dir; }
  public void Set(GamePadState padState) { throw new NotImplementedException("7"); }
  public void Set(Controls other) { throw new NotImplementedException("7"); }
  public void Set(KeyboardState keyboardControls, int denomButton, GraphicsDeviceManager graphics) { throw new NotImplementedException("7"); }
  public void Update(FrameTime frameTime) { throw new NotImplementedException("7"); }
}
