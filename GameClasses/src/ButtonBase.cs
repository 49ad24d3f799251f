using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

[LevEditClass]
public class ButtonBase : GameObj
{

    public delegate void BasicEvent();
    public BasicEvent onClick;



    public bool ButtonAlwaysActive
    {
        get { return buttonAlwaysActive; }
    }

    public virtual Vector2 Offset
    {
        get { return offset; }
        set 
        { 
            offset = value;
            // Rounded to whole values so menu text and boxes land on whole pixels.
            offset = MathHelp.RoundVector2(offset);
        }
    }


    public virtual void setParent(MenuBase newParent)
    {
        parentMenu = newParent;


    }

    public virtual float Width
    {
        // Rough width with no font measurement: 20 per character, e.g. "Options" gives 140.
        get { return (name.Length * 20.0f); }

    }


    public override void Initialize(Level newLevel, Vector2 startPos, string objName)
    {
        base.Initialize(newLevel, startPos, objName);

        // A lone button links to itself, so next and previous navigation never returns null.
        nextButton = this;
        previousButton = this;

        cursorPos = new Vector2(0, 0);
    }


    public override void PostLoad()
    {
        base.PostLoad();

        if (backgroundTexture == null)
        {
            // One shared texture for every button; the first button to load sets it.
            backgroundTexture = MidGameAccess.Content.Load<Texture2D>("textures\\menus\\menu_wordbox");
        }

    }


    public virtual Vector2 getCursorPos()
    {

        // Turns the last draw position into coordinates centred on the viewport with Y pointing
        // up, then adds the cursor offset.
        return cursorPos + new Vector2(lastDrawPos.X - MidGameAccess.graphics.GraphicsDevice.Viewport.Width / 2, MidGameAccess.graphics.GraphicsDevice.Viewport.Height / 2 - lastDrawPos.Y);

    }


    static public ButtonBase buttonFactory(MenuBase newParent, string name, string newDesc, Vector2 newPos, BasicEvent newOnClick)
    {
        // DONT_ADD leaves the button out of the layer, so the parent menu owns it and drives its
        // updates and draws.
        ButtonBase newButton = (ButtonBase)SpawnObj("ButtonBase", newParent, newParent, Vector2.Zero, 0.0f, Vector2.One, 1, 1, 
            newParent.LevelAccess, newParent.Layer, AddStyle.DONT_ADD);

        newButton.description = newDesc;
        newButton.onClick += newOnClick;
        newButton.setParent(newParent);
        newButton.offset = newPos;
        newButton.Pos = newPos;
        newButton.name = name;

        return newButton;
    }


    public void alertFocus(bool newHasFocus)
    {
        // If I gain focus, do the tweening animation for the button text
        if (!hasFocus && newHasFocus)
        {
            // Match the button text color animation upto the button color animation
            onGainFocus();
        }
        else if (hasFocus && !newHasFocus)
        {
            // Match the button text color to its off state
            onLooseFocus();
        }

        hasFocus = newHasFocus;
    }


    public virtual void onLooseFocus()
    {
    }

    public virtual void onGainFocus()
    {
    }

    public void setName(string newName)
    {
        name = newName;
    }



    /// <summary>
    /// When exiting the menu, reset the values/timers
    /// </summary>
    public virtual void resetValues()
    {
        dropTimer.reset();
    }

    /// <summary>
    /// Returns whether the button falls into bounds or not
    /// Camera space
    /// </summary>
    public virtual bool cursorInBounds(Vector2 cPos)
    {
        // Collision box is based off of the button that are drawn

        // Camera is 0, 0 so no need to subtract cPos

        if (cPos.Y < lastDrawPos.Y - 20 * drawSize)
            return false;
        else if (cPos.Y > lastDrawPos.Y + 20 * drawSize)
            return false;

        return true;

    }


    public ButtonBase NextButton
    {
        set { nextButton = value; }
    }
    public ButtonBase PreviousButton
    {
        set { previousButton = value; }
    }


    /// <summary>
    /// Puts button between this and its old previous, but the old previous keeps pointing its next
    /// at button, so the two directions can disagree.
    /// </summary>
    public void setNextButton(ButtonBase button)
    {
        nextButton = button;
        previousButton = button.previousButton;

        button.previousButton = this;
    }

    /// <summary>
    /// Only sets the links between this and button; the neighbours' other links stay as they were.
    /// </summary>
    public void setPreviousButton(ButtonBase button)
    {
        previousButton = button;
        button.nextButton = this;
    }



    public ButtonBase getNext(int direction)
    {
        if (direction > 0)
        {
            return nextButton;
        }
        else
            return previousButton;

    }



