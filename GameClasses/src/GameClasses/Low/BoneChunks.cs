/*
 * Pooled bone and body-part debris that flies out from a point, falls, bounces off solid level
 * geometry and fades out. PreLoad builds a static pool of 30 instances once; each loads
 * single-frame animations from a sprite sheet that is loaded only once and shared, then parks
 * itself DEAD. LaunchGroupSpread reuses dead or deleted entries that the game's spark list
 * accepts, and sets their motion, look, life and bounce. Each frame IdleUpdate moves the chunk,
 * fades it near the end of its life, and line-tests from the old position to a point just ahead of
 * it to bounce and play a sound. LevelDestroyStatic drops the pool and the sheet, so the next
 * PreLoad rebuilds both.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace GameClasses.Low
{
    public class BoneChunks : ChunksObj
    {
        /// <summary>
        /// Each value is an animation slot index and is passed as shardType to LaunchGroupSpread;
        /// MAX sizes the animation arrays in the constructor.
        /// </summary>
        public enum ANIMS
        {
            BONES = 0,
            BLADE_CHUNK,
            SOLDIER_ARM,
            SOLDIER_CHEST,
            SOLDIER_LEG,
            CHIMP_LIMB,
            GNARR_LIMB,
            GNARR_BODY,
            VUVU_PANCAKE,
            VUVU_HORN,
            WORM_BODY,
            WORM_HEAD,
            FEMI_SHOE,
            MAX
        }

        /// <summary>
        /// Multiplies the reflected velocity on every bounce, so a value of 0.9 keeps 90% of the
        /// speed. Each launch overwrites it with useBounce.
        /// </summary>
        float bounceDamp = 0.9f;

        /// <summary>
        /// Pool size. At most 30 chunks are alive at once, and a launch that finds no free entry
        /// adds nothing.
        /// </summary>
        static int fxMax = 30;
        public static BoneChunks[] fxList = null;
        protected static SpriteSheet spriteSheet = null;

        /// <summary>
        /// Launch speed is speedBase plus a random amount up to speedAdd, so it falls between 0.2
        /// and 0.23 per step unit.
        /// </summary>
        static float speedBase = 0.2f;
        static float speedAdd = 0.03f;
        /// <summary>
        /// Life is (lifeBase + up to lifeAdd) × timeMod. With timeMod 1, a chunk lives between 1500
        /// and 1800.
        /// </summary>
        static float lifeBase = 1500.0f;
        static float lifeAdd = 300.0f;
        /// <summary>
        /// Length of the fade at the end of life. A chunk with a life of 1600 starts fading at 800.
        /// </summary>
        static float fadeTime = 800.0f;
        /// <summary>
        /// Spin speeds are drawn from [-spinBase/2, spinBase/2), so chunks turn either way.
        /// </summary>
        static float spinBase = 0.015f;

        static float posRange = 60f;

        /// <summary>
        /// Base factor in the launch scale formula used in LaunchGroupSpread.
        /// </summary>
        static float boneSkelMod = 0.6f;

        /// <summary>
        /// Countdown that limits bounce sounds. After each sound it resets to bounceHitTimeSound,
        /// so a chunk plays at most one sound every 150.
        /// </summary>
        float bounceHitTime = 0.0f;
        /// <summary>
        /// Distance ahead of the position that the collision line reaches. A chunk that is not
        /// moving probes this far toward negative Y instead.
        /// </summary>
        static float testSize = 5.0f;
        static float bounceHitTimeSound = 150.0f;

        public BoneChunks() : base()
        {
            // Both arrays are sized to ANIMS.MAX, so every enum value has a slot for InitAnim.
            anims = new SpriteAnim[(int)ANIMS.MAX];
            spriteAnimShared = new SpriteAnimShared[(int)ANIMS.MAX];

            cellWidth = 99;
            cellHeight = cellWidth;
        }

        /// <summary>
        /// Nulls the static pool and sheet. PreLoad and LoadContent only build them when they are
        /// null, so this call is what lets a new level load fresh ones.
        /// </summary>
        public static void LevelDestroyStatic()
        {
            spriteSheet = null;
            fxList = null;
        }

        public override void PlayIdle()
        {
            int playIndex = 0;
            playIndex = (int)ANIMS.BONES;
            // PlayAnim, StopAnim and RandomizeAnimFrame freeze BONES on a random frame. animLocked
            // then keeps the AnimDone test in IdleUpdate from killing the chunk.
            PlayAnim(playIndex, playSpeed);
            StopAnim();
            RandomizeAnimFrame();
            animLocked = true;
        }

        static public void PreLoad(ContentManager content, MidGame newGame)
        {
            // The pool is built only once; later calls do nothing until LevelDestroyStatic clears
            // it.
            if (fxList == null)
            {
                fxList = new BoneChunks[fxMax];

                for (int i = 0; i < fxList.Length; i++)
                {
                    fxList[i] = new BoneChunks();
                    fxList[i].LoadContent(content, newGame);
                }
            }
        }

        static public void LaunchGroupSpread(
            int countMax,
            GameObj boneMaker,
            MidGame midGame,
            GameObj newOwner,
            Vector2 startPos,
            float angleSpread,
            Vector2 startDir,
            Vector2 newScale,
            float timeMod,
            float speedMod,
            int shardType,
            float useBounce,
            Color newColor)
        {
            int launchCount = 0;
            Vector2 finalMomentum;
            float baseFade = 0.0f;
            float baseAlpha = 1.0f;

            // Walks the pool in order and launches only entries that are dead or deleted and that
            // NewFxSpark accepts. Rejected entries are skipped.
            for (int i = 0; i < fxList.Length; i++)
            {
                if (fxList[i].IsDead() || fxList[i].Deleted)
                {
                    if (midGame.NewFxSpark(fxList[i]))
                    {
                        launchCount++;
                        float moveAng = MathHelp.VectorToAng(startDir);
                        // Random offset within half the spread on each side of startDir. For
                        // example, a spread of π/2 gives directions within ±π/4.
                        float baseAngle = ((float)MidGame.Rand.NextDouble() * angleSpread) - (angleSpread * 0.5f);
                        Vector2 moveDir = MathHelp.AngToVector(moveAng + baseAngle);
                        finalMomentum = moveDir * speedBase * speedMod;
                        // Each chunk is larger than the one before. With newScale.X of 1, the
                        // first chunk is 0.6 × 0.85 = 0.51 and the third is 0.6 × 1.15 = 0.69.
                        float useScale = boneSkelMod * (0.7f + 0.15f * launchCount) * newScale.X;

                        // The position is jittered by posRange. The velocity argument adds half of
                        // boneMaker's velocity to moveDir at 0.2 to 0.23. Gravity is scaled by
                        // 1.5, and useScale is passed twice.
                        fxList[i].LaunchInternal(
                            newOwner,
                            startPos + MathHelp.RandVector2(MidGame.Rand, posRange),
                            boneMaker.GetVelocity() * 0.5f + moveDir * (speedBase + (float)MidGame.Rand.NextDouble() * speedAdd),
                            gravity * 1.5f,
                            useScale,
                            (float)(Math.PI * MidGame.Rand.NextDouble()),
                            (float)((MidGame.Rand.NextDouble() * spinBase) - spinBase * 0.5f),
                            baseAlpha,
                            baseFade,
                            useScale,
                            (lifeBase + (float)(MidGame.Rand.NextDouble() * lifeAdd)) * timeMod,
                            true);

                        // (0 − 1) / 800 = −0.00125 per step. Applied only during the last fadeTime
                        // of life, this takes alpha from 1 to 0 just as the chunk dies.
                        fxList[i].fadeSpeed = (baseFade - baseAlpha) / fadeTime;

                        // shardType picks the ANIMS slot. StopAnim freezes it and
                        // RandomizeAnimFrame picks the frame, which varies only BLADE_CHUNK, the
                        // sole two-frame slot.
                        fxList[i].PlayAnim(shardType, playSpeed);
                        fxList[i].StopAnim();
                        fxList[i].RandomizeAnimFrame();
                        fxList[i].bounceDamp = useBounce;
                        // Starting the countdown at 150 keeps a chunk from playing a bounce sound
                        // in its first 150 of flight.
                        fxList[i].bounceHitTime = bounceHitTimeSound;
                        fxList[i].ColorAccess = newColor;

                        // The count is checked only after a launch. A countMax of 0 or less still
                        // launches one chunk if a free entry exists.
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

            // Only the first instance loads the texture. The other pool entries reuse the static
            // sheet.
            if (spriteSheet == null)
            {
                spriteSheet = new SpriteSheet(content.Load<Texture2D>(@"textures\effects\effectsbig"));
            }

            // 1000 × 2 / 6 ≈ 333.3 per frame. Only BLADE_CHUNK has more than one frame for this to
            // matter.
            float frameLength = 1000 * 2.0f / 6.0f;
            int useFrameCount = 1;

            // BONES = 0,
            InitAnim(spriteSheet, (int)ANIMS.BONES, true,
                10,
                10,
                   new Point(9, 0), useFrameCount,
                frameLength);

            // BLADE_CHUNK,
            InitAnim(spriteSheet, (int)ANIMS.BLADE_CHUNK, true,
                10,
                10,
               new Point(8, 6), 2,
                frameLength);

            // VUVU_PANCAKE,
            InitAnim(spriteSheet, (int)ANIMS.VUVU_PANCAKE, true,
                10,
                10,
               new Point(8, 7), useFrameCount,
                frameLength);
            // VUVU_HORN,
            InitAnim(spriteSheet, (int)ANIMS.VUVU_HORN, true,
                10,
                10,
               new Point(9, 7), useFrameCount,
                frameLength);


            // SOLDIER_ARM,
            InitAnim(spriteSheet, (int)ANIMS.SOLDIER_ARM, true,
                10,
                10,
               new Point(0, 8), useFrameCount,
                frameLength);
            // SOLDIER_CHEST,
            InitAnim(spriteSheet, (int)ANIMS.SOLDIER_CHEST, true,
                10,
                10,
               new Point(1, 8), useFrameCount,
                frameLength);
            // SOLDIER_LEG,
            InitAnim(spriteSheet, (int)ANIMS.SOLDIER_LEG, true,
                10,
                10,
               new Point(2, 8), useFrameCount,
                frameLength);
            // CHIMP_LIMB,
            InitAnim(spriteSheet, (int)ANIMS.CHIMP_LIMB, true,
                10,
                10,
               new Point(3, 8), useFrameCount,
                frameLength);
            // GNARR_LIMB,
            InitAnim(spriteSheet, (int)ANIMS.GNARR_LIMB, true,
                10,
                10,
               new Point(5, 8), useFrameCount,
                frameLength);
            // GNARR_BODY,
            InitAnim(spriteSheet, (int)ANIMS.GNARR_BODY, true,
                10,
                10,
               new Point(6, 8), useFrameCount,
                frameLength);
            // WORM_BODY,
            InitAnim(spriteSheet, (int)ANIMS.WORM_BODY, true,
                10,
                10,
               new Point(7, 8), useFrameCount,
                frameLength);
            // WORM_HEAD,
            InitAnim(spriteSheet, (int)ANIMS.WORM_HEAD, true,
                10,
                10,
               new Point(8, 8), useFrameCount,
                frameLength);

            // FEMI_SHOE,
            InitAnim(spriteSheet, (int)ANIMS.FEMI_SHOE, true,
                10,
                10,
               new Point(1, 9), useFrameCount,
                frameLength);

            // Starting DEAD is what makes fresh pool entries look free to LaunchGroupSpread.
            CurrentState = STATES.DEAD;
        }

        public override void IdleUpdate(FrameTime frameTime)
        {
            // The position before this frame's move is the start of the collision line.
            Vector2 oldPos = pos;

            // Grav + pos adjustment
            #region physics
            float step = frameTime.GetStep();

            // Velocity is updated before position, so acceleration affects movement in the same
            // frame.
            vel += acc * step;

            pos += vel * step;

            // Grow
            if (growSpeed != 0)
            {
                scale.X += growSpeed * step;
                // Scale is kept uniform by copying X into Y.
                scale.Y = scale.X;
            }

            // Spin
            if (spinSpeed != 0)
            {
                angle += spinSpeed * step;
            }

            // Fading
            if (fadeSpeed != 0)
            {
                // Alpha changes only in the last fadeTime of life.
                if (currentStateTime > lifeTime - fadeTime)
                {
                    alpha += fadeSpeed * step;
                }
            }

            // A chunk dies when its life runs out, or when an unlocked animation finishes.
            // Collision is skipped on the frame it dies.
            if (currentStateTime > lifeTime || (AnimDone() && !animLocked))
            {
                CurrentState = STATES.DEAD;
            }
            #endregion
            // Physics
            else
            {
                #region get testPos and testDir

                Vector2 testPos = pos;
                Vector2 testDir;

                // Normalizing a zero vector would give NaN, so a chunk at rest probes toward
                // negative Y instead. This lets it still register the surface it sits on.
                if (vel == Vector2.Zero)
                {
                    testPos += -testSize * Vector2.UnitY;
                }
                else
                {
                    testDir = vel;
                    testDir.Normalize();
                    testPos += testSize * testDir;
                }
                #endregion

                // Check if hit something
                bounceHitTime -= step;

                // The shared hit record is chosen by the owner's update thread index and reset so
                // no earlier result is read.
                CollSharedInfo colShared = CollSharedInfo.collShared[owner.UpdateThreadIndex];
                colShared.generalCollHit.Reset();

                // Tests the segment from oldPos to the probe point against SOLID collision nodes
                // only.
                if (owner.LevelAccess.LineCollFull(owner,
                    (CollNode.SOLID),
                    oldPos, testPos, colShared.generalCollHit))
                {
                    #region Collision happened
                    // A zero normal is replaced with UnitY so that ReflectVector still has a
                    // direction to mirror against.
                    if (colShared.generalCollHit.normal == Vector2.Zero) // Special test case
                    {
                        colShared.generalCollHit.normal = Vector2.UnitY;
                    }

                    // Adjust pos based on coll
                    Vector2 posDiff = colShared.generalCollHit.pos - testPos;

                    // Moves the chunk by the gap between the hit point and the probe. If the hit
                    // lies 2 units short of the probe, the chunk moves back 2 units.
                    Pos = pos + posDiff;

                    // When the line starts inside geometry, the hit point is ignored and the chunk
                    // returns to where it was before this frame.
                    if (colShared.generalCollHit.startInside)
                    {
                        Pos = oldPos;
                    }

                    // A sound plays only when the countdown has expired and speed is above 0.1, so
                    // slow contacts stay silent.
                    if (bounceHitTime <= 0.0f && vel.Length() > 0.1f)
                    {
                        bounceHitTime = bounceHitTimeSound;
                        // Read against ANIMS, slots 0, 1 and 9 are BONES, BLADE_CHUNK and
                        // VUVU_HORN. They play the bone bounce sound, and every other slot plays
                        // the gore sound.
                        if (currentAnim.AnimIndex == 1 ||
                            currentAnim.AnimIndex == 0 ||
                            currentAnim.AnimIndex == 9)
                        {
                            owner.PlaySound("BoneChunkBounce");
                        }
                        else
                        {
                            owner.PlaySound("GoreChunkBounce");
                        }
                    }

                    // Bounce
                    vel = bounceDamp * MathHelp.ReflectVector(vel, colShared.generalCollHit.normal);

                    // A bounce that leaves enough speed gets a new random spin. Below 0.05 the
                    // spin stops, so settled chunks stop rotating.
                    if (vel.Length() > 0.05f)
                    {
                        spinSpeed = (float)((MidGame.Rand.NextDouble() * spinBase) - spinBase * 0.5f);
                    }
                    else
                    {
                        spinSpeed = 0.0f;
                    }
                    #endregion
                }
            }
        }
    }
}
