/*
 * Pooled electric spark effects: 60 instances share one sprite sheet that is loaded once. PreLoad
 * builds the pool and parks each entry DEAD. LaunchGroupSpread sends sparks out in a spread of
 * directions through the additive spark list. LaunchGroupFingers fans short, decelerating streaks
 * around the start point through NewFxSpark. Both launchers reuse dead or deleted entries and stop
 * at countMax or at the end of the pool. LevelDestroyStatic clears the pool and sheet so the next
 * PreLoad rebuilds them.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace GameClasses.Low
{
    public class ElectricSpawnSparks : ChunksObj
    {
        protected enum ANIMS
        {
            /// <summary>
            /// SPARK_IDLE is the default animation and SHORT_OUT the alternative that callers can
            /// pass by index.
            /// </summary>
            SPARK_IDLE = 0,
            SHORT_OUT = 1,
            MAX
        }

        /// <summary>
        /// Pool size. A launch that finds no free entry adds nothing.
        /// </summary>
        static int fxMax = 60;
        public static ElectricSpawnSparks[] fxList = null;
        protected static SpriteSheet spriteSheet = null;

        /// <summary>
        /// Spread speeds range from 0.05 to 0.07 per step unit.
        /// </summary>
        static float speedBase = 0.05f;
        static float speedAdd = 0.02f;
        static float spinBase = 0.01f;
        /// <summary>
        /// Speed of each finger streak before the vertical squash.
        /// </summary>
        static float fingerSpeed = 0.8f;

        public ElectricSpawnSparks()
            : base()
        {
            // Arrays are sized to ANIMS.MAX so both animation slots exist.
            anims = new SpriteAnim[(int)ANIMS.MAX];
            spriteAnimShared = new SpriteAnimShared[(int)ANIMS.MAX];

            cellWidth = 99;
            cellHeight = cellWidth;
        }

        /// <summary>
        /// Nulls the static pool and sheet so that PreLoad and LoadContent build them again for the
        /// next level.
        /// </summary>
        public static void LevelDestroyStatic()
        {
            spriteSheet = null;
            fxList = null;
        }

        public override void PlayIdle()
        {
            int playIndex = 0;
            playIndex = (int)ANIMS.SPARK_IDLE;
            PlayAnim(playIndex, playSpeed);
        }

        static public void PreLoad(ContentManager content, MidGame newGame)
        {
            // Repeat calls do nothing until LevelDestroyStatic clears the pool.
            if (fxList == null)
            {
                fxList = new ElectricSpawnSparks[fxMax];

                for (int i = 0; i < fxList.Length; i++)
                {
                    fxList[i] = new ElectricSpawnSparks();
                    fxList[i].LoadContent(content, newGame);
                }
            }
        }

        static public void LaunchGroupSpread(
            int countMax,
            MidGame midGame,
            GameObj newOwner,
            Vector2 startPos,
            float posRange,
            float angleSpread,
            Vector2 startDir,
            Vector2 newScale,
            Color newColor)
        {
            // Delegates with SPARK_IDLE as the animation index.
            LaunchGroupSpread(
            countMax,
            midGame,
            newOwner,
            startPos,
            posRange,
            angleSpread,
            startDir,
            newScale,
            newColor,
            (int)ANIMS.SPARK_IDLE);
        }

        static public void LaunchGroupSpread(
            int countMax,
            MidGame midGame,
            GameObj newOwner,
            Vector2 startPos,
            float posRange,
            float angleSpread,
            Vector2 startDir,
            Vector2 newScale,
            Color newColor,
            int animIndex)
        {
            int launchCount = 0;
            Vector2 finalMomentum;


            for (int i = 0; i < fxList.Length; i++)
            {
                // Only free pool entries that the additive spark list accepts are launched.
                if (fxList[i].IsDead() || fxList[i].Deleted)
                {
                    if (MidGame.fxSparkLists.NewFxSparkAdditive(fxList[i]))
                    {
                        launchCount++;
                        float moveAng = MathHelp.VectorToAng(startDir);
                        float baseAngle = ((float)MidGame.Rand.NextDouble() * angleSpread) - (angleSpread * 0.5f);
                        // startDir is overwritten here, so each later spark's offset is measured
                        // from the previous spark's direction. The offsets add up from spark to
                        // spark.
                        startDir = MathHelp.AngToVector(moveAng + baseAngle);
                        finalMomentum = startDir * speedBase;

                        // The position is jittered by posRange and there is no acceleration. Scale
                        // grows 5% per spark, and life is 1200 + 20 per spark, so the third spark
                        // lives 1260.
                        fxList[i].LaunchInternal(
                            newOwner,
                            startPos + MathHelp.RandVector2(MidGame.Rand, posRange),
                            startDir * (speedBase + (float)MidGame.Rand.NextDouble() * speedAdd),
                            Vector2.Zero,
                            (float)newScale.X * (1.0f + 0.05f * launchCount),
                            -moveAng - baseAngle,
                            (float)((MidGame.Rand.NextDouble() * spinBase) - spinBase * 0.5f),
                            1.0f,
                            1.0f,
                            0.0f,
                            1200 + launchCount * 20,
                            true);

                        fxList[i].ColorAccess = newColor;

                        // Only indices above 0 are played here. The default SPARK_IDLE (0) gets no
                        // PlayAnim call.
                        if (animIndex > 0)
                        {
                            fxList[i].PlayAnim(animIndex, playSpeed);
                        }

                        // Checked after a launch, so a countMax of 0 or less still launches one
                        // spark.
                        if (launchCount >= countMax)
                        {
                            // End it:
                            return;
                        }
                    }
                }
            }
        }

        static public void LaunchGroupFingers(
            int countMax,
            MidGame midGame,
            GameObj newOwner,
            Vector2 startPos,
            Vector2 newScale,
            Color newColor)
        {
            int launchCount = 0;

            // Splits the full circle into countMax slices. The first angle is random within the
            // first slice.
            float baseAngle = MathHelper.TwoPi / countMax;

            float angle = baseAngle * (float)MidGame.Rand.NextDouble();
            Vector2 animDir;
            Vector2 accel;

            for (int i = 0; i < fxList.Length; i++)
            {
                if (fxList[i].IsDead() || fxList[i].Deleted)
                {
                    if (midGame.NewFxSpark(fxList[i]))
                    {
                        launchCount++;
                        animDir = MathHelp.AngToVector(angle);
                        // Squashing Y to 30% flattens the fan into a wide ellipse.
                        animDir.Y *= 0.3f;
                        accel = animDir * fingerSpeed;

                        // Sparks start exactly at startPos. The velocity argument is accel, with
                        // −accel × 0.001 as an opposing term. Scale starts at half and grows 5%
                        // per spark, and life is 300 + 20 per spark.
                        fxList[i].LaunchInternal(
                            newOwner,
                            startPos,
                            accel,
                            -accel * 0.001f,
                            newScale.X * (0.5f + 0.05f * launchCount),
                            angle,
                            0.0f,
                            1.0f,
                            0.5f,
                            0.5f,
                            300 + launchCount * 20,
                            true);

                        // Each step advances one to two slices. With countMax 6, successive
                        // fingers are 60° to 120° apart.
                        angle += baseAngle + baseAngle * (float)MidGame.Rand.NextDouble();

                        fxList[i].ColorAccess = newColor;

                        if (launchCount >= countMax)
                        {
                            // End it:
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
                // Only the first instance loads the texture. The others reuse the static sheet.
                spriteSheet = new SpriteSheet(content.Load<Texture2D>(@"textures\effects\effectsbig"));
            }

            // 1000 / 12 ≈ 83.3 per frame.
            float frameLength = 1000.0f / 12.0f;

            // Sparks
            InitAnim(spriteSheet, (int)ANIMS.SPARK_IDLE, true,
                6,
                10,
               new Point(2, 5), 4,
                frameLength);

            InitAnim(spriteSheet, (int)ANIMS.SHORT_OUT, true,
                10,
                10,
               new Point(4, 9), 3,
                frameLength);

            // Starting DEAD marks new entries as free for the launchers.
            CurrentState = STATES.DEAD;
        }
    }
}
