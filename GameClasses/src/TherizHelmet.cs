/*
 * Defines a pooled enemy helmet object with 200 maximum health. SpawnObjList builds one static
 * pool of 20 helmets and kills them all so they start unused. spawnInGameplay then takes one,
 * resets it and restores full health with collision on. It returns null when there is no pool or
 * GetNew yields nothing. When any helmet is destroyed with the level, the shared pool is killed
 * and dropped, so it must be built again before the next spawn.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

[LevEditClass()]
public class TherizHelmet : DinoArmorBase
{
    /// <summary>
    /// Pool shared by every helmet; null until SpawnObjList builds it and again after
    /// destroyObjList.
    /// </summary>
    protected static ManyList objList = null;
    private static int preMakeObjList = 20;  
    
    public override void Initialize(Level newLevel, Vector2 startPos, string objName)
    {
        base.Initialize(newLevel, startPos, objName);
        this.drawNodeName = "monsters\\theriz_mask";
        this.gameplayName = "monsters\\theriz_mask";
        this.healthMax = 200f;
    }

    public override void PostLoad()
    {
        base.PostLoad();

        this.PlayAnim(0, AnimBlend.defaultBlendTime, 1f);
        health = healthMax;
    }

    public override void LevelDestroy()
    {
        base.LevelDestroy();
        LevelDestroyStatic();
    }

    public static TherizHelmet spawnInGameplay()
    {
        if (ObjListAccess == null)
        {
            return null;
        }
        TherizHelmet newGameObj = (TherizHelmet)ObjListAccess.GetNew();
        if (newGameObj == null)
        {
            return null;
        }
        newGameObj.Reset();
        newGameObj.health = newGameObj.healthMax;
        newGameObj.CollOn = true;
        return newGameObj;
    }

    public static void LevelDestroyStatic()
    {
        destroyObjList();
    }

    public override void Update(FrameTime frameTime, int newThreadIndex)
    {
        base.Update(frameTime, newThreadIndex);
    }

    public override void Draw(GraphicsDeviceManager graphics, DebugDraw ddraw, CamInfo camInfo)
    {
        base.Draw(graphics, ddraw, camInfo);
    }

    public static ManyList ObjListAccess
    {
        get
        {
            return objList;
        }
    }

    /// <summary>
    /// Builds the pool only when none exists, so later calls are ignored; DieAll is then called on
    /// the fresh pool so the helmets start dead.
    /// </summary>
    public static void SpawnObjList(GameObj obj, GameLayer useLayer)
    {
        if (objList == null)
        {
            objList = new ManyList();
            for (int i = 0; i < preMakeObjList; i++)
            {
                SpawnObjForList(objList, obj, useLayer);
            }
            objList.DieAll();
        }
    }
    
    /// <summary>
    /// Reuses a pooled helmet if GetNew returns one. Otherwise, spawns a new one without adding it
    /// to the level and registers it in the pool. Either way, the helmet's Maker is set to obj.
    /// </summary>
    private static void SpawnObjForList(ManyList newManyList, GameObj obj, GameLayer useLayer)
    {
        TherizHelmet newObj = (TherizHelmet)objList.GetNew();
        if (newObj == null)
        {
            newObj = (TherizHelmet)GameObj.SpawnObj("TherizHelmet", obj, obj, obj.Pos, 0, obj.Scale, 1, 1, obj.LevelAccess, useLayer, GameObj.AddStyle.DONT_ADD);
            newObj.ManyNode = objList.AddNewObj(newObj);
            newObj.ManyListAccess = newManyList;
            obj.ASSERT(obj.DepthFull == 0, "DepthFull is not zero for this shot--probably an object in the wrong layer.");
        }
        newObj.Maker = obj;   
    }

    /// <summary>
    /// objList is set to null before LevelDestroyStatic calls back into this method, so that nested
    /// call finds no pool and returns at once.
    /// </summary>
    public static void destroyObjList()
    {
        if (objList != null)
        {
            objList.DieAll();
            objList = null;
            LevelDestroyStatic();
        }
    }
}
