/*
 * Pooled blast decal. PreLoad builds a fixed pool of 30 BlastDecal instances that share one sprite
 * sheet; each is loaded and then parked in the dead state. Launch gives the first free entry to
 * the game through NewFxDecal and, if it is accepted, places, scales and tints it. DecalObj then
 * runs its timed life and fade. LevelDestroyStatic drops the pool and the sheet, so the next
 * PreLoad rebuilds both.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

public class BlastDecal : DecalObj
{
    private static int fxMax = 30;
    /// <summary>
    /// Stays null until PreLoad runs, and Launch indexes it without a check, so PreLoad has to come
    /// first in each level.
    /// </summary>
    public static BlastDecal[] fxList = null;
    /// <summary>
    /// Loaded once by the first instance's LoadContent and reused by the rest of the pool.
    /// </summary>
    protected static SpriteSheet spriteSheet = null;

    protected enum ANIMS
    {
        SPARK_IDLE, // NOTE: local ANIMS are used to index local anims arrays(0 to MAX)
        MAX
    }

    public BlastDecal()
    {
        anims = new SpriteAnim[((int)ANIMS.MAX)];
        // Each construction replaces this shared static array with a new one sized to this class's
        // anims. The InitAnim calls in LoadContent then read it.
        DecalObj.spriteAnimShared = new SpriteAnimShared[((int)ANIMS.MAX)];

        cellWidth = 99;  // NOTE: this is cell width before scaling
        // Square cells, so the centered origin set in LaunchInternal is (49.5, 49.5).
        cellHeight = cellWidth;
    }


    public static void LevelDestroyStatic()
    {
        spriteSheet = null;
        fxList = null;
    }


    public override void PlayIdle()
    {
        int animIndex = 0;

        animIndex = 0;

        PlayAnim(animIndex, DecalObj.playSpeed);
    }


     public static void PreLoad(ContentManager content, MidGame newGame)
    {
        // A second PreLoad in the same level keeps the existing pool instead of reloading it.
        if (fxList == null)
        {
            fxList = new BlastDecal[fxMax];

            for (int fxIndex = 0; fxIndex < fxList.Length; fxIndex++)
            {
                fxList[fxIndex] = new BlastDecal();
                fxList[fxIndex].LoadContent(content, newGame);
            }
        }
    }


    public static void Launch(MidGame midGame, GameObj newOwner, Vector2 startPos, float startAngle, Vector2 newScale, Color newColor)
    {
        for (int fxIndex = 0; fxIndex < fxList.Length; fxIndex++)
        {
            // A slot counts as free when it is dead or deleted. If NewFxDecal refuses it, the scan
            // moves to the next slot, and when no slot is accepted nothing is launched.
            if (fxList[fxIndex].IsDead() || fxList[fxIndex].Deleted)
            {
                if (midGame.NewFxDecal(fxList[fxIndex]))
                {
                    fxList[fxIndex].LaunchInternal(newOwner, startPos,  startAngle, newScale);
                    // Applied after LaunchInternal, which does not touch the color.
                    fxList[fxIndex].ColorAccess = newColor;

                    // Only one decal is launched per call.
                    break;
                }
            }
        }
    }
    
    
    //-----------------------------------------------------------------------------
    // LoadContent()
    //-----------------------------------------------------------------------------
    public override void LoadContent(ContentManager content, MidGame newGame)
    {
        base.LoadContent(content, newGame);

        if (spriteSheet == null)
        {
            spriteSheet = new SpriteSheet(content.Load<Texture2D>("textures\\effects\\effectsbig"));
        }

        // One looping animation of a single frame, starting at sheet cell (0,3), with 1.0f per
        // frame.
        InitAnim(spriteSheet, (int)ANIMS.SPARK_IDLE, true, 5, 10,  new Point(0, 3),  1,  1.0f);

        // Entering DEAD sets Deleted, which marks this fresh entry as free for Launch.
        CurrentState = STATES.DEAD;
    }
}
