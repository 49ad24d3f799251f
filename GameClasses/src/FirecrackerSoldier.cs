/*
 * A soldier enemy with 3 health whose gun fires a spread of firecracker shots at the hero from a
 * joint on its skeleton. PostLoad prepares the FireCrackerShot pool that fireGun draws from.
 * LevelDestroy tears down that pool and this class's own static list of pre-made soldiers. The
 * static list is shared by every instance: SpawnObjList builds it once, and later calls do nothing
 * until destroyObjList sets it back to null.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;


[LevEditClass]
public class FirecrackerSoldier : SoldierBase
{
    /// <summary>
    /// fireGun takes the launch point and the aim line from this joint; gunJointId holds the same
    /// index but fireGun does not read it.
    /// </summary>
    private static int rocketLaunchJoint = 12;
    protected static int gunJointId = 12;
    /// <summary>
    /// Number of shots tried per volley; it also sets the middle of the angular spread in fireGun.
    /// </summary>
    protected static int rocketCount = 3;
    /// <summary>
    /// Shared by all FirecrackerSoldier instances and filled by SpawnObjList; it is null until the
    /// first call and again after destroyObjList.
    /// </summary>
    private static ManyList objList = null;
    private static int preMakeObjList = 20;
    public override void Initialize(Level newLevel, Vector2 startPos, String objName)
    {
        base.Initialize(newLevel, startPos, objName);
        drawNodeName = "";
        gameplayName = "monsters\\Firecracker";
        healthMax = 3;
        health = healthMax;
        shotDelay = 5000;
        gunShootFrame = 6;
    }
    public override void PostLoad()
    {
        base.PostLoad();
        FireCrackerShot.SpawnObjList(this, layer);
    }
    public override void fireGun(int newThreadIndex)
    {
        ManyList manyList = FireCrackerShot.ObjListAccess;
        Joint j = GetJoint(rocketLaunchJoint);
        Vector2 gunPos = j.DrawPos;
        Vector2 diffToHero = GetHero().Pos - gunPos;
        // Every shot in the volley is aimed relative to this single angle to the hero, measured
        // from the joint rather than from the soldier's position.
        float diffAng = MathHelp.VectorToAng(diffToHero);
        FireCrackerShot newObj = null;
        bool gotOne = false;
        for (int i = 0; i < rocketCount; i++)
        {
            // A null from GetNew is skipped, so a volley can hold fewer than rocketCount shots
            // when the pool runs short.
            newObj = (FireCrackerShot)manyList.GetNew();
            if (newObj != null)
            {
                gotOne = true;
                newObj.Maker = this;
                newObj.UpdateDead = false;
                Vector3 color1 = Vector3.One;
                Vector2 shootDir = Vector2.UnitX*facingDirX;
                
                // Offsets each shot by 0.3 per step around the middle shot; with rocketCount 3,
                // rocketCount / 2 is integer 1, so shots 0, 1 and 2 get +0.3, 0 and -0.3.
                shootDir = MathHelp.AngToVector(diffAng + 0.3f * ((float)Math.Floor((float)(rocketCount / 2)) - i));
                newObj.Fire(manyList, gunPos, facingDirX, 1, shootDir, newThreadIndex);
            }
        }
        // The launch sound plays once per volley, and only if at least one shot was fired.
        if (gotOne)
        {
            PlaySound("FireFirecracker");
        }
    }
    public override void LevelDestroy()
    {
        base.LevelDestroy();
        LevelDestroyStatic();
    }
    public static void LevelDestroyStatic()
    {
        FireCrackerShot.LevelDestroyStatic();
        destroyObjList();
    }
    public static ManyList ObjListAccess
    {
        get { return objList; }
    }
    public static void SpawnObjList(GameObj obj, GameLayer useLayer)
    {
        if (objList == null)
        {
            objList = new ManyList();
            for (int i = 0; i < preMakeObjList; i++)
            {
                SpawnObjForList(objList, obj, useLayer);
            }
            objList.DieAll();			// Don't want these guys running around!
        }
    }
    static void SpawnObjForList(ManyList newManyList, GameObj obj, GameLayer useLayer)
    {
        // Reuses a free entry from objList when GetNew yields one; otherwise it spawns a new
        // soldier into the given layer and links it into the list.
        FirecrackerSoldier newObj = (FirecrackerSoldier)objList.GetNew();
        if (newObj == null)
        {
            newObj = (FirecrackerSoldier)GameObj.SpawnObj("FirecrackerSoldier", obj, obj, obj.Pos, 0, obj.Scale, 1, 1, obj.LevelAccess,
                useLayer, GameObj.AddStyle.IN_SPECIFIC_LAYER);
            newObj.ManyNode = objList.AddNewObj(newObj);
            newObj.ManyListAccess = newManyList;
            obj.ASSERT(obj.DepthFull == 0, "DepthFull is not zero for this shot--probably an object in the wrong layer.");
        }
        newObj.Maker = obj;
    }
    public static void destroyObjList()
    {
        if (objList != null)
        {
            objList.DieAll();
            // objList is set to null before LevelDestroyStatic runs, so the nested destroyObjList
            // call it makes finds null and returns instead of recursing.
            objList = null;
            LevelDestroyStatic(); // This unloads graphics, which are needed earlier for other shot types.
        }
    }
}
