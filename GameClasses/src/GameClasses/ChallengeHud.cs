/*
 * Draws the challenge HUD panel: a background frame, a timer box and a kill box stacked in the
 * top-right corner with icons beside them, a rotating arrow during race challenges, and the two
 * text values coloured by state. Challenge objects push their state in through the write-only
 * setters (ChallengeTime, for example, sets Time and TimeDone on every update), and Draw turns
 * that state into boxes, icons and text each frame. Drawing happens only in INIT or IDLE with an
 * animation set, and LoadContent leaves the object in IDLE.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;


namespace GameClasses
{
    public class ChallengeHud : HudSpriteObj
    {
        /// <summary>
        /// Static, so the HUD sheet is loaded once and shared by every instance.
        /// </summary>
        protected static SpriteSheet spriteSheet = null;
        /// <summary>
        /// X is the distance in from the right edge of the viewport and Y the distance down from
        /// the top for the first text box.
        /// </summary>
        Vector2 timeOff = new Vector2(200f, 30f);
        private static float yOffsAdd = 70f;
        /// <summary>
        /// An empty string hides that line entirely: no box, no icon and no text.
        /// </summary>
        string time = string.Empty;
        string kills = string.Empty;
        Color activeColor = Color.Wheat;
        Color doneColor = Color.Lime;
        Texture2D killSprite, timerSprite, arrowSprite;

        bool timeDone = false;
        bool killsDone = false;

        public bool TimeDone
        {
            set { timeDone = value; }
        }

        public bool KillsDone
        {
            set { killsDone = value; }
        }

        public string Kills
        {
            set { kills = value; }
        }

        public string Time
        {
            set { time = value; }
        }

        /// <summary>
        /// Rotation passed to SpriteBatch.Draw for the race arrow, in radians as XNA expects.
        /// </summary>
        public float arrowAngle = 0f;

        public ChallengeHud()
        {
            // One animation slot with 131 x 89 px cells; LoadContent fills it from the shared
            // sheet.
            anims = new SpriteAnim[1];
            spriteAnimShared = new SpriteAnimShared[1];
            cellWidth = 131;
            cellHeight = 89;
        }


        public float Alpha
        {
            get { return alpha; }
            set { alpha = value; }
        }
        public override void LoadContent(ContentManager content, MidGame newGame)
        {
            base.LoadContent(content, newGame);
            if (spriteSheet == null)
            {
                spriteSheet = new SpriteSheet(content.Load<Texture2D>("textures\\menus\\HUD"));
            }
            killSprite = MidGameAccess.Content.Load<Texture2D>("textures\\menus\\HUD_challenge_skull");
            timerSprite = MidGameAccess.Content.Load<Texture2D>("textures\\menus\\HUD_challenge_timer");
            arrowSprite = MidGameAccess.Content.Load<Texture2D>("textures\\menus\\HUD_challenge_arrow");
            float size = 1;
			// init the children
			InitAnim(spriteSheet, 0, true, 1, 1, new Point(0, 0), 1, size);
			// !!!!! you need to call this or the animations don't start properly
			CurrentState = STATES.IDLE                                     ;
        }

        public override void Update(FrameTime frameTime, int newThreadIndex)
        {
            base.Update(frameTime, newThreadIndex);
        }

        public override void Draw(SpriteBatch batch, CamInfo camInfo)
        {
            switch (currentState)
            {
                case STATES.INIT:
                case STATES.IDLE:
                    if (currentAnim != null)
                    {
                        Vector2 tempHudPos = Vector2.Zero;
                        currentAnim.Draw(
                            batch,
                            tempHudPos,
                            angle,
                            origin,
                            scale,
                            ColorAccessFull);
                        Vector2 drawTopRight = new Vector2(
                            MidGameAccess.graphics.GraphicsDevice.Viewport.Width,
                            0);

                        // E.g. a 1280 px wide viewport puts the first box at (1080, 30); taller
                        // viewports shift it by HudObj.viewHeightAdd.
                        Vector2 textBoxPos = new Vector2(drawTopRight.X - timeOff.X, timeOff.Y);

                        if (MidGameAccess.GraphicsDevice.Viewport.Height > MidGame.defaultResolutionHeight)
                        {
                            textBoxPos += HudObj.viewHeightAdd;
                        }

                        Vector2 yOffs = new Vector2(0f, yOffsAdd);

                        Vector2 timePos = textBoxPos;
                        Vector2 killPos = textBoxPos;

                        // The time box takes the first slot and pushes the next one 70 px down;
                        // when time is empty, the kill box takes the first slot instead. The text
                        // for each line is anchored 70 px right of its box.
                        if (time != string.Empty)
                        {
                            HudObj.staticHud.DrawTextBox(textBoxPos, camInfo,
                                time, 8f);
                            timePos = textBoxPos;
                            timePos.X += 70f;
                            textBoxPos += yOffs;
                        }

                        if (kills != string.Empty)
                        {
                            HudObj.staticHud.DrawTextBox(textBoxPos, camInfo,
                                kills, 8f);
                            killPos = textBoxPos;
                            killPos.X += 70f;
                            textBoxPos += yOffs;
                        }

                        // Icons are drawn 235 px left of and 30 px above each text anchor.
                        Vector2 iconOff = new Vector2(-235f, -30f);

                        if (time != string.Empty)
                        {
                            
                            LowGame.spriteBatch.Draw(timerSprite, timePos + iconOff, Color.White);
                        }

                        if (kills != string.Empty)
                        {
                            LowGame.spriteBatch.Draw(killSprite, killPos + iconOff, Color.White);
                        }

                        if (MidGameAccess.CurrentChallenge is ChallengeRace)
                        {
                            // The arrow is placed relative to killPos, which is still the first
                            // box position when kills is empty, and rotates about its own centre.
                            LowGame.spriteBatch.Draw(arrowSprite, killPos + iconOff + new Vector2(-200f, 100f), null, Color.White,
                                arrowAngle, new Vector2(0.5f * arrowSprite.Width, 0.5f * arrowSprite.Height),
                                1f, SpriteEffects.None, 0.5f);
                        }

                        // The batch is restarted so the text below is drawn after the box and icon
                        // sprites.
                        LowGame.spriteBatch.End();
                        LowGame.spriteBatch.Begin();

                        BitmapFont fonty = LowGame.fonts[4];

                        // Half the measured width is subtracted so each string is centred on its
                        // anchor.
                        float timeOffx = fonty.MeasureString(time) / 2f;
                        float killsOffx = fonty.MeasureString(kills) / 2f;
                        Color timeColor = activeColor;
                        Color killsColor = activeColor;
                        // A dead hero turns both lines red, but a finished time or kill goal then
                        // overrides its own line with doneColor.
                        if (heroIsDead)
                        {
                            killsColor = timeColor = killsColor = new Color(1f, 0f, 0f);
                        }

                        if (timeDone)
                            timeColor = doneColor;
                        if (killsDone)
                            killsColor = doneColor;
                        fonty.DrawString(time, timePos - timeOffx * Vector2.UnitX, timeColor);
                        fonty.DrawString(kills, killPos - killsOffx * Vector2.UnitX, killsColor);

                        LowGame.spriteBatch.End();
                        // Leaves the batch open with the game's own begin settings for the drawing
                        // that follows.
                        LowGame.SpriteBatchBegin();
                    }
                    break;
            }
        }
        public HeroObj Hero
        {
            set { hero = value; }
        }
        protected HeroObj hero;
        protected bool heroIsDead = false;
        public bool HeroIsDead
        {
            get { return heroIsDead; }
            set { heroIsDead = value; }
        }
    }
}
