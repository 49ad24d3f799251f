using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

/// <summary>
/// Pooled puff effect for dust, syrup, sparkles and checkpoint glow. All instances share one sprite
/// sheet and one fixed-size pool, so nothing is allocated while a level runs.
/// </summary>
public class DustPuff : ChunksObj
{
    public DustPuff()
    {
        anims = new SpriteAnim[(int)ANIMS.MAX];
        // This replaces the shared anim table on ChunksObj each time an instance is built, so
        // every ChunksObj subclass built later overwrites it.
        ChunksObj.spriteAnimShared = new SpriteAnimShared[(int)ANIMS.MAX];

        // Cells are square, so the height always follows the width.
        cellWidth = 99;
        cellHeight = cellWidth;
    }

    //Call at the end of MidGame.DestroyForReboot()
    public static void LevelDestroyStatic()
    {
        // Both statics are nulled so the next PreLoad and LoadContent rebuild the pool and reload
        // the texture against the new content manager.
        spriteSheet = null;
        fxList = null;
    }


    #region Anim-Specific Setup

    public override void PlayIdle()
    {
        int anim = (int)ANIMS.DUST;

        PlayAnim(anim, playSpeed);
    }

    private void PlaySyrupIdle()
    {
        int anim = (int)ANIMS.SYRUP;

        PlayAnim(anim, playSpeed);
    }

    private void PlaySparkeIdle()
    {
        int anim = (int)ANIMS.SPARKLE;

        PlayAnim(anim, playSpeed);
    }

    private void PlayCheckpointIdle()
    {
        int anim = (int)ANIMS.CHECKPOINT;

        PlayAnim(anim, playSpeed);
    }

    #endregion

    #region Prespawn and spawning methods


    //This is for any prespawning the class of object requires (called in MidGame.LoadLevel)
    public static void PreLoad(ContentManager content, MidGame newGame)
    {
        // The pool is built once per level; later calls keep the existing instances until
        // LevelDestroyStatic clears them.
        if (fxList == null)
        {
            fxList = new DustPuff[fxMax];

            for (int i = 0; i < fxList.Length; i++)
            {
                fxList[i] = new DustPuff();
                fxList[i].LoadContent(content, newGame);
            }
        }
    }

    //This is NOT used for level editor objects.  It IS used for lists of dynamically generated objects (like gibs).
    //"midGame" is the MidGame, which helps link up the common game

    public static void LaunchGroupSpread(int countMax, MidGame midGame, GameObj newOwner, Vector2 startPos,
         float angleSpread, Vector2 startDir, Vector2 newScale, float timeMod, float speedMod, bool newIsSpark,
         Color newColor)
    {
        // The shorter overload starts every puff at alpha 0.7.
        LaunchGroupSpread(countMax, midGame, newOwner, startPos, angleSpread, startDir, newScale, timeMod, speedMod, 
            newIsSpark, newColor, 0.7f);

    }

    public static void LaunchGroupSpread(int countMax, MidGame midGame, GameObj newOwner, Vector2 startPos,
        float angleSpread, Vector2 startDir, Vector2 newScale, float timeMod, float speedMod, bool newIsSpark,
        Color newColor, float startAlpha)
    {
        // Only slots that NewFxSpark accepts add to count, so the loop can end with fewer than
        // countMax puffs if the pool runs out.
        int count = 0;

        Vector2 vel;

        //Loop through fx (gibs) list
        for (int i = 0; i < fxList.Length; i++)
        {
            //Find the first empty slot, and add the effect
            if (fxList[i].IsDead() || fxList[i].Deleted)
            {
                //Add the effect to game visuals
                //NOTE: In this case, we're only incrementing gib adding if we use one of the slots in the list
                if (midGame.NewFxSpark(fxList[i]))
                {
                    //Go to next gib in the list
                    count++;

                    //Create random dir for this gib
                    float startDirAng = MathHelp.VectorToAng(startDir);
                    // This picks a random offset in [-angleSpread/2, angleSpread/2]. For example,
                    // a spread of PI gives up to a quarter turn either way.
                    float randAng = (float)MidGame.Rand.NextDouble() * angleSpread - angleSpread * 0.5f;
                    // startDir is overwritten here, so each puff's spread is measured from the
                    // previous puff's direction rather than the caller's. The group drifts as a
                    // random walk.
                    startDir = MathHelp.AngToVector(startDirAng + randAng);

                    //Copy a clone of the vel to a member variable
                    vel = startDir * speedBase * speedMod;

                    //Launch it
                    fxList[i].LaunchInternal(newOwner, startPos + MathHelp.RandVector2(MidGame.Rand, posRange), startDir * 
                        (speedBase + (float)MidGame.Rand.NextDouble() * speedAdd), -vel * 0.0005f - 0.05f * gravity * speedMod,
                        (0.8f + 0.1f * count) * newScale.X, (float)(MidGame.Rand.NextDouble() * Math.PI), 
                        (float)(MidGame.Rand.NextDouble() * spinBase) - spinBase * 0.5f, startAlpha, 0, 1.4f + 0.1f * count,
                        (lifeBase + (float)(MidGame.Rand.NextDouble() * lifeAdd)) * timeMod, newIsSpark);

                    //Fill in particle effect variables
                    fxList[i].ColorAccess = newColor;

                    //Leave when the gib count has reached the maximum
                    if (count >= countMax)
                    {
                        // With countMax of 0 or less, the first launch still runs before this
                        // check, so at least one puff is launched whenever a slot is free.
                        break;
                    }
                }
            }
        }


    }  //End of LaunchGroupSpread


