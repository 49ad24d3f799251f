/*
 * Base for pickups and pooled projectiles. For pickups, INIT gathers collision extents and becomes
 * FLOATING on the next update; a FLOATING pickup is visible and can be touched. PickedUpBase moves
 * it to PICKEDUP, after which it either dies or goes DORMANT. A dormant pickup returns to INIT
 * once its respawn time, trigger object and appear delay allow it. Projectile subclasses reuse
 * instances through Fire, the ManyList pool and Die. QuickSave and QuickLoad write and read the
 * state in a matching order, then put the pool node back on the matching living or dead side.
 */
using System;

using System.IO;
using Microsoft.Xna.Framework;
public class PowerupBase : GameObj
{
    protected static int createNumber(int levelNum, int type, int number)
    {
        // Packs copy number, level and type into one id. Level 3, type 5, copy 2 gives 20000 + 300
        // + 5 = 20305. The parts stay apart only while type and levelNum are each below 100.
        int q = 0;
        q += (10000 * number);
        q += (levelNum * 100);
        q += type;
        return q;
    }

   
    
    public enum PUP_TYPE
    {
        HEALTH = 0, ARMOR = 1, AMMO = 2, EQUIP = 3, BACKPACK = 4, HEALTH_MAX = 5,
    };
    public enum STATES
    {
        INIT = 0, DEAD = 1,
        DORMANT = 2, FLOATING = 3, PICKEDUP = 4, NO_GRAB=5
    };




    protected float currentStateTime = 0;
    /// <summary>
    /// -1 means no respawn: after the pickup animation the object goes DEAD.
    /// </summary>
    protected float respawnTime = -1;
    /// <summary>
    /// -1 means unlimited respawns and is never decremented; 0 means none are left.
    /// </summary>
    protected int respawnsLeft = -1;

    protected enum ANIMS { FLOAT = 0, PICKEDUP = 1, NO_GRAB = 2};

    
   

    protected Vector2 ownerVel = Vector2.Zero;

    protected int defaultHitFlags = 192;

    protected float flySpeed = 1.5F;
    protected float flyTime = 1000;

    protected Vector2 vel = Vector2.Zero;
    
    protected int giveAmount = 1;
    protected bool canExceedMax = false;



    protected static float gravity = 0F;


    protected  PUP_TYPE pupType;
    public  PUP_TYPE PupType
    {
        get { return pupType; }
    }
    protected STATES currentState = STATES.INIT;
    public float CurrentStateTime 
    {
        get { return currentStateTime; }
    }
    [LevEditFloat]
    public float RespawnTime 
    {
        get { return respawnTime; }
        set { respawnTime = value;}
    }

    [LevEditInt]
    public int RespawnsLeft
    {
        get { return respawnsLeft; }
        set { respawnsLeft = value;}
    }
    public virtual STATES CurrentState
    {
        get
        {
            return currentState;
        }

        set
        {
            currentState = value;
            // Every state change restarts currentStateTime, which PICKEDUP uses to time the
            // respawn.
            currentStateTime = 0;

            switch (currentState)
            {
                case STATES.DORMANT:
                    CollOn = false;
                    DrawOn = false;
                    break;
                case STATES.FLOATING:
                    DrawOn = true;
                    CollOn = true;
                    PlayAnim((int)ANIMS.FLOAT, AnimBlend.defaultBlendTime, 1f);
                    break;
                case STATES.PICKEDUP:
                    CollOn = false;
                    PlayAnim((int)ANIMS.PICKEDUP, AnimBlend.defaultBlendTime, 2f);
                    // activate() runs on every entry into PICKEDUP, including when QuickLoad
                    // restores that state.
                    activate();
                    break;
                case STATES.NO_GRAB:
                    DrawOn = true;
                    CollOn = true;
                    PlayAnim((int)ANIMS.NO_GRAB, AnimBlend.defaultBlendTime, 1f);
                    break;
                case STATES.DEAD:
                    Die();
                    break;
            }
        }
    }

    public virtual float FlyTime
    {
        get
        {
            return flyTime;
        }
        set
        {
            flyTime = value;
        }
    }

    public int GiveAmount
    {
        get
        {
            return giveAmount;
        }
    }
    public bool CanExceedMax
    {
        get
        {
            return canExceedMax;
        }
    }

    protected ManyList manyList = null;
    public ManyList ManyListAccess
    {
        get { return manyList; }
        set { manyList = value; }
    }
    protected GameObjLinkNode manyNode = null;
    public GameObjLinkNode ManyNode
    {
        get { return manyNode; }
        set { manyNode = value; }
    }

    protected GameObj maker = null;
    public override GameObj Maker
    {
        get { return maker; }
        set { maker = value; }
    }
    



