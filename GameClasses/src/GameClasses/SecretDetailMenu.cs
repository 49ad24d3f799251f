/*
 * Menu that lists one level's secret buttons, taken from the parent SecretsMenu, with a back
 * button below them. PostLoad creates the back button, setCurrentLevelIndex picks the level's
 * secrets and title, and resetMenu then lays the buttons out in a column. Update tracks which
 * secret is highlighted so that Draw can show a locked or visit line for it. loadSecret moves the
 * menu to LOAD_WAIT, and once loadWaitTime passes, Update starts that level with the chosen secret
 * number.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace GameClasses
{
    [LevEditClass]
    public class SecretDetailMenu : NewMenu
    {
        protected int levelIndex = 0;
        /// <summary>
        /// Filled by setCurrentLevelIndex from the parent menu, and read by resetMenu.
        /// </summary>
        protected SecretButton[] secrets;//the buttons to show
        public static string[] cosmeticNames;// the names to show
        public static string[] cosmeticDesc;//the descriptions to show
        private BackButton backButton;
        private int secretNumber = 0;
        Secret currentSecret = null;
        public static int playerIndex = -1;
        public static int vn = 1;
        
        /// <summary>
        /// Must run before resetMenu, which lays out these buttons. It requires the parent menu to
        /// be a SecretsMenu, or the cast throws.
        /// </summary>
        public void setCurrentLevelIndex(int newLevelIndex)
        {
            levelIndex = newLevelIndex;

            // we can use our parent's data for this since it was loaded already as we aren't accessing
            // the static secret data
            secrets = ( (SecretsMenu)parentMenu ).levelSecrets[levelIndex].ToArray();

            //choose level
            menuTitle = NewGameMenu.cosmeticNames[levelIndex] + StringsMore.SecretsExtraTitle;
        }

        /// <summary>
        /// Rebuilds both static arrays at the size of NewGameMenu.levelStrNames.Length and fills
        /// their first 12 slots, so that array needs at least 12 entries. Names repeat Challenge1
        /// to Challenge6 twice, and descriptions repeat the first three four times.
        /// </summary>
        public static void updateNameList()
        {
            cosmeticNames = new string[NewGameMenu.levelStrNames.Length];
            cosmeticDesc = new string[NewGameMenu.levelStrNames.Length];
            int i = 0;

            cosmeticNames[i++] = StringsMore.Challenge1;
            cosmeticNames[i++] = StringsMore.Challenge2;
            cosmeticNames[i++] = StringsMore.Challenge3;
            cosmeticNames[i++] = StringsMore.Challenge4;
            cosmeticNames[i++] = StringsMore.Challenge5;
            cosmeticNames[i++] = StringsMore.Challenge6;

            cosmeticNames[i++] = StringsMore.Challenge1;
            cosmeticNames[i++] = StringsMore.Challenge2;
            cosmeticNames[i++] = StringsMore.Challenge3;
            cosmeticNames[i++] = StringsMore.Challenge4;
            cosmeticNames[i++] = StringsMore.Challenge5;
            cosmeticNames[i++] = StringsMore.Challenge6;

            i = 0;

            cosmeticDesc[i++] = StringsMore.Challenge1Desc;
            cosmeticDesc[i++] = StringsMore.Challenge2Desc;
            cosmeticDesc[i++] = StringsMore.Challenge3Desc;
            cosmeticDesc[i++] = StringsMore.Challenge1Desc;
            cosmeticDesc[i++] = StringsMore.Challenge2Desc;
            cosmeticDesc[i++] = StringsMore.Challenge3Desc;

            cosmeticDesc[i++] = StringsMore.Challenge1Desc;
            cosmeticDesc[i++] = StringsMore.Challenge2Desc;
            cosmeticDesc[i++] = StringsMore.Challenge3Desc;
            cosmeticDesc[i++] = StringsMore.Challenge1Desc;
            cosmeticDesc[i++] = StringsMore.Challenge2Desc;
            cosmeticDesc[i++] = StringsMore.Challenge3Desc;
        }

        public override void Initialize( Level newLevel, Vector2 startPos, string objName )
        {
            base.Initialize( newLevel, startPos, objName );
            CollOn = false;
            drawNodeName = "menus\\ingame_title";
            gameplayName = "menus\\ingame_title";
            A_U = true;
        }

        public override void resetMenu()
        {
            base.resetMenu();
            resetButtons();
            updateNameList();
            Vector2 offset = Vector2.Zero;
            Vector2 spacer = new Vector2(0, 40);//how much each button needs to be seperated

            // Overrides the 0.25 set in PostLoad.
            buttonPosStartPerc = new Vector2( 0.5f, 0.35f );

            bool[] secretsUnlocked = MidGameAccess.secretsUnlocked;

            // Each secret button sits 40 below the previous one, and the back button follows the
            // last. For example, three secrets get offsets 0, 40 and 80, and the back button gets
            // 120.
            for( int i = 0; i < secrets.Length; i++ )
            {
                ButtonBase thisButton = secrets[i];
                thisButton.Offset = offset;
                offset += spacer;
                addAndLinkButton( thisButton );
            }
            backButton.Offset = offset;
            addAndLinkButton( backButton );
        }

        public void loadSecret(int number)
        {
            // Requests for a locked level are ignored; otherwise Update starts the game once the
            // load wait has passed.
            if( MidGame.levelsUnlocked[levelIndex] )
            {
                secretNumber = number;
                CurrentState = STATES.LOAD_WAIT;
            }
        }

        public override void PostLoad()
        {
            // Set before base.PostLoad runs.
            menuTitle = StringsMore.LevelSelectMenuTitle;
            base.PostLoad();
            PlayAnim( 0, 0f, 0.6f );
            CurrentState = STATES.INACTIVE;
            extraTitleOffset = new Vector2( 0f, -200f );
            buttonPosStartPerc = new Vector2( 0.5f, 0.25f );
            Vector2 offset = Vector2.Zero;
            Vector2 spacer = new Vector2( 0, 40 );

            //we only use the back button.  no new game, continue, or exit
            backButton = BackButton.buttonFactory( this, "Back", StringsMore.DescBack, offset );
            offset += spacer;
        }

        public bool isLocked(int newLevelIndex)
        {
            // Indexed by level index, not by secret.
            return !MidGameAccess.secretsUnlocked[newLevelIndex];
        }

        public override void TurnOn()
        {
            base.TurnOn();

            PlaySound( "Armorpickup" );
        }

        public override void Draw( GraphicsDeviceManager graphics, DebugDraw ddraw, CamInfo camInfo )
        {
            base.Draw( graphics, ddraw, camInfo );
            if( currentState == STATES.ACTIVE )
            {
                LowGame.spriteBatch.End();
                LowGame.SpriteBatchBegin();//need to draw these two now

                BitmapFont font = LowGame.fonts[4];

                if( currentSecret != null && currentSecret.Description != null )
                {
                    Vector2 offset = menuSpaceOffset - MenuSpaceCamera;
                    // Text origin: the menu's offset from the camera, scaled by UniformScale and
                    // the camera zoom, passed through translateAboutCenter, then moved by
                    // extraTitleOffset, which PostLoad sets to (0, -200).
                    titleOff = translateAboutCenter( ( menuSpaceOffset - MenuSpaceCamera ) * UniformScale * camInfo.Zoom, MidGameAccess ) + extraTitleOffset;
                    float YStart = 0f;

                    // Chooses the locked or visit line for the highlighted secret.
                    if( currentSecret.isLocked )
                    {
                        font.DrawStringShadowed( StringsMore.LockedSecret,
                        titleOff + new Vector2( 0f, YStart ), Color.White );
                    }
                    else
                    {
                        font.DrawStringShadowed( StringsMore.VisitSecret,
                            titleOff + new Vector2( 0f, YStart ), Color.White );
                    }
                }
                LowGame.spriteBatch.End(); //need to draw these two now after i'm finished drawing this 
                LowGame.SpriteBatchBegin();//font and save the duplicate effort
            }
        }

        public override void Update( FrameTime frameTime, int newThreadIndex )
        {
            base.Update( frameTime, newThreadIndex );
            // Tracks the highlighted secret for Draw; any other button, such as back, clears it.
            if( currentButton is SecretButton )
            {
                currentSecret = ( (SecretButton)currentButton ).Secret;
            }
            else
            {
                currentSecret = null;
            }
            // Once loadWaitTime has passed in LOAD_WAIT, starts the level named in
            // ChooseLevelMenu.levelStrNames with the chosen secret number, then goes INACTIVE so
            // that this runs only once.
            if( currentState == STATES.LOAD_WAIT && currentStateTime > loadWaitTime )
            {
                MidGameAccess.StartNewGameReal( ChooseLevelMenu.levelStrNames[levelIndex], false, secretNumber );
                CurrentState = STATES.INACTIVE;
            }
        }
    }
}
