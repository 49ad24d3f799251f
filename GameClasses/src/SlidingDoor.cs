/*
 * Runs a level door as a four-state machine: closed, sliding open, open and sliding closed. Each
 * frame, Update gathers open or close requests from four sources: linked objects turning active,
 * linked enemies dying, an optional delay after closing, and the OverrideOpenTest hook. It then
 * starts a slide through TriggerOn or TriggerOff. Assigning CurrentState resets the state timer
 * and picks the animation clip, and a slide ends when its clip finishes. While sliding, a stone
 * sound is kept at a distance-based volume, and a closing door deals heavy damage to what it hits.
 * QuickSave and QuickLoad store the state, timer and remaining links as text lines in a fixed
 * order.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using System.IO;

[LevEditClass()]
public class SlidingDoor : GameObj
{
    /// <summary>
    /// Animation speed for every clip; the closing slide plays the opening clip at -playSpeed, that
    /// is, backwards.
    /// </summary>
    private static float playSpeed = 0.7f;
    /// <summary>
    /// Number of open and close link slots; the editor exposes two of each through OpenLink1/2 and
    /// CloseLink1/2.
    /// </summary>
    protected static int numOpens = 2;
    protected static int numCloses = 2;

    protected float currentStateTime = 0f;
    private SlidingDoor.STATES currentState;
    private bool slidesUp = true;
    /// <summary>
    /// While above or equal to 1, counts down in the closed state and opens the door when it
    /// reaches 1; it is then set to 0 so it fires only once.
    /// </summary>
    private float openAfterCloseTimeMS = 0f;

    /// <summary>
    /// Editor object ids for the open links, resolved into openLinks in PostLoad; a used link is
    /// set to -1 so it fires only once.
    /// </summary>
    protected int[] opens = new int[SlidingDoor.numOpens];
    protected GameObj[] openLinks = new GameObj[SlidingDoor.numOpens];
    protected int[] closes = new int[SlidingDoor.numCloses];
    protected GameObj[] closeLinks = new GameObj[SlidingDoor.numCloses];

    protected bool startOpen = false;

    /// <summary>
    /// Ids of enemies whose death closes or opens the door; -1 means none.
    /// </summary>
    protected int deadEnemyLinkClose = -1;
    protected GameObj deadEnemyObjClose = null;
    protected int deadEnemyLinkOpen = -1;
    protected GameObj deadEnemyObjOpen = null;

    /// <summary>
    /// Cue for the current slide; replaced on each trigger and stopped when the door comes to rest,
    /// leaves update range or the level is destroyed.
    /// </summary>
    private Microsoft.Xna.Framework.Audio.Cue moveSound;

    public SlidingDoor()
    {
    }

    public float CurrentStateTime
    {
        get
        {
            return this.currentStateTime;
        }
    }

    /// <summary>
    /// Setting the state also zeroes currentStateTime and starts the matching clip: 0 when closed,
    /// 1 or 3 while sliding (upward or downward door), and 2 or 4 when open. Only the closed state
    /// turns collision on; both idle states stop the slide sound.
    /// </summary>
    private SlidingDoor.STATES CurrentState
    {
        get
        {
            return this.currentState;
        }
        set
        {
            this.currentState = value;
            this.currentStateTime = 0.0f;
            switch (this.currentState)
            {
                case SlidingDoor.STATES.IDLE_CLOSED:
                    this.CollOn = true;
                    if (this.moveSound != null)
                    {
                        this.StopSound(ref this.moveSound);
                    }
                    this.PlayAnim(0, AnimBlend.defaultBlendTime, playSpeed);
                    break;
                case SlidingDoor.STATES.SLIDE_OPEN:                    
                    if (this.slidesUp)
                    {
                        this.PlayAnim(1, AnimBlend.defaultBlendTime, playSpeed);
                    }
                    else
                    {
                        this.PlayAnim(3, AnimBlend.defaultBlendTime, playSpeed);
                    }
                    break;
                case SlidingDoor.STATES.SLIDE_CLOSED:                    
                    if (this.slidesUp)
                    {
                        // Plays the opening clip in reverse, so closing retraces the opening
                        // motion.
                        this.PlayAnim(1, AnimBlend.defaultBlendTime, -playSpeed);
                    }
                    else
                    {
                        this.PlayAnim(3, AnimBlend.defaultBlendTime, -playSpeed);
                    }
                    break;
                case SlidingDoor.STATES.IDLE_OPEN:
                    this.StopSound(ref this.moveSound);
                    if (this.slidesUp)
                    {
                        this.PlayAnim(2, AnimBlend.defaultBlendTime, playSpeed);
                    }
                    else
                    {
                        this.PlayAnim(4, AnimBlend.defaultBlendTime, playSpeed);
                    }
                    break;
            }
        }
    }

    [LevEditBool()]
    public bool SlidesUp
    {
        get
        {
            return this.slidesUp;
        }
        set
        {
            this.slidesUp = value;
        }
    }

    [LevEditFloat()]
    public float OpenAfterCloseTimeMS
    {
        get
        {
            return this.openAfterCloseTimeMS;
        }
        set
        {
            this.openAfterCloseTimeMS = value;
        }
    }

    public override void Initialize(Level newLevel, Microsoft.Xna.Framework.Vector2 startPos, string objName)
    {
        base.Initialize(newLevel, startPos, objName);
        this.drawNodeName = "environment\\door";
        this.gameplayName = "environment\\door";
    }

    /// <summary>
    /// An id of 0 is reported to the editor as -1, meaning no link.
    /// </summary>
    [LevEditGameObjLinkAttribute]
    public int OpenLink1
    {
        get
        {
            if (this.opens[0] == 0)
                return -1;
            return this.opens[0];
        }
        set
        {
            this.opens[0] = value;
        }
    }

    [LevEditGameObjLinkAttribute]
    public int OpenLink2
    {
        get
        {
            if (this.opens[1] == 0)
                return -1;
            return this.opens[1];
        }
        set
        {
            this.opens[1] = value;
        }
    }

    [LevEditGameObjLinkAttribute]
    public int CloseLink1
    {
        get
        {
            if (this.closes[0] == 0)
                return -1;
            return this.closes[0];
        }
        set
        {
            this.closes[0] = value;
        }
    }

    [LevEditGameObjLinkAttribute]
    public int CloseLink2
    {
        get
        {
            if (this.closes[1] == 0)
                return -1;
            return this.closes[1];
        }
        set
        {
            this.closes[1] = value;
        }
    }

    [LevEditBool()]
    public bool StartOpen
    {
        get
        {
            return this.startOpen;
        }
        set
        {
            this.startOpen = value;
        }
    }


    [LevEditGameObjLinkAttribute]
    public int DeadEnemyCloseLink
    {
        get
        {
            return this.deadEnemyLinkClose;
        }
        set
        {
            this.deadEnemyLinkClose = value;
        }
    }

    [LevEditGameObjLinkAttribute]
    public int DeadEnemyOpenLink
    {
        get
        {
            return this.deadEnemyLinkOpen;
        }
        set
        {
            this.deadEnemyLinkOpen = value;
        }
    }

    /// <summary>
    /// Turns collision on and enters the closed state, then resolves every link id above zero to
    /// its object; dead-enemy ids are resolved without that check. A door set to start open then
    /// switches straight to the open state.
    /// </summary>
    public override void PostLoad()
    {
        base.PostLoad();
        this.CollOn = true;
        this.CurrentState = SlidingDoor.STATES.IDLE_CLOSED;

        for (int i = 0; i < opens.Length; i++)
        {
            if (opens[i] > 0)
            {
                openLinks[i] = ConnectObj(opens[i]);
            }
        }
        for (int i = 0; i < closes.Length; i++)
        {
            if (closes[i] > 0)
            {
                closeLinks[i] = ConnectObj(closes[i]);
            }
        }

        this.deadEnemyObjClose = this.ConnectObj(this.DeadEnemyCloseLink);
        this.deadEnemyObjOpen = this.ConnectObj(this.DeadEnemyOpenLink);

        if (startOpen)
        {
            this.CurrentState = SlidingDoor.STATES.IDLE_OPEN;
        }
    }

    /// <summary>
    /// Starts opening only from the closed or closing state; a door already open or opening ignores
    /// the trigger, so repeated triggers do not restart the sound. The number argument is not used.
    /// </summary>
    public override void TriggerOn(int number)
    {
        if (this.currentState == SlidingDoor.STATES.IDLE_CLOSED || this.currentState == SlidingDoor.STATES.SLIDE_CLOSED)
        {
            StopSound(ref moveSound);
            moveSound = PlaySoundFull("DoorStoneSmall");
            // Volume starts at zero and is set by SetVolume on the next sliding frame, which stops
            // a full-volume blip when the door is far away. With sound off there is no cue.
            if (moveSound != null)
                moveSound.SetVariable("setVolume", 0f);
            this.CurrentState = SlidingDoor.STATES.SLIDE_OPEN;
        }
    }

    /// <summary>
    /// Mirror of TriggerOn: after base.TriggerOff runs, starts closing only from the open or
    /// opening state.
    /// </summary>
    public override void TriggerOff(int number)
    {
        base.TriggerOff(number);
        if (this.currentState == SlidingDoor.STATES.IDLE_OPEN || this.currentState == SlidingDoor.STATES.SLIDE_OPEN)
        {
            StopSound(ref moveSound);
            moveSound = PlaySoundFull("DoorStoneSmall");
            if (moveSound != null)
                moveSound.SetVariable("setVolume", 0f);
            this.CurrentState = SlidingDoor.STATES.SLIDE_CLOSED;
        }
    }

    public override void ExitedUpdateRange()
    {
        base.ExitedUpdateRange();
        this.StopSound(ref this.moveSound);
    }

    public override void LevelDestroy()
    {
        base.LevelDestroy();
        this.StopSound(ref this.moveSound);
    }

    /// <summary>
    /// Volume falls from 1 at the door to GameObj.defaultVolume at soundDistSquared, linearly in
    /// squared distance. For example, at half of soundDistSquared the volume is defaultVolume plus
    /// half of (1 - defaultVolume). The camera position is negated to get the point measured from.
    /// </summary>
    private void SetVolume()
    {
        Vector2 pos = -this.CamAccess.Pos;
        Microsoft.Xna.Framework.Audio.Cue cue = this.moveSound;
        if (cue != null)
        {
            this.distSquaredToTarget = Vector2.DistanceSquared(pos, this.Pos);
            if (this.distSquaredToTarget > GameObj.soundDistSquared)
                this.distSquaredToTarget = GameObj.soundDistSquared;
            float distFraction = this.distSquaredToTarget / GameObj.soundDistSquared;
            float volumeAdd = (1f - distFraction) * (1f - GameObj.defaultVolume);
            cue.SetVariable("setVolume", GameObj.defaultVolume + volumeAdd);
        }
    }

    /// <summary>
    /// Uses the calling thread's collision scratch objects, reset first so a hit from an earlier
    /// test is not reused. Only the object found by this one test is hit, taking 10000 slash damage
    /// credited to the door.
    /// </summary>
    private void DamageEnemiesWhileSliding(int newThreadIndex)
    {
        CollSharedInfo shared = CollSharedInfo.collShared[newThreadIndex];
        shared.generalCollHit.Reset();      

        this.level.ObjColl((GameObj)this, 16, CollNode.ALL_HIT_FLAGS, (CollHit)shared.generalCollHit);

        if (shared.generalCollHit.hit)
        {
            shared.damageInfo.Setup(10000, shared.generalCollHit.pos, shared.generalCollHit.normal, shared.generalCollHit.collNode, DamageInfo.Style.SLASH, (GameObj)this);
            GameObj shotObj = (GameObj)shared.generalCollHit.gameObj;
            bool kill = shotObj.DamageHit(shared.damageInfo);
        }   
    }

    /// <summary>
    /// Hook for subclasses, called after every built-in check in Update; an override may change
    /// whether the door should open, but it must also set changeSet for that to take effect.
    /// </summary>
    public virtual void OverrideOpenTest(ref bool shouldOpen, ref bool changeSet)
    {
    }
    

    /// <summary>
    /// Order each frame: gather link requests, run the closed-state delay, apply dead-enemy links
    /// and the override hook, trigger a slide if a request was made, then advance any slide and
    /// refresh collision extents.
    /// </summary>
    public override void Update(FrameTime frameTime, int newThreadIndex)
    {
        base.Update(frameTime, newThreadIndex);
        // itShouldOpen only matters when changedSet is set, so the startOpen default never
        // triggers a slide by itself.
        bool itShouldOpen = startOpen;
        bool changedSet = false;
        // Links are checked in the order open 1, close 1, open 2, close 2, and at most one is
        // consumed per frame; the consumed link is cleared so it cannot fire again.
        for (int i = 0; i < numOpens; i++)
        {
            if (openLinks[i] != null && openLinks[i].isActive())
            {
                itShouldOpen = true;
                openLinks[i] = null;
                opens[i] = -1;
                changedSet = true;
                break;
            }
            else if (i < closeLinks.Length && closeLinks[i] != null && closeLinks[i].isActive())
            {
                itShouldOpen = false;
                closeLinks[i] = null;
                closes[i] = -1;
                changedSet = true;
                break;
            }
        }

        switch (this.currentState)
        {
            case SlidingDoor.STATES.IDLE_CLOSED:
                // Counts down only while fully closed. For example, 500 with steps of 16 reaches 1
                // or less after 32 frames, and the door then opens.
                if (openAfterCloseTimeMS >= 1)
                {
                    openAfterCloseTimeMS -= frameTime.GetStep();
                    if (openAfterCloseTimeMS <= 1f)
                    {
                        openAfterCloseTimeMS = 0;
                        itShouldOpen = true;
                        changedSet = true;
                    }
                }
                break;
            case SlidingDoor.STATES.IDLE_OPEN:
                break;
            default:
                break;
        }

        if (this.deadEnemyObjOpen != null && this.deadEnemyObjOpen.IsDead())
        {
            itShouldOpen = true;
            this.deadEnemyObjOpen = null;
            this.deadEnemyLinkOpen = -1;
            changedSet = true;
        }
        // Checked after the open test, so if both linked enemies die on the same frame the door
        // closes.
        if (this.deadEnemyObjClose != null && this.deadEnemyObjClose.IsDead())
        {
            itShouldOpen = false;
            deadEnemyObjClose = null;
            deadEnemyLinkClose = -1;
            changedSet = true;
        }

        OverrideOpenTest(ref itShouldOpen, ref changedSet);

        // A request matching the current direction is ignored, such as an open request on a door
        // already opening.
        if (changedSet)
        {
            if (itShouldOpen)
            {
                if (this.currentState == STATES.IDLE_CLOSED || this.currentState == STATES.SLIDE_CLOSED)
                {
                    TriggerOn(0);
                }
            }
            else
            {
                if (this.currentState == STATES.IDLE_OPEN || this.CurrentState == STATES.SLIDE_OPEN)
                {
                    TriggerOff(0);
                }
            }
        }

        // Only a closing door damages what it touches; each slide switches to its idle state once
        // its clip has finished.
        switch (this.currentState)
        {
            case SlidingDoor.STATES.SLIDE_CLOSED:
                this.SetVolume();
                DamageEnemiesWhileSliding(newThreadIndex);
                if (this.AnimDone())
                {
                    this.CurrentState = SlidingDoor.STATES.IDLE_CLOSED;
                }                
                break;
            case SlidingDoor.STATES.SLIDE_OPEN:
                this.SetVolume();
                if (this.AnimDone())
                {
                    this.CurrentState = SlidingDoor.STATES.IDLE_OPEN;
                }          
                break;
        }

        GatherCollExtents(newThreadIndex);
    }

    /// <summary>
    /// Writes text lines in the exact order QuickLoad reads them back; links that have already
    /// fired are saved as -1.
    /// </summary>
    public override void QuickSave(BinaryWriter fs)
    {
        this.saveId(fs);
        int i = (int)this.currentState;
        AnimNode.AddTextLine(fs, i.ToString());
        AnimNode.AddTextLine(fs, this.currentStateTime.ToString());

        saveDataForQuickload(fs);
        AnimNode.AddTextLine(fs, UpdateDead.ToString());
        AnimNode.AddTextLine(fs, Updated.ToString());

        for (int n = 0; n < this.opens.Length; n++)
        {
            AnimNode.AddTextLine(fs, this.opens[n].ToString());
        }
        for (int n = 0; n < this.closes.Length; n++)
        {
            AnimNode.AddTextLine(fs, this.closes[n].ToString());
        }
        AnimNode.AddTextLine(fs, this.deadEnemyLinkClose.ToString());
        AnimNode.AddTextLine(fs, this.deadEnemyLinkOpen.ToString());
        AnimNode.AddTextLine(fs, this.OpenAfterCloseTimeMS.ToString());
        
    }

    /// <summary>
    /// Setting CurrentState zeroes the timer and blends in a clip, so the current clip is then
    /// replayed with zero blend time and the saved timer is restored afterwards. Links are resolved
    /// again from the saved ids.
    /// </summary>
    public override void QuickLoad(BinaryReader sr)
    {
        base.QuickLoad(sr);
        this.CurrentState = (SlidingDoor.STATES)AnimNode.ReadIntInternational(sr);
        this.PlayAnim(this.CurrentAnimIndex(), 0f, currentClipData.playSpeed);
        this.currentStateTime = AnimNode.ReadFloatInternational(sr);

        loadDataForQuickload(sr);
        UpdateDead = AnimNode.ReadBool(sr);
        Updated = AnimNode.ReadBool(sr);

        for (int n = 0; n < this.opens.Length; n++)
        {
            this.opens[n] = AnimNode.ReadIntInternational(sr);
            openLinks[n] = ConnectObj(this.opens[n]);
        }
        for (int n = 0; n < this.closes.Length; n++)
        {
            this.closes[n] = AnimNode.ReadIntInternational(sr);
            closeLinks[n] = ConnectObj(this.closes[n]);
        }

        this.deadEnemyLinkClose = AnimNode.ReadIntInternational(sr);
        this.deadEnemyObjClose = this.ConnectObj(this.deadEnemyLinkClose);
        this.deadEnemyLinkOpen = AnimNode.ReadIntInternational(sr);
        this.deadEnemyObjOpen = this.ConnectObj(this.deadEnemyLinkOpen);        
        this.OpenAfterCloseTimeMS = AnimNode.ReadFloatInternational(sr);
        
    }

    /// <summary>
    /// Clip indices that CurrentState's setter passes to PlayAnim as plain numbers.
    /// </summary>
    private enum ANIMS : int
    {
        IDLE = 0,
        SLIDE_UP = 1,
        IDLE_UP = 2,
        SLIDE_DOWN = 3,
        IDLE_DOWN = 4,
    }

    /// <summary>
    /// QuickSave stores these as their int values, so the numbers must stay stable.
    /// </summary>
    private enum STATES : int
    {
        IDLE_CLOSED = 0,
        SLIDE_OPEN = 1,
        IDLE_OPEN = 2,
        SLIDE_CLOSED = 3,
    }
}
