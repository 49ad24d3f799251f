/*
 * Draws a resizable text box, runs a scrolling credits menu whose entries fade in and out, tracks
 * a timed kill challenge and its best scores, and builds achievement menu buttons. The credits use
 * one static list of CreditObj entries that is filled once. CreditsMenu.Update advances
 * scrollAmount while the menu is active. CreditsMenu.Draw then stacks each entry by its Height,
 * changes its Alpha by screen band and wraps the scroll once the last entry passes the top.
 * ChallengeKillTime adds up elapsed time while the hero lives and ends the challenge past its
 * limit; setupScore must prepare the score slot that registerScore later casts.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace GameClasses
{
    /// <summary>
    /// Builds the box from one texture: a left end cap, a center strip tiled textboxWidth wide, and
    /// a right end cap, all centered on Offset.
    /// </summary>
    public class TextBoxSprite : SpriteGameObj
    {
        /// <summary>
        /// Loaded in LoadContent; Draw reads its size with no null check, so LoadContent has to run
        /// before the box is first drawn unhidden.
        /// </summary>
        private Texture2D backgroundTexture = null;
        protected bool hidden = false;
        /// <summary>
        /// Screen position of the box center used by Draw, separate from the object's Pos.
        /// </summary>
        private Vector2 offset = Vector2.Zero;
        /// <summary>
        /// Width of the tiled center section only; the two end caps are drawn outside it, so the
        /// full box is textboxWidth plus twice textBoxEndPieceWidth.
        /// </summary>
        public float textboxWidth;
        /// <summary>
        /// These widths serve as both source widths in the texture and destination widths on
        /// screen, so the art must match them: center source starts at x = end width, right source
        /// at texture width minus end width.
        /// </summary>
        public static int textBoxCenterPieceWidth = 100;
        public static int textBoxEndPieceWidth = 100;

        public bool Hidden
        {
            set
            {
                hidden = value;
            }
            get
            {
                return hidden;
            }
        }

        public Vector2 Offset
        {
            set
            {
                offset = value;
            }
            get
            {
                return offset;
            }
        }

        /// <summary>
        /// Rounds up to a multiple of 100 so whole center tiles fill the width exactly, e.g. 230
        /// gives ceil(2.3) * 100 = 300, 300 stays 300, and 0 gives 0, leaving just the two end
        /// caps.
        /// </summary>
        public void setWidth(float newWidth)
        {
            textboxWidth = (int)(Math.Ceiling(newWidth / 100) * 100);
        }

        /// <summary>
        /// Exposes the inherited alpha field; Draw places it in the alpha channel of the draw
        /// color.
        /// </summary>
        public float Alpha
        {
            get
            {
                return alpha;
            }
            set
            {
                alpha = value;
            }
        }

        public override void LoadContent(ContentManager content, MidGame newGame)
        {
            base.LoadContent(content, newGame);
            if (backgroundTexture == null)
            {
                backgroundTexture = content.Load<Texture2D>("textures\\menus\\HUD_wordbox");
            }
        }

        public override void Update(FrameTime frameTime, int newThreadIndex)
        {
            base.Update(frameTime, newThreadIndex);
        }

        public override void Draw(SpriteBatch batch, CamInfo camInfo)
        {
            if (!hidden)
            {
                // The int arguments convert to float, so the float Color overload is used and
                // alpha is taken on its 0 to 1 scale.
                Color drawColor = new Color(1, 1, 1, alpha);
                Rectangle leftRec = new Rectangle(0, 0, textBoxEndPieceWidth, backgroundTexture.Height);
                Rectangle rightRec = new Rectangle(backgroundTexture.Width - textBoxEndPieceWidth, 0, textBoxEndPieceWidth, backgroundTexture.Height);
                Rectangle centerRec = new Rectangle(textBoxEndPieceWidth, 0, textBoxCenterPieceWidth, backgroundTexture.Height);
                // Left cap ends where the center begins: with offset.X 640 and width 300 it spans
                // 390 to 490, center 490 to 790, right cap 790 to 890; each piece is centered
                // vertically on offset.Y.
                batch.Draw(backgroundTexture, new Rectangle((int)(offset.X - textBoxEndPieceWidth - textboxWidth / 2), (int)offset.Y - (backgroundTexture.Height / 2), textBoxEndPieceWidth, backgroundTexture.Height), leftRec, drawColor, 0, Vector2.Zero, SpriteEffects.None, .5f);
                batch.Draw(backgroundTexture, new Rectangle((int)offset.X + (int)(textboxWidth / 2), (int)offset.Y - (backgroundTexture.Height / 2), textBoxEndPieceWidth, backgroundTexture.Height), rightRec, drawColor, 0, Vector2.Zero, SpriteEffects.None, .5f);
                // Steps one tile width at a time from the left edge of the center section; width
                // 300 draws tiles at iX 0, 100 and 200.
                for (int iX = 0; iX < textboxWidth; iX += textBoxCenterPieceWidth)
                {
                    batch.Draw(backgroundTexture, new Rectangle((int)offset.X - (int)(textboxWidth / 2) + iX, (int)offset.Y - (backgroundTexture.Height / 2), textBoxCenterPieceWidth, backgroundTexture.Height), centerRec, drawColor, 0, Vector2.Zero, SpriteEffects.None, .5f);
                }
            }
        }
    }

    /// <summary>
    /// Menu that scrolls the credit list upward while active, with a single back button.
    /// </summary>
    [LevEditClass]
    public class CreditsMenu : NewMenu
    {
        /// <summary>
        /// Pixels scrolled so far; set back to 0 by resetMenu and again when the last entry has
        /// scrolled past the top.
        /// </summary>
        float scrollAmount = 0;
        /// <summary>
        /// Scroll rate multiplied by the frame step, e.g. a step of 16 adds 0.64.
        /// </summary>
        float scrollPerMS = .04f;

        public static int playerIndex = -1;

        public override void Initialize(Level newLevel, Vector2 startPos, string objName)
        {
            base.Initialize(newLevel, startPos, objName);
            CollOn = false;
            drawNodeName = "menus\\ingame_title";
            gameplayName = "menus\\ingame_title";
            A_U = true;
        }

        /// <summary>
        /// Shared by every CreditsMenu instance; it is filled once and never cleared, so Alpha
        /// values set on its entries are seen by all instances.
        /// </summary>
        static List<CreditObj> credits = new List<CreditObj>();
        /// <summary>
        /// Reading this fills the list on first access, so callers never see it empty.
        /// </summary>
        public static List<CreditObj> Credits
        {
            get
            {
                loadCredits();
                return credits;
            }
        }

        /// <summary>
        /// The early return keeps repeated calls from PostLoad and Credits from adding entries
        /// twice. Entries scroll in the order they are added, each section being a header, its
        /// names and a spacer whose type adds height but draws nothing.
        /// </summary>
        private static void loadCredits()
        {
            if (credits.Count > 0)
                return;
            credits.Add(new CreditObj(StringsMore.Credits0, CreditObj.DRAW_TYPE.HEADER));
            credits.Add(new CreditObj(StringsMore.Credits1, CreditObj.DRAW_TYPE.BIG_NAME));            
            credits.Add(new CreditObj(string.Empty, CreditObj.DRAW_TYPE.SPACER));

            credits.Add(new CreditObj(StringsMore.Credits2, CreditObj.DRAW_TYPE.HEADER));            
            credits.Add(new CreditObj("Alex Marlow", CreditObj.DRAW_TYPE.NAME));
            credits.Add(new CreditObj(string.Empty, CreditObj.DRAW_TYPE.SPACER));

            credits.Add(new CreditObj(StringsMore.Credits3, CreditObj.DRAW_TYPE.HEADER));
            credits.Add(new CreditObj("Jamie Marlow", CreditObj.DRAW_TYPE.NAME));
            credits.Add(new CreditObj(string.Empty, CreditObj.DRAW_TYPE.SPACER));

            credits.Add(new CreditObj(StringsMore.Credits4, CreditObj.DRAW_TYPE.HEADER));
            credits.Add(new CreditObj("Dario Venn", CreditObj.DRAW_TYPE.NAME));
            credits.Add(new CreditObj("www.musiclabel.example", CreditObj.DRAW_TYPE.NAME));
            credits.Add(new CreditObj(string.Empty, CreditObj.DRAW_TYPE.SPACER));

            credits.Add(new CreditObj(StringsMore.Credits6, CreditObj.DRAW_TYPE.HEADER));
            credits.Add(new CreditObj("Owen Pemberton", CreditObj.DRAW_TYPE.NAME));
            credits.Add(new CreditObj(string.Empty, CreditObj.DRAW_TYPE.SPACER));

            credits.Add(new CreditObj(StringsMore.Credits5, CreditObj.DRAW_TYPE.HEADER));
            credits.Add(new CreditObj("TJ Harlan", CreditObj.DRAW_TYPE.NAME));
            credits.Add(new CreditObj(string.Empty, CreditObj.DRAW_TYPE.SPACER));

            credits.Add(new CreditObj(StringsMore.Credits7, CreditObj.DRAW_TYPE.HEADER));
            credits.Add(new CreditObj(" Simon Carver", CreditObj.DRAW_TYPE.NAME));
            credits.Add(new CreditObj(string.Empty, CreditObj.DRAW_TYPE.SPACER));

            credits.Add(new CreditObj(StringsMore.Credits8a, CreditObj.DRAW_TYPE.HEADER));
            credits.Add(new CreditObj("Skyline Sound Works", CreditObj.DRAW_TYPE.NAME));
            credits.Add(new CreditObj("Peter Lane", CreditObj.DRAW_TYPE.NAME));
            credits.Add(new CreditObj("Sam Okoro", CreditObj.DRAW_TYPE.NAME));
            credits.Add(new CreditObj("www.soundworks.example", CreditObj.DRAW_TYPE.NAME));
            credits.Add(new CreditObj(string.Empty, CreditObj.DRAW_TYPE.SPACER));

            credits.Add(new CreditObj(StringsMore.Credits8b, CreditObj.DRAW_TYPE.HEADER));
            credits.Add(new CreditObj("Quarry Sound", CreditObj.DRAW_TYPE.NAME));
            credits.Add(new CreditObj("Ben Tolland", CreditObj.DRAW_TYPE.NAME));
            credits.Add(new CreditObj("www.quarrysound.example", CreditObj.DRAW_TYPE.NAME));
            credits.Add(new CreditObj(string.Empty, CreditObj.DRAW_TYPE.SPACER));     
            
            credits.Add(new CreditObj(ExtraStrings.Credits13, CreditObj.DRAW_TYPE.HEADER));            
            credits.Add(new CreditObj("Polyglot Localization", CreditObj.DRAW_TYPE.NAME));
            credits.Add(new CreditObj("www.polyglot.example", CreditObj.DRAW_TYPE.NAME));
            credits.Add(new CreditObj(string.Empty, CreditObj.DRAW_TYPE.SPACER)); 


            credits.Add(new CreditObj(StringsMore.Credits10a, CreditObj.DRAW_TYPE.HEADER));
            credits.Add(new CreditObj(" Northgate Publishing", CreditObj.DRAW_TYPE.BIG_NAME));
            credits.Add(new CreditObj(StringsMore.Credits10b, CreditObj.DRAW_TYPE.HEADER));
            credits.Add(new CreditObj("Frank Dorsey - El Gringo", CreditObj.DRAW_TYPE.NAME));
            credits.Add(new CreditObj("Greg Holloway - Flim Flam Artist", CreditObj.DRAW_TYPE.NAME));
            credits.Add(new CreditObj("Ian Prescott - Master Chef", CreditObj.DRAW_TYPE.NAME));
            credits.Add(new CreditObj("Dan Mercer - Bird man", CreditObj.DRAW_TYPE.NAME));
            credits.Add(new CreditObj("Colin Braddock - The boy named Sous Chef", CreditObj.DRAW_TYPE.NAME));
            credits.Add(new CreditObj(string.Empty, CreditObj.DRAW_TYPE.SPACER));


            credits.Add(new CreditObj(ExtraStrings.Credits14, CreditObj.DRAW_TYPE.HEADER));            
            credits.Add(new CreditObj("Laura Beth Kinsey", CreditObj.DRAW_TYPE.NAME));
            credits.Add(new CreditObj(string.Empty, CreditObj.DRAW_TYPE.SPACER));

            credits.Add(new CreditObj(StringsMore.Credits9a, CreditObj.DRAW_TYPE.HEADER));
            credits.Add(new CreditObj(" Ironforge Studio", CreditObj.DRAW_TYPE.BIG_NAME));
            credits.Add(new CreditObj(StringsMore.Credits9b, CreditObj.DRAW_TYPE.HEADER));
            credits.Add(new CreditObj(string.Empty, CreditObj.DRAW_TYPE.SPACER));

            credits.Add(new CreditObj(StringsMore.Credits11, CreditObj.DRAW_TYPE.HEADER));
            credits.Add(new CreditObj("Marco Veldt", CreditObj.DRAW_TYPE.NAME));
            credits.Add(new CreditObj("Paul Castello", CreditObj.DRAW_TYPE.NAME));
            credits.Add(new CreditObj("Nick Hale", CreditObj.DRAW_TYPE.NAME));
            credits.Add(new CreditObj("Tom Whitfield", CreditObj.DRAW_TYPE.NAME));
            credits.Add(new CreditObj("Kate Whitfield", CreditObj.DRAW_TYPE.NAME));
            credits.Add(new CreditObj("Eric Pemberton", CreditObj.DRAW_TYPE.NAME));
            credits.Add(new CreditObj("Leo 'Fighting Crazy with Crazy' Marlow", CreditObj.DRAW_TYPE.NAME));
            credits.Add(new CreditObj("Henry Ashby", CreditObj.DRAW_TYPE.NAME));
            credits.Add(new CreditObj("Clara Ashby", CreditObj.DRAW_TYPE.NAME));
            credits.Add(new CreditObj(string.Empty, CreditObj.DRAW_TYPE.SPACER));

            // This closing block reverses the usual styling, with NAME lines around a HEADER line.
            // The ". . ." text is typed SPACER, so draw never shows it and it only adds height
            // before the main title.
            credits.Add(new CreditObj(ExtraStrings.Credits15a, CreditObj.DRAW_TYPE.NAME));
            credits.Add(new CreditObj("Metricsphere", CreditObj.DRAW_TYPE.HEADER));
            credits.Add(new CreditObj(ExtraStrings.Credits15b, CreditObj.DRAW_TYPE.NAME));            
            credits.Add(new CreditObj(string.Empty, CreditObj.DRAW_TYPE.SPACER));
            credits.Add(new CreditObj(string.Empty, CreditObj.DRAW_TYPE.SPACER));
            credits.Add(new CreditObj(". . .", CreditObj.DRAW_TYPE.SPACER));            
            credits.Add(new CreditObj(StringsMore.Credits12, CreditObj.DRAW_TYPE.MAIN_TITLE));            
            credits.Add(new CreditObj(string.Empty, CreditObj.DRAW_TYPE.SPACER));            
        }

        /// <summary>
        /// Sets the title, starts the menu INACTIVE with its title raised by 200, adds the back
        /// button 200 above center, then fills the credit list ahead of the first Draw.
        /// </summary>
        public override void PostLoad()
        {
            menuTitle = StringsMore.CreditsMenuTitle;

            base.PostLoad();
            extraTitleOffset = new Vector2(0, -200);
            PlayAnim(0, 0, .6f);
            CurrentState = STATES.INACTIVE;
            Vector2 startButtonPos = new Vector2(0, 0 - 200);
            Vector2 offset = new Vector2(0, 40);
            ButtonBase newButton = null;

            newButton = BackButton.buttonFactory(this, StringsMore.BackButtonTitle, StringsMore.DescBack, startButtonPos);
            addAndLinkButton(newButton);
            startButtonPos += offset;

            loadCredits();
        }

        /// <summary>
        /// Scrolling only advances while ACTIVE, so an inactive menu keeps its place.
        /// </summary>
        public override void Update(FrameTime frameTime, int newThreadIndex)
        {
            base.Update(frameTime, newThreadIndex);
            if (currentState == STATES.ACTIVE)
            {
                scrollAmount += frameTime.GetStep() * scrollPerMS;                
            }
        }

        /// <summary>
        /// Entries go back to alpha 0, which draw treats as invisible, so after a reset each entry
        /// fades in again from the start.
        /// </summary>
        public override void resetMenu()
        {
            base.resetMenu();
            for (int iCredit = 0; iCredit < credits.Count; iCredit++)
            {
                credits[iCredit].Alpha = 0;
            }
            scrollAmount = 0;
        }

        /// <summary>
        /// Each entry's y is the sum of the Heights before it minus scrollAmount, measured from
        /// axisPos. With a HEADER (35) then a BIG_NAME (55), entries sit at -scroll, 35 - scroll
        /// and 90 - scroll.
        /// </summary>
        public override void Draw(GraphicsDeviceManager graphics, DebugDraw ddraw, CamInfo camInfo)
        {
            base.Draw(graphics, ddraw, camInfo);

            BitmapFont bFont = LowGame.fonts[4];
            Vector2 drawPos = Vector2.Zero;
            Vector2 offset = MenuSpaceOffset - MenuSpaceCamera;

            // Axis point is the menu's screen center plus the raised title offset (0, -200);
            // adding 500 puts it 300 below that center.
            Vector2 axisPos = translateAboutCenter((menuSpaceOffset - MenuBase.MenuSpaceCamera) * UniformScale * camInfo.Zoom, MidGameAccess) + extraTitleOffset;
            axisPos.Y += 500;

            if (currentState == STATES.ACTIVE)
            {
                // The shared batch is ended and begun again before and after the loop, so the
                // credits go out in a batch of their own and the caller still gets an open batch
                // afterwards.
                LowGame.spriteBatch.End();
                
                LowGame.SpriteBatchBegin();

                float tempScroll = 0;
                for (int iCredit = 0; iCredit < credits.Count; iCredit++)
                {
                    Vector2 workingVec = new Vector2(0, tempScroll - scrollAmount);
                    tempScroll += credits[iCredit].Height;
                    
                    // Entries gain 10 alpha on each draw call while within 100 above the axis, so
                    // fading is per frame rather than per time; 255 is reached after 26 calls
                    // thanks to the clamp. Entries still below the axis stay at alpha 0 and are
                    // skipped by draw.
                    if(workingVec.Y > -100 && workingVec.Y < 0)
                    {
                        credits[iCredit].Alpha += 10;
                    }
                    // Above 400 over the axis the entry loses 10 per call and fades out near the
                    // top.
                    if (workingVec.Y < -400)
                    {
                        credits[iCredit].Alpha -= 10;
                    }
                    if (workingVec.Y < -500)
                    {
                        // Only the last entry triggers the wrap, so the whole list restarts once
                        // it is 500 above the axis.
                        if (iCredit == credits.Count - 1)
                        {
                            scrollAmount = 0;
                        }
                    }
                    credits[iCredit].draw(bFont, workingVec + axisPos);
                }

                LowGame.spriteBatch.End();

                LowGame.SpriteBatchBegin();
            }
        }

        /// <summary>
        /// Adds a sound each time the menu turns on.
        /// </summary>
        public override void TurnOn()
        {
            base.TurnOn();
            PlaySound("Armorpickup");
        }
    }

    /// <summary>
    /// One line of the credits: text, a style that sets color and scale, a Height used for spacing,
    /// and an alpha kept on the 0 to 255 scale.
    /// </summary>
    public class CreditObj
    {
        public enum DRAW_TYPE { MAIN_TITLE, HEADER, NAME, SPACER, BIG_NAME };
        protected DRAW_TYPE drawType = DRAW_TYPE.SPACER;
        string message = string.Empty;
        static MidGame midGameAccess = null;

        static public void setMidGame(MidGame newMidGame)
        {
            midGameAccess = newMidGame;
        }

        float alpha = 0;
        public CreditObj(string newMessage, DRAW_TYPE newDrawType)
        {
            drawType = newDrawType;
            message = newMessage;
        }

        /// <summary>
        /// Clamped to 0..255 so the byte cast in draw cannot wrap; the plus and minus 10 steps in
        /// CreditsMenu.Draw depend on this.
        /// </summary>
        public float Alpha
        {
            set
            {
                alpha = value;
                if (alpha < 0)
                    alpha = 0;
                if (alpha > 255)
                    alpha = 255;
            }
            get
            {
                return alpha;
            }
        }

        /// <summary>
        /// Alpha 0 returns at once, which is how entries not yet faded in stay hidden; SPACER
        /// entries never draw text at any alpha.
        /// </summary>
        public void draw(BitmapFont font, Vector2 drawPos)
        {
            Color drawColor = Color.White;
            if (alpha == 0)
                return;
            switch (drawType)
            {
                // Headers draw orange at scale 1.2; the later assignment replaces the red.
                case DRAW_TYPE.HEADER:
                    drawColor = Color.Red;
                    drawColor = new Color(1, .3f, 0);
                    drawColor.A = (byte)alpha;
                    font.DrawStringShadowed(message, drawPos, calcColor(drawColor), 0, 1.2f);
                    break;
                case DRAW_TYPE.MAIN_TITLE:
                    drawColor = Color.Yellow;
                    drawColor.A = (byte)alpha;
                    font.DrawStringShadowed(message, drawPos, calcColor(drawColor), 0, 2);
                    break;
                case DRAW_TYPE.NAME:
                    drawColor = Color.Wheat;
                    drawColor.A = (byte)alpha;
                    font.DrawStringShadowed(message, drawPos, calcColor(drawColor), 0, 1f);
                    break;
                case DRAW_TYPE.BIG_NAME:
                    drawColor = Color.Yellow;
                    drawColor.A = (byte)alpha;
                    font.DrawStringShadowed(message, drawPos, calcColor(drawColor), 0, 1.5f);
                    break;
                case DRAW_TYPE.SPACER:
                    break;
            }
        }

        /// <summary>
        /// Vertical space the entry takes in the scroll; NAME falls through to the default 30.
        /// </summary>
        public float Height
        {
            get
            {
                switch (drawType)
                {
                    case DRAW_TYPE.MAIN_TITLE:
                        return 45;
                    case DRAW_TYPE.BIG_NAME:
                        return 55;
                    case DRAW_TYPE.HEADER:
                        return 35;
                    case DRAW_TYPE.SPACER:
                        return 35;
                }
                return 30;
            }
        }

        /// <summary>
        /// Premultiplies the color by its alpha: R * A / 65025 equals (R / 255) * (A / 255). With R
        /// 255 and A 128 it gives about 0.502 in both red and alpha; alpha 0 gives transparent
        /// black.
        /// </summary>
        public static Color calcColor(Color startColor)
        {
            Color blendColor = new Color((startColor.R * startColor.A) / 65025.0f, (startColor.G * startColor.A) / 65025.0f, (startColor.B * startColor.A) / 65025.0f, startColor.A / 255.0f);
            return blendColor;
        }

    }

    /// <summary>
    /// Kill challenge with a time limit: running out of time ends the challenge as failed and kills
    /// the hero.
    /// </summary>
    [LevEditClass]
    public class ChallengeKillTime : ChallengeKillQuota
    {
        /// <summary>
        /// Editor-set limit in the same units as the frame step that feeds currentKillTime; the HUD
        /// divides by 1000, so 60000 shows as 60.00.
        /// </summary>
        [LevEditFloat]
        public float KillTimeLimit
        {
            get
            {
                return killTimeLimit;
            }
            set
            {
                killTimeLimit = value;
            }
        }

        public override void Initialize(Level newLevel, Vector2 startPos, string objName)
        {
            base.Initialize(newLevel, startPos, objName);
            startMessage = ExtraStrings.KillTimeChallenge;
        }

        float killTimeLimit = 0;
        float currentKillTime = 0;
        /// <summary>
        /// Puts a KillTimeScore in this challenge's slot when it is empty or of another score type,
        /// so the cast in registerScore holds; it must run before registerScore.
        /// </summary>
        public override void setupScore()
        {
            if (MidGameAccess.challengeScores[ChallengeId] == null ||
                !(MidGameAccess.challengeScores[ChallengeId] is KillTimeScore))
            {
                MidGameAccess.challengeScores[ChallengeId] = new KillTimeScore();
            }
        }
        public override void Update(FrameTime frameTime, int newThreadIndex)
        {
            base.Update(frameTime, newThreadIndex);
            // Time only counts while the hero is alive.
            if (!GetHero().IsDead())
            {
                currentKillTime += frameTime.GetStep();
            }
            // Cleared on every update and set again only on updates where the limit is exceeded.
            HudObj.staticHud.challengeHud.TimeDone = false;
            if (currentKillTime > killTimeLimit)
            {
                endChallenge(false);
                HudObj.staticHud.challengeHud.TimeDone = true;
                GetHero().killPlayer();
            }
            // Clamped so the HUD never shows a negative time; with limit 60000 and 12500 elapsed
            // it shows "47.50".
            float timeLeft = killTimeLimit - currentKillTime;
            if (timeLeft < 0)
                timeLeft = 0;

            HudObj.staticHud.challengeHud.Time = (timeLeft / 1000).ToString("0.00");
        }


        /// <summary>
        /// Lower time is better, and a BestTime of 0 counts as no record, so the first run always
        /// sets it; more kills is better. Either improvement sets NewHighScore.
        /// </summary>
        public override void registerScore()
        {
            KillTimeScore tempScore = (KillTimeScore)MidGameAccess.challengeScores[ChallengeId];
            if (tempScore.BestTime > currentKillTime || tempScore.BestTime == 0)
            {
                tempScore.BestTime = currentKillTime;
                tempScore.NewHighScore = true;
            }
            if (tempScore.MostKills < currentKillCount)
            {
                tempScore.NewHighScore = true;
                tempScore.MostKills = currentKillCount;
            }
        }


    }

    [LevEditClass]
    public class AchievementButton : ButtonBase
    {
        public override void Initialize(Level newLevel, Vector2 startPos, string objName)
        {
            base.Initialize(newLevel, startPos, objName);
        }

        public int achievementIndex;
        public override void PostLoad()
        {
            base.PostLoad();
        }
        /// <summary>
        /// Spawns the button with AddStyle.DONT_ADD, and the factory adds it nowhere itself, so the
        /// caller has to place it in its menu. Both offset and Pos start at newPos.
        /// </summary>
        public static AchievementButton buttonFactory(MenuBase newParent, string name, string newDesc, int newIndex, Vector2 newPos)
        {
            AchievementButton newAchievement = (AchievementButton)GameObj.SpawnObj("GameClasses.AchievementButton", newParent, newParent, Vector2.Zero, 0, Vector2.One, 1, 1, newParent.LevelAccess, newParent.Layer, GameObj.AddStyle.DONT_ADD);
            newAchievement.setParent(newParent);
            newAchievement.offset = newPos;
            newAchievement.Pos = newPos;
            newAchievement.name = name;
            newAchievement.description = newDesc;
            newAchievement.achievementIndex = newIndex;

            return newAchievement;
        }
    }
} 
