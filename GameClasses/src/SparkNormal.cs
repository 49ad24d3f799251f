/*
 * Keeps a fixed pool of spark sprites that share one sprite sheet, and launches groups of them
 * from free pool slots. PreLoad must build the pool before LaunchGroupSpread is called.
 * LevelDestroyStatic drops both the pool and the sheet, so the next PreLoad rebuilds them. Each
 * spark is put in the DEAD state once its content is loaded.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Audio;

public class SparkNormal : ChunksObj
{
    #region StaticStuff
    protected enum ANIMS
    {
        SPARK_IDLE,
        MAX
    };
    /// <summary>
    /// Pool size: no more than 60 sparks can be alive at once.
    /// </summary>
    static int fxMax = 60;
    public static SparkNormal[] fxList = null;

    protected static SpriteSheet spriteSheet = null;

    static float speedBase = .4f;
    static float speedAdd = .1f;
    static float posRange = 10;

    public static void LevelDestroyStatic()
    {
        spriteSheet = null;
        fxList = null;
    }
    #endregion StaticStuff

    public SparkNormal()
    {
        anims = new SpriteAnim[(int)SparkNormal.ANIMS.MAX];
        spriteAnimShared = new SpriteAnimShared[anims.Length];
        cellWidth = 49;
        cellHeight = cellWidth;


    }
    public override void PlayIdle()
    {
        int anim = (int)ANIMS.SPARK_IDLE;

        anim = (int)ANIMS.SPARK_IDLE;


        PlayAnim(anim, playSpeed);
    }


    public static void PreLoad(ContentManager content, MidGame newGame)
    {
        if (fxList == null)
        {
            fxList = new SparkNormal[fxMax];

            for (int i = 0; i < fxList.Length; i++)
            {
                fxList[i] = new SparkNormal();
                fxList[i].LoadContent(content, newGame);
            }
        }
    }
    public static void LaunchGroupSpread(int countMax, MidGame midGame, GameObj newOwner,
        Vector2 startPos, float angleSpread, Vector2 startDir,
        Vector2 newScale, bool newIsSpark,
        Color newColor)
    {

        int countInc = 0;
        // A slot is free when its spark is dead or deleted and fxSparkLists also accepts it; a
        // refused slot is skipped without being counted.
        for (int i = 0; i < fxList.Length; i++)
        {
            if (((fxList[i].IsDead() == true) || fxList[i].Deleted == true))
            {
                if (MidGame.fxSparkLists.NewFxSparkAdditive(fxList[i]))
                {
                    countInc++;
                    float angle = MathHelp.VectorToAng(startDir);
                    // A random offset in [-spread/2, spread/2) is added and startDir is
                    // overwritten, so each spark in a group turns from the previous spark's
                    // direction rather than from the original one.
                    float angleRand = (float)(MidGame.Rand.NextDouble() * angleSpread) - angleSpread * .5f;

                    startDir = MathHelp.AngToVector(angle + angleRand);


                    // Speed is .4 plus up to .1, and the -slowDir * .002 term acts against the
                    // base speed along the launch direction. Each later spark in a group gets .05
                    // more scale.
                    Vector2 slowDir = startDir * speedBase;
                    fxList[i].LaunchInternal(newOwner,
                        startPos + MathHelp.RandVector2(MidGame.Rand, posRange),
                        startDir * (speedBase + (float)MidGame.Rand.NextDouble() * speedAdd),
                        -slowDir * .002f,
                      newScale.X + .05f * countInc, -angle - angleRand, 0.0f,
                        1, 1, 0, 200 + countInc * 20, newIsSpark);
                   

                    fxList[i].ColorAccess = newColor;
                    // The check comes after counting, so at least one spark launches whenever a
                    // slot is free, even if countMax is 0 or less.
                    if (!(countInc < countMax))
                        break;
                }
            }

        }

    }



    public override void LoadContent(ContentManager content, MidGame newGame)
    {
        base.LoadContent(content, newGame);
        // The sheet is loaded once and shared by all pooled sparks.
        if (spriteSheet == null)
            spriteSheet = new SpriteSheet(content.Load<Texture2D>("textures\\effects\\effectsbigmore"));
        // 1000/16 gives 62.5 for the animation's timing argument.
        float sec = 1000f / 16;
        InitAnim(spriteSheet, (int)ANIMS.SPARK_IDLE, true, 5, 20, new Point(6, 0), 1, sec);
        CurrentState = STATES.DEAD;
    }
}
