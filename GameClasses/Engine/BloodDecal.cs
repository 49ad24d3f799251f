using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

/// <summary>
/// Pooled blood mark on the ground, a pool or drips, in the colour of MidGame.bloodType. No mark
/// while blood is off.
/// </summary>
public class BloodDecal : DecalObj
{
    /// <summary>
    /// Pool size: at most 30 marks at once. A launch that finds no free slot draws nothing.
    /// </summary>
    private static int fxMax = 30;
    public static BloodDecal[] fxList = null;
    protected static SpriteSheet spriteSheet = null;

    // Pools first, then drips, each in BLOOD_TYPE order (RED, GREEN, WHITE).
    protected enum ANIMS
    {
        RED,
        GREEN,
        WHITE,
        RED_DRIPS,
        GREEN_DRIPS,
        WHITE_DRIPS,
        MAX
    }

    public BloodDecal()
    {
        anims = new SpriteAnim[(int)ANIMS.MAX];
        // Every constructor replaces DecalObj's static shared table with a fresh one sized for
        // these six anims.
        DecalObj.spriteAnimShared = new SpriteAnimShared[(int)ANIMS.MAX];

        cellWidth = 99;
        cellHeight = cellWidth;
    }

    public static void LevelDestroyStatic()
    {
        spriteSheet = null;
        fxList = null;
    }

    public override void PlayIdle()
    {
        PlayAnim((int)ANIMS.RED, DecalObj.playSpeed);
    }

    public static void PreLoad(ContentManager content, MidGame newGame)
    {
        // Builds the pool once. LevelDestroyStatic nulls fxList, so the next PreLoad builds it
        // again.
        if (fxList == null)
        {
            fxList = new BloodDecal[fxMax];

            for (int i = 0; i < fxList.Length; i++)
            {
                fxList[i] = new BloodDecal();
                fxList[i].LoadContent(content, newGame);
            }
        }
    }

    public static void Launch(MidGame midGame, GameObj newOwner, Vector2 startPos, float startAngle, Vector2 newScale)
    {
        LaunchAnim(midGame, newOwner, startPos, startAngle, newScale, (int)ANIMS.RED);
    }

    public static void LaunchDrips(MidGame midGame, GameObj newOwner, Vector2 startPos, float startAngle, Vector2 newScale)
    {
        LaunchAnim(midGame, newOwner, startPos, startAngle, newScale, (int)ANIMS.RED_DRIPS);
    }

    /// <summary>
    /// As BloodHit, only GREEN and WHITE get their own frames; DONUTS keeps red.
    /// </summary>
    private static void LaunchAnim(MidGame midGame, GameObj newOwner, Vector2 startPos, float startAngle, Vector2 newScale, int redAnim)
    {
        // OFF and every type after it in enum order draw no mark.
        if (MidGame.bloodType >= MidGame.BLOOD_TYPE.OFF)
        {
            return;
        }

        int anim = redAnim;
        // The colour offset is added to the red anim, e.g. RED_DRIPS (3) + GREEN (1) = GREEN_DRIPS
        // (4). Types after WHITE but before OFF keep the red anim.
        if (MidGame.bloodType <= MidGame.BLOOD_TYPE.WHITE)
        {
            anim += (int)MidGame.bloodType;
        }

        // The first slot that is dead or deleted and that NewFxDecal accepts takes the mark. If
        // none does, nothing is drawn.
        for (int i = 0; i < fxList.Length; i++)
        {
            if (fxList[i].IsDead() || fxList[i].Deleted)
            {
                if (midGame.NewFxDecal(fxList[i]))
                {
                    fxList[i].LaunchInternal(newOwner, startPos, startAngle, newScale);
                    fxList[i].PlayAnim(anim, DecalObj.playSpeed);
                    return;
                }
            }
        }
    }

    public override void LoadContent(ContentManager content, MidGame newGame)
    {
        base.LoadContent(content, newGame);

        if (spriteSheet == null)
        {
            spriteSheet = new SpriteSheet(content.Load<Texture2D>("textures\\effects\\effectsbig"));
        }

        // Pools use BloodHit's splat frames, drips the first frame of BloodSpew's.
        InitAnim(spriteSheet, (int)ANIMS.RED, true, 10, 10, new Point(3, 0), 1, 1.0f);
        InitAnim(spriteSheet, (int)ANIMS.GREEN, true, 10, 10, new Point(5, 0), 1, 1.0f);
        InitAnim(spriteSheet, (int)ANIMS.WHITE, true, 10, 10, new Point(5, 6), 1, 1.0f);
        InitAnim(spriteSheet, (int)ANIMS.RED_DRIPS, true, 10, 10, new Point(2, 3), 1, 1.0f);
        InitAnim(spriteSheet, (int)ANIMS.GREEN_DRIPS, true, 10, 10, new Point(6, 0), 1, 1.0f);
        InitAnim(spriteSheet, (int)ANIMS.WHITE_DRIPS, true, 10, 10, new Point(6, 5), 1, 1.0f);

        // Starts dead so that LaunchAnim counts the slot as free.
        CurrentState = STATES.DEAD;
    }
}
