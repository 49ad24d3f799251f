/*
 * Draws two arrow sprites, one on each side of a menu slot, and animates them so they move in and
 * out in opposite directions. setOffset places the pair around a centre point and makes it
 * visible, and hide makes it invisible again. Update advances a sine offset each frame, and Draw
 * applies that offset to both arrows, drawing the right arrow as a horizontal mirror of the left.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

[LevEditClass]
public class GunSelector : SpriteGameObj
{
    static float defaultSpaceBetween = GunStackMenu.inventoryBoxWidth;

    Texture2D selector;
    Vector2 leftSelector = Vector2.Zero;
    Vector2 rightSelector = Vector2.Zero;
    Vector2 offset = Vector2.Zero;
    protected float spaceBetween;

    static float changingOffMag = 5;    //The magnitude of the selector movement.
    static float changingSpeed = 4; //The speed of the selector movement.
    float changingOff = 0;


	private float currentStateTime = 0;

    private bool hidden = true;

    public void hide()
    {
        hidden = true;
    }

    public bool Hidden
    {
        get { return hidden; }
    }

    /// <summary>
    /// Puts the left and right arrows half the spacing plus 20 pixels from the centre on each side.
    /// For example, with spacing 100 and centre X 400, they sit at X 330 and X 470.
    /// </summary>
    public void setOffset( Vector2 newPos, float newSpaceBetween )
    {
        offset = newPos;
        spaceBetween = newSpaceBetween;
        leftSelector = rightSelector = newPos;
        float linOff = 20;
        
        leftSelector += new Vector2( ( -spaceBetween/2 ) - linOff, 0 );
        rightSelector += new Vector2( ( spaceBetween/2 ) + linOff, 0 );
        hidden = false;
    }

    //Uses the default item spacing.
    public void setOffset(Vector2 newPos)
    {
        setOffset(newPos, defaultSpaceBetween);
    }

    public override void LoadContent( ContentManager content, MidGame newGame )
    {
        base.LoadContent( content, newGame );
        // Loads the arrow texture only once per instance.
        if ( selector == null )
            {
                selector = ((Microsoft.Xna.Framework.Game)MidGameAccess).Content.Load<Texture2D>( @"textures\menus\gunselector" );
                }
        }

    public override void Update( FrameTime frameTime, int newThreadIndex )
    {
        currentStateTime += frameTime.GetStep();
        // With a magnitude of 5 and a speed of 4, the offset swings between -5 and +5. It
        // completes one cycle about every 1571 units of accumulated step time.
        changingOff = changingOffMag*(float)Math.Sin((double)( changingSpeed*(currentStateTime)/1000.0f ));
		base.Update(frameTime, newThreadIndex);
	}

    
    public override void Draw(SpriteBatch batch, CamInfo camInfo)
    {
        base.Draw( batch, camInfo );
        if (!hidden)
        {
            // The left arrow's left edge is at leftSelector.X minus the offset, and it is centred
            // vertically on the selector Y.
            batch.Draw(selector, new Rectangle((int)(leftSelector.X  - changingOff), (int)leftSelector.Y - selector.Height / 2, selector.Width, selector.Height), Color.White);
            // The X position subtracts the texture width, so the flipped right arrow's right edge
            // sits at rightSelector.X plus the offset. This mirrors the left arrow's motion.
            batch.Draw( selector, new Rectangle( (int)( rightSelector.X + changingOff + selector.Width*-1 ), (int)rightSelector.Y - selector.Height/2, selector.Width,
                                                 selector.Height ), null, Color.White, 0, Vector2.Zero, SpriteEffects.FlipHorizontally, 0 );


            }
        }


    }
