/*
 * A GameObj whose per-frame update can bypass the base path. When FrameTimeNoMod is set, Update
 * calls UpdateNoMod instead of the base Update. Initialize clears the draw node name after base
 * initialization.
 */
using Microsoft.Xna.Framework;

public class ControlledEffect : GameObj
{
    protected bool frameTimeNoMod = false;

    public bool FrameTimeNoMod
    {
        get {
            return frameTimeNoMod;
        }
        set {
            frameTimeNoMod = value;
        }
    }

    //-----------------------------------------------------------------------------
    // Initialize()
    //-----------------------------------------------------------------------------
    public override void Initialize(Level newLevel, Vector2 startPos, string objName)
    {
        base.Initialize(newLevel, startPos, objName);

        // Cleared after base.Initialize, so any name set there is dropped. Subclasses such as
        // HeroReticule assign their own afterwards.
        drawNodeName = string.Empty;
    }

    //-----------------------------------------------------------------------------
    // Update()
    //-----------------------------------------------------------------------------
    public override void Update(FrameTime frameTime, int newThreadIndex)
    {
        // Checked every frame, so the flag can be switched at any time.
        if (frameTimeNoMod)
        {
            UpdateNoMod(frameTime, newThreadIndex);
        }
        else
        {
            base.Update(frameTime, newThreadIndex);
        }
    }
}
