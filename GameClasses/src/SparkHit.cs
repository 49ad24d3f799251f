/*
 * Keeps a fixed static pool of 30 spark objects that share one sprite sheet, and launches groups
 * of them. PreLoad must run before LaunchGroupSpread, which reads the pool without a null check.
 * LaunchGroupSpread reuses dead or deleted entries and aims each one at a random angle.
 * LevelDestroyStatic drops the pool and the sheet, so the next PreLoad rebuilds both.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

public class SparkHit : ChunksObj
{
    protected enum ANIMS
    {
        SPARK_IDLE,
        MAX
    }

    private static int fxMax = 30;
    public static SparkHit [] fxList = null;

    protected static SpriteSheet spriteSheet = null;

    private static float speedBase = 0.2f;

    private static float spinBase = 0;
    private static float posRange = 10;

    public SparkHit()
    {
        anims = new SpriteAnim[1];
        spriteAnimShared = new SpriteAnimShared[1];

        // Each frame cell is 49 by 49 pixels.
        cellWidth = cellHeight = 49;
    }

    public static void LevelDestroyStatic()
    {
        spriteSheet = null;
        fxList = null;
    }

    public override void PlayIdle()
    {
        int index = 0;
        index = (int)ANIMS.SPARK_IDLE;

        PlayAnim(index, playSpeed);
    }

    public static void PreLoad(ContentManager content, MidGame newGame)
    {
        if (fxList == null)
        {
            fxList = new SparkHit[fxMax];
            for (int i = 0; i < fxList.Length; i++)
            {
                fxList[i] = new SparkHit();
                fxList[i].LoadContent(content, newGame);
            }
        }
    }

    public static void LaunchGroupSpread(int countMax, MidGame midGame, GameObj newOwner, Vector2 startPos,
        float angleSpread, Vector2 startDir, Vector2 newScale, bool newIsSpark, Color newColor)
    {
        int count = 0;
        for (int i = 0; i < fxList.Length; i++)
        {
            // Only dead or deleted entries are reused, and only if fxSparkLists accepts them; when
            // too few are free, fewer sparks launch.
            if (fxList[i].IsDead() || fxList[i].Deleted)
            {
                if (MidGame.fxSparkLists.NewFxSparkAdditive(fxList[i]))
                {
                    count++;

                    float ang = MathHelp.VectorToAng(startDir);

                    float useAng = (float)MidGame.Rand.NextDouble() * angleSpread - angleSpread * 0.5f;

                    // startDir is overwritten, so each spark's angle is drawn around the direction
                    // of the spark before it, not around the original direction.
                    startDir = MathHelp.AngToVector(ang + useAng);

                    Vector2 startVel = startDir * speedBase;

                    // Later sparks in a group get larger values: count 1 gives 0.65 and 100, count
                    // 3 gives 0.75 and 200; with spinBase 0 the spin term is always zero.
                    fxList[i].LaunchInternal(newOwner, startPos + MathHelp.RandVector2(MidGame.Rand, posRange),
                        startVel, -startVel * 0.001f, 0.6f + count * 0.05f,
                        -ang - useAng, (float)(MidGame.Rand.NextDouble() * spinBase) - spinBase * 0.5f,
                        1.0f, 0.0f, 2.0f * (0.6f + count * 0.05f), 50 + count * 50,
                        newIsSpark);

                    fxList[i].ColorAccess = newColor;

                    // The limit is checked only after a launch, so a countMax of zero or less
                    // still launches one spark if one is free.
                    if (count >= countMax)
                    {
                        return;
                    }
                }
            }
        }
    }

    public override void LoadContent(ContentManager content, MidGame newGame)
    {
        base.LoadContent(content, newGame);

        if (spriteSheet == null)
        {
            spriteSheet = new SpriteSheet(
                content.Load<Texture2D>("textures\\effects\\effectsbigmore"));
        }

        // Each animation frame holds for 62.5.
        float holdTime = 1000.0f / 16;

        InitAnim(spriteSheet, (int)ANIMS.SPARK_IDLE, true, 5, 20,
                        new Point(4, 0), 1, holdTime);

        // Each preloaded spark starts in the DEAD state and waits to be launched.
        CurrentState = STATES.DEAD;
    }
}
