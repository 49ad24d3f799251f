/*
 * Pooled spark effect that sprays a burst of short-lived sprites from a point in a random fan
 * around a direction. PreLoad builds a pool of 30 instances that share one sprite sheet, and each
 * is left DEAD after loading. LaunchGroupSpread walks the pool and launches each dead or deleted
 * slot that MidGame accepts through NewFxSpark. It stops after countMax sparks or at the end of
 * the pool. LevelDestroyStatic drops the pool and sheet so the next PreLoad rebuilds them.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace GameClasses
{
    public class FireballFx : ChunksObj
    {
        static int fxMax = 30;
        public static FireballFx[] fxList = null;

        protected static SpriteSheet spriteSheet = null;

        /// <summary>
        /// Each spark's speed is speedBase plus a random extra of up to speedAdd, so it lies
        /// between 0.1 and 0.13.
        /// </summary>
        static float speedBase = 0.1f;
        static float speedAdd = 0.03f;

        /// <summary>
        /// The spin rate is drawn from an interval of width spinBase centered on zero, so it lies
        /// between -0.005 and 0.005.
        /// </summary>
        static float spinBase = 0.01f;
        static float posRange = 10;

        protected enum ANIMS { SPARK_IDLE = 0, MAX };

        public FireballFx()
        {
            anims = new SpriteAnim[(int)ANIMS.MAX];
            ChunksObj.spriteAnimShared = new SpriteAnimShared[(int)ANIMS.MAX];

            cellWidth = cellHeight = 99;
        }

        public static void LevelDestroyStatic()
        {
            spriteSheet = null;
            fxList = null;
        }

        public override void PlayIdle()
        {
            int anim = 0;

            anim = (int)ANIMS.SPARK_IDLE;

            PlayAnim(anim, playSpeed);
        }

        public static void PreLoad(ContentManager content,
            MidGame newGame)
        {
            // The pool is built only when null, so LevelDestroyStatic must run before a rebuild.
            if (fxList == null)
            {
                fxList = new FireballFx[fxMax];
                for (int s = 0; s < fxList.Length; s++)
                {
                    fxList[s] = new FireballFx();
                    fxList[s].LoadContent(content, newGame);
                }
            }
        }

        public static void LaunchGroupSpread(int countMax,
            MidGame midGame, GameObj newOwner, Vector2 startPos,
            float angleSpread, Vector2 startDir, Vector2 newScale,
            bool newIsSpark, Color newColor)
        {
            int numFired = 0;

            for (int s = 0; s < fxList.Length; s++)
            {
                if (fxList[s].IsDead() || fxList[s].Deleted)
                {
                    if (midGame.NewFxSpark(fxList[s]))
                    {
                        numFired++;

                        float startAng = MathHelp.VectorToAng(startDir);

                        // The offset lies in [-angleSpread/2, angleSpread/2); a spread of 1.0
                        // radian gives offsets between -0.5 and 0.5.
                        float newOff = (float)MidGame.Rand.NextDouble() * angleSpread
                            - angleSpread * 0.5f;

                        startDir = MathHelp.AngToVector(startAng + newOff);

                        Vector2 oldFlat = startDir * speedBase;

                        // Arguments that depend on numFired make later sparks differ: for the
                        // first spark the expressions give 0.9 and 450, for the second 1.0 and
                        // 600. The acceleration points against the launch direction and subtracts
                        // 15 percent of ChunksObj.gravity.
                        fxList[s].LaunchInternal(
                            newOwner,
                            startPos +
                            MathHelp.RandVector2(MidGame.Rand,
                            posRange),
                            startDir * (speedBase +
                            (float)MidGame.Rand.NextDouble() * speedAdd),
                            -oldFlat * 0.002f - 0.15f * ChunksObj.gravity,
                            0.8f + 0.1f * numFired,
                            (float)(MidGame.Rand.NextDouble() * Math.PI), // ang
                            (float)(MidGame.Rand.NextDouble() * spinBase) -
                            spinBase * 0.5f,   
                            1.0f,
                            0.0f,
                            1.4f * newScale.X,
                            300 + numFired * 150,
                            newIsSpark);

                        fxList[s].ColorAccess = newColor;

                        // The count is checked only after a launch, so a countMax of 0 or 1 still
                        // fires one spark when a slot is free; fewer than countMax fire when the
                        // pool runs out.
                        if (numFired >= countMax)
                            return;
                    }
                }
            }
        }

        public override void LoadContent(ContentManager content,
            MidGame newGame)
        {
            base.LoadContent(content, newGame);

            if (spriteSheet == null)
            {
                spriteSheet = new SpriteSheet(
                    content.Load<Texture2D>("textures\\effects\\effectsbig"));
            }

            // Frame interval in milliseconds for 3 frames per second, about 333.
            float fps = 1000.0f / 3.0f;

            InitAnim(   spriteSheet,
                (int)ANIMS.SPARK_IDLE,
                true,
                5, 10,
                new Point(7, 1),
                3,
                fps);

            // DEAD marks the instance as free for LaunchGroupSpread to pick.
            CurrentState = STATES.DEAD;
        }
    }
}
