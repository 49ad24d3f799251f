using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace GameClasses
{
	public class BulletHole : DecalObj
	{
		protected enum ANIMS
		{
			SPARK_IDLE,
			MAX
		}

		static int fxMax = 30;
		public static BulletHole[] fxList = null;

		protected static SpriteSheet spriteSheet = null;

		public BulletHole()
		{
#if !SERVER
			anims = new SpriteAnim[(int)ANIMS.MAX];
            spriteAnimShared = new SpriteAnimShared[(int)ANIMS.MAX];
#endif
			// example of a square.
			cellWidth = 49;
			cellHeight = cellWidth;
		}

		public static void LevelDestroyStatic()
		{
			spriteSheet = null;
			fxList = null;
		}

        public override void PlayIdle()
        {
            int newAnimIndex = 0;

            newAnimIndex = (int)ANIMS.SPARK_IDLE;
            PlayAnim(newAnimIndex, playSpeed);
        }

		public static void PreLoad(ContentManager content, MidGame newGame)
		{
			if (fxList == null)
			{
				fxList = new BulletHole[fxMax];
				for (int i = 0; i < fxList.Length; i++)
				{
					fxList[i] = new BulletHole();
					fxList[i].LoadContent(content, newGame);
				}
			}
		}

		/// <summary>Finds an unused fx and launches it.</summary>
		public static void Launch(MidGame midGame, GameObj newOwner, Vector2 startPos, float startAngle, Vector2 newScale, Color newColor)
		{
			for (int i = 0; i < fxList.Length; i++)
			{
				if (fxList[i].IsDead() || fxList[i].Deleted)
				{
					if (midGame.NewFxDecal(fxList[i]))
					{
						fxList[i].LaunchInternal(newOwner, startPos, startAngle, newScale);
						fxList[i].ColorAccess = newColor;
						return;
					}
				}
			}
		}


		/// <summary>This is called immediately after the constructor in Initialize.</summary>
		public override void LoadContent(ContentManager content, MidGame newGame)
		{
			base.LoadContent(content, newGame);

			if (spriteSheet == null)
			{
                spriteSheet = new SpriteSheet(content.Load<Texture2D>("textures\\effects\\effectsbigmore"));
			}

			
			InitAnim(spriteSheet, 0, true, 5,
				20, new Point(1, 0), 1, 1.0f);   

			CurrentState = DecalObj.STATES.DEAD;

		}
	}
}
