/*
 * Runs a volcano as a state machine: dormant and hidden, erupting, or hot. A linked activation
 * object starts it dormant, and it wakes when that object becomes active and no shut-off object is
 * active. With no link it starts hot. Erupting plays the FLY clip. Once that clip ends,
 * fallDelayTimer counts 2000 ms, then the volcano activates and goes hot, playing IDLE. While hot
 * it stays active for a time that depends on difficulty, goes inactive after that, and erupts
 * again after 12000 ms in the state. An active shut-off object sends it back to dormant from any
 * other state.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using System.IO;

namespace GameClasses
{
  [LevEditClass]
  public class Volcano : EnvObj
  {
    private float currentStateTime = 0;

    enum ANIMS
    {
      IDLE,
      FLY,
    };

    enum STATES
    {
      DORMANT,
      HOT,
      ERUPTING,
    };

    STATES currentState = STATES.DORMANT;
    /// <summary>
    /// Each state change resets currentStateTime and starts that state's clip. This is why
    /// QuickLoad sets the state before it restores the time and frame.
    /// </summary>
    STATES CurrentState 
    { 
        get{return currentState;}
        set
        {
            currentStateTime = 0;
            currentState = value;

            switch (value)
            {
                case STATES.DORMANT:
                    DrawOn = false;
                    break;
                case STATES.ERUPTING:
                    // Clip 1 is FLY and clip 0 is IDLE, following the ANIMS order. Both play at
                    // 0.2 speed.
                    PlayAnim((int)1, AnimBlend.defaultBlendTime, 0.2f);
                    // The fall delay restarts on every eruption, so each landing waits the full
                    // 2000 ms after the clip ends.
                    fallDelayTimer.reset();
                    break;
                case STATES.HOT:
                    PlayAnim((int)0, AnimBlend.defaultBlendTime, 0.2f);
                    break;
            }
        }
    }

    // used only in editor.
    public override void Initialize(Level newLevel, Vector2 startPos, string objName)
    {
        base.Initialize(newLevel, startPos, objName);
        drawNodeName = "Environment\\volcano_explode";
        gameplayName = "Environment\\volcano_explode";
    }

    [LevEditGameObjLink]
    public int activationLink
    {
        get { return triggerLink; }
        set { triggerLink = value; }
    }

    [LevEditGameObjLink]
    public int ShutOffLink
    {
        get { return shutoffLink; }
        set { shutoffLink = value; }
    }

    protected int triggerLink = -1;
    protected GameObj triggerObj = null;

    protected int shutoffLink = -1;
    protected GameObj shutOffVol = null;

    public override void PostLoad()
    {
        base.PostLoad();
        GatherCollExtents(loadingThreadIndex);
        triggerObj = ConnectObj(triggerLink);
        if (triggerObj != null)
        {
            CurrentState = STATES.DORMANT;
        }
        else
        {
            CurrentState = STATES.HOT;
        }

        shutOffVol = ConnectObj(shutoffLink);

        // Difficulty indexes a five-entry table, so it must lie in 0 to 4.
        shootFireballsTime = shootTime[MidGameAccess.Difficulty];
    }

    public DelayTimer fallDelayTimer = new DelayTimer(2000);
    public DelayTimer timeBetweenEruptions = new DelayTimer(5000);

    // time that it should shoot fire balls.
    float shootFireballsTime = shootTime[1];
    /// <summary>
    /// Milliseconds of activity while hot. For example, 6000 gives 6000 ms active and 6000 ms
    /// inactive before the next eruption at 12000. Entries of 12000 keep it active for the whole
    /// hot period.
    /// </summary>
    static float[] shootTime = new float[5] { 6000, 7000, 6000, 12000, 12000 };


    public override void Update(FrameTime frameTime, int newThreadIndex)
    {
        base.Update(frameTime, newThreadIndex);

        // Counts before the state logic, and is reset by any state change made during this update.
        currentStateTime += frameTime.GetStep();

        if (CurrentState != STATES.DORMANT )
        {
            if (shutOffVol != null)
            {
                if (shutOffVol.isActive())
                {
                    deactivate();
                    CurrentState = STATES.DORMANT;
                }
            }
        }

        switch (currentState)
        {
            case STATES.DORMANT:
                // The shut-off test is repeated here so that an active shut-off object also blocks
                // waking up.
                if (triggerObj != null && triggerObj.isActive() && !(shutOffVol != null && shutOffVol.isActive()))
                {
                    DrawOn = true;
                    CurrentState = STATES.ERUPTING;
                }
                break;
            case STATES.ERUPTING:
                // The fall delay only advances once the eruption clip has finished.
                if (AnimDone() )
                {
                    fallDelayTimer.update(frameTime);
                    if (fallDelayTimer.isReady())
                    {
                        activate();
                        CurrentState = STATES.HOT;
                    }
                }
                break;
            case STATES.HOT:
                // Checked every frame, so deactivate keeps being called until the state changes.
                if (currentStateTime > shootFireballsTime)
                {
                    deactivate();
                }

                if (currentStateTime > 12000)
                {
                    CurrentState = STATES.ERUPTING;
                }
                break;
        }
    }

    public override void QuickSave(BinaryWriter fs)
    {
        saveId(fs);

        // Fields are written in the order QuickLoad reads them. Both delay timers save their own
        // state.
        GameObj.write(fs, (int)currentState);
        GameObj.write(fs, DrawOn);
        GameObj.write(fs, currentStateTime);
        GameObj.write(fs, GetAnimFrame());
        GameObj.write(fs, isActive());
        fallDelayTimer.saveState(fs);
        timeBetweenEruptions.saveState(fs);
    }

    public override void QuickLoad(BinaryReader sr)
    {
        int state = 0;
        GameObj.read(sr, ref state);
        // This call replays the state's side effects, such as starting a clip. The values loaded
        // next overwrite the time, frame and drawing flag.
        this.CurrentState = (STATES)state;

        bool drawOn = false;
        GameObj.read(sr, ref drawOn);
        this.DrawOn = drawOn;

        GameObj.read(sr, ref this.currentStateTime);

         float animFrame = 0;
        GameObj.read(sr, ref animFrame);
        // Sets the frame after the state's clip has started, so it applies to that clip.
        this.SetAnimFrame(animFrame);

        bool active = false;
        GameObj.read(sr, ref active);
        if (active)
        {
            activate();
        }
        else
        {
            deactivate();
        }
        fallDelayTimer.loadState(sr);
        timeBetweenEruptions.loadState(sr);
    }
  }


}
