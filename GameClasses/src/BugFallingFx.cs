/*
 * Keeps a pool of 30 falling-bug effect objects that share one sprite sheet and are built once by
 * PreLoad. Launch reuses the first dead or deleted entry that MidGame accepts as a special effect,
 * and starts it with a jittered position, random spin and random flip. LevelDestroyStatic drops
 * the pool and the sheet so the next PreLoad rebuilds them. PreLoad must run before Launch, which
 * indexes fxList directly.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

public class BugFallingFx : ChunksObj
{
	private static int fxMax = 30;
	public static BugFallingFx[] fxList = null;
	protected static SpriteSheet spriteSheet = null;

    protected enum ANIMS
    {
		BUGS = 0,
		MAX
    }

    public BugFallingFx()
    {
		anims = new SpriteAnim[(int)ANIMS.MAX];
		// Each construction assigns a fresh array to the static ChunksObj.spriteAnimShared field,
		// so the array from the last instance built is the one that remains.
		ChunksObj.spriteAnimShared = new SpriteAnimShared[(int)ANIMS.MAX];

		cellWidth = 99;
		cellHeight = cellWidth;
    }

    public static void LevelDestroyStatic()
    {
        spriteSheet = null;
        fxList = null;
        currentMaxFx = 0;
    }

	public override void PlayIdle()
	{
		int anim = (int)ANIMS.BUGS;

		PlayAnim(anim, playSpeed);
	}
	
    public static void PreLoad(ContentManager content, MidGame newGame)
	{
        // A repeat call keeps the existing pool until LevelDestroyStatic clears it.
        if (fxList == null)
        {
            fxList = new BugFallingFx[fxMax];

            for (int k = 0; k < fxList.Length; ++k)
            {
                fxList[k] = new BugFallingFx();
                fxList[k].LoadContent(content, newGame);
            }
        }
	}

	private static float posRange = 10.0f;
	
	public static int currentMaxFx = 0;
	/// <summary>
	/// Starts at most one effect. Returns false when every slot is busy or MidGame refuses each
	/// free slot.
	/// </summary>
	public static bool Launch(MidGame midGame, GameObj newOwner,
		Vector2 startPos, float launchAngle, Vector2 newScale,
		float launchSpeed, float newlifeTime,
		float spinBase, Color newColor, float newGravityY, float updateRangeX)
	{
		int launched = 0;

        Vector2 distAng;
		Vector2 launchVec = MathHelp.AngToVector(launchAngle);
        float dist = launchVec.Length();
        launchVec.Normalize();
        // The velocity is launchSpeed times the unit direction of launchAngle.
        distAng = launchSpeed * launchVec;

		// The start rotation is drawn from the range 0 to π.
		float ang = (float)(Math.PI * MidGame.Rand.NextDouble());

		bool success = false;
        for (int k = 0; k < fxList.Length; ++k)
        {
            if (fxList[k].IsDead() || fxList[k].Deleted)
            {
				// If MidGame refuses this slot, the loop moves on to the next free one.
				if (midGame.NewFxSpecial(fxList[k]))
				{
					++launched;

					// The position is jittered by up to posRange. The spin is spread evenly around
					// zero, so a spinBase of 2 gives a value between -1 and 1. Only newScale.X is
					// passed.
					fxList[k].LaunchInternal(newOwner, startPos + MathHelp.RandVector2(MidGame.Rand, posRange),
						distAng, new Vector2(0, newGravityY), newScale.X, ang,
						(float)(MidGame.Rand.NextDouble() * spinBase) - spinBase * 0.5f,
						1.0f, 1.0f, newScale.X, newlifeTime, false);
					fxList[k].ColorAccess = newColor;
					fxList[k].UpdateRangeX = updateRangeX;
					success = true;

					// just pick a random flip
					if (MidGame.Rand.Next(2) == 0)
					{
						fxList[k].SpriteEffectsAccess = Microsoft.Xna.Framework.Graphics.SpriteEffects.FlipHorizontally;
					}
					else
					{
						fxList[k].SpriteEffectsAccess = Microsoft.Xna.Framework.Graphics.SpriteEffects.None;
					}
					break;
				}
            }
        }

		return success;
	}

    public override void LoadContent(ContentManager content, MidGame newGame)
    {
        base.LoadContent(content, newGame);

		// The sheet is loaded once and shared by every pool entry.
		if (spriteSheet == null)
		{
			spriteSheet = new SpriteSheet(content.Load<Texture2D>("textures\\effects\\effectsbig"));
		}

        float speed = 62.5f;

		InitAnim(spriteSheet, (int)ANIMS.BUGS, true, 10, 10,
			new Point(7, 7), 1, speed);
        
		// Starting in DEAD makes each entry count as free in Launch.
		CurrentState = STATES.DEAD;
    }
}
