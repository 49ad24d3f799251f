/*
 * Runs an enemy soldier that throws arcing grenades at its target, gives off sparks from one joint
 * while alive, and explodes once its death animation ends. Update handles the sparks and the
 * one-time explosion, then hands over to the base soldier logic. fireGun checks two line-of-sight
 * legs of the arc, then launches a pooled GrenaderGrenade with a ballistic velocity. Grenades come
 * from a static pool that PostLoad builds once per level, and bombers from a static pool that
 * SpawnObjList builds. LevelDestroyStatic tears both pools down, and SpawnInSetup clears blowedup
 * so a reused bomber can explode again.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;

[LevEditClass]
public class BomberSoldier : SoldierBase
{
    int grenadeHandJoint = 11;
    /// <summary>
    /// Makes sure the death explosion happens once, even though the DIE state keeps updating after
    /// the animation ends; SpawnInSetup clears it when the bomber is reused.
    /// </summary>
    bool blowedup = false;
    /// <summary>
    /// Spaces out the sparks: UpdateSparks launches one spark each time this timer becomes ready,
    /// then resets it.
    /// </summary>
    DelayTimer sparksTimer = new DelayTimer(100);
    static int sparksJointId = 245;
    static Vector2 sparkScale = new Vector2(.2f, .2f);

    void UpdateSparks(float timeStep)
    {

        sparksTimer.update(timeStep);
        if (sparksTimer.isReady())
        {
            sparksTimer.reset();
            Joint sparkJoint = GetJoint(sparksJointId);
            Vector2 sparkPos = sparkJoint.DrawPos;

            // The spark leaves at a right angle to the joint's drawn orientation.
            float angle = sparkJoint.drawInfo.angle + (float)Math.PI * .5f;
            // When facing left, an angle a becomes -a - pi, which is pi - a modulo 2 pi, mirroring
            // the direction across the vertical axis; e.g. 3pi/4 becomes pi/4, flipping the X
            // component to match the flipped sprite.
            if (facingDirX < 0)
            {
                angle = -angle - (float)Math.PI;
            }
            Vector2 spreadDir = MathHelp.AngToVector(angle);

            // One spark with a spread of .2 around spreadDir, with its .2 base scale varied by a
            // random offset of range .1.
            SparkHit.LaunchGroupSpread(1, MidGameAccess, FxSparkLists.thisObj,
                sparkPos, .2f, spreadDir,
                sparkScale + MathHelp.RandVector2(level.Rand, .1f), true, Color.White);


        }

    }
    public override void Initialize(Level newLevel, Vector2 startPos, string objName)
    {
        base.Initialize(newLevel, startPos, objName);
        drawNodeName = "";
        gameplayName = "monsters\\bomber";
        healthMax = 3;
        health = healthMax;
        gunShootFrame = 9;
        playSpeedShoot = 1;
    }

    public override void SpawnInSetup()
    {
        blowedup = false;
    }

    public override void PostLoad()
    {
        base.PostLoad();

        GrenaderGrenade.SpawnObjList(this, layer);
    }
    public override void fireGun(int newThreadIndex)
    {
        PlaySound("swish");
        ManyList shoot = GrenaderGrenade.ObjListAccess;
        // No grenade is thrown without a living target, though the swish sound above has already
        // played.
        if (objToAttack == null || objToAttack.IsDead())
            return;
        Vector2 targetPos = objToAttack.Pos;
        Vector2 startPos = ((Joint)GetJoint(grenadeHandJoint)).DrawPos;

        base.fireGun(newThreadIndex);

        // The midpoint of start and target, shifted in Y by half the horizontal distance, stands
        // in for the top of the arc; e.g. start (0,0) and target (100,0) give (50,50). Both legs
        // must be clear or nothing is thrown.
        float farResult = (targetPos.X + startPos.X) / 2.0f;
        float yResult = (targetPos.Y + startPos.Y) / 2.0f;
        Vector2 nearResult = new Vector2(farResult, yResult + Math.Abs(startPos.X - farResult));
        if (LineOfSight(startPos, nearResult) == true && LineOfSight(nearResult, targetPos) == true)
        {
            GrenaderGrenade grenadeObj = (GrenaderGrenade)shoot.GetNew();
            // The grenade pool has a fixed size, so when none is free the throw is dropped.
            if (grenadeObj == null)
                return;

            Vector2 moveBase = targetPos - startPos;
            Vector2 moveDir = Vector2.Zero;
            moveDir.X = moveBase.X / (travelTime);
            // Solves target - start = v*T + 0.5*g*T*T for v, so the grenade reaches the target
            // after travelTime under GrenaderGrenade.gravity; e.g. a horizontal gap of 400 gives
            // v.X = 400 / 2000 = 0.2.
            moveDir.Y = (moveBase.Y - (.5f * GrenaderGrenade.gravity * travelTime * travelTime)) / (travelTime);
            grenadeObj.Maker = this;
            grenadeObj.Fire(shoot, startPos, FacingDirX, FacingDirY, moveDir, newThreadIndex);
        }

    }
    public override void LevelDestroy()
    {
        base.LevelDestroy();
        LevelDestroyStatic();

    }
    public static void LevelDestroyStatic()
    {
        GrenaderGrenade.LevelDestroyStatic();
        destroyObjList();

    }
    /// <summary>
    /// Every throw uses this same flight time, so longer throws get faster launches rather than
    /// longer flights.
    /// </summary>
    static float travelTime = 2000f;

    #region ManyList

    /// <summary>
    /// Static pool of bombers shared by the whole level; it is null between destroyObjList and the
    /// next SpawnObjList.
    /// </summary>
    protected static ManyList objList = null;
    public static ManyList ObjListAccess
    {
        get { return objList; }
    }


    static int preMakeObjList = 20;


    //Many Lists at beginning
    public static void SpawnObjList(GameObj obj, GameLayer useLayer)
    {
        // The pool is built only once: later calls do nothing until destroyObjList clears it. The
        // pre-made bombers are killed right away so they wait as free slots for GetNew.
        if (objList == null)
        {
            objList = new ManyList();
            for (int i = 0; i < preMakeObjList; i++)
            { SpawnObjForList(objList, obj, useLayer); }
            objList.DieAll();
        }

    }
    static void SpawnObjForList(ManyList newManyList, GameObj obj, GameLayer useLayer)
    {
        // A free pooled bomber is reused when one exists; only otherwise is a new one spawned and
        // registered in the pool.
        BomberSoldier newObj = (BomberSoldier)objList.GetNew();
        if (newObj == null)
        {
            //Spawn obj : obj has lower priority than camera, this will be drawn lower than player
            newObj = (BomberSoldier)GameObj.SpawnObj("BomberSoldier", obj, obj,
                obj.Pos, 0.0f, obj.Scale, 1, 1, obj.LevelAccess, useLayer, GameObj.AddStyle.IN_SPECIFIC_LAYER);

            newObj.ManyNode = objList.AddNewObj(newObj);
            newObj.ManyListAccess = newManyList;
            obj.ASSERT(obj.DepthFull == 0, "DepthFull is not zero for this shot--probably an object in the wrong layer.");
        }

        //Set all non unique vars here, pass unique ones in Fire
        newObj.Maker = obj;
    }

    public static void destroyObjList()
    {
        // Setting the list to null lets the next SpawnObjList build a fresh pool.
        if (objList != null)
        { objList.DieAll(); objList = null; }
    }

    #endregion
    /// <summary>
    /// A chainsaw kill makes the bomber throw a grenade at its target, in place of the base
    /// chainsaw death.
    /// </summary>
    public override void ChainsawDie(int newThreadIndex)
    {
        fireGun(newThreadIndex);
    }
    public override void Update(FrameTime frameTime, int newThreadIndex)
    {
        if (deleted == false && drawOn == true)
        {
            float frame = GetAnimFrame();
            // Sparks pause while the grenade is being thrown, which is shoot-animation frames
            // after gunShootFrame up to 31, and resume outside that window.
            if (!(CurrentAnimIndex() == (int)ANIMS.SHOOT &&
                (frame > gunShootFrame &&  frame <= 31)))
            {
                UpdateSparks(frameTime.GetStep());
            }
        }

        switch (state)
        {
            case STATES.DIE:
                // Runs once the death animation has finished; dead and health are set before the
                // explosion and gore are made.
                if (AnimDone() && blowedup == false)
                {
                    blowedup = true;
                    dead = true;
                    health = 0;

                    BomberExplosion.MakeBomberExplosionDuringGame(Pos, this, Vector2.Zero, newThreadIndex);
                    GoreBodyExplode();
                    Die();
                }
                break;
            default:
                break;
        }

        base.Update(frameTime, newThreadIndex);
    }

}
