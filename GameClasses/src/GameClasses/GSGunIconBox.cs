/*
 * Draws the HUD icon for one gun slot. SetGunType maps the slot through gunIndexes to a still
 * frame of a shared sprite sheet, adding 8 for the gold variant. Draw renders the back box and the
 * icon, sliding between OldPos and Pos while animTimer runs. drawBack adds an ammo box that shows
 * either the count or an infinity symbol, and drawName draws the gun's name below. The textures
 * are static and loaded by the first LoadContent, so that call must come before any drawing. The
 * text paths end LowGame.spriteBatch and begin it again around their own drawing.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;


namespace GameClasses
{
    public class GSGunIconBox : HudSpriteObj
    {
        protected Vector2 oldPos = Vector2.Zero;
        protected HeroObj hero;

        public int CurrentGun {
            get {
                return currentGun;
            }
        }

        public bool GoldGun {
            get {
                return goldGun;
            }
            set
            {
                goldGun = value;
            }
        }

        public Vector2 OldPos
        {
            get
            {
                return oldPos;
            }
            set
            {
                oldPos = value;
                // Setting a new old position restarts the slide from the beginning.
                animTimer.reset();
            }
        }

        public bool ShowName {
            get {
                return showName;
            }
            set {
                showName = value;
            }
        }

        /// <summary>
        /// -1 means no gun; Draw, drawBack and drawName then draw nothing.
        /// </summary>
        protected int currentGun = -1;
        public float ammoTextSize = 0.8f;
        protected bool goldGun = false;

        protected static SpriteSheet spriteSheet = null;
        protected static Texture2D ammoBar;
        protected static Texture2D ammoBarInner;
        protected static Texture2D boxBack;
        protected static Texture2D ammoBox;
        protected static Texture2D infinitySymbol;
        public static float gunIconScale = 0.75f;
        private static float nameTextSize = 0.8f;
        public static Vector2 ammoBoxOff = new Vector2(0, 0);

        /// <summary>
        /// Drives the slide in animPos through percentDone. Update advances it before base.Update.
        /// </summary>
        public DelayTimer animTimer = new DelayTimer(250);
        /// <summary>
        /// Picks the slide direction in animPos: true moves from Pos toward oldPos, false moves
        /// from oldPos toward Pos.
        /// </summary>
        public bool animateTo = false;


        public bool hasBack = true;
        public bool hasAmmoBox = false;
        public bool drawBackSeparate = false;

        protected bool showName = false;

        public GSGunIconBox() {
            anims = new SpriteAnim[1];
            spriteAnimShared = new SpriteAnimShared[1];

            cellWidth = 119;
            cellHeight = 59;
            scale = new Vector2(gunIconScale, gunIconScale);
        }

        public float Alpha {
            get{
                return alpha;
            }
            set {
                alpha = value;
            }
        }

        /// <summary>
        /// Maps a gun slot, the index used for goldGuns and gunAmmos, to both a sprite frame and a
        /// gunNames index. Slots 4 and 7 are swapped: slot 4 uses frame 7 and gunNames[7].
        /// </summary>
        public static int[] gunIndexes = {0, 1, 2, 3, 7, 5, 6, 4}; 
        public static String[] gunNames = { StringsMore.MachinePistol, StringsMore.Shotgun, StringsMore.TommyGun, 
                                              StringsMore.Lasergun, StringsMore.Flamethrower, StringsMore.Chainsaw, 
                                              StringsMore.GrenadeLauncher, StringsMore.RocketLauncher };

        public void SetGunType(int gunType) {
            // Values at or beyond the table length are ignored and the current icon stays. Passing
            // -1 clears the icon but skips the frame setup.
            if (gunType >= gunIndexes.Length) return;

            currentGun = gunType;

            if (gunType > -1) {
                // The gold flag is read by slot before gunType is rewritten to the sprite index.
                goldGun = MidGame.heroPersist.goldGuns[gunType];
                gunType = gunIndexes[gunType];
                // Starting and then stopping the animation, and then setting a frame, shows a
                // single still frame. animLocked keeps it there.
                PlayAnim(0, playSpeed);
                StopAnim();
                int frame = gunType;
                // The gold variants sit 8 frames after the normal ones. For example, a gold gun in
                // slot 4 maps to 7 and shows frame 15.
                if (goldGun)
                    frame += 8;
                SetAnimFrame(frame);
                animLocked = true;
            }
        }//end SetGunType

        public override void LoadContent(ContentManager content, MidGame newGame)
        {
            base.LoadContent(content, newGame);

            // The null check on spriteSheet makes every texture load once and be shared by all
            // instances.
            if (spriteSheet == null)
            {
                spriteSheet = new SpriteSheet(content.Load<Texture2D>("textures\\menus\\HUD_gunicons_small_all"));
                boxBack = content.Load<Texture2D>("textures\\menus\\HUD_gunbox_menu");
                ammoBox = content.Load<Texture2D>("textures\\menus\\HUD_ammobox_menu");
                ammoBar = content.Load<Texture2D>("textures\\menus\\HUD_ammobar_back");
                ammoBarInner = content.Load<Texture2D>("textures\\menus\\HUD_ammobar_front");
                infinitySymbol = content.Load<Texture2D>("textures\\menus\\HUD_infinity");
            }

            // Static, and recomputed by every instance from unscaled texture sizes using integer
            // division. It puts the ammo box's right edge on the back box's right edge and its
            // bottom 15 pixels below the back box's top, around pos.
            ammoBoxOff = new Vector2(boxBack.Width / 2 - ammoBox.Width / 2, -(ammoBox.Height / 2 + boxBack.Height / 2 - 15));

            float playSpeed = 1;
            InitAnim(spriteSheet, 0, true, 16, 1, new Point(0, 0), 16, playSpeed);

            // Draw and drawBack render only in INIT or IDLE.
            CurrentState = STATES.IDLE;
        }//end load content


        public override void Update(FrameTime frameTime, int newThreadIndex)
        {
            animTimer.update(frameTime);

            base.Update(frameTime, newThreadIndex);
        }//end update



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
                            // When drawBackSeparate is set, the owner must call drawBack itself.
                            if (!drawBackSeparate)
                            {
                                drawBack(batch, camInfo);
                            }

                            Vector2 drawPos = Vector2.Zero;

                            // A zero OldPos means no slide, so the origin cannot act as a slide
                            // start.
                            if (oldPos != Vector2.Zero)
                            {
                                drawPos = animPos();
                            }
                            else
                            {
                                drawPos = pos;
                            }
                           

                            currentAnim.Draw(batch, drawPos, angle, origin, scale, ColorAccessFull);
                        }
                    }

                    break;
            }
        }//end draw

        public HeroObj Hero  {
            set {
                hero = value;
            }
        }

        public void drawBack(SpriteBatch batch, CamInfo camInfo) {
            switch (currentState)
            {
                case STATES.INIT:
                case STATES.IDLE:

                    if (currentAnim != null)
                    {
                        if (currentGun != -1)
                        {
                            // Drawn centred on pos with the icon scale; the ammo box below is not
                            // scaled.
                            if (hasBack)
                                batch.Draw(boxBack, new Vector2((int)pos.X, (int)pos.Y), null, Color.White, 0, new Vector2(boxBack.Width * 0.5f, boxBack.Height * 0.5f), scale, SpriteEffects.None, 0.5f);

                            // hero is only set through the Hero setter; until then only the back
                            // box is drawn.
                            if (hasAmmoBox && hero != null && currentGun != -1)
                            {
                                Vector2 adjustedPos = pos + ammoBoxOff;
                                batch.Draw(ammoBox, new Rectangle((int)adjustedPos.X - ammoBox.Width / 2, (int)adjustedPos.Y - ammoBox.Height / 2, ammoBox.Width, ammoBox.Height), Color.White);
                                String ammoString = hero.HeroPersistAccess.gunAmmos[currentGun].Amount.ToString();

                                // Guns with a maximum under 5, and gold guns, show an infinity
                                // symbol instead of a count.
                                if (hero.HeroPersistAccess.gunAmmos[currentGun].Max < 5 || MidGame.heroPersist.goldGuns[currentGun])
                                {
                                    batch.Draw(infinitySymbol, new Rectangle((int)adjustedPos.X - infinitySymbol.Width / 2, (int)adjustedPos.Y - infinitySymbol.Height / 2, infinitySymbol.Width, infinitySymbol.Height), Color.White);
                                }
                                else
                                {
                                    BitmapFont ammoFont = LowGame.fonts[4];

                                    // Ending the batch flushes whatever was queued. The text is
                                    // then drawn in a plain Begin, and LowGame.SpriteBatchBegin
                                    // restores the usual batch afterwards.
                                    LowGame.spriteBatch.End();
                                    LowGame.spriteBatch.Begin();

                                    // The count turns red below 10 percent, e.g. 4 of 50 gives
                                    // 0.08.
                                    float percent = (float)hero.HeroPersistAccess.gunAmmos[currentGun].Amount / (float)hero.HeroPersistAccess.gunAmmos[currentGun].Max;

                                    if (percent < 0.1f)
                                    {
                                        ammoFont.DrawStringShadowed(ammoString, adjustedPos, Color.Red, 0, ammoTextSize);
                                    }
                                    else
                                    {
                                        ammoFont.DrawStringShadowed(ammoString, adjustedPos, Color.Wheat, 0, ammoTextSize);
                                    }

                                    LowGame.spriteBatch.End();
                                    LowGame.SpriteBatchBegin();
                                }
                            }
                        }
                    }

                    break;
            }
        }//end drawBack

        public void drawName(SpriteBatch batch, CamInfo camInfo)
        {
            if (showName && currentGun != -1)
            {
                BitmapFont font = LowGame.fonts[4];
                // This local hides the scale field, so the name uses nameTextSize rather than the
                // icon scale.
                float scale = nameTextSize;

                LowGame.spriteBatch.End();
                LowGame.spriteBatch.Begin();

                Color textColor = Color.Yellow;
                // The name sits WeaponStack.boxHeight below the icon centre.
                Vector2 namePos = pos + new Vector2(0, WeaponStack.boxHeight);

                LowGame.spriteBatch.End();
                LowGame.SpriteBatchBegin();
                // The slot goes through gunIndexes first, so gunNames is indexed in sprite order.
                String newName = gunNames[gunIndexes[currentGun]];
                // The backing from drawBackCalc goes into its own batch before the text is drawn
                // in the next one.
                ButtonBase.drawBackCalc(namePos, MidGameAccess.graphics, MidGameAccess.debugDraw, camInfo, newName, font, 1f);
                LowGame.spriteBatch.End();
                LowGame.SpriteBatchBegin();
                font.DrawStringShadowed(newName, namePos, textColor, 0, scale);

                LowGame.spriteBatch.End();
                LowGame.SpriteBatchBegin();
            }
        }

        /// <summary>
        /// Linear interpolation between the two positions. With oldPos (0,100), Pos (0,0),
        /// percentDone 0.25 and animateTo false, the result is (0,75). The local pos hides the
        /// field.
        /// </summary>
        public Vector2 animPos() {
            Vector2 pos = Vector2.Zero;

            if (oldPos == Vector2.Zero)
                return Pos;

            if (animateTo)
            {
                pos = oldPos * animTimer.percentDone()
                   + Pos * (1 - animTimer.percentDone());
            }
            else
            {
                pos = Pos * animTimer.percentDone()
                      + oldPos * (1 - animTimer.percentDone());
            }

            return pos;
        }//end animpos


    }//end class 
}//end namespace