    //"midGame" is the MidGame, which helps link up the common game
    //"newOwner" is the owner of this threaded method
    //"startAlpha" is the starting alpha of the dust

    public static void LaunchSyrup(MidGame midGame, GameObj newOwner, Vector2 startPos, Vector2 startDir, 
        Vector2 newScale, float startAlpha)
    {
        int count = 0;

        Vector2 vel;

        //Loop through fx (gibs) list
        for (int i = 0; i < fxList.Length; i++)
        {
            //Find the first empty slot, and add the effect
            if (fxList[i].IsDead() || fxList[i].Deleted)
            {
                //Add the effect to game visuals
                if (midGame.NewFxSpark(fxList[i]))
                {
                    //Copy a clone of the vel to a member variable
                    vel = Vector2.Zero;

                    //Launch it
                    float speedMult = 1.0f;
                    // Syrup gets no velocity, acceleration or spin. Since count stays 0, its scale
                    // is 0.8 times newScale.X.
                    fxList[i].LaunchInternal(newOwner, startPos + MathHelp.RandVector2(MidGame.Rand, posRange),
                        Vector2.Zero, Vector2.Zero, (0.8f + 0.1f * count) * newScale.X, 0,
                        0, startAlpha, 0, 1.0f + 0.1f * count, (lifeBase + (float)(MidGame.Rand.NextDouble() * lifeAdd)) * 
                        speedMult, true);

                    // The anim is set after LaunchInternal, so it replaces whatever anim the
                    // launch started.
                    fxList[i].PlaySyrupIdle();

                    // Only one syrup blob is launched per call, in the first free slot.
                    break;
                }
            }
        }
    } //End of LaunchSyrup


    //"midGame" is the MidGame, which helps link up the common game
    //"newOwner" is the owner of this threaded method
    //"startDir" is the direction to start the sparkle travelling in
    //"startAlpha" is the starting alpha of the dust

    public static void LaunchSparkle(MidGame midGame, GameObj newOwner, Vector2 startPos, Vector2 startDir,
        Vector2 newScale, float startAlpha)
    {
        int count = 0;

        Vector2 vel;

        //Loop through fx (gibs) list
        for (int i = 0; i < fxList.Length; i++)
        {
            //Find the first empty slot, and add the effect
            if (fxList[i].IsDead() || fxList[i].Deleted)
            {
                //Add the effect to game visuals
                if (midGame.NewFxSpark(fxList[i]))
                {
                    //Copy a clone of the vel to a member variable
                    vel = Vector2.Zero;

                    //Launch it
                    float speedMult = 1.0f;
                    // Sparkles rise along startDir at 0.2 to 0.3 per step and fall under a fifth
                    // of vertical gravity.
                    fxList[i].LaunchInternal(newOwner, startPos + MathHelp.RandVector2(MidGame.Rand, posRange),
                        startDir * (speedBaseSparkle + (float)MidGame.Rand.NextDouble() * speedAddSparkle),
                        new Vector2(0, 0.2f * gravityY), (1.3f + 0.1f * count) * newScale.X,
                        (float)(MidGame.Rand.NextDouble() * Math.PI), (float)(MidGame.Rand.NextDouble() * spinBaseSparkle) -
                        spinBaseSparkle * 0.5f, startAlpha, 0, 0, (lifeBase + (float)(MidGame.Rand.NextDouble() * 
                        lifeAdd)) * speedMult, true);

                    fxList[i].PlaySparkeIdle();

                    break;
                }
            }
        }
    } //End of LaunchSparkle


