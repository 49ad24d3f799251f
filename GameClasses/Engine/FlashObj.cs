using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

/// <summary>
/// Pooled additive glow: it stays in place and grows from the start scale to the end scale over
/// its life, fading out in the second half of it (ChunksObj.IdleUpdate).
/// </summary>
public class FlashObj : ChunksObj
{
    protected enum ANIMS
    {
        FLASH_IDLE,
        MAX
    }

    private static int fxMax = 30;
    public static FlashObj[] fxList = null;

    protected static SpriteSheet spriteSheet = null;

    private static float posRange = 10;

    public FlashObj()
    {
        anims = new SpriteAnim[(int)ANIMS.MAX];
        spriteAnimShared = new SpriteAnimShared[(int)ANIMS.MAX];

        cellWidth = cellHeight = 99;
    }

    public static void LevelDestroyStatic()
    {
        spriteSheet = null;
        fxList = null;
    }

    public override void PlayIdle()
    {
        PlayAnim((int)ANIMS.FLASH_IDLE, playSpeed);
    }

    public static void PreLoad(ContentManager content, MidGame newGame)
    {
        if (fxList == null)
        {
            fxList = new FlashObj[fxMax];
            for (int i = 0; i < fxList.Length; i++)
            {
                fxList[i] = new FlashObj();
                fxList[i].LoadContent(content, newGame);
            }
        }
    }

    /// <summary>
    /// One flash at startPos, in the first free slot the additive spark list accepts; none when
    /// the pool is full. lifeTime is in ms, startAlpha fades to 0.
    /// </summary>
    public static void Launch(MidGame midGame, GameObj newOwner, Vector2 startPos, float startScale, float endScale,
        float lifeTime, float startAlpha, Color newColor)
    {
        for (int i = 0; i < fxList.Length; i++)
        {
            if (fxList[i].IsDead() || fxList[i].Deleted)
            {
                if (MidGame.fxSparkLists.NewFxSparkAdditive(fxList[i]))
                {
                    fxList[i].LaunchInternal(newOwner, startPos, Vector2.Zero, Vector2.Zero, startScale,
                        (float)(MidGame.Rand.NextDouble() * Math.PI), 0, startAlpha, 0, endScale, lifeTime, true);

                    fxList[i].ColorAccess = newColor;
                    return;
                }
            }
        }
    }

    /// <summary>
    /// countMax full-alpha flashes scattered up to posRange around startPos.
    /// </summary>
    public static void LaunchGroupSpread(int countMax, MidGame midGame, GameObj newOwner, Vector2 startPos,
        float startScale, float endScale, float lifeTime, Color newColor)
    {
        for (int count = 0; count < countMax; count++)
        {
            Launch(midGame, newOwner, startPos + MathHelp.RandVector2(MidGame.Rand, posRange),
                startScale, endScale, lifeTime, 1.0f, newColor);
        }
    }

    public override void LoadContent(ContentManager content, MidGame newGame)
    {
        base.LoadContent(content, newGame);

        if (spriteSheet == null)
        {
            spriteSheet = new SpriteSheet(content.Load<Texture2D>("textures\\effects\\effectsbig"));
        }

        // One still frame; the glow's life is set by lifeTime, not by the anim.
        InitAnim(spriteSheet, (int)ANIMS.FLASH_IDLE, true, 10, 10, new Point(0, 0), 1, 1000.0f / 16);

        CurrentState = STATES.DEAD;
    }
}
