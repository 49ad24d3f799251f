/*
 * Level switch that slides up once when it is triggered or stood on, playing a sound and calling
 * activate, and then stays up. The state setter starts each state's animation, and Update moves
 * from sliding to up when the slide animation ends. Quick save and quick load write and read the
 * same fields in the same order.
 */
using Microsoft.Xna.Framework;
using System.IO;

[LevEditClass]
public class FloorSwitch : GameObj
{
    static float playSpeed = 0.5f;

    enum ANIMS
    {
        IDLE,
        SLIDE_UP,
        IDLE_UP,
    };

    enum STATES
    {
        IDLE,
        SLIDE_UP,
        IDLE_UP,
    };

    STATES currentState;

    protected float currentStateTime = 0.0f;

    public float CurrentStateTime
    {
        get { return currentStateTime; }
    }

    /// <summary>
    /// Setting a state zeroes the state time and starts that state's animation; IDLE also turns
    /// collision on.
    /// </summary>
    STATES CurrentState
    {
        set
        {
            currentState = value;
            currentStateTime = 0;
            switch (currentState)
            {
                case STATES.IDLE:
                    CollOn = true;
                    PlayAnim((int)ANIMS.IDLE, AnimBlend.defaultBlendTime, playSpeed);
                    break;

                case STATES.SLIDE_UP:
                    PlayAnim((int)ANIMS.SLIDE_UP, AnimBlend.defaultBlendTime, playSpeed);
                    break;

                case STATES.IDLE_UP:
                    PlayAnim((int)ANIMS.IDLE_UP, AnimBlend.defaultBlendTime, playSpeed);
                    break;
            }
        }

        get { return currentState; }
    }

    //Link info
    protected int triggerLink = -1;

    /// <summary>
    /// Editor link stored as an object id; PostLoad resolves it into triggerObj.
    /// </summary>
    [LevEditGameObjLink]
    public int TriggerLink
    {
        get { return triggerLink; }
        set { triggerLink = value; }
    }

    protected GameObj triggerObj = null;

    public override void Initialize(Level newLevel, Vector2 startPos, string objName)
    {
        base.Initialize(newLevel, startPos, objName);
        drawNodeName = "environment\\FloorSwitch";
        gameplayName = "environment\\FloorSwitch";
    }

    public override void PostLoad()
    {
        base.PostLoad();
        CollOn = true;

        level.FindGameObj(triggerLink, ref triggerObj);

        CurrentState = STATES.IDLE;
    }

    /// <summary>
    /// Any object that starts standing on the switch triggers it.
    /// </summary>
    public override void GroundForObjStart(GameObj newGuyStandingOnMe)
    {
        TriggerOn(0);
    }

    public override void TriggerOn(int number)
    {
        // Only an idle switch reacts, so a second trigger or another object stepping on does
        // nothing; nothing shown returns the switch to IDLE.
        if (currentState == STATES.IDLE)
        {
            PlaySound("Switch");
            CurrentState = STATES.SLIDE_UP;
            activate();
        }
    }

    public override void Update(FrameTime frameTime, int newThreadIndex)
    {
        base.Update(frameTime, newThreadIndex);

        switch (currentState)
        {
            case STATES.SLIDE_UP:
                // Moves to the resting up state once the slide animation has finished.
                if(AnimDone())
                    CurrentState = STATES.IDLE_UP;
                break;

        }

        GatherCollExtents(newThreadIndex);
    }

    public override void QuickSave(BinaryWriter fs)
    {
        // Values are written as text lines in a fixed order, which QuickLoad must read back in the
        // same order.
        saveId(fs);

        int intsafeCurrentState = (int)currentState;
        AnimNode.AddTextLine(fs, intsafeCurrentState.ToString());
        AnimNode.AddTextLine(fs, currentStateTime.ToString());
        saveDataForQuickload(fs);
        AnimNode.AddTextLine(fs, UpdateDead.ToString());
        AnimNode.AddTextLine(fs, Updated.ToString());

        AnimNode.AddTextLine(fs, triggered.ToString());
    }

    public override void QuickLoad(BinaryReader sr)
    {
        base.QuickLoad(sr);

        // The state is set before the state time is read, because the setter zeroes
        // currentStateTime.
        CurrentState = (STATES)AnimNode.ReadIntInternational(sr);
        currentStateTime = AnimNode.ReadFloatInternational(sr);
        loadDataForQuickload(sr);
        UpdateDead = AnimNode.ReadBool(sr);
        Updated = AnimNode.ReadBool(sr);

        triggered = AnimNode.ReadBool(sr);
    }
}