    public override void Update(FrameTime frameTime, int newThreadIndex)
    {
        base.Update(frameTime, newThreadIndex);

        // Update all of the animations/delays




        // If it is the first button in the menu, no delay
        // If its predecessor is the first button, no delay
        // If its predecessor has completed its delay, then update myself
        if (parentMenu != null && parentMenu is NewMenu)
        {
            // Buttons drop in one after another: each timer only runs once the one before it has
            // finished or is the first.
            if (previousButton.firstButton || previousButton.dropTimer.isReady())
            {
                dropTimer.update(frameTime);
            }
        }

    }

    public virtual string GetName()
    {
        // Use this so can get scene translation ID
        return name;
    }


    public override void Draw(GraphicsDeviceManager graphics, DebugDraw ddraw, CamInfo camInfo)
    {

        Vector2 oldScale = this.Scale;

        // Sets scale to menuScale, then multiplies back in the scale the button had before.
        AdjustForCamera(menuScale, camInfo);

        // Offset from the last button
        this.Scale *= oldScale;
       

        BitmapFont curFont = LowGame.fonts[4];

        drawPosition = offset;


        float localDrawSize = drawSize;

        // This is strcitly for the new button menu
        // If belongs to the menu, do menu positioning -> otherwise do vanilla
        if (parentMenu != null && parentMenu is NewMenu)
        {
            // The menu position is taken relative to the menu camera with Y flipped, because
            // screen Y grows downward.
            Vector2 menuBoundingBoxPos = parentMenu.MenuSpaceOffset - MenuBase.MenuSpaceCamera;
            drawPosition = new Vector2(menuBoundingBoxPos.X, -menuBoundingBoxPos.Y) * parentMenu.UniformScale * camInfo.Zoom;

            // Start position for the buttons
            drawPosition += new Vector2(parentMenu.buttonPosStartPerc.X * MidGameAccess.graphics.GraphicsDevice.Viewport.Width, parentMenu.buttonPosStartPerc.Y * MidGameAccess.graphics.GraphicsDevice.Viewport.Height);

            // Now offset from the last button

      
            Type type = previousButton.GetType();

            // Animation if previous button is a noemal ButtonBase, otherwise just slam it there
            if (type == typeof(ButtonBase) || type == typeof(MenuChangeButton))
            {

                if (firstButton)
                {
                    drawPosition += offset;
                }
                else if (previousButton.firstButton || previousButton.dropTimer.isReady())
                {
                    // Slides from the previous button's offset to this one as the drop timer moves
                    // from 0 to 1.
                    drawPosition += offset * dropTimer.percentDone() + (previousButton.offset) * (1.0f - dropTimer.percentDone());
                }
                else
                {
                    // Just draw at last drawPos
                    drawPosition = previousButton.lastDrawPos;
                }
            }
            else
            {
                drawPosition += offset;

            }

            

            // Inside a NewMenu the text size follows the menu scale, not drawSize.
            localDrawSize = parentMenu.thisMenuScale * oldScale.X;

            UniformScale = localDrawSize;

        }
        else
        {

        }
      
        
        // Saved for the next button's drop animation and for the cursor hit test.
        lastDrawPos = drawPosition;
        



        textboxWidth = curFont.MeasureStringSizes(GetName()).X;


        // Nice box drawing
        if (parentMenu != null)
            drawBack(lastDrawPos, graphics, ddraw, camInfo, GetName(), parentMenu.Scale.X * 1.4f * camInfo.Zoom);

      

        // Restarting the batch keeps the box sprites under the text.
        LowGame.spriteBatch.End();
        LowGame.SpriteBatchBegin();


        // Draw the text on top of the box
        curFont.DrawStringShadowed(GetName(),
            drawPosition,
            textColor,
             0.0f,
            localDrawSize);

        LowGame.spriteBatch.End();
        LowGame.SpriteBatchBegin();
     

    }



    public static void drawBackCalc(Vector2 lastDrawPos, GraphicsDeviceManager graphics, DebugDraw ddraw, CamInfo camInfo, string drawStr, BitmapFont font, float useAlpha)
    {

        textboxWidth = font.MeasureStringSizes(drawStr).X;

        drawBack(lastDrawPos, graphics, ddraw, camInfo, drawStr, useAlpha);
    }



