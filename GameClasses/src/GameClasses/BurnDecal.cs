/*
 * Keeps a fixed pool of burn-mark decals that are built once per level and reused. PreLoad creates
 * the decals, loads each one and leaves it in the DEAD state; all of them share one static sprite
 * sheet. Launch picks the first dead or deleted decal, registers it with midGame.NewFxDecal, and
 * only if that succeeds places and tints it. LevelDestroyStatic drops the sheet and the pool, so
 * the next PreLoad rebuilds both.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace GameClasses
{
public class BurnDecal : DecalObj
{
	/// <summary>
	/// Size of the pool, and so the most burn decals that can be on screen at once (30).
	/// </summary>
	static int fxMax = 30;
	public static BurnDecal[] fxList = null;

	public BurnDecal()
	{
		anims = new SpriteAnim[ 1 ];
		spriteAnimShared = new SpriteAnimShared[ 1 ];

		cellWidth = 99;
		// Cells are square, 99 by 99.
		cellHeight = cellWidth;
	}

	protected static SpriteSheet spriteSheet = null;

	protected enum ANIMS
	{
		SPARK_IDLE = 0,
		MAX
	}

	public static void LevelDestroyStatic()
	{
		// anyone who uses the sprite sheet needs to remove reference
		spriteSheet = null;
		fxList = null;
	}

	public override void PlayIdle()
	{
		int anim = 0;

		anim = 0;
		PlayAnim( anim, DecalObj.playSpeed );

	}

	public static void PreLoad( ContentManager content, MidGame newGame )
	{
		// PreLoad runs only once per level: a second call keeps the existing pool and loads no new
		// content.
		if ( fxList == null )
		{

			fxList = new BurnDecal[ fxMax ];
			for ( int i = 0; i < fxList.Length; i++ )
			{
				fxList[i] = new BurnDecal();
				fxList[i].LoadContent( content, newGame );
			}
		}
	}

	public static void Launch( MidGame midGame, GameObj newOwner, Vector2 startPos, float startAngle, Vector2 newScale, Color newColor )
	{
		// PreLoad must have run first, because fxList is read without a null check. If every decal
		// is busy or NewFxDecal refuses them all, nothing is launched and no error is reported.
		for ( int i = 0; i < fxList.Length; i++ )
		{
			if ( fxList[i].IsDead() == true || fxList[i].Deleted == true )
			{
				if ( midGame.NewFxDecal( fxList[i] ) == true )
				{
					fxList[i].LaunchInternal( newOwner, startPos, startAngle, newScale );
					fxList[i].ColorAccess = newColor;
					return;
				}
			}
		}
	}

	public override void LoadContent( ContentManager content, MidGame newGame )
	{
		base.LoadContent( content, newGame );

		if ( spriteSheet == null )
		{
			// The texture is loaded only by the first decal to reach this point, and every later
			// decal reuses the same sheet.
			spriteSheet = new SpriteSheet( content.Load<Texture2D>( "textures\\effects\\effectsbig" ) );
		}

		InitAnim( spriteSheet, 0, true, 5, 10, new Point( 9, 2 ), 1, 1.0f );

		// Starting as DEAD makes the decal free for Launch to claim.
		CurrentState = DecalObj.STATES.DEAD;
	}

} // BurnDecal
} // GameClasses
