/*
 * HUD icon box for one gun slot. The constructor fixes the gun number. LaunchInternal sets the gun
 * type, centres the ammo bar offset on the bar texture, and marks guns 0 and 5 as infinite. Update
 * runs each frame: it reads the hero's ammo as a fraction, counts stacked guns of this type into
 * stackCount and hasBack, and also marks gold guns infinite. Draw, in INIT or IDLE, draws the
 * backing when the gun is stacked, the icon tinted by ammo, and for finite guns a bar cropped to
 * the ammo fraction; DrawCount adds the multiplier label.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;


namespace GameClasses
{
    //======================================
    public class GSGunIconBoxHud : GSGunIconBox
    {
        /// <summary>
        /// Box size in pixels; spaceBetweenBoxes holds the gap described in its comment.
        /// </summary>
        static public int ammoBoxWidth = 100;
        static public int ammoBoxHeight = 35;
        static public int spaceBetweenBoxes = 15; //Amount of space between the boxes, counting the slanted part at right, but not the overlay border

        /// <summary>
        /// Static, so every box shares it; each LaunchInternal call overwrites its X for all
        /// instances.
        /// </summary>
        static public Vector2 ammoBarOff = new Vector2(0, 40);
        static public Vector2 gunIconOff = new Vector2(0, -5);
        static public float gunIconScale = 0.5f;
        static public float barScale = 1.0f;

        public bool isInfinite = false;
        public int stackCount = 0;
        /// <summary>
        /// Indexed by stackCount, so it covers stack counts 0 to 12 only.
        /// </summary>
        static public string[] countStrs = new string[] { "x0", "x1", "x2", "x3", "x4", "x5", "x6", "x7", "x8", "x9", "x10", "x11", "x12" };
        /// <summary>
        /// Ammo as a fraction of the maximum, from 0 to 1, refreshed by Update.
        /// </summary>
        float ammoAmount = 0;

        public GSGunIconBoxHud(int gunNumber)
        {
            currentGun = gunNumber;
            drawBackSeparate = false;
            showName = false;
            hasAmmoBox = false;
        }
        public override void LaunchInternal(GameObj newOwner, Vector2 startPos)
        {
            base.LaunchInternal(newOwner, startPos);
            SetGunType(currentGun);
            // Example: an ammoBar 80 px wide at barScale 1 gives an X offset of 40.
            ammoBarOff.X = barScale * ammoBar.Width / 2;
            // Guns 0 and 5 never show an ammo bar.
            if (currentGun == 5 || currentGun == 0)
                isInfinite = true;
        }

        public void Update(FrameTime frameTime, HeroObj hero, int newThreadIndex)
        {
            base.Update(frameTime, newThreadIndex);
            // -1 means the box holds no gun, so ammo and stacks are not read.
            if (CurrentGun == -1)
                return;
            // Example: 30 of 120 rounds gives 0.25, which later crops the inner bar to a quarter
            // of its width.
            ammoAmount = (float)hero.HeroPersistAccess.gunAmmos[CurrentGun].Amount / (float)hero.HeroPersistAccess.gunAmmos[CurrentGun].Max;
            hasBack = false;
            // Both values are cleared each frame before the stacked-gun count is taken.
            stackCount = 0;
            for (int i = 0; i < hero.gunsStackedCurrent.Length; i++)
            {
                if (hero.gunsStackedCurrent[i] != null)
                {
                    if ((int)hero.gunsStackedCurrent[i].GunType == CurrentGun)
                    {
                        stackCount++;
                        hasBack = true;
                    }
                }
            }
            // isInfinite is only ever set to true here, so once set it stays set for this box.
            if (currentGun == 5 || currentGun == 0 || MidGame.heroPersist.goldGuns[currentGun])
                isInfinite = true;
        }
        public void DrawCount(SpriteBatch batch, BitmapFont font)
        {
            // A label shows only for two or more stacked guns of this type.
            if (stackCount > 1)
            {
                font.DrawStringShadowed(countStrs[stackCount], pos + gunIconOff + new Vector2(50, 0), Color.Yellow);
            }
        }
        public override void Draw(SpriteBatch batch, CamInfo camInfo)
        {
            switch (currentState)
            {
                case STATES.INIT:
                case STATES.IDLE:
                    if (currentAnim != null)
                    {
                        if (currentGun != -1)
                        {
                            if (hasBack)
                            {
                                Rectangle bound = new Rectangle(0, 0, GSGunIconBox.boxBack.Width, GSGunIconBox.boxBack.Height);
                                Rectangle sbound = new Rectangle((int)(pos.X + gunIconOff.X), (int)(pos.Y + gunIconOff.Y), ammoBoxWidth, ammoBoxHeight);
                                batch.Draw(GSGunIconBox.boxBack, pos + gunIconOff, bound, Color.White, 0, origin, 0.5f, SpriteEffects.None, 0);
                            }

                            Vector2 drawPos = Vector2.Zero;
                            if (oldPos != Vector2.Zero)
                            {//working on delayed animation
                                drawPos = animPos();
                            }
                            else
                            {//regular each of animation
                                drawPos = pos;
                            }
                            Color drawColor;
                            // A gun with ammo draws white at 70% alpha; an empty one draws red at
                            // 50% alpha.
                            if (ammoAmount > 0)
                                drawColor = new Color(1, 1, 1, 0.7f);
                            else
                                drawColor = new Color(1, 0, 0, 0.5f);
                            currentAnim.Draw(batch, pos + gunIconOff, 0f,
                                                    origin, new Vector2(gunIconScale, gunIconScale), drawColor);

                            if (!isInfinite)
                            {
                                //Draws the ammo backing
                                batch.Draw(GSGunIconBox.ammoBar, pos + ammoBarOff, null, drawColor, 0,
                                            origin, new Vector2(barScale, barScale), SpriteEffects.None, 0);

                                // The inner bar is cropped by width, not scaled; for example, a
                                // 100 px inner texture at 0.25 ammo shows 25 px.
                                Rectangle bound = new Rectangle(0, 0,
                                                                (int)(GSGunIconBox.ammoBarInner.Width * ammoAmount), GSGunIconBox.ammoBarInner.Height);
                                batch.Draw(GSGunIconBox.ammoBarInner, pos + ammoBarOff, bound, drawColor, 0,
                                            origin, new Vector2(barScale, barScale), SpriteEffects.None, 0);
                            }
                        }
                    }
                    break;
            }
        }
    }
}
