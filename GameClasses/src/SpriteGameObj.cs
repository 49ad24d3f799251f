/*
 * Serves as the base for lightweight sprite objects: each holds position, rotation, scale, colour
 * and alpha plus an array of SpriteAnims, one of which is current. It also converts world
 * positions to screen positions through the camera. Static UpdateAll walks a fixed array, updates
 * each non-deleted object within horizontal range of the camera, hands out-of-range objects to
 * ExitedUpdateRange, and reports one past the last updated index, which DrawAll uses as its limit.
 * LoadContent must run before anything that reads midGame, such as LevelAccess, DrawScale, DrawPos
 * or the screen tests. Objects start with Deleted set, so UpdateAll skips them until a subclass
 * clears it.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

public class SpriteGameObj
{
    /// <summary>
    /// Ids are sequential from 0 in construction order, taken from a static counter.
    /// </summary>
    public int id;
    private static int idStaticIndex = 0;

    public static float dposXMult = 0.5f;
    public static bool dposXPos = true;

    public static float dposYMult = 0.5f;
    public static bool dposYPos = false;

    /// <summary>
    /// Extra multiplier PosToScreen applies after camera zoom. 1 leaves positions unchanged.
    /// </summary>
    public static float dposZMult = 1;
    public static bool dposZPos = false;
        

    protected int cellWidth = 1;
    protected int cellHeight = 1;
    /// <summary>
    /// Compared in UpdateAll against the zoomed horizontal distance from the camera.
    /// </summary>
    protected float updateRangeX = 1000.0f;

    // contains the owner of this object if there is an owner
    protected GameObj owner;
    protected Level level;

    protected Vector2 pos;
    protected Vector2 origin = Vector2.Zero;
    protected float angle;
    protected Vector2 scale = Vector2.One;

    protected float alpha = 1.0f;
    protected Color color = Color.White;

    private bool deleted = true;

    public GameObj Owner
    {
        get { return owner; }
        set { owner = value; }
    }

    public int CellWidth
    {
        get { return cellWidth; }
    }
    public int CellHeight
    {
        get { return cellHeight; }
    }

    public virtual Level LevelAccess
    {
        get { return midGame.actionLevel; }
    }

    public Vector2 Pos
    {
        get { return pos; }
        set { pos = value; }
    }

    public Vector2 DrawScale
    {
        get
        {
            return midGame.camInfo.Zoom * scale;
        }
    }



    public float UpdateRangeX
    {
        get { return updateRangeX; }
        set { updateRangeX = value; }
    }

    /// <summary>
    /// World Y points up and screen Y points down. Worked example: viewport 800×480, position (100,
    /// 50), camera (−100, 0) and zoom 2 give (0, 50) × 2 = (0, 100), which maps to screen (400, 240
    /// − 100) = (400, 140).
    /// </summary>
    public static Vector2 PosToScreen(GraphicsDeviceManager graphics, Vector2 drawPos, Vector2 camPos, float camZoom)
    {
        drawPos += camPos;
        drawPos *= camZoom;
        drawPos *= dposZMult;
        return new Vector2(0.5f * graphics.GraphicsDevice.Viewport.Width + drawPos.X, 0.5f * graphics.GraphicsDevice.Viewport.Height - drawPos.Y);
    }

    public Vector2 DrawPos(CamInfo camInfo)
    {
        Vector2 drawPos = PosToScreen(midGame.graphics, Pos, camInfo.Pos, camInfo.Zoom );

        return drawPos;
    }

    public Vector2 DrawPosCalc(Vector2 checkPos, CamInfo camInfo )
    {
        // Applies only the camera offset and zoom, without dposZMult, the viewport-centre shift or
        // the Y flip that DrawPos uses.
        Vector2 drawPos = (checkPos + camInfo.Pos) * camInfo.Zoom;

        return drawPos;
    }

    public Vector2 Origin
    {
        get { return origin; }
        set { origin = value; }
    }

    public float Angle
    {
        get { return angle; }
        set { angle = value; }
    }

    public Vector2 Scale
    {
        get { return scale; }
        set { scale = value; }
    }

    public float ScaleFloat
    {
        get { return scale.X; }
        set { scale = new Vector2(value, value); }
    }

    // Access the color--IT NO HAS THE RIGHT ALPHA
    public Color ColorAccess
    {
        get { return color; }
        set { color = value; }
    }

    public Color ColorAccessFull
    {
        // Takes RGB from color but replaces its alpha with the alpha field.
        get { return new Color(color.R / 255f, color.G / 255f, color.B / 255f, alpha); }
    }

    public bool Deleted
    {
        get { return deleted; }
        set { deleted = value; }
    } // I'm reusing this non-elegently for sucking efficient * hardcore-ness of evil

    public BlendState BlendMode
    {
        get { return blendMode; }
        set { blendMode = value; }
    }

    protected SpriteAnim currentAnim = null;
    protected BlendState blendMode = BlendState.AlphaBlend;

    protected bool damageThisFrame = false;

    protected int damageFlashFrameMax = 2;
    protected int damageFlashFrame = 0;
        
    public SpriteGameObj()
    {
        id = idStaticIndex;
        idStaticIndex++;
    }

    public virtual float DamageAmount
    {
        get { return 0; }
    }

    public virtual void TakeDamage(DamageInfo damage)
    {
        // Only positive damage starts the flash, setting the frame count to damageFlashFrameMax.
        if (damage.amount > 0)
        {
            damageThisFrame = true;
            damageFlashFrame = damageFlashFrameMax;
        }
    }

    // This is activated when this gameobj hits another gameobj
    public virtual void HittingObj(GameObj objHit, DamageInfo deliveredDamage, int newPlayerIndex)
    {
    }

    // This is so we can see what the right position is for enemies; 
    // NOT COLLISIONS! TO SEE THE POSITION THE COLLISIONS ARE CORRECT, SEE THE GAMEOBJ VERSION
    public virtual Vector2 GetCollPos()
    {
        return pos;
    }

    public virtual Vector2 GetMidPos()
    {
        // Treats pos as the top-left corner. For example, a 32×16 cell at scale 2 gives pos + (32,
        // 16).
        return pos + new Vector2(0.5f * scale.X * cellWidth, 0.5f * scale.Y * cellHeight);
    }

    public virtual void LoadContent(ContentManager content, MidGame newGame)
    {
        midGame = newGame;
    }

    protected MidGame midGame;
    public MidGame MidGameAccess { get { return midGame; } }

    /// <summary>
    /// currentMax is meant to be the count UpdateAll returns, so only that prefix of the array is
    /// visited. Null slots are skipped.
    /// </summary>
    public static void DrawAll(SpriteBatch batch, CamInfo camInfo, SpriteGameObj[] objList, int currentMax)
    {
        for (int i = 0; i < currentMax; i++)
        {
            if (objList[i] != null)
            {
                objList[i].Draw(batch, camInfo);
            }
        }
    }

    /// <summary>
    /// Worked example: object X 1500, camera X −200 and zoom 1 give distance 1300 &gt; 1000, so
    /// ExitedUpdateRange runs and Update does not. newMax drops trailing deleted, null and
    /// out-of-range slots, but such slots before the last updated one stay inside the count. With
    /// nothing updated it becomes 0.
    /// </summary>
    public static void UpdateAll(FrameTime frameTime, CamInfo camInfo, SpriteGameObj[] objList,
        ref int newMax, int newThreadIndex)
    {
        int lastUsedIndex = -1;
        SpriteGameObj currObj;

        for (int i = 0; i < objList.Length; i++)
        {
            currObj = objList[i];
            if (currObj != null)
            {
                if (!currObj.Deleted)
                {
                    // This takes an object and checks if it's in the screen; if it's not in the screen, it doesn't get updated
                    float xDist = currObj.Pos.X + camInfo.Pos.X;
                    xDist *= camInfo.Zoom;
                    float inRangeX = Math.Abs(xDist);

                    if (inRangeX > currObj.updateRangeX)
                    {
                        currObj.ExitedUpdateRange();
                    }
                    else
                    {
                        lastUsedIndex = i;
                        currObj.Update(frameTime, newThreadIndex);
                    }
                }
            }
        }

        newMax = lastUsedIndex + 1;
    }

    public virtual bool IsDead()
    {
        // The base type reports dead, so CollisionOn is false unless a subclass overrides IsDead.
        return true;
    }

    public virtual bool CollisionOn() { return !IsDead(); }

    public virtual void Draw(SpriteBatch batch, CamInfo camInfo)
    {
    }

    /// <summary>
    /// anims[index] must exist. It becomes the current animation and is restarted at the given
    /// speed.
    /// </summary>
    protected void PlayAnim(int index, float playSpeed)
    {
        currentAnim = anims[index];
        currentAnim.PlayAnim(playSpeed);
    }

    protected void StopAnim()
    {
        currentAnim.StopAnim();
    }

    public int GetAnimFrame()
    {
        return currentAnim.CurrentFrame;
    }

    public void RandomizeAnimFrame()
    {
        // Picks a frame in [0, NumFrames) using the level's random generator.
        currentAnim.CurrentFrame = LevelAccess.Rand.Next(currentAnim.NumFrames);
    }

    public void SetAnimFrame( int newFrameIndex)
    {
        currentAnim.CurrentFrame = newFrameIndex;
    }

    protected bool AnimDone()
    {
        return currentAnim.AnimDone();
    }

    protected SpriteAnim[] anims;

    /// <summary>
    /// Screen-space test with half a cell of margin on the left and top and a full cell on the
    /// right and bottom. For example, with cell width 64 and viewport width 800, x = −40 is outside
    /// (below −32) and x = 850 is inside (at most 864).
    /// </summary>
    public bool OutsideScreenTest(Vector2 testPos)
    {
        Vector2 minPos = new Vector2(-0.5f * cellWidth, - 0.5f * cellHeight);
        Vector2 maxPos = new Vector2(midGame.GraphicsDevice.Viewport.Width + cellWidth, midGame.GraphicsDevice.Viewport.Height + cellHeight);

        if (testPos.X < minPos.X || testPos.Y < minPos.Y || testPos.X > maxPos.X || testPos.Y > maxPos.Y)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Same test with a two-cell margin on every side.
    /// </summary>
    public bool OutsideScreenTestBig(Vector2 testPos)
    {
        Vector2 minPos = new Vector2(-2f * cellWidth, -2f * cellHeight);
        Vector2 maxPos = new Vector2(midGame.GraphicsDevice.Viewport.Width + 2f*cellWidth, midGame.GraphicsDevice.Viewport.Height + 2f*cellHeight);

        if (testPos.X < minPos.X || testPos.Y < minPos.Y || testPos.X > maxPos.X || testPos.Y > maxPos.Y)
        {
            return true;
        }

        return false;
    }

    public virtual void ExitedUpdateRange()
    {
    }

    /// <summary>
    /// Only advances the current animation. Subclasses call this first and then do their own work.
    /// </summary>
    public virtual void Update(FrameTime frameTime, int newThreadIndex)
    {
        if (currentAnim != null)
        {
            currentAnim.Update(frameTime);
        }
    }
}
