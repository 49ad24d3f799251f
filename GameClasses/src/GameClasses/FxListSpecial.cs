/*
 * Level object that holds up to 100 special effects, preloads BugCarpetFx and BugFallingFx, and
 * draws and updates whatever has been placed in its slots. NewFxSpecial puts an effect into the
 * first empty or deleted slot and raises currentMaxFx if needed; DrawAll and UpdateAll use that
 * count as their limit. PostLoad publishes the instance through the static thisObj and
 * LevelDestroy clears it, along with the preloaded effect statics.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace GameClasses
{
	[LevEditClass]
	public class FxListSpecial : GameObj
	{
		/// <summary>
		/// Static initializers run before instance ones, so this starts at 100. It is passed by ref
		/// to UpdateAll, which may change it.
		/// </summary>
		private int currentMaxFx = maxFx;

		public static GameObj thisObj = null; // used to reference this

		private static int maxFx = 100;
		FxObj[] spriteFxList = null;

		public FxListSpecial()
		{
			drawNodeName = "fxsparklist";
		}

		public override void PostLoad()
		{
			base.PostLoad();
			A_U = true;

			spriteFxList = new FxObj[maxFx];

			BugCarpetFx.PreLoad( level.midGame.LevelContentMan, MidGameAccess );
			BugFallingFx.PreLoad( level.midGame.LevelContentMan, MidGameAccess );

			thisObj = this;
		}

		public override void LevelDestroy()
		{
			base.LevelDestroy();

			BugCarpetFx.LevelDestroyStatic();
			BugFallingFx.LevelDestroyStatic();

			spriteFxList = null;
			thisObj = null;
		}

		public bool NewFxSpecial( FxObj newFx )
		{
			return NewFxSpecialInternal( newFx, spriteFxList, ref currentMaxFx );
		}

		/// <summary>
		/// Puts newFx into the first slot that is null or deleted. Later deleted slots that still
		/// hold an object with the same id are set to null, so the effect is listed only once.
		/// Returns false when every slot holds a live effect.
		/// </summary>
		private bool NewFxSpecialInternal( FxObj newFx, FxObj[] fxList, ref int max )
		{

			int firstDead = -1;
			if ( newFx.Deleted == false )
			{
				firstDead = -1;
			}

			for ( int i = 0; i < fxList.Length; i++ )
			{
				if ( fxList[i] == null || fxList[i].Deleted == true )
				{
					if ( firstDead == -1 )
					{
						firstDead = i;
						fxList[i] = newFx;
					}
					else if ( fxList[i] != null &&
										fxList[i].id == newFx.id )
					{
						fxList[i] = null;
					}
				}
			}
			// Example: if slot 3 was the first free slot and max was 3, max becomes 4, so slot 3
			// is now within the drawn and updated range.
			if ( firstDead >= max )
			{
				max = firstDead + 1;
			}
			return ( firstDead > -1 );
		}

		public override void Draw( GraphicsDeviceManager graphics, DebugDraw ddraw, CamInfo camInfo )
		{
			SpriteGameObj.DrawAll( LowGame.spriteBatch, camInfo, spriteFxList, currentMaxFx );
		}

		public override void Update( FrameTime frameTime, int newThreadIndex )
		{
			base.Update( frameTime, newThreadIndex );

			CamInfo cameraInfo = CamAccess;
			SpriteGameObj.UpdateAll( frameTime, cameraInfo, spriteFxList, ref currentMaxFx, newThreadIndex );
		}
	}
}
