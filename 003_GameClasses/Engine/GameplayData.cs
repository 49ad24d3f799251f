using System;
using Microsoft.Xna.Framework.Content;

public class GameplayData
{
    public static ContentManager CurrentContentMan;
    public static LowGame publicGame;
    public string RefPoseName;
    public string[] animNames;

    public GameplayData() { }
    public void Load(ByteArray sr, ContentManager contentMan) { throw new NotImplementedException("8"); }
}
