using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using GameClasses;
using GameClasses.Low;

public static class ByteCounter {
  public static void ReadByteArray(ByteArray dest, System.IO.BinaryReader reader, string debugName) { throw new NotImplementedException("5"); }
}
