/*
 * Marks a hero warp point as a non-colliding level volume drawn with the rectVol node. It exposes
 * HeroStart and DoTimeWarp flags to the editor. WarpAllPlayers moves every player that can
 * live-warp to this volume's position.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

public class HeroWarpBase : Volume
{
    private static Vector3 debugHeroWarpColor = new Vector3(0.3f, 0.0f, .9f);

    [LevEditBool]
    
    public bool HeroStart
    {
        get { return heroStart; }
        set { heroStart = value; }
    }

    [LevEditBool]
    public bool DoTimeWarp
    {
        get { return doTimeWarp; }
        set { doTimeWarp = value; }
    }


    public override void Initialize(Level newLevel, Vector2 startPos, string objName)
    {
        base.Initialize(newLevel, startPos, objName);

        CollOn = false;

        DrawNodeName = "rectVol";
    }


    public void WarpAllPlayers()
    {
        // Null slots in playerList are skipped, as are players whose CanLiveWarp returns false.
        for (int i = 0; i < MidGameAccess.playerList.Length; ++i )
        {
            if (MidGameAccess.playerList[i] != null && MidGameAccess.playerList[i].CanLiveWarp())
            {
                MidGameAccess.playerList[i].WarpToPos(Pos, true);
            }
        }

    }

    public override void DebugDrawLevEditor(ObjScene editorDrawNode, DebugDraw ddraw)
    {
        // Editor marker: a short diagonal line from the draw position in debugHeroWarpColor.
        ddraw.DrawLine(editorDrawNode.DrawPos, editorDrawNode.DrawPos + new Vector2(10.0f, 10.0f), debugHeroWarpColor);
    }

    protected bool heroStart = false;

    protected bool doTimeWarp = false;


}