    protected int triggerObjLinkId=-1;
    protected GameObj triggerObj = null;
    [LevEditGameObjLink]
    public int TriggerObjLinkId
    {
        get { return triggerObjLinkId; }
        set { triggerObjLinkId = value; }
    }
    protected float startDelay=0;
    [LevEditFloat]
    public float AppearDelayMS
    {
        get { return startDelay; }
        set { startDelay = value; }
    }
    protected int powerUpId = 0;
    public int PowerUpId
    {
        get { return powerUpId; }
        set { powerUpId = value; }
    }


    protected DelayTimer appearTimer = null;

    protected float powerupScale = .5f;
    override public void Initialize(Level newLevel, Vector2 startPos, string objName)
    {
        base.Initialize(newLevel, startPos, objName);
        drawNodeName = string.Empty;
        gameplayName = "hero\\healthpup1";
    }
    override public void PostLoad()
    {
        base.PostLoad();
         // Applies the scale that subclasses store in powerupScale.
         UniformScale = powerupScale;

         CurrentState = STATES.INIT;

         CollOn = true;

         moving = true;

         listRemoveOnDelete = false;

        // The delay is passed by value, so changing AppearDelayMS after PostLoad does not change
        // this timer.
        appearTimer = new DelayTimer(startDelay);
        // The pickup waits in DORMANT only when its link id is above 0 and resolves to an object.
        // Otherwise it stays in INIT.
        if (triggerObjLinkId>0)
        {
            triggerObj=ConnectObj(triggerObjLinkId);
            if (triggerObj != null)
            {
                CurrentState = STATES.DORMANT;
            }
        }
    }

    override public void  Reset()
    {
        base.Reset();
    }
    override public void  Die()
    {
        // Objects outside a pool are deleted outright. Pooled ones die, and their node goes back
        // to their pool list, if they have one, for reuse.
        if (manyNode == null)
        {
            Delete();
        }
        else
        {
            base.Die();
            if (manyList != null)
                manyList.Die(manyNode);
        }
    }

    static public void  Dead(ManyList manyList, PowerupBase  deadUp)
    {
        // Unlike Die, this only returns the node to the given list and does not change the
        // object's own state.
        if (deadUp.manyNode != null)
            manyList.Die(deadUp.manyNode);
    }

    protected void AddOwnerVelocity()
    {
        if (maker != null)
        {
            maker.GetVelocity();
        }
    }
    public void  NoGrab()
    {
        // NO_GRAB is entered only from FLOATING, and Update returns it to FLOATING once its
        // animation ends.
        if (currentState == STATES.FLOATING)
            CurrentState = STATES.NO_GRAB;
    }
    protected string pickupMessage = "";
    protected string infoString;
    public virtual void  PickedUp()
    {
        PickedUpBase();
    }

