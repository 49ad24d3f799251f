/*
 * Keeps a pool of 30 blood-splatter particles shared by the level. PreLoad builds and loads every
 * pooled instance once; LaunchGroupSpread hands free entries to the game's spark system with
 * jittered directions; LevelDestroyStatic drops the pool and the shared sprite sheet, so the next
 * level rebuilds them. LaunchGroupSpread reads fxList with no null check, so PreLoad has to run
 * first.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace GameClasses
{
    public class BloodHit : ChunksObj
    {
        static int fxMax = 30;
        public static BloodHit[] fxList = null;

        /// <summary>
        /// Animation slots indexed by bloodType in LaunchGroupSpread; MAX only sizes the animation
        /// arrays.
        /// </summary>
        protected enum ANIMS
        {
            RED,
            GREEN,
            WHITE,
            DONUTS,
            MAX
        }

        protected static SpriteSheet spriteSheet = null;

        public BloodHit()
            : base()
        {
            anims = new SpriteAnim[(int)ANIMS.MAX];
            spriteAnimShared = new SpriteAnimShared[(int)ANIMS.MAX];

            // Cells are square.
            cellWidth = 99;
            cellHeight = cellWidth;
        }

        public static void LevelDestroyStatic()
        {
            spriteSheet = null;

            fxList = null;
        }

        /// <summary>
        /// Always plays the first slot, RED.
        /// </summary>
        public override void PlayIdle()
        {
            int spriteIndex = 0;
            spriteIndex = 0;
            PlayAnim(spriteIndex, playSpeed);
        }

        /// <summary>
        /// Launch tuning shared by all particles: base speed, a spin range of zero (so spin is
        /// always 0), and the range of the random offset around the start position.
        /// </summary>
        static float speedBase = 0.02f;
        static float spinBase = 0f;
        static float posRange = 10f;

        public static void PreLoad(Microsoft.Xna.Framework.Content.ContentManager content, MidGame newGame)
        {
            // Only the first call after LevelDestroyStatic fills the pool; later calls keep the
            // existing instances.
            if (fxList == null)
            {
                fxList = new BloodHit[fxMax];
                for (int i = 0; i < fxList.Length; i++)
                {
                    fxList[i] = new BloodHit();
                    fxList[i].LoadContent(content, newGame);
                }
            }
        }

        public static void LaunchGroupSpread(int countMax, MidGame midGame, GameObj newOwner, Vector2 startPos, float angleSpread, Vector2 startDir, Vector2 newScale, int bloodType)
        {
            int usedCount = 0;
            // Zero or negative means use the global blood setting instead.
            if (bloodType <= 0)
            {
                bloodType = (int)MidGame.bloodType;
            }

            for (int i = 0; i < fxList.Length; i++)
            {
                //find and init a particle!
                if ((fxList[i].IsDead() || fxList[i].Deleted) && MidGame.bloodType != MidGame.BLOOD_TYPE.OFF)
                {
                    // Only slots that NewFxSpark accepts count toward countMax; rejected slots are
                    // skipped.
                    if (midGame.NewFxSpark(fxList[i]))
                    {
                        usedCount++;

                        //add some directional spread here
                        float dirAngle = MathHelp.VectorToAng(startDir);
                        // Uniform jitter in [-angleSpread/2, angleSpread/2). startDir is
                        // overwritten, so each particle's jitter stacks on the previous particle's
                        // direction rather than the caller's.
                        float randDir = (float)MidGame.Rand.NextDouble() * angleSpread - angleSpread * .5f;
                        startDir = MathHelp.AngToVector(dirAngle + randDir);

                        //move in random directions using bloodType value
                        Vector2 velRet = startDir * speedBase ;
                        // Later particles in a group get larger values. For the third accepted
                        // particle: 0.3+3*0.05=0.45, 3*(0.6+0.15)=2.25 and 200+150=350.
                        fxList[i].LaunchInternal(newOwner, startPos + MathHelp.RandVector2(MidGame.Rand, posRange), velRet, -velRet * 0.001f,0.3f + usedCount * .05f,
                            (float)(MidGame.Rand.NextDouble() * Math.PI), (float)(MidGame.Rand.NextDouble() * spinBase) - spinBase * .5f,
                            1, 0, 3f * (.6f + usedCount * .05f), 200f + usedCount * 50f, true);

                        // Only types 1 through WHITE pick an animation here; other values play
                        // none.
                        if (bloodType > 0 && bloodType <= (int)MidGame.BLOOD_TYPE.WHITE)
                        {
                            fxList[i].PlayAnim(bloodType, playSpeed);
                        }
                        
                        // Stops once countMax particles are launched. If the pool runs short,
                        // fewer are launched and no error is raised.
                        if (usedCount >= countMax)
                        {
                            break;
                        }                        
                    }                   
                }
            }
        }

        public override void LoadContent(Microsoft.Xna.Framework.Content.ContentManager content, MidGame newGame)
        {
            base.LoadContent(content, newGame);

            // The texture is loaded once and shared by every pooled instance.
            if (spriteSheet == null)
            {
                spriteSheet = new SpriteSheet(
                    content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>(@"textures\effects\effectsbig")
                    );
            }

            // 1000/16 = 62.5, passed as the speed of all four animations.
            float animSpeed = 1000f / 16;

            InitAnim(spriteSheet, (int)ANIMS.RED, true, 10, 10, new Point(3, 0), 1, animSpeed);
            InitAnim(spriteSheet, (int)ANIMS.GREEN, true, 10, 10, new Point(5, 0), 1, animSpeed);
            InitAnim(spriteSheet, (int)ANIMS.WHITE, true, 10, 10, new Point(5, 6), 1, animSpeed);
            InitAnim(spriteSheet, (int)ANIMS.DONUTS, true, 10, 10, new Point(3, 7), 1, animSpeed);

            // Starting DEAD makes the new instance free for LaunchGroupSpread at once.
            CurrentState = STATES.DEAD;
        }
    }
}
