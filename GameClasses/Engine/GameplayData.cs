using System;
using Microsoft.Xna.Framework.Content;

/// <summary>
/// What a game object loads by its gameplay name. File (text lines): the reference pose (draw
/// node) name, the number of animations, then one animation name a line.
/// </summary>
public class GameplayData
{
    public static ContentManager CurrentContentMan;
    public static LowGame publicGame;
    public string RefPoseName;
    public string[] animNames;

    public GameplayData() { }

    /// <summary>
    /// Only names are read; the game object loads the pose and the clips itself.
    /// </summary>
    public void Load(ByteArray sr, ContentManager contentMan)
    {
        RefPoseName = AnimNode.ReadString(sr);

        int numAnims = AnimNode.ReadInt(sr);
        animNames = new string[numAnims];
        for (int i = 0; i < numAnims; i++)
        {
            animNames[i] = AnimNode.ReadString(sr);
        }
    }
}
