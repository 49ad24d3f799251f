using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using GameClasses;
using GameClasses.Low;

public class LowGame : Microsoft.Xna.Framework.Game {
  public enum FONT { HUD }
  public enum FONTS { COMIC_36 }
  public enum FONT_INDEX { CASTLESCHRONICALS }
  public enum TOOL_BOX { TOOL_BOX_JOINT, TOOL_BOX_QUAD, TOOL_BOX_COLLISION, TOOL_BOX_TEXT }
  public static SpriteBatch spriteBatch;
  public static void SpriteBatchBegin() { throw new NotImplementedException("7"); }
  public static List<BitmapFont> fonts;
  public static bool ButtonPressed(ButtonState current, ButtonState last) => throw new NotImplementedException("7");
  public static int loadingThreadIndex;
  public static BEffect colorSquare;
  public static void SetUpContentFolderPath(ContentManager contentMan, bool startedFromLevEditor) { throw new NotImplementedException("7"); }
  public static bool programExiting;
  public static bool isEditor;
  public static bool DRAW_IN_ORDER;
  public static bool allowTBoxes;
  public static int editorThreadIndex;
  public static ContentManager fontContentMan;
  public static int maxThreads;
  public static float viewZ;
  public static void SaveToErrorFile(string text) { throw new NotImplementedException("7"); }
  public static int loadingProcessorIndex;
  public static ContentManager specialContentMan;
  public static LowGame staticGame;
  public static bool useBasicEffect;
  public ByteArray GetAnimByteArray() => throw new NotImplementedException("7");
  public ByteArray GetLevelByteArray() => throw new NotImplementedException("7");
  public ByteArray GetSkelByteArray() => throw new NotImplementedException("7");
  public ByteArray GetGameplayByteArray() => throw new NotImplementedException("7");
  public ByteArray GetDrawNodeByteArray() => throw new NotImplementedException("7");
  public ByteArray GetSubtitleByteArray() => throw new NotImplementedException("7");
  public GraphicsDeviceManager graphics;
  public FileMan fileMan;
  public Matrix worldMatrix, viewMatrix, projectionMatrix;
  public GameMouse gameMouse;
  public CamInfo camInfo;
  public int EasySaverIteration;
  public virtual bool AnimToolActive() => throw new NotImplementedException("7");
  public virtual bool AllowVerletUpdate() => throw new NotImplementedException("7");
  public virtual bool AllowJointLines() => throw new NotImplementedException("7");
  public virtual bool AllowQuadLines() => throw new NotImplementedException("7");
  public virtual bool AllowCollLines() => throw new NotImplementedException("7");
  public virtual void HackDrawCurveToolLines() { throw new NotImplementedException("7"); }
  public virtual void SkinToolClearList() { throw new NotImplementedException("7"); }
  public virtual void SkinToolAddNewSkin(string fileName) { throw new NotImplementedException("7"); }
  public virtual void NewNodeSelected(Joint node) { throw new NotImplementedException("7"); }
  public virtual TBox.ONCallback GetToolCallback(TOOL_BOX toolBox) => throw new NotImplementedException("7");
  protected void AddFont(string assetName) { throw new NotImplementedException("7"); }
}
