using System;
using System.Globalization;
using System.IO;
using Microsoft.Xna.Framework;

/// <summary>
/// The camera. Pos holds the negated centre of the view. Each frame PrepView clears the points
/// gathered for the view, the game objects add points (ConsiderForView, Lock*), and PostUpdate
/// moves Pos and Zoom toward the view that frames them.
/// Data block (Load/Save): four text lines, position X, position Y, zoom, minimum level zoom.
/// </summary>
public class CamInfo
{
    public static CamInfo thisCamInfo;
    public static Vector2 lookPos;
    public static float gameStartZoom = 0.6f;
    public static float gameZoomMinDebug = 0.1f;
    public static float gameZoomMaxDebug = 0.8f;

    // Space kept around the framed points, in world units.
    public static float viewMargin = 600f;
    // Part of the remaining distance covered per 16 ms, normal and fast follow.
    public static float followRate = 0.1f;
    public static float fastFollowRate = 0.3f;
    // Part of the mouse offset from the hero that the view leans toward.
    public static float screenPosLean = 0.25f;

    public float levelZoomMin = 0.2f;
    public float UpdateModifier = 1f;
    public bool FirstGameZoom;

    private Vector2 viewMin, viewMax;
    private int viewCount;
    private bool lockX, lockY;
    private float lockXPos, lockYPos;
    private bool zoomLocked;
    private float lockedZoom;
    private float yOffset;
    private float offsetAngle;
    private bool fastFollow;
    private Vector2 screenDir;
    private float shakeSpeed, shakeDist, shakeTime, shakeTimeMax, shakeAngle;
    private Vector2 shakeOffset;

    public CamInfo()
    {
        Zoom = gameStartZoom;
    }

    public Vector2 Pos { get; set; }

    public float Zoom { get; set; }

    public void PrepView()
    {
        viewCount = 0;
        lockX = false;
        lockY = false;
        fastFollow = false;
        screenDir = Vector2.Zero;
    }

    public void ConsiderForView(Vector2 checkPos, bool isHero)
    {
        if (viewCount == 0)
        {
            viewMin = checkPos;
            viewMax = checkPos;
        }
        else
        {
            viewMin = Vector2.Min(viewMin, checkPos);
            viewMax = Vector2.Max(viewMax, checkPos);
        }
        viewCount++;
    }

    public void LockView(Vector2 pos)
    {
        LockViewX(pos.X);
        LockViewY(pos.Y);
    }

    public void LockViewX(float x)
    {
        lockX = true;
        lockXPos = x;
    }

    public void LockViewY(float y)
    {
        lockY = true;
        lockYPos = y;
    }

    public void LockGameZoom(float zoom)
    {
        zoomLocked = true;
        lockedZoom = zoom;
    }

    public void UnlockGameZoom()
    {
        zoomLocked = false;
    }

    public void ForceZoomMin(float zoom)
    {
        levelZoomMin = zoom;
    }

    public void SetYOffset(float newYOffset)
    {
        yOffset = newYOffset;
    }

    public void SetOffsetAngle(float angle)
    {
        offsetAngle = angle;
    }

    public void SetFastFollow()
    {
        fastFollow = true;
    }

    public void ScreenPos(Vector2 newScreenDir)
    {
        screenDir = newScreenDir;
    }

    /// <summary>
    /// Shakes the view for newShakeTime ms: an offset of up to newDist that turns newSpeed radians
    /// per 16 ms and fades out.
    /// </summary>
    public void Shake(Random rand, float newSpeed, float newDist, float newShakeTime)
    {
        shakeSpeed = newSpeed;
        shakeDist = newDist;
        shakeTime = newShakeTime;
        shakeTimeMax = newShakeTime;
        shakeAngle = (float)(rand.NextDouble() * MathHelper.TwoPi);
    }

    public void Reset()
    {
        PrepView();
        zoomLocked = false;
        yOffset = 0;
        offsetAngle = 0;
        lookPos = Vector2.Zero;
        // A level starts with the default update range (a quick load then sets the saved one).
        UpdateModifier = 1f;
    }

    public void PostUpdate(FrameTime frameTime)
    {
        if (viewCount == 0 && lockX == false && lockY == false)
        {
            return;
        }

        Vector2 centre = -Pos;
        float targetZoom = Zoom;
        if (viewCount > 0)
        {
            centre = (viewMin + viewMax) * 0.5f;
            Vector2 size = viewMax - viewMin + new Vector2(viewMargin);
            targetZoom = Math.Min(Quad.graphicsSize.X / size.X, Quad.graphicsSize.Y / size.Y);
            targetZoom = Math.Min(targetZoom, gameStartZoom);
        }
        if (zoomLocked == true)
        {
            targetZoom = lockedZoom;
        }
        if (targetZoom < levelZoomMin)
        {
            targetZoom = levelZoomMin;
        }

        if (lockX == true)
        {
            centre.X = lockXPos;
        }
        if (lockY == true)
        {
            centre.Y = lockYPos;
        }
        centre += yOffset * new Vector2(-(float)Math.Sin(offsetAngle), (float)Math.Cos(offsetAngle));
        centre += screenDir * screenPosLean;

        float step = frameTime.GetStep();
        float rate = (fastFollow == true) ? fastFollowRate : followRate;
        float amount = 1f - (float)Math.Pow(1f - rate, step / 16f);
        Vector2 basePos = Vector2.Lerp(Pos - shakeOffset, -centre + lookPos, amount);
        Zoom = MathHelper.Lerp(Zoom, targetZoom, amount);

        shakeOffset = Vector2.Zero;
        if (shakeTime > 0)
        {
            shakeTime -= step;
            shakeAngle += shakeSpeed * step / 16f;
            shakeOffset = shakeDist * Math.Max(shakeTime, 0) / shakeTimeMax * new Vector2((float)Math.Cos(shakeAngle), (float)Math.Sin(2 * shakeAngle));
        }
        Pos = basePos + shakeOffset;
    }

    public void Load(ByteArray sr, bool removeCamToo)
    {
        float x = AnimNode.ReadFloat(sr);
        float y = AnimNode.ReadFloat(sr);
        float zoom = AnimNode.ReadFloat(sr);
        float zoomMin = AnimNode.ReadFloat(sr);

        // Draw nodes carry the camera they were edited with; only a level (or the editor) takes
        // it over.
        if (removeCamToo == true)
        {
            Pos = new Vector2(x, y);
            Zoom = zoom;
            levelZoomMin = zoomMin;
        }
    }

    public void Save(FileStream fs)
    {
        AnimNode.AddTextLine(fs, Pos.X.ToString(CultureInfo.InvariantCulture));
        AnimNode.AddTextLine(fs, Pos.Y.ToString(CultureInfo.InvariantCulture));
        AnimNode.AddTextLine(fs, Zoom.ToString(CultureInfo.InvariantCulture));
        AnimNode.AddTextLine(fs, levelZoomMin.ToString(CultureInfo.InvariantCulture));
    }
}
