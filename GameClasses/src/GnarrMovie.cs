/*
 * Scripted Gnarr that walks into a trigger volume, fires a linked object once, then heads for a
 * disappear volume and vanishes there. The level editor supplies the three link ids and the ready
 * flag through the attributed properties. PostLoad turns the ids into objects and volumes before
 * Update uses them.
 */
using Microsoft.Xna.Framework;

[LevEditClass]
public class GnarrMovie : GnarrBase
{
    [LevEditGameObjLink]
    public int SpecTriggerLink
    {
        get { return specTriggerLink; }
        set { specTriggerLink = value; }
    }

    [LevEditGameObjLink]
    public int SpecTriggerVolLink
    {
        get { return specTriggerVolLink; }
        set { specTriggerVolLink = value; }
    }

    [LevEditGameObjLink]
    public int DisappearVolLink
    {
        get { return disappearVolLink; }
        set { disappearVolLink = value; }
    }

    /// <summary>
    /// Setting this to true in the editor skips the trigger volume check, so the linked object
    /// fires on the first live update.
    /// </summary>
    [LevEditBool]
    public bool SpecTriggerObjReady
    {
        get { return specTriggerObjReady; }
        set { specTriggerObjReady = value; }
    }

    public GnarrMovie()
    {
    }

    public override void PostLoad()
    {
        base.PostLoad();
        RemoveBlood();
        specTriggerObj = ConnectObj(specTriggerLink);
        specTriggerVol = ConnectVolume(specTriggerVolLink);
        disappearVol = ConnectVolume(disappearVolLink);
        canSwipe = false;
    }

    public override void LevelDestroy()
    {
        base.LevelDestroy();
        targetAttackObj = null;
    }

    /// <summary>
    /// Once the trigger has fired, the attack target becomes the disappear volume instead of the
    /// one the base class would choose.
    /// </summary>
    public override void FindAttackTarget()
    {
        if (specTriggered)
        {
            targetAttackObj = disappearVol;
        }
        else
        {
            base.FindAttackTarget();
        }
    }

    public override void Update(FrameTime frameTime, int newThreadIndex)
    {
        base.Update(frameTime, newThreadIndex);
        if (!IsDead())
        {
            // Entering the trigger volume only marks it ready. The trigger fires on the next
            // update, and specTriggered limits it to a single call.
            if (!specTriggerObjReady)
            {
                if (ObjInVolume(specTriggerVol, this))
                {
                    specTriggerObjReady = true;
                }
            }
            else if (!specTriggered)
            {
                specTriggered = true;
                specTriggerObj.TriggerOn(0);
            }
            if (ObjInVolume(disappearVol, this))
            {
                PlaySpawnEffect();
                Die();
                // Cleared after Die, so FindAttackTarget has no disappear volume left to return.
                disappearVol = null;
            }
        }
    }

    private GameObj specTriggerObj = null;
    protected int specTriggerLink = -1;
    private Volume specTriggerVol = null;
    protected int specTriggerVolLink = -1;
    private Volume disappearVol = null;
    protected int disappearVolLink = -1;
    private bool specTriggered = false;
    private bool specTriggerObjReady = false;
}
