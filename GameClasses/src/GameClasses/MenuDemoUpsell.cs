/*
 * Demo purchase screen that cycles through five idle animations while active. It draws a column of
 * seven bullet strings and offers a purchase link button and a back button. PostLoad places the
 * two buttons and leaves the menu INACTIVE. TurnOn snaps to the OFF pose and then blends to the
 * current screen. Update advances to the next screen every screenTime while ACTIVE and wraps after
 * the fifth. Draw does nothing unless the game is the PC demo and the menu is ACTIVE.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace GameClasses
{
    [LevEditClass]
    public class MenuDemoUpsell : NewMenu
    {
        static public int playerIndex = -1;

        /// <summary>
        /// Drawn top to bottom in this order, one bulletSpace apart.
        /// </summary>
        private static string[] demoBulletStr = new string[] { 
            FinalStrings.DemoPoint1,
            FinalStrings.DemoPoint2,
            FinalStrings.DemoPoint3,
            FinalStrings.DemoPoint4,
            FinalStrings.DemoPoint5,
            FinalStrings.DemoPoint6,
            FinalStrings.DemoPoint7
        };

        /// <summary>
        /// The values are animation indices passed to PlayAnim; screenIndex cycles through IDLE1 to
        /// IDLE5 only.
        /// </summary>
        enum ANIMS
        {
            IDLE1 = 0,
            IDLE2,
            IDLE3,
            IDLE4,
            IDLE5,
            OFF
        };

        private int screenIndex = 0;
        private float screenTimer = 0;
        /// <summary>
        /// How long each screen is shown before Update moves to the next, in the units of
        /// frameTime.GetStep.
        /// </summary>
        private static float screenTime = 2000;

        public MenuDemoUpsell()
        {
        }

        public override void Initialize(Level newLevel,
            Vector2 startPos, string objName)
        {
            base.Initialize(newLevel, startPos, objName);

            CollOn = false;

            drawNodeName = "menus\\demo_upsell";
            gameplayName = "menus\\demo_upsell";

            A_U = true;
            drawBall = false;
        }

        public override void PostLoad()
        {
            menuTitle = "";
            base.PostLoad();

            PlayAnim(screenIndex, AnimBlend.defaultBlendTime, 1);

            CurrentState = STATES.INACTIVE;

            Vector2 curPos = Vector2.Zero;

            Vector2 dy = new Vector2(0, 40);

            ButtonBase newButton = null;


            Vector2 screenSize = new Vector2(MidGameAccess.graphics.GraphicsDevice.Viewport.Width,
                    MidGameAccess.graphics.GraphicsDevice.Viewport.Height);
            // The first button sits a quarter of the viewport width across and a fifth of its
            // height up: on a 1280 by 720 viewport that is (320, -144), and the second button sits
            // 40 lower at (320, -104).
            curPos.X = (1.0f / 4.0f) * screenSize.X;
            curPos.Y = -(1.0f / 5.0f) * screenSize.Y;
           

            newButton = WebButton.buttonFactory(this, curPos, 
                "http://www.gamestudio.example/fullgame.html",
                FinalStrings.BuyFullGame);
               
            addAndLinkButton(newButton);
            curPos += dy;

            newButton = BackButton.buttonFactory(this,
                GameClasses.StringsMore.BackButtonTitle,
                GameClasses.StringsMore.DescBack, curPos);

         
            addAndLinkButton(newButton);
            curPos += dy;
        }

        public void startGame()
        {
          
        }

        public override void TurnOn()
        {
            base.TurnOn();

            PlaySound("Armorpickup");

            // Playing OFF with zero blend and refreshing the skeleton sets the pose at once, so
            // every opening blends into the current screen from that same pose.
            PlayAnim((int)ANIMS.OFF, 0, 1);
            RefreshSkel(updateThreadIndex);

            PlayAnim(screenIndex, AnimBlend.defaultBlendTime, 1);
        }

        public override void Update(FrameTime frameTime, int newThreadIndex)
        {
            base.Update(frameTime, newThreadIndex);

            if (currentState == MenuBase.STATES.ACTIVE)
            {
                screenTimer += frameTime.GetStep();

                if (screenTimer > screenTime)
                {
                    screenTimer = 0;
                    screenIndex++;
                    // Indices wrap after 4, so the cycle never reaches OFF (5).
                    if (screenIndex >=5)
                        screenIndex = 0;
                    // start play
                    PlayAnim(screenIndex, AnimBlend.defaultBlendTime, 1);
                }
            }
        }

        public override void Draw(GraphicsDeviceManager graphics, DebugDraw ddraw,
            CamInfo camInfo)
        {
            if (MidGame.pcDemo)
            {
                if (currentState == MenuBase.STATES.ACTIVE)
                {
                    base.Draw(graphics, ddraw, camInfo);

                    // draw Mamnager
                    BaseDraw(graphics, ddraw, camInfo);

                    // Ending and restarting the sprite batch submits what was queued so far, so
                    // the bullet text is drawn after the menu.
                    LowGame.spriteBatch.End();
                    LowGame.SpriteBatchBegin();

                    BitmapFont smallFont = LowGame.fonts[4];
                    float bulletSpace = 35;
                    Vector2 bulletPos = new Vector2((((Microsoft.Xna.Framework.Game)MidGameAccess).GraphicsDevice.Viewport.Width / 2) + 225,
                        ((Microsoft.Xna.Framework.Game)MidGameAccess).GraphicsDevice.Viewport.Height / 2);

                    for (int i = 0; i < demoBulletStr.Length; i++)
                    {
                        smallFont.DrawStringShadowed(demoBulletStr[i], bulletPos, Color.Yellow, 0.15f, 0.7f);
                        bulletPos.Y += bulletSpace;
                    }
                    LowGame.spriteBatch.End();
                    LowGame.SpriteBatchBegin();


                    LowGame.spriteBatch.End();
                    LowGame.SpriteBatchBegin();

                    // draw the cursor & button
                    foreach (ButtonBase button in buttons)
                    {
                        // Scale and color are reassigned on every draw: the current button gets
                        // the cursor-on values and every other button the cursor-off values.
                        if (currentButton == button)
                        {
                            button.Scale = button.cursorOnScale;
                            button.textColor = button.cursorOnColor;
                        }
                        else
                        {
                            button.Scale = button.cursorOffScale;
                            button.textColor = button.cursorOffColor;
                        }
                        button.Draw(graphics, ddraw, camInfo);
                    }

                    // draw the selector
                    if ((MenuBase.menuCameraTarget - MenuBase.menuSpaceCamera).Length() <
                        1.0f)
                    {
                        // Drawn only once the menu camera is within 1 unit of its target, so the
                        // selector stays hidden while the camera moves.
                        MenuBase.selector.Draw(graphics, ddraw, camInfo);

                        if (HeroObj.controlConfig[0].usingMouse)
                        {
                            // The reticule is added only when the first control configuration uses
                            // the mouse.
                            MenuBase.reticule.Draw(graphics, ddraw, camInfo);
                        }
                    }
                }
            }
        }
    }
}
