/*
 * A statistics screen that scrolls like a credit roll. loadStats rebuilds a static list of
 * CreditObj lines (headings, values and spacers) from level, completion, player and per-gun data.
 * Update advances scrollAmount on its own until the player pushes up or down, and from then on
 * only input moves it. Draw stacks the lines by height, fades them in and out in two screen bands,
 * and resets scrollAmount to 0 once the last line passes y = -500. resetMenu rebuilds the list,
 * hides every line and starts the scroll at 100.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;

using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Media;

namespace GameClasses
{
    [LevEditClass]
    public class StatsMenu : NewMenu
    {
        /// <summary>
        /// Static, so the lines are shared by every StatsMenu instance; loadStats clears it before
        /// refilling.
        /// </summary>
        static List<CreditObj> stats = new List<CreditObj>();

        /// <summary>
        /// Subtracted from each line's cumulative position in Draw, so a larger value moves every
        /// line toward negative y.
        /// </summary>
        float scrollAmount = 0f; // how far down the screen have we scrolled?
        /// <summary>
        /// Rates scale frameTime.GetStep(). A step of 16 moves the list 1.28 units automatically,
        /// or 2.56 units with held input at scrollPerMSControls.
        /// </summary>
        float scrollPerMS = 0.08f;
        float scrollPerMSControls = 0.16f;

        /// <summary>
        /// Once set by input it stays set until resetMenu, which stops the automatic scroll.
        /// </summary>
        bool userControlled = false;


        public static bool cheatStatsMenu = false;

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
        /// Splits a millisecond count into whole hours, minutes and seconds by truncating at each
        /// stage. 3,750,000 ms gives 3750 s, then 1 hour, 0.0417 h left, 2.5 minutes giving 2, and
        /// about 30 seconds. Truncating float values can lose one from the last field.
        /// </summary>
        private void CalcTime(ref int hours, ref int minutes, ref int seconds, float checkTime)
        {
            float secs = checkTime/(1000f);
            
            hours = (int)secs/3600;
            float just = (float)secs/(3600f);

            float less = (just - hours);
            minutes = (int)(less * 60);

            float late = less * 60;
            float small = late - minutes;

            seconds = (int)(small * 60);

        }

        /// <summary>
        /// load it up - join me on the journey
        /// </summary>
        public void loadStats()
        {
            // Cleared first so repeated calls from PostLoad and resetMenu do not add duplicate
            // lines.
            stats.Clear();
            
            // just a spacer that gets immediately destroyed above the top of the screen
            stats.Add(new CreditObj(string.Empty, CreditObj.DRAW_TYPE.SPACER));

            // The current-level section, including difficulty and speed, appears only while an
            // action level is running.
            if ( MidGameAccess.ActionLevelRunning())
            {
                stats.Add(new CreditObj("Current Level", CreditObj.DRAW_TYPE.BIG_NAME));

                if(HeroObj.validLevelStart)
                {
                    int hour = 0;
                    int min = 0;
                    int sec = 0;

                    CalcTime(ref hour, ref min, ref sec, HeroObj.LevelTimePlayed); // just take the real time
                    
                    // Built right to left, and zero hours or minutes are left out. For 1 h 2 min
                    // 30 s the text is " h: 1 min: 2 sec: 30".
                    string secStr = " sec: " + sec.ToString();

                    if (min > 0)
                    {
                        secStr = " min: " + min.ToString() + secStr;
                    }

                    if (hour > 0)
                    {
                        secStr = " h: " + hour.ToString() + secStr;
                    }

                    stats.Add(new CreditObj(GameClasses.ExtraStrings.LevelPlayTime + "... " + secStr, CreditObj.DRAW_TYPE.NAME));
                    stats.Add(new CreditObj("Level Deaths : " + MidGame.heroPersist.levelDeaths, CreditObj.DRAW_TYPE.NAME));
                    stats.Add(new CreditObj ("Gnaar Killed : " + HeroObj.gnarrCount, CreditObj.DRAW_TYPE.NAME ));
                    stats.Add(new CreditObj("Gnaar Ceiling-Killed : " + HeroObj.gnarrCeilCount, CreditObj.DRAW_TYPE.NAME));
                    stats.Add(new CreditObj ("Dinos befriended : " + HeroObj.dinoSaveCount, CreditObj.DRAW_TYPE.NAME ));
                    stats.Add(new CreditObj(string.Empty, CreditObj.DRAW_TYPE.SPACER));
                }

                String difficultyText = GameClasses.StringsMore.Difficulty + " : ";
                
                // 4 and 2 have their own labels; 3 and any other value show the normal label.
                switch (MidGameAccess.Difficulty)
                {
                    case (4):
                        difficultyText += GameClasses.StringsMore.DifficultyChilled;
                        break;
                    case (2):
                        difficultyText += GameClasses.StringsMore.DifficultySerious;
                        break;
                    case (3):
                    default:
                        difficultyText += GameClasses.StringsMore.DifficultyNormal;
                        break;

                }

                stats.Add(new CreditObj(difficultyText, CreditObj.DRAW_TYPE.NAME));

                // oldSpeedMod of 1.0 shows as "100%".
                stats.Add(new CreditObj(GameClasses.StringsMore.Speed + " : " + (MidGameAccess.FrameTimeAccess.oldSpeedMod * 100f) + "%", CreditObj.DRAW_TYPE.NAME));

                if (MidGame.oneHitKillMode)
                {
                    stats.Add(new CreditObj("One Hit Player Death", CreditObj.DRAW_TYPE.NAME));
                }

                // another spacer
                stats.Add(new CreditObj(string.Empty, CreditObj.DRAW_TYPE.SPACER));
            }

            stats.Add(new CreditObj("Completion", CreditObj.DRAW_TYPE.BIG_NAME));

            // how many levels have been unlocked?
            stats.Add(new CreditObj(GameClasses.ExtraStrings.Levels + " : " + MidGame.levelUnlockCount + " / " + MidGame.levelsUnlocked.Length, CreditObj.DRAW_TYPE.NAME));

            // number of secrets unlocked
            stats.Add(new CreditObj(GameClasses.StringsMore.SecretsFound + " : " + MidGameAccess.secretsUnlockCount + " / " + MidGame.totalSecrets, CreditObj.DRAW_TYPE.NAME));

            // number of challenge levels unlocked

            stats.Add(new CreditObj(GameClasses.StringsMore.ChallengeCount + " : " + MidGame.challengesUnlockedCount + " / " + MidGameAccess.challengesUnlocked.Length, CreditObj.DRAW_TYPE.NAME));
            // For example, 3 complete out of 12 shows "25.00%". Because the division is in float,
            // a zero-length array yields a non-finite result rather than an exception.
            stats.Add(new CreditObj(GameClasses.StringsMore.ChallengeComplete + " : " + ((float)MidGame.challengesCompleteCount*100f/(float)MidGameAccess.challengesUnlocked.Length).ToString("0.00") + "%", CreditObj.DRAW_TYPE.NAME));

            // total unlocked guns
            stats.Add(new CreditObj(GameClasses.ExtraStrings.GunsFound + " : " + MidGame.GunsCollected + " / " + MidGame.totalGuns, CreditObj.DRAW_TYPE.NAME));

            // number of connectors collected
            stats.Add(new CreditObj(GameClasses.StringsMore.ConnectorCount + " : " + MidGame.connectorsCollected + " / " + MidGame.totalConnectors, CreditObj.DRAW_TYPE.NAME));

            // another spacer
            stats.Add(new CreditObj(string.Empty, CreditObj.DRAW_TYPE.SPACER));

            stats.Add(new CreditObj("Player Statistics", CreditObj.DRAW_TYPE.BIG_NAME));
            stats.Add(new CreditObj("Total Deaths : " + MidGame.totalDeaths, CreditObj.DRAW_TYPE.NAME));

            // gun experience
            Experience[] exp = MidGame.heroPersist.gunExperience;

            // another spacer
            stats.Add(new CreditObj(string.Empty, CreditObj.DRAW_TYPE.SPACER));

            stats.Add(new CreditObj("Guns", CreditObj.DRAW_TYPE.BIG_NAME));

            //loop through each gun
            for (int n = 0; n < exp.Length; n++)
            {
                // Gun n's name is found through gunIndexes[n], while its experience and gold flag
                // use n directly, so both arrays must cover exp.Length entries.
                stats.Add(new CreditObj(GSGunIconBox.gunNames[GSGunIconBox.gunIndexes[n]], CreditObj.DRAW_TYPE.NAME));

                // check if it's been fired
                if (exp[n].ShotsFired > 0)
                {
                    // Reached only when ShotsFired > 0, which also keeps the accuracy division
                    // below from dividing by zero.
                    int damageDone = (int)exp[n].DamageAmount;
                    int damageDoneNeeded = (int)exp[n].DamageAmountGoal;

                     // only show gun damage needed AFTER THEY BEAT THE GAME
                    if (MidGame.heroPersist.hasBeatGame)
                    {
                        stats.Add(new CreditObj(GameClasses.ExtraStrings.StatsGunDamage + " : " + damageDone.ToString() + "/" + damageDoneNeeded.ToString(), 
                            CreditObj.DRAW_TYPE.NAME));
                    }

                    // PlayTime is divided by 1000 and shown with two decimals.
                    stats.Add(new CreditObj(GameClasses.ExtraStrings.StatsGunTime + " : " + (exp[n].PlayTime/1000f).ToString("0.00"),
                        CreditObj.DRAW_TYPE.NAME));

                    stats.Add(new CreditObj(GameClasses.ExtraStrings.StatsGunShotsFired + " : " + exp[n].ShotsFired.ToString(),
                        CreditObj.DRAW_TYPE.NAME));

                    // Accuracy is hits over shots times 100, so 45 of 60 shows "%75.00", with the
                    // sign placed before the number.
                    stats.Add(new CreditObj(GameClasses.ExtraStrings.StatsGunAccuracy + " : %" + 
                        (((float)exp[n].ShotsHit/(float)exp[n].ShotsFired)*100f).ToString("0.00"),
                        CreditObj.DRAW_TYPE.NAME));

                    

                    if (MidGame.heroPersist.hasBeatGame)
                    {
                        if (MidGame.heroPersist.goldGuns[n])
                        {
                            stats.Add(new CreditObj("Golden!", CreditObj.DRAW_TYPE.NAME));
                        }
                        else
                        {
                            stats.Add(new CreditObj("Go Gold: Reach Damage Target", CreditObj.DRAW_TYPE.NAME));
                        }
                    }
                    else
                    {
                        stats.Add(new CreditObj("Go Gold: Beat Game First", CreditObj.DRAW_TYPE.NAME));
                    }

                    stats.Add(new CreditObj(string.Empty, CreditObj.DRAW_TYPE.SPACER));
                }
                else
                {
                    // Guns never fired get this placeholder and no trailing spacer.
                    stats.Add(new CreditObj(" - - - ", CreditObj.DRAW_TYPE.NAME));
                }
            }

            // another spacer
            stats.Add(new CreditObj(string.Empty, CreditObj.DRAW_TYPE.SPACER));
        }

        /// <summary>
        /// The only button is Back; the stats list is built last.
        /// </summary>
        public override void PostLoad()
        {
            menuTitle = GameClasses.ExtraStrings.StatsMenuTitle;

            base.PostLoad();

            // Lifts the title 200 units, level with the back button at y = -200.
            extraTitleOffset = new Vector2(0,-200);

            PlayAnim(0, 0f, .6f);

            CurrentState = STATES.INACTIVE;

            // set up buttons
            Vector2 offset = new Vector2(0, -200);
            Vector2 yMove = new Vector2(0, 40);

            ButtonBase newButton = null;


            // back button
            newButton = BackButton.buttonFactory(this, 
                GameClasses.StringsMore.BackButtonTitle, 
                GameClasses.StringsMore.DescBack,
                offset);

            addAndLinkButton(newButton);

            offset += yMove;

            loadStats();
        }

        /// <summary>
        /// Input only affects scrolling while the menu is active.
        /// </summary>
        public override void Update(FrameTime frameTime, int newThreadIndex)
        {
            base.Update(frameTime, newThreadIndex);


            if (currentState == STATES.ACTIVE)
            {
                if (userControlled == false)
                {
                    scrollAmount += frameTime.GetStep() * scrollPerMS;
                }

                // The jump key, the jump mouse button or Up force Y to 1; Down forces -1.
                // Otherwise the pad's analog value is used as read.
                Vector2 move = MidGame.GetPadMoveInput(MidGameAccess, 0);
                MidGame mga = MidGameAccess;

                if (mga.IsKeyDown(HeroObj.controlConfig[0].keyJump) ||
                    mga.gameMouse.ButtonDown(HeroObj.controlConfig[0].mouseJump) || 
                    mga.IsKeyDown(Keys.Up) )
                {
                    move.Y = 1;
                    
                }
                else if (mga.IsKeyDown(Keys.Down))
                {
                    move.Y = -1;
                    
                }

                // Dead zone: analog input must go beyond ±0.5 to scroll.
                float tolerance = .5f;

                if (move.Y > tolerance)
                {
                    // Up adds to scrollAmount, the same direction as the automatic scroll, and
                    // ends automatic scrolling.
                    userControlled = true;
                    scrollAmount += frameTime.GetStep() * scrollPerMSControls;
                }
                else if (move.Y < -tolerance)
                {
                    userControlled = true;
                    scrollAmount -= frameTime.GetStep() * scrollPerMSControls;
                }
            }
        }


        /// <summary>
        /// The list is rebuilt each time the menu resets, so the figures reflect the current game
        /// state.
        /// </summary>
        public override void resetMenu()
        {
            base.resetMenu();

            loadStats();

            userControlled = false;

            // queue up to draw
            for (int n = 0; n < stats.Count; n++)
            {
                // Every line starts invisible. Draw only changes alpha inside its fade bands, so a
                // line stays hidden until it reaches one.
                stats[n].Alpha = 0f;
            }

            scrollAmount = 100;
        }





      

        public override void Draw(GraphicsDeviceManager graphics, DebugDraw ddraw, CamInfo camInfo)
        {
            base.Draw(graphics, ddraw, camInfo);

            BitmapFont font = LowGame.fonts[(int)LowGame.FONT_INDEX.CASTLESCHRONICALS];
            Vector2 zero = Vector2.Zero;
            
            Vector2 showPos = MenuSpaceOffset - MenuSpaceCamera;

            Vector2 startAtPos = MenuBase.translateAboutCenter((menuSpaceOffset - MenuBase.MenuSpaceCamera) * UniformScale * camInfo.Zoom, MidGameAccess) + this.extraTitleOffset;
            // Drops the starting position 500 units below the offset title position.
            startAtPos.Y += 500f;

            if (currentState == STATES.ACTIVE)
            {
                // The sprite batch is restarted before and after the text so these draws form
                // their own batch.
                LowGame.spriteBatch.End();
                LowGame.SpriteBatchBegin();

                float totalScrollHeight = 0;

                for (int n = 0; n < stats.Count; n++)
                {
                    // A line's y is the total height of the lines before it minus scrollAmount.
                    Vector2 scrollPos = new Vector2(0, totalScrollHeight - scrollAmount);
                    totalScrollHeight += stats[n].Height;

                    float sTop = -50;
                    float sCheck = scrollPos.Y - sTop;

                    float thresh = -50;
                    float alpha;

                    // Fade-in band: y between -50 and -100. At y = -75, sCheck is -25, so alpha is
                    // 0.5, or 127.5 out of 255, growing toward full at -100.
                    if (sCheck > thresh && sCheck < 0)
                    {
                        alpha = sCheck / thresh;
                        stats[n].Alpha = alpha * 255;
                    }

                    sTop = -400;
                    float bCheck = sTop - scrollPos.Y;

                    // Fade-out band: y between -350 and -400. At y = -375, bCheck is -25, giving
                    // alpha 0.5, falling toward 0 at -400.
                    if (bCheck < 0)
                    {
                        float botThreshold = -50;

                        if (bCheck > botThreshold)
                        {
                            alpha = bCheck / botThreshold;
                            stats[n].Alpha = alpha * 255;
                        }
                    }

                    // When the last line is above y = -500, scrollAmount resets to 0. This frame's
                    // positions are already computed, so the wrap shows next frame.
                    if (scrollPos.Y < -500)
                    {
                        // loop this back around until someone elects to exit the damn thing
                        if (n == stats.Count - 1)
                        {
                            scrollAmount = 0;
                        }
                    }
                    // Each line is drawn at its scroll position offset by startAtPos.
                    stats[n].draw(font, scrollPos + startAtPos);
                }

                LowGame.spriteBatch.End();
                LowGame.SpriteBatchBegin();
            }
        }

        public override void TurnOn()
        {
            // Plays the sound only after the base has turned the menu on.
            base.TurnOn();
            
            PlaySound("Armorpickup");
        }

        

    }


   
}
