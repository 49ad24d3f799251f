/*
 * HUD sprite that shows one still frame at half scale from a shared sprite sheet. LoadContent sets
 * up its single animation, stops it on frame 0 and locks it. Draw renders it only in the INIT and
 * IDLE states.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

public class GSConnector : HudSpriteObj
{
    /// <summary>
    /// Loaded on the first LoadContent and shared by every instance.
    /// </summary>
    protected static SpriteSheet spriteSheet = null;

    static float gunIconScale = 0.5f;

    protected Vector2 oldPos;

    public Vector2 OldPos
    {
        get { return oldPos; }
        set { oldPos = value; }
    }

    public DelayTimer animTimer = new DelayTimer(500f);

    public GSConnector()
    {
        anims = new SpriteAnim[1];

        // Each construction replaces the static shared animation table.
        HudSpriteObj.spriteAnimShared = new SpriteAnimShared[(int)ANIMS.MAX];

        cellWidth = 79;
        cellHeight = 79;

        scale = new Vector2(gunIconScale, gunIconScale);
    }

    public float Alpha
    {
        get
        {
            return alpha;
        }
        set { alpha = value; }
    }

    public override void LoadContent(ContentManager content, MidGame newGame)
    {
        base.LoadContent(content, newGame);

        if (spriteSheet == null)
        {
            spriteSheet = new SpriteSheet(content.Load<Texture2D>("textures\\menus\\gunstackmenuConnecter"));
        }

        float slowSpeed = 1;

        InitAnim(spriteSheet, (int)ANIMS.IDLE, true, 1, 1, new Point(0, 0), 1, slowSpeed);

        CurrentState = STATES.IDLE;

        PlayAnim((int)ANIMS.IDLE, playSpeed);
        // Playing and then stopping selects the idle clip without letting it run, and
        // SetAnimFrame(0) pins it to the first frame.
        StopAnim();

        SetAnimFrame(0);

        animLocked = true;
        
    }

    

	public override void Update(FrameTime frameTime, int newThreadIndex)
    {
        animTimer.update(frameTime);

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
                    currentAnim.Draw(batch, pos, angle, origin, scale, ColorAccessFull);
                }
                break;
        }
    }
}