    //"midGame" is the MidGame, which helps link up the common game
    //"newOwner" is the owner of this threaded method
    //"startAlpha" is the starting alpha of the dust

    public static void LaunchCheckpointGlow(MidGame midGame, GameObj newOwner, Vector2 startPos, Vector2 startDir,
        Vector2 newScale, float startAlpha)
    {
        int count = 0;

        Vector2 vel;

        //Loop through fx (gibs) list
        for (int i = 0; i < fxList.Length; i++)
        {
            //Find the first empty slot, and add the effect
            if (fxList[i].IsDead() || fxList[i].Deleted)
            {
                //Add the effect to game visuals
                if (midGame.NewFxSpark(fxList[i]))
                {
                    //Copy a clone of the vel to a member variable
                    vel = Vector2.Zero;

                    //Launch it
                    float speedMult = 1.0f;
                    // Unlike a sparkle, the glow has no starting speed; it only drifts down under
                    // the reduced gravity.
                    fxList[i].LaunchInternal(newOwner, startPos + MathHelp.RandVector2(MidGame.Rand, posRange),
                        Vector2.Zero,
                        new Vector2(0, 0.2f * gravityY), (1.3f + 0.1f * count) * newScale.X,
                        (float)(MidGame.Rand.NextDouble() * Math.PI), (float)(MidGame.Rand.NextDouble() * spinBaseSparkle) -
                        spinBaseSparkle * 0.5f, startAlpha, 0, 0, (lifeBase + (float)(MidGame.Rand.NextDouble() *
                        lifeAdd)) * speedMult, true);

                    fxList[i].PlayCheckpointIdle();

                    break;
                }
            }
        }
    } //End of LaunchCheckpointGlow
    #endregion

    public override void LoadContent(ContentManager content, MidGame newGame)
    {
        base.LoadContent(content, newGame);

        if (spriteSheet == null)
        {
            // The texture is loaded only for the first instance and shared by the whole pool after
            // that.
            spriteSheet = new SpriteSheet(content.Load<Texture2D>(@"textures\effects\effectsbig"));
        }

        //Fill sprite sheet based on how the X's and Y's are setup in the sheet.
        float timePerFrame = 333.33334f;
        // The sheet is a 10 by 10 grid. Each effect is a single frame at the given cell, so the
        // frame time never advances anything.
        InitAnim(spriteSheet, (int)ANIMS.DUST, true, 10, 10, new Point(3, 1), 1, timePerFrame);
        InitAnim(spriteSheet, (int)ANIMS.SYRUP, true, 10, 10, new Point(7, 6), 1, timePerFrame);
        InitAnim(spriteSheet, (int)ANIMS.SPARKLE, true, 10, 10, new Point(0, 9), 1, timePerFrame);
        InitAnim(spriteSheet, (int)ANIMS.CHECKPOINT, true, 10, 10, new Point(2, 9), 1, timePerFrame);

        // A new instance starts DEAD so the launch methods see it as a free slot.
        CurrentState = STATES.DEAD;
    }

    /// <summary>
    /// The pool size caps how many puffs of all four kinds can be alive at once.
    /// </summary>
    private static int fxMax = 30;
    public static DustPuff[] fxList = null;
    protected static SpriteSheet spriteSheet = null;
    private static float speedBase = 0.05f;
    private static float speedAdd = 0.02f;
    private static float speedBaseSparkle = 0.2f;
    private static float speedAddSparkle = 0.1f;
    private static float lifeBase = 800;
    private static float lifeAdd = 300;
    private static float spinBase = 0.003f;
    private static float spinBaseSparkle = 0.006f;
    private static float posRange = 10;

    protected enum ANIMS
    {
        DUST,
        SYRUP,
        SPARKLE,
        CHECKPOINT,
        MAX
    }
}
