/*
 * Pooled sprite effect that slides a swarm-of-bugs animation in a straight line from a start point
 * to an end point and fades it out near the end of its life. PreLoad builds a fixed pool of 40
 * instances that share one sprite sheet, and each instance parks in the DEAD state after loading.
 * Launch picks the first dead or deleted instance that MidGame accepts through NewFxSpecial and
 * sets its velocity, travel time, rotation, color and flip. IdleUpdate then moves it, lowers alpha
 * in the last stretch of its life and marks it DEAD when time runs out.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace GameClasses
{
    public class BugCarpetFx : ChunksObj
    {
        /// <summary>
        /// Pool size, which caps how many carpets can be alive at once; Launch returns null once
        /// every slot is busy.
        /// </summary>
        static int fxMax = 40;
        public static BugCarpetFx[] fxList = null;

        protected static SpriteSheet spriteSheet = null;

        /// <summary>
        /// Radius passed to RandVector2 to jitter each launch's start position.
        /// </summary>
        static float posRange = 10;

        /// <summary>
        /// Length of the closing fade in the units of currentStateTime; Launch sets fadeSpeed so
        /// that alpha falls by 1.0 over this span.
        /// </summary>
        static float fadeTime = 200;

        protected enum ANIMS { BUGS = 0, MAX }

        public static int currentMaxFx = 0;

        public BugCarpetFx()
        {
            // Each instance gets its own SpriteAnim slots, and construction also replaces the
            // shared ChunksObj.spriteAnimShared array sized for ANIMS.MAX.
            anims = new SpriteAnim[(int)ANIMS.MAX];
            ChunksObj.spriteAnimShared = new SpriteAnimShared[(int)ANIMS.MAX];

            cellWidth = 129;
            cellHeight = 85;
            updateRangeX = 1600;
        }

        public static void LevelDestroyStatic()
        {
            spriteSheet = null;
            fxList = null;
            currentMaxFx = 0;
        }

        public override void PlayIdle()
        {
            int anim = 0;

            PlayAnim(anim, playSpeed);
        }

        public static void PreLoad(ContentManager content,
            MidGame newGame)
        {
            // The pool is built only when it is null, so repeated PreLoad calls do nothing until
            // LevelDestroyStatic clears it.
            if (fxList == null)
            {
                fxList = new BugCarpetFx[fxMax];
                for (int s = 0; s < fxList.Length; s++)
                {
                    fxList[s] = new BugCarpetFx();
                    fxList[s].LoadContent(content, newGame);
                }
            }
        }

        public static BugCarpetFx Launch(MidGame midGame,
            GameObj newOwner, Vector2 startPos,
            Vector2 endPos,
            Vector2 newScale, float launchSpeed, Color newColor,
            bool facingLeft, float updateRangeX)
        {
            int numFired = 0;

            // Travel is derived from the two points: for start (0,0), end (300,400) and
            // launchSpeed 0.5, the distance is 500, the time 1000 and the velocity (0.3,0.4).
            Vector2 delta = endPos - startPos;
            float dist = delta.Length();

            delta.Normalize();

            float time = dist / launchSpeed;

            Vector2 vel = delta * launchSpeed;

            // The travel angle is negated for drawing; facing left mirrors it to PI minus that
            // angle, which matches the horizontal flip set below.
            float rotAng = -MathHelp.VectorToAng(delta);

            if (facingLeft)
            {
                rotAng = (float)Math.PI - rotAng;
            }

            // Requires PreLoad to have filled fxList; a null pool throws here.
            for (int s = 0; s < fxList.Length; s++)
            {
                if (fxList[s].IsDead() || fxList[s].Deleted)
                {
                    // MidGame can refuse a slot, and the scan then moves on to later slots.
                    if (midGame.NewFxSpecial(fxList[s]))
                    {
                        numFired++;

                        fxList[s].LaunchInternal(
                            newOwner,
                            startPos +
                            MathHelp.RandVector2(MidGame.Rand,
                            posRange),
                            vel,
                            Vector2.Zero,
                            newScale.X,
                            rotAng,
                            0.0f,
                            1.0f,
                            1f,
                            newScale.X,
                            time, false);

                        // A negative rate per unit of step: with fadeTime 200, alpha drops by
                        // 0.005 per unit and loses 1.0 over the fade.
                        fxList[s].fadeSpeed = -1.0f / fadeTime;

                        fxList[s].ColorAccess = newColor;

                        fxList[s].UpdateRangeX = updateRangeX;

                        if (facingLeft)
                        {
                            fxList[s].SpriteEffectsAccess =
                                SpriteEffects.FlipHorizontally;
                        }
                        else
                        {
                            fxList[s].SpriteEffectsAccess =
                                SpriteEffects.None;
                        }

                        // Only one carpet is launched per call, and it is the first accepted slot.
                        return fxList[s];
                    }
                }
            }

            return null;
        }

        public override void IdleUpdate(FrameTime frameTime)
        {
            float step = frameTime.GetStep();

            pos += vel * step;

            // Example: with lifeTime 1000, the fade begins once currentStateTime passes 800.
            if (currentStateTime > lifeTime - fadeTime)
            {
                alpha += fadeSpeed * step;
            }

            // kill if dead or done
            if (currentStateTime > lifeTime ||
                (AnimDone() && !animLocked))
            {
                // A finished, unlocked animation also ends the effect before lifeTime.
                CurrentState = STATES.DEAD;
            }
        }

        public override void LoadContent(ContentManager content,
            MidGame newGame)
        {
            base.LoadContent(content, newGame);

            // The sheet is shared by the whole pool and is loaded only by the first instance.
            if (spriteSheet == null)
            {
                spriteSheet = new SpriteSheet(
                    content.Load<Texture2D>("textures\\effects\\bugcarpet_group"));
            }

            // Frame interval in milliseconds for 24 frames per second, about 41.7.
            float fps = 1000.0f / 24.0f;

            InitAnim(spriteSheet,
                (int)ANIMS.BUGS,
                true,
                2, 4,
                new Point(0, 0),
                6,
                fps);

            // Starting DEAD marks the fresh instance as free for Launch to pick.
            CurrentState = STATES.DEAD;
        }
    }
}