    protected void PickedUpBase()
    {
        // Only a FLOATING pickup reacts, so touches during PICKEDUP, DORMANT, NO_GRAB or INIT do
        // nothing.
        if (currentState == STATES.FLOATING )
        {
            // The first matching type wins, so a type checked earlier takes precedence over any
            // later type it also matches. Types that match none play the ammo sound with no HUD
            // message.
            if (this is BackpackBig)
            {
                PlaySound("ArmorXXL");
                HudObj.staticHud.DoHUDMessage(pickupMessage, false, -1);
                
            }
            else if (this is BackpackSmall)
            {
                PlaySound("Armorpickup");
                HudObj.staticHud.DoHUDMessage(pickupMessage, false, -1);
            }
            else if (this is ArmorBigVest)
            {
                PlaySound("ArmorXXL");
                HudObj.staticHud.DoHUDMessage(pickupMessage, false, -1);

            } 
            else if (this is ArmorPupBase)
            {
                PlaySound("Armorpickup");
                HudObj.staticHud.DoHUDMessage(pickupMessage, false, -1);
            }
            else if (this is HealthBox)
            {
                PlaySound("HealthXXL");
                HudObj.staticHud.DoHUDMessage(pickupMessage, false, -1);
            }
            else if (this is HealthPupBase)
            {
                PlaySound("Healthpickup");
                HudObj.staticHud.DoHUDMessage(pickupMessage, false, -1);
            }
            else if (this is AmmoPupBase)
            {
                PlaySound("ShellsAmmo");
                HudObj.staticHud.DoHUDMessage(pickupMessage, false, -1);
            }

            else if (this is HealthMaxPupBase)
            {
                PlaySound("Healthpickup");
                HudObj.staticHud.DoHUDMessage(pickupMessage, false, -1);
            }
            else
                PlaySound("ShellsAmmo");
            CurrentState = STATES.PICKEDUP;
        }
    }
    public virtual void Fire(ManyList newManyList, Vector2 newPos, int newFaceX, int newFaceY, Vector2 newDir, int newThreadIndex)
    {
        // Sets the pool, the position and a velocity of flySpeed along newDir, then calls Reset.
        // Subclasses may replace vel afterwards.
        manyList = newManyList;

        Pos = newPos;
        RefreshSkel(newThreadIndex);
        vel = flySpeed * newDir;
        Reset();
    }
    private void CollTest(float timeStep,int newThreadIndex)
    {
    }
    override public void Update(FrameTime frameTime,int newThreadIndex)
    {
        base.Update(frameTime, newThreadIndex);
        currentStateTime += frameTime.GetStep();

        switch (currentState)
        {
            case STATES.INIT:
                // INIT lasts a single update.
                GatherCollExtents(newThreadIndex);
                CurrentState = STATES.FLOATING;
                break;
            case STATES.NO_GRAB:
                if (AnimDone())
                    CurrentState = STATES.FLOATING;
                break;
            case STATES.DORMANT:
                bool spawn = false;
                // With a trigger, the appear timer advances only while the trigger is active.
                // Without one, the pickup spawns on this update.
                if (triggerObj != null)
                {
                    if (triggerObj.isActive())
                    {
                        appearTimer.update(frameTime);

                        // On the first active update of the object's life, the timer is reset
                        // after updating, so the delay counts from then. justStarted is never set
                        // back, so later respawns skip this reset.
                        if (justStarted)
                        {
                            appearTimer.reset();
                            justStarted = false;
                        }
                        if (appearTimer.isReady())
                        {
                            CurrentState = STATES.INIT;
                            spawn = true;
                        }
                    }
                }
                else
                {
                    CurrentState = STATES.INIT;
                    spawn = true;
                }

                if (spawn)
                {
                    ElectricSpawnSparks.LaunchGroupSpread(4, MidGameAccess, FxSparkLists.thisObj, Pos, 0, (float)Math.PI * 2,Vector2.UnitY, Vector2.One, Color.White);
                    ElectricSpawnSparks.LaunchGroupFingers(8,MidGameAccess,FxSparkLists.thisObj,Pos,Vector2.One,Color.White);
                    FlashObj.LaunchGroupSpread(1, MidGameAccess, FxSparkLists.thisObj, Pos, 2,4, 300, Color.White);
                    PlaySound("SpawnEffect");
                }
                break;
            case STATES.FLOATING:
                if (moving)
                {
                    CollTest(frameTime.GetStep(), newThreadIndex);
                    GatherCollExtents(newThreadIndex);
                }
                break;
            case STATES.PICKEDUP:
                if (AnimDone())
                {
                    // currentStateTime still counts from entering PICKEDUP, so the pickup
                    // animation's time is part of respawnTime.
                    if (respawnTime == -1 || respawnsLeft == 0)
                    {
                        CurrentState = STATES.DEAD;
                    }
                    else
                    {
                        if (currentStateTime >= respawnTime)
                        {
                            CurrentState = STATES.DORMANT;

                            // For example, respawnsLeft 2 allows two respawns. The third pickup
                            // then finds 0 and the object dies.
                            if (RespawnsLeft != -1)
                                respawnsLeft--;
                        }
                    }
                }
                break;
        }
    }

    bool moving = true;

    private bool justStarted = true;

    public override void QuickSave(BinaryWriter fs)
    {
        saveId(fs);
        // The fields written here and read in QuickLoad must keep the same order: state, state
        // time, quickload data, velocity, UpdateDead, Updated, respawnsLeft.
        int tempInt = (int)currentState;
        AnimNode.AddTextLine(fs, tempInt.ToString());
        AnimNode.AddTextLine(fs, currentStateTime.ToString());
        saveDataForQuickload(fs);

        saveVector2(vel, fs);
        AnimNode.AddTextLine(fs, UpdateDead.ToString());
        AnimNode.AddTextLine(fs, Updated.ToString());

        write(fs, respawnsLeft);
    }

    public override void QuickLoad(BinaryReader sr)
    {
        base.QuickLoad(sr);
        // Setting CurrentState runs the setter's side effects (visibility, animation, activate,
        // Die). The saved state time then overwrites the reset one.
        CurrentState = (STATES)AnimNode.ReadIntInternational(sr);
        currentStateTime = AnimNode.ReadFloatInternational(sr);
        loadDataForQuickload(sr);
        vel = loadVector2(sr);
        UpdateDead = AnimNode.ReadBool(sr);
        Updated = AnimNode.ReadBool(sr);

        read(sr, ref respawnsLeft);

        // Brings the pool node in line with the saved UpdateDead flag. Dead objects leave the
        // living side, and live ones are toggled back.
        if (manyList != null && manyNode != null)
        {
            if (UpdateDead)
            {
                if (manyNode.isLiving)
                {
                    manyList.Die(manyNode);
                }

            }
            else
            {
                if (!manyNode.isLiving)
                {
                    manyList.toggleToLive(manyNode);
                }
            }
        }
    }
}
