using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using GameClasses;
using GameClasses.Low;

public class FrameTime {
  public FrameTime() {}
  public void Update(GameTime gameTime) { throw new NotImplementedException("7"); }
  public float GetStep() => throw new NotImplementedException("7");
  public float GetStepHeroMod() => throw new NotImplementedException("7");
  public float GetStepNoMod() => throw new NotImplementedException("7");
  public float totalSeconds;
  public float speedMod = 1f;
  public float oldSpeedMod = 1f;
  public float debugSpeedMod = 1f;
  public bool Paused { get { throw new NotImplementedException("7"); } }
  public void Unpause() { throw new NotImplementedException("7"); }
  public bool StepMode { get { throw new NotImplementedException("7"); } }
  public void ProgressStepCount(int count) { throw new NotImplementedException("7"); }
}
