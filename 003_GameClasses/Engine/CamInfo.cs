using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using GameClasses;
using GameClasses.Low;

public class CamInfo {
  public CamInfo() {}
  public static CamInfo thisCamInfo;
  public static Vector2 lookPos;
  public static float gameStartZoom, gameZoomMinDebug, gameZoomMaxDebug;
  public Vector2 Pos { get; set; }
  public float Zoom { get; set; }
  public float levelZoomMin;
  public float UpdateModifier;
  public bool FirstGameZoom;
  public void PrepView() { throw new NotImplementedException("7"); }
  public void PostUpdate(FrameTime frameTime) { throw new NotImplementedException("7"); }
  public void Reset() { throw new NotImplementedException("7"); }
  public void Load(ByteArray sr, bool removeCamToo) { throw new NotImplementedException("7"); }
  public void Save(System.IO.FileStream fs) { throw new NotImplementedException("7"); }
  public void ConsiderForView(Vector2 checkPos, bool isHero) { throw new NotImplementedException("7"); }
  public void LockView(Vector2 pos) { throw new NotImplementedException("7"); }
  public void LockViewX(float x) { throw new NotImplementedException("7"); }
  public void LockViewY(float y) { throw new NotImplementedException("7"); }
  public void LockGameZoom(float zoom) { throw new NotImplementedException("7"); }
  public void UnlockGameZoom() { throw new NotImplementedException("7"); }
  public void ForceZoomMin(float zoom) { throw new NotImplementedException("7"); }
  public void SetYOffset(float yOffset) { throw new NotImplementedException("7"); }
  public void SetOffsetAngle(float angle) { throw new NotImplementedException("7"); }
  public void SetFastFollow() { throw new NotImplementedException("7"); }
  public void ScreenPos(Vector2 screenDir) { throw new NotImplementedException("7"); }
}
