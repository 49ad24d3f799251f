/*
 * Fixed pool of 100 small chunk effects, built once by PreLoad, with each entry's content loaded
 * and its state set to dead. LaunchGroup and Launch scan the pool for dead or deleted entries and
 * hand them to midGame.NewFxSpark, stopping after the requested number are accepted; LaunchGroup
 * also colors each accepted entry. PlayIdle uses the spark animation for sparks and picks one of
 * two idle loops otherwise. LoadContent loads the shared sprite sheet on first use, registers the
 * three animations and gives each entry a random scale.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace GameClasses
{
    public class SmallChunks : ChunksObj
    {
        /// <summary>
        /// Loaded by the first LoadContent call and reused by every later instance.
        /// </summary>
        protected static SpriteSheet spriteSheet = null;   

        #region FX_SECTION
		//*******************************************************************************
		#region Shared Data
        protected enum ANIMS
        {
            IDLE,
            IDLE2,
            SPARK_IDLE,
            MAX
        }
        #endregion

        #endregion
		//*******************************************************************************
        #region FX_SECTION
        private static int fxMax = 100;
        /// <summary>
        /// Null until PreLoad runs; both launch methods index it, so PreLoad must come first.
        /// </summary>
        public static SmallChunks[] fxList = null;

        /// <summary>
        /// Each chunk's scale ends up between 0.5 and 1.1.
        /// </summary>
        private static float chunkScaleBase = 0.5f;
        private static float chunkScaleAdd = 0.6f;
        #endregion

        public SmallChunks()
            : base()
        {
            // Both arrays hold MAX = 3 entries, one per animation.
            anims = new SpriteAnim[(int)SmallChunks.ANIMS.MAX];
            spriteAnimShared = new SpriteAnimShared[(int)SmallChunks.ANIMS.MAX];

            cellWidth = 15;
        }

        public override void PlayIdle()
        {
            int animNum = 0;

            if (isSpark)
            {
                animNum = (int)ANIMS.SPARK_IDLE;
            }
            else
            {
                animNum = (int)ANIMS.IDLE2;
                // Next(2) returns 0 or 1, choosing IDLE or IDLE2 with even odds.
                animNum = LevelAccess.Rand.Next(animNum + 1);
            }

            PlayAnim(animNum, playSpeed);
        }

        public static void PreLoad(ContentManager content, MidGame newGame)
        {
            if (fxList == null)
            {
                fxList = new SmallChunks[fxMax];

                for (int i = 0; i < fxList.Length; i++)
                {
                    fxList[i] = new SmallChunks();
                    fxList[i].LoadContent(content, newGame);
                }
            }
        }

        public static void LaunchGroup(int countMax, MidGame midGame, GameObj newOwner, Vector2 startPos, float startAngle,
            Vector2 startDir, Vector2 newScale, bool newIsSpark)
        {
            LaunchGroup(countMax, midGame, newOwner, startPos, startAngle, startDir, newScale, newIsSpark, Color.White);
        }

        public static void LaunchGroup(int countMax, MidGame midGame, GameObj newOwner, Vector2 startPos, float startAngle,
            Vector2 startDir, Vector2 newScale, bool newIsSpark, Color newColor)
        {
            int count = 0;

            // Only entries NewFxSpark accepts are counted, so fewer than countMax launch when the
            // pool runs short; a countMax of 0 or less still launches one, because the check
            // follows the increment.
            for (int i = 0; i < fxList.Length; i++)
            {
                if (fxList[i].IsDead() || fxList[i].Deleted)
                {
                    if (midGame.NewFxSpark(fxList[i]))
                    {
                        count++;

                        // Color is applied only after NewFxSpark accepts the entry.
                        fxList[i].ColorAccess = newColor;

                        if (count >= countMax)
                        {
                            return;
                        }
                    }
                }
            }
        }

        public static void Launch(MidGame midGame, GameObj newOwner, Vector2 startPos, float startAngle,
            Vector2 startDir, Vector2 newScale, bool newIsSpark)
        {
            // Launches at most one chunk and leaves its color as it was.
            for ( int i = 0; i < fxList.Length; i++ )
            {
                if (fxList[i].IsDead() || fxList[i].Deleted)
                {
                    if (midGame.NewFxSpark(fxList[i]))
                    {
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
                spriteSheet = new SpriteSheet(content.Load<Texture2D>("effects\\chunks"));               
            }

            // The two idle loops advance at 1/12; sparks use 1/16 (0.0625).
            float moveRate = 1f / 12f;
            InitAnim(spriteSheet, (int)ANIMS.IDLE, true, 1, 8, new Point(0, 0), 8, moveRate);
            InitAnim(spriteSheet, (int)ANIMS.IDLE2, true, 2, 8, new Point(0, 1), 8, moveRate);
  
            moveRate = 0.0625f;
            InitAnim(spriteSheet, (int)ANIMS.SPARK_IDLE, false, 4, 8, new Point(0, 2), 16, moveRate);

            // Entries start dead so the launch methods treat them as free.
            CurrentState = (int)STATES.DEAD;

            // Scale is picked once per pool entry at load, so each entry keeps the same size every
            // time it is launched.
            float chunkScale = (float)LevelAccess.Rand.NextDouble() * chunkScaleAdd + chunkScaleBase;
            Scale = new Vector2(chunkScale, chunkScale);
        }
    }
}
