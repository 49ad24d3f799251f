/*
 * A pooled fire sprite effect. PreLoad builds a static array of 30 instances; each loads the
 * shared effects sheet and two looping animations and starts dead. LaunchGroupSpread scans the
 * array for dead or deleted entries that MidGame.NewFxSpark accepts and launches them near a point
 * with randomized values. It can switch them to the scarab animation and attach them to an object.
 * IdleUpdate follows the attachment, grows and fades the sprite, and kills it after its lifetime
 * or when the animation ends. LevelDestroyStatic drops the array and sheet, so PreLoad must run
 * again before any launch.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace GameClasses
{
    public class BurnFire : ChunksObj
    {
        protected enum ANIMS
        {
            HERO_FIRE,
            SCARAB_FIRE,
            MAX
        }

        private static int fxMax = 30;
        public static BurnFire[] fxList = null;
        protected static SpriteSheet spriteSheet = null;
        private static float speedBase = 0.005f;
        /// <summary>
        /// Range passed to MathHelp.RandVector2 to scatter each fire around the launch point.
        /// </summary>
        private static float posRange = 15f;

        private AttachInfo attachInfo = new AttachInfo();
        /// <summary>
        /// Set only when SetNewAttach finds an attachment. IdleUpdate follows the attach position
        /// only while this is true.
        /// </summary>
        private bool attachValid = false;

        public BurnFire()
        {
            anims = new SpriteAnim[(int)ANIMS.MAX];
            spriteAnimShared = new SpriteAnimShared[(int)ANIMS.MAX];
            // Cells are square, 99 wide and 99 high.
            cellWidth = 99;
            cellHeight = cellWidth;
        }

        public static void LevelDestroyStatic()
        {
            spriteSheet = null;
            fxList = null;
        }

        public override void PlayIdle()
        {
            int anim = 0;
            // The idle animation is always the hero fire; the scarab variant is chosen after
            // launch by LaunchGroupSpread.
            anim = (int)ANIMS.HERO_FIRE;
            PlayAnim(anim, playSpeed);
        }

        public static void PreLoad(ContentManager content, MidGame newGame)
        {
            // The array is built once per level; later calls reuse it.
            if (fxList == null)
            {
                fxList = new BurnFire[fxMax];
                for (int f = 0; f < fxList.Length; f++)
                {
                    fxList[f] = new BurnFire();
                    fxList[f].LoadContent(content, newGame);
                }
            }
        }

        private void SetScarabFire()
        {
            PlayAnim((int)ANIMS.SCARAB_FIRE, playSpeed);
        }

        public static void LaunchGroupSpread(int countMax, GameObj attachObj, MidGame midGame, GameObj newOwner,
                                             Vector2 startPos, float angleSpread, Vector2 startDir,
                                             Vector2 newScale, bool scarabFire, float timeSpan)
        {
            int count = 0;
            Vector2 launchVel;

            // fxList must already exist from PreLoad. The scan stops after countMax launches or at
            // the end of the array, so fewer fires launch when too few slots are free or
            // NewFxSpark refuses one.
            for (int f = 0; f < fxList.Length; f++)
            {
                if (fxList[f].IsDead() || fxList[f].Deleted)
                {
                    if (midGame.NewFxSpark(fxList[f]))
                    {
                        count++;
                        launchVel = startDir * speedBase;

                        // The two randomized arguments fall in [0.4, 0.5) and [0.7, 0.9), since
                        // NextDouble returns values in [0, 1).
                        fxList[f].LaunchInternal(newOwner,
                                                 startPos + MathHelp.RandVector2(MidGame.Rand, posRange),
                                                 Vector2.Zero, Vector2.Zero,
                                                 0.4f + 0.1f * (float)MidGame.Rand.NextDouble(),
                                                 0, 0, 1, 0,
                                                 0.7f + 0.2f * (float)MidGame.Rand.NextDouble(),
                                                 timeSpan, true);

                        if (scarabFire)
                            fxList[f].SetScarabFire();

                        // Cleared before any new attach, so a reused slot does not keep following
                        // its previous object.
                        fxList[f].attachValid = false;
                        if (attachObj != null)
                            fxList[f].SetNewAttach(attachObj);

                        if (count >= countMax)
                            return;
                    }
                }
            }
        }

        public void SetNewAttach(GameObj newAttachObj)
        {
            attachValid = attachInfo.NewAttachJointByDistance(pos, newAttachObj, pos);
        }

        public override void LoadContent(ContentManager content, MidGame newGame)
        {
            base.LoadContent(content, newGame);

            if (spriteSheet == null)
                spriteSheet = new SpriteSheet(content.Load<Texture2D>("textures\\effects\\effectsbig"));

            // Both animations have nine frames, so one pass lasts about 700 in the timer's units.
            float frameDelay = 77.77778f;
            InitAnim(spriteSheet, (int)ANIMS.HERO_FIRE, true, 5, 10, new Point(0, 2), 9, frameDelay);
            // Both animations use the same sheet and timing; only their starting cell differs.
            InitAnim(spriteSheet, (int)ANIMS.SCARAB_FIRE, true, 5, 10, new Point(0, 4), 9, frameDelay);

            // Starting dead makes each new instance a free slot for LaunchGroupSpread.
            CurrentState = STATES.DEAD;
        }

        public override void IdleUpdate(FrameTime frameTime)
        {
            float step = frameTime.GetStep();

            // The attachment is updated every frame, but the position moves only while the
            // attachment is valid and in attach-position mode.
            Vector2 attachOffset = attachInfo.Update(frameTime);
            if (attachValid && attachInfo.UseAttachPos())
                Pos = pos + attachOffset;

            if (growSpeed != 0)
            {
                scale.X += growSpeed * step;
                // Height grows 1.5 times as fast as width. The origin is recomputed from the
                // scale: a scale of 1 with 99-wide cells gives an origin of 49.5.
                scale.Y += 1.5f * growSpeed * step;
                origin = new Vector2(0.5f * scale.X * cellWidth, 0.5f * scale.Y * cellHeight);
            }

            if (fadeSpeed != 0)
                alpha += fadeSpeed * step;

            // Dies at lifeTime or at the end of the animation, whichever comes first.
            if (currentStateTime > lifeTime || AnimDone())
                CurrentState = STATES.DEAD;
        }
    }
}