    public static void drawBack(Vector2 lastDrawPos, GraphicsDeviceManager graphics, DebugDraw ddraw, CamInfo camInfo, string drawStr, float useAlpha)
    {

        // The width of the background is a multiple of the width of the box/textboxes that are drawn
        int t = (int)(Math.Ceiling(textboxWidth / (float)textBoxCenterPieceWidth));

        float m = (textboxWidth / (float)textBoxCenterPieceWidth);
        float p = t - m;
        // We need to subtract two * width of the endpiece sice there is some space on either side of the text
        if (p <= 0.2f)
        {
            // The text almost fills its last tile, so only one tile is trimmed.
            textboxWidth = (int)(Math.Ceiling(textboxWidth / (float)textBoxCenterPieceWidth - 1) * textBoxCenterPieceWidth);
        }
        else
        {
            textboxWidth = (int)(Math.Ceiling(textboxWidth / (float)textBoxCenterPieceWidth - 2) * textBoxCenterPieceWidth);
        }


        // The less text we have the fewer tiles
        // If what is being drawn is smaller than the endpiece then only draw one box
        if (textboxWidth < textBoxEndPieceWidth)
        {
            // Short strings of four characters or fewer get end caps only, with no middle tile.
            if(drawStr.Length > 4)//based on old calc(since 3 pnc are 30 pixels)...don't know if it's better to calc an actual size?
            {
                textboxWidth = textBoxCenterPieceWidth;
            }
            else
            {
                textboxWidth = 0;
            }
        }


        SpriteBatch spriteBatch = LowGame.spriteBatch;

        Color useColor = new Color(1.0f, 1.0f, 1.0f, useAlpha);

        Rectangle tempRect = new Rectangle(0, 0, textBoxEndPieceWidth,
            backgroundTexture.Height);

        Rectangle destRect = new Rectangle(backgroundTexture.Width - textBoxEndPieceWidth, 0, textBoxEndPieceWidth,
            backgroundTexture.Height);

        Rectangle tempCenterRect = new Rectangle(textBoxEndPieceWidth, 0, textBoxCenterPieceWidth,
            backgroundTexture.Height);

        // Left cap, placed just left of the centred middle section.
        spriteBatch.Draw(backgroundTexture, new Rectangle((int)(lastDrawPos.X - textBoxEndPieceWidth - textboxWidth / 2.0f), (int)lastDrawPos.Y - backgroundHeight / 2, textBoxEndPieceWidth, backgroundHeight),
                            tempRect, useColor);

        spriteBatch.Draw(backgroundTexture, new Rectangle((int)lastDrawPos.X + (int)(textboxWidth / 2.0f), (int)lastDrawPos.Y - backgroundHeight / 2, textBoxEndPieceWidth, backgroundHeight),
                            destRect, useColor);

        // Middle tiles are drawn in whole 50-wide steps, so a partial width rounds up to another
        // tile.
        for (int boxI = 0; boxI < textboxWidth; boxI += textBoxCenterPieceWidth)
        {
            spriteBatch.Draw(backgroundTexture, new Rectangle((int)(lastDrawPos.X) - (int)(textboxWidth / 2.0f) + boxI, (int)(lastDrawPos.Y) - backgroundHeight / 2, textBoxCenterPieceWidth, backgroundHeight),
                            tempCenterRect, useColor);

        }

    }


    protected void AdjustForCamera(float menuScale, CamInfo camInfo)
    {
        UniformScale = menuScale;
        Pos = offset - camInfo.Pos;
        ForceAnimRefresh(updateThreadIndex);

    }



   

    /// <summary>
    /// Shared scratch value across all buttons: whatever sets it must do so right before drawBack,
    /// which reads it and then overwrites it.
    /// </summary>
    static public float textboxWidth;

    static public float menuScale = 0.75f;

    static public int textBoxCenterPieceWidth = 50;
    static public int textBoxEndPieceWidth = 50;
    static public int backgroundHeight = 35;

    static protected Texture2D backgroundTexture = null;

    // Text and box cursor etc
    public Color textColor = Color.Wheat;

    public Color cursorOnColor = Color.Wheat;
    public Color cursorOffColor = Color.Red;

    public Vector2 cursorOnScale = new Vector2(1.0f);
    public Vector2 cursorOffScale = new Vector2(.70f);

    public Vector2 drawPosition = Vector2.Zero;

    public Vector2 cursorPos = Vector2.Zero;


    protected string name = string.Empty;

    protected float drawSize = 1.0f;

    protected MenuBase parentMenu = null;
   

    public bool active = true;

    protected ButtonBase nextButton = null;
    protected ButtonBase previousButton = null;

    

    protected bool hasFocus = false;



    public String description = "";

    protected bool buttonAlwaysActive = false;


    protected Vector2 offset = Vector2.Zero;

   
    public bool firstButton = false;

    /// <summary>
    /// Drop-in delay for the staggered NewMenu entry animation.
    /// </summary>
    protected DelayTimer dropTimer = new DelayTimer(10.0f);


    protected Vector2 lastDrawPos = Vector2.Zero;

}
