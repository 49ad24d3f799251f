/*
 * A reticule effect driven by the mouse. Initialize names its draw and gameplay node after base
 * initialization, and PostLoad starts the UP animation. Each Update runs the base update first and
 * then polls the left mouse button. It switches between the DOWN and UP animations only when the
 * button state changes.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

public class HeroReticule : ControlledEffect
{
    static float playSpeed = 1.0f;
    static float blendSpeed = 50.0f;

    enum ANIMS
    {
        DOWN,
        UP,
    }

    //-----------------------------------------------------------------------------
    // Initialize()
    //-----------------------------------------------------------------------------
    public override void Initialize(Level newLevel, Vector2 startPos, string objName)
    {
        base.Initialize(newLevel, startPos, objName);
        // Set after base.Initialize, because ControlledEffect clears drawNodeName there.
        drawNodeName    = "hero\\reticule";
        gameplayName    = "hero\\reticule";
    }

    //-----------------------------------------------------------------------------
    // postload()
    //-----------------------------------------------------------------------------
    public override void PostLoad()
    {
        base.PostLoad();

        // Uses the default blend time, unlike the faster blendSpeed used on button changes.
        PlayAnim((int)ANIMS.UP, AnimBlend.defaultBlendTime, 1);
    }

    /// <summary>
    /// Starts true, so the first update with the button released plays UP again with blendSpeed,
    /// even though PostLoad already started UP.
    /// </summary>
    bool down = true;

    /// <summary>
    /// PlayAnim is called only when the pressed state differs from down. Holding or releasing the
    /// button for many frames triggers one blend each time it changes.
    /// </summary>
    void ChangeAnim()
    {
        if(Mouse.GetState().LeftButton == ButtonState.Pressed)
        {
            if(!down)
            {
                down = true;
                PlayAnim((int)ANIMS.DOWN, blendSpeed , playSpeed );
            }
        }
        else
        {
            if(down)
            {
                down = false;
                PlayAnim((int)ANIMS.UP, blendSpeed, playSpeed );
            }									
        }
    }

    //-----------------------------------------------------------------------------
    // Update()
    //-----------------------------------------------------------------------------
    public override void Update(FrameTime frameTime, int newThreadIndex)
    {
        base.Update(frameTime, newThreadIndex);
        ChangeAnim();
    }
}
