/*
 * Gives each equipment pickup in a level a PowerUpId. At PostLoad every pickup joins a shared
 * static list sorted left to right by X. Pickups of the same type are numbered 1, 2 and so on in
 * that order, and that number, the type and the level index make up the id. On its first update a
 * pickup drops the shared list. If the hero already collected its id, the pickup removes itself
 * without any effects.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using GameClasses;
public class NewEquipPupBase : PowerupBase
{
    public enum PICKUP_TYPE { PISTOL = 0, SHOTGUN = 1, TOMMYGUN = 2, LASERGUN = 3, GRENADE = 4, ROCKET = 5, CHAINSAW = 6, FLAME = 7, STACKER = 8, JPAD=9};

    


    protected int pickupType = 0;
    protected int copyNumber = 1;
    protected string gotWhat;

    static protected List<NewEquipPupBase> fullList = new List<NewEquipPupBase>();

    public static void addToList(NewEquipPupBase addit)
    {
        if (fullList == null) fullList = new List<NewEquipPupBase>();

        // Adding an instance that is already listed starts a fresh list holding only that pickup.
        if (fullList.Contains(addit))
        {
            fullList = new List<NewEquipPupBase>();
        }
        fullList.Add(addit);
        fullList.Sort(sortPupByCopyNum);

        // Renumbers all pickups of the new one's type on each add, so the copy numbers settle into
        // X order once every pickup has loaded. For example, rocket pickups at X 50 and X 20
        // become copies 2 and 1.
        int count = 0;
        foreach (NewEquipPupBase knock in fullList)
        {
            if (knock.pickupType == addit.pickupType)
            {
                count++;
                knock.copyNumber = count;
                knock.calcNumber();
            }
        }
    }

    public static int sortPupByCopyNum(NewEquipPupBase pup1, NewEquipPupBase pup2)
    {
        if (pup1.Pos.X < pup2.Pos.X)
        {
            return -1;
        }
        return 1;
    }

    public override void Initialize(Level newLevel, Vector2 startPos, string objName)
    {
        base.Initialize(newLevel, startPos, objName);
        gameplayName = "hero\\shotgunpup";
        pupType =PUP_TYPE.EQUIP;
    }
    public void calcNumber()
    {
        int levelNum = NewGameMenu.findLevelNumByName(MidGameAccess.levelLoaded.Name);
        PowerUpId =createNumber(levelNum, pickupType, copyNumber);
    }
    public override void PostLoad()
    {
        base.PostLoad();
        addToList(this);
    }

    public override void PickedUp()
    {
        base.PickedUp();
        HudObj.staticHud.DoHUDMessage(StringsMore.YouGotThe + gotWhat, true, -1);
        // With cheat guns the message still shows, but the pickup is not recorded as collected.
        if (!MidGame.heroPersist.usingCheatGuns)
        {
            GetHero().HeroPersistAccess.registerPowerup(this);
        }
    }
    public void fakePickedUp()
    {
        // Passing through PICKEDUP runs its setter, which turns collision off and calls
        // activate(), before DEAD calls Die. No sound or HUD message plays.
        CurrentState = STATES.PICKEDUP;
        CurrentState = STATES.DEAD;
    }

    public override void LevelDestroy()
    {
        if (fullList!=null)
        {
            fullList.Clear();
            fullList = null;
        }
        base.LevelDestroy();
    }
    bool checkedForPickedUp = false;
    public override void Update(FrameTime frameTime, int newThreadIndex)
    {
        if (!checkedForPickedUp)
        {
            checkedForPickedUp = true;
            if (fullList != null)
            {
                fullList.Clear();
                fullList = null;
            }

            if (MidGame.heroPersist.collectedPowerups.Contains(powerUpId))
            {
                fakePickedUp();
            }
        }
        base.Update(frameTime, newThreadIndex);
    }

   
}
