using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

/// <summary>
/// Pooled blood splats whose look depends on the level's blood type.
/// </summary>
public class BloodSpew : ChunksObj
{
    public BloodSpew()
    {
        anims = new SpriteAnim[(int)ANIMS.MAX];
        // This overwrites the shared ChunksObj anim table in the same way DustPuff does, so the
        // type built last wins.
        ChunksObj.spriteAnimShared = new SpriteAnimShared[(int)ANIMS.MAX];

        cellWidth = 99;
        cellHeight = cellWidth;
    }


    //Call at the end of MidGame.DestroyForReboot()
    public static void LevelDestroyStatic()
    {
        spriteSheet = null;
        fxList = null;
    }


    #region Anim-Specific Setup

    public override void PlayIdle()
    {
        int anim = (int)ANIMS.RED;

        // anim is forced to 0 (RED) whatever was picked above.
        anim = 0;

        //Play the animation
        PlayAnim(anim, playSpeed);
        // The anim is stopped on a random frame and locked, so each splat shows one still frame.
        StopAnim();

        RandomizeAnimFrame();
        animLocked = true;
    }


    #endregion

    #region Prespawn and spawning methods


    //This is for any prespawning the class of object requires (called in MidGame.LoadLevel)
    public static void PreLoad(ContentManager content, MidGame newGame)
    {
        if (fxList == null)
        {
            // One pool per level, built only while fxList is null.
            fxList = new BloodSpew[fxMax];

            for (int i = 0; i < fxList.Length; i++)
            {
                fxList[i] = new BloodSpew();
                fxList[i].LoadContent(content, newGame);
            }
        }
    }

    //This is NOT used for level editor objects.  It IS used for lists of dynamically generated objects (like gibs).
    //"midGame" is the MidGame, which helps link up the common game

    public static void LaunchGroupSpread(int countMax, MidGame midGame, GameObj newOwner, Vector2 startPos,
         float angleSpread, Vector2 startDir, Vector2 newScale, float speedMod, int bloodType)
    {
        int count = 0;
        // offset grows by 0.016 per launched splat, so later splats fly further. For example, the
        // third gets an extra 0.048 along its direction.
        float initOff = 0.016f;
        float offset = initOff;

        Vector2 vel;

        // If they send in the optional blood type of 0, then use the level's blood type.
        float startAlpha = 0.0f;
        // A bloodType of 0 or less means the level's type is used, and only the donut type starts
        // fully opaque.
        if (bloodType <= 0)
        {
            bloodType = (int)MidGame.bloodType;
            if (MidGame.bloodType == MidGame.BLOOD_TYPE.DONUTS)
            {
                startAlpha = 1.0f;
            }
        }

        //Loop through fx (gibs) list
        for (int i = 0; i < fxList.Length; i++)
        {
            //Find the first empty slot, and add the effect
            if (fxList[i].IsDead() || fxList[i].Deleted)
            {
                // Check that the blood type isn't none.
                if (MidGame.bloodType < MidGame.BLOOD_TYPE.NONE)
                {
                    //Add the effect to game visuals
                    //NOTE: In this case, we're only incrementing gib adding if we use one of the slots in the list
                    if (midGame.NewFxSpark(fxList[i]))
                    {
                        //Go to next gib in the list
                        count++;

                        //Create random dir for this gib
                        float startDirAng = MathHelp.VectorToAng(startDir);
                        // As in DustPuff, startDir is overwritten on each splat, so the spread
                        // walks from splat to splat.
                        float randAng = (float)MidGame.Rand.NextDouble() * angleSpread - angleSpread * 0.5f;
                        startDir = MathHelp.AngToVector(startDirAng + randAng);

                        //Copy a clone of the vel to a member variable
                        vel = startDir * speedBase * speedMod + startDir * offset;
                        float viewSpinRad = spinBase;

                        //Launch it
                        fxList[i].LaunchInternal(newOwner, startPos + MathHelp.RandVector2(MidGame.Rand, posRange), vel, 
                            0.2f * gravity - vel * 0.001f, newScale.X * 0.5f + 0.05f * count, 
                            -startDirAng - randAng, vel.X < 0 ? viewSpinRad : -viewSpinRad, 
                            1.0f, startAlpha, newScale.X * 0.8f + 0.05f * count, 700 + count * 80, true);

                        // Type 0 keeps the RED frame that PlayIdle set. Any other value is used
                        // directly as the ANIMS index.
                        if (bloodType > 0)
                        {
                            fxList[i].PlayAnim(bloodType, playSpeed);
                            fxList[i].StopAnim();
                            fxList[i].RandomizeAnimFrame();
                        }

                        // Flip the blood pool if it's going the opposite way
                        if (vel.X < 0)
                        {
                            // Mirrored splats also get their angle mirrored, so the pool points
                            // along the travel direction.
                            fxList[i].SpriteEffectsAccess = SpriteEffects.FlipHorizontally;
                            fxList[i].Angle = -fxList[i].Angle + MathHelper.Pi;
                        }

                        //Leave when the gib count has reached the maximum
                        offset += initOff;
                        if (count >= countMax)
                        {
                            break;
                        }
                    }
                }
            }
        }

    }  //End of LaunchGroupSpread

    #endregion

    public override void LoadContent(ContentManager content, MidGame newGame)
    {
        base.LoadContent(content, newGame);

        if (spriteSheet == null)
        {
            spriteSheet = new SpriteSheet(content.Load<Texture2D>(@"textures\effects\effectsbig"));
        }

        //Fill sprite sheet based on how the X's and Y's are setup in the sheet.
        float timePerFrame = 500f;

        // Frame counts differ per colour, for example 8 red variants and 2 worm variants.
        // RandomizeAnimFrame picks among these.
        InitAnim(spriteSheet, (int)ANIMS.RED, true, 10, 10, new Point(2, 3), 8, timePerFrame);
        InitAnim(spriteSheet, (int)ANIMS.GREEN, true, 10, 10, new Point(6, 0), 3, timePerFrame);
        InitAnim(spriteSheet, (int)ANIMS.WORM, true, 10, 10, new Point(0, 5), 2, timePerFrame);
        InitAnim(spriteSheet, (int)ANIMS.WHITE, true, 10, 10, new Point(6, 5), 3, timePerFrame);
        InitAnim(spriteSheet, (int)ANIMS.DONUTS, true, 10, 10, new Point(3, 7), 3, timePerFrame);

        CurrentState = STATES.DEAD;
    }

    private static int fxMax = 60;
    public static BloodSpew[] fxList = null;
    protected static SpriteSheet spriteSheet = null;
    private static float speedBase = 0.3f;
    private static float spinBase = -0.001f;
    private static float posRange = 10;



    protected enum ANIMS
    {
        RED,
        GREEN,
        WHITE,
        DONUTS,
        WORM,
        MAX
    }
}
