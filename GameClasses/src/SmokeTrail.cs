/*
 * Pooled smoke shards built on ChunksObj. PreLoad creates 60 SmokeTrail entries sharing one sprite
 * sheet. LaunchGroupSpread and LaunchFireballSmoke scan for dead or deleted entries, offer each to
 * midGame.NewFxSpark, and call LaunchInternal on accepted ones with jittered position and speed, a
 * random spin sign and a random lifetime. LaunchFireballSmoke launches one shard and switches it
 * to the fireball animation. LevelDestroyStatic clears the pool and sheet for the next PreLoad.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

public class SmokeTrail : ChunksObj
{
    private static int fxMax = 60;
    public static SmokeTrail[] fxList = null;
    protected static SpriteSheet spriteSheet = null;

    protected enum ANIMS
    {
        ROCKET, // NOTE: local ANIMS are used to index local anims arrays(0 to MAX)
        FIREBALL,
        MAX
    }

    /// <summary>
    /// Multiplied by 0.001, so with step times in ms the base speed is 0.05 and the random speed
    /// part 0.02.
    /// </summary>
    private static float speedBase = 50 * 0.001f;
    private static float speedAdd = 20 * 0.001f;
    /// <summary>
    /// Base lifetime of 800 plus up to 300 at random, then scaled by timeMod. With timeMod 1 and a
    /// random draw of 0.5 this gives 950.
    /// </summary>
    private static float lifeBase = 800;
    private static float lifeAdd = 300;
    private static float spinBase = -0.0005f; // rad/ms
    /// <summary>
    /// Passed to RandVector2 to jitter each shard's start position.
    /// </summary>
    private static float posRange = 10;


    public SmokeTrail()
    {
        anims = new SpriteAnim[((int)ANIMS.MAX)];
        // Each construction replaces the shared static array with one sized to ROCKET and
        // FIREBALL, which InitAnim then reads.
        ChunksObj.spriteAnimShared = new SpriteAnimShared[((int)ANIMS.MAX)];

        cellWidth = 99;  // NOTE: this is cell width before scaling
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

        PlayAnim(animIndex, ChunksObj.playSpeed);
    }


    /// <summary>
    /// Called after LaunchInternal, so it is the last animation request made on the shard.
    /// </summary>
    void PlayFireballSmoke()
    {
        int animIndex = (int)ANIMS.FIREBALL;

        PlayAnim(animIndex, ChunksObj.playSpeed);
    }

    public static void PreLoad(ContentManager content, MidGame newGame)
    {
        // A second PreLoad in the same level keeps the existing pool.
        if (fxList == null)
        {
            fxList = new SmokeTrail[fxMax];

            for (int fxIndex = 0; fxIndex < fxList.Length; fxIndex++)
            {
                fxList[fxIndex] = new SmokeTrail();
                fxList[fxIndex].LoadContent(content, newGame);
            }
        }
    }

    public static void LaunchGroupSpread(int countMax, MidGame midGame, GameObj newOwner, Vector2 startPos, float angleSpread, Vector2 startDir, Vector2 newScale, float timeMod, float speedMod, bool newIsSpark, Color newColor)
    {
        int newShardCount = 0;
        Vector2 backDir;


        // Requires PreLoad to have filled fxList. Slots refused by NewFxSpark are skipped, and the
        // call stops once countMax shards are out or the pool runs out.
        for (int fxIndex = 0; fxIndex < fxList.Length; fxIndex++)
        {
            if (fxList[fxIndex].IsDead() || fxList[fxIndex].Deleted)
            {
                if (midGame.NewFxSpark(fxList[fxIndex]))
                {
                    // Counted before launching, so the first shard gets index 1. Its X scale is
                    // 1.05 times newScale.X and the tenth argument is 1.7; the third shard gets
                    // 1.25 and 1.9.
                    newShardCount++;

                    // speedMod scales only this term, which feeds the fourth argument. The
                    // startDir * speedBase velocity term ignores it.
                    backDir = (startDir * speedBase *  speedMod);

                    fxList[fxIndex].LaunchInternal(newOwner,
                                                startPos + MathHelp.RandVector2(MidGame.Rand, posRange),
                                                startDir * speedBase + MathHelp.RandVector2(MidGame.Rand, speedAdd),   // random slightly from origin
                                                -backDir * 0.0005f  -0.05f * ChunksObj.gravity*speedMod,
                                                (0.95f + 0.1f * newShardCount) * newScale.X,                    // x scale only
                                                - MathHelp.VectorToAng(startDir),
                                                (float)(MidGame.Rand.Next(2) == 0 ? spinBase : -spinBase),
                                                0.8f,
                                                0,
                                                1.6f + 0.1f * newShardCount,
                                                (lifeBase + (float)(MidGame.Rand.NextDouble() * lifeAdd))*timeMod, newIsSpark);
                    
                    fxList[fxIndex].ColorAccess = newColor;

                    // Checked after launching, so a countMax of 0 or less still launches one shard
                    // when a slot is free.
                    if (newShardCount >= countMax)
                        break;
                }
            }
        }
    }

    public static void LaunchFireballSmoke(MidGame midGame, GameObj newOwner, Vector2 startPos, float angleSpread, Vector2 startDir, Vector2 newScale, float timeMod, float speedMod,  Color newColor)
    {
        int newShardCount = 0;
        Vector2 backDir = startDir * speedBase *  speedMod;

        for (int fxIndex = 0; fxIndex < fxList.Length; fxIndex++)
        {
            if (fxList[fxIndex].IsDead() || fxList[fxIndex].Deleted)
            {
                if (midGame.NewFxSpark(fxList[fxIndex]))
                {
                    newShardCount++;
                    // Always passes true, unlike LaunchGroupSpread, which takes it from the
                    // caller.
                    bool newIsSpark = true;

                    fxList[fxIndex].LaunchInternal(newOwner,
                                                startPos + MathHelp.RandVector2(MidGame.Rand, posRange),
                                                startDir * speedBase + MathHelp.RandVector2(MidGame.Rand, speedAdd),   // random slightly from origin
                                                -backDir * 0.0005f  -0.05f * ChunksObj.gravity*speedMod,
                                                (0.95f + 0.1f * newShardCount) * newScale.X,                    // x scale only
                                                - MathHelp.VectorToAng(startDir),
                                                (float)(MidGame.Rand.Next(2) == 0 ? spinBase : -spinBase),
                                                0.8f,
                                                0,
                                                1.6f + 0.1f * newShardCount,
                                                (lifeBase + (float)(MidGame.Rand.NextDouble() * lifeAdd))*timeMod, newIsSpark);
                    
                    fxList[fxIndex].ColorAccess = newColor;
                    fxList[fxIndex].PlayFireballSmoke();

                    // Only one shard is launched, so newShardCount is 1 and the scale factor is
                    // 1.05.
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

        // Three frames per second expressed in ms, about 333.3 per frame.
        float timePerFrame = 1.0f / 3.0f * 1000.0f; // object time is in ms

        // arguments:(SpriteSheet	ssheet, int newAnimIndex, bool	newLooping, int rowEnd, int columnEnd, Point startFrame, int frames, float animTimePerFrame)
        InitAnim(spriteSheet, (int)ANIMS.ROCKET, true, 10, 10, new Point(1, 3), 1, timePerFrame);
        // Both animations use a single looping frame from the same sheet. ROCKET starts at cell
        // (1,3) and FIREBALL at cell (3,9).
        InitAnim(spriteSheet, (int)ANIMS.FIREBALL, true, 10, 10, new Point(3, 9), 1, timePerFrame);

        // Every pooled shard starts in STATES.DEAD, so no shard is live before a launch.
        CurrentState = STATES.DEAD;
    }
}
