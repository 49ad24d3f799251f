/*
 * An enemy projectile that drifts sideways at a fixed speed while bobbing on a sine wave. Pooled
 * instances are fired through Fire, which resets health, velocity and wave phase. In FLY, Update
 * moves the shot, then tests a line from its old to its new position. A SamSkelObj target confuses
 * the hero without damage; any other target takes damage and gets a BomberExplosion. Both paths
 * enter HIT, and the next Update ends the shot. A shot can be shot down: 10 health, with
 * non-lethal hits slowing it.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;


public class ShemechKiss : EnemyShot
{
    public enum STATES
    {
        FLY,
        HIT,
    }
    /// <summary>
    /// All three names equal 0, so the hit layer, DIE and FLY share one clip index.
    /// </summary>
    public enum ANIMS
    {
        FLY,
        GETHIT_LAYER=0,
        DIE=0,
    }

    float wavePeriod = 0;
    /// <summary>
    /// Static, so shared by every shot; used only as the play speed of the hit animation layer.
    /// </summary>
    static float playSpeed = 1.0f;
    bool dead = false;
    /// <summary>
    /// Replaced by healthMax in Fire, so the 3 here applies only to a shot damaged before its first
    /// Fire.
    /// </summary>
    float health = 3;
    static float healthMax = 10;
    
    static float hitAngleRand = 0.8f;
    static int startRange = 10;
    static float startOffset = 25;
    
    public static float gravity = -0.001f;
    static float damageDamp = 0.8f;
    /// <summary>
    /// Static: each Initialize sets it to 1.4 for all shots. In Fire it only scales the initial
    /// vertical velocity, which FLY replaces every frame.
    /// </summary>
    static float flyVel = 0.2f;
    private static ManyList objList = null;
    private static int preMakeObjList = 20;
    static float vertVel = 1f;
    static float maxVelX = 0.25f;
    static float periodChange = 0.02f;
    public override int CurrentState
    {
        set
        {
            base.CurrentState = value;
            switch (currentState)
            {
                case (int)STATES.FLY:
                    PlayAnim((int)ANIMS.FLY, 0.0f, 1.0f);
                    // Starts the fly clip on a random frame from Rand.Next(1, FrameEnd - 1), so
                    // shots fired together do not animate in step.
                    currentClipData.frameNum = level.Rand.Next(1, currentClipData.animClip.FrameEnd - 1);
                    break;
                // Switches off collision at once, so the shot cannot hit or be hit again before
                // the next Update ends it.
                case (int)STATES.HIT:
                    CollOn = false;
                    PlayAnim((int)ANIMS.FLY, 0, 1.5f);
                    break;
            }
        }
    }
    public override void Initialize(Level newLevel, Vector2 startPos, String objName)
    {
        base.Initialize(newLevel, startPos, objName);
        gameplayName = "shots\\biomech_kiss";
        damageAmount = 1;
        damageStyle = DamageInfo.Style.BULLET;
        // Shots last up to 10000 time units in FLY before they remove themselves.
        flyVel = 1.4f;
        flyTime = 10000;
        UniformScale = BiomechBase.biomechScale*0.5f;
    }
    public override void PostLoad()
    {
        base.PostLoad();
        BomberExplosion.SpawnExplodeList(this, level.fxSparkListsLayer);
    }
    public override bool IsDead()
    {
        return dead;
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
            objList.DieAll();
        }
    }
    static void SpawnObjForList(ManyList newManyList, GameObj obj, GameLayer useLayer)
    {
        ShemechKiss newObj = (ShemechKiss)objList.GetNew();
        if (newObj == null)
        {
            newObj = (ShemechKiss)GameObj.SpawnObj("ShemechKiss", obj, obj, obj.Pos, 0, obj.Scale, 1, 1, obj.LevelAccess,
                useLayer, GameObj.AddStyle.IN_SPECIFIC_LAYER);

            newObj.ManyNode = objList.AddNewObj(newObj);
            newObj.ManyListAccess = newManyList;
            obj.ASSERT(obj.DepthFull == 0, "DepthFull is not zero for this shot--probably an object in the wrong layer.");
        }
        newObj.Maker = obj;
    }
    public static void LevelDestroyStatic()
    {
        if (objList != null)
        {
            objList.DieAll();
            objList = null;
            BomberExplosion.LevelDestroyStatic(); // This unloads graphics, which are needed earlier for other shot types.
        }
    }
    public override void Fire(ManyList newManyList, Vector2 newPos, int newFaceX, int newFaceY, Vector2 newDir, int newThreadIndex)
    {
        // Random offset of Rand.Next(-10, 10) on each axis, plus 25 units along the fire
        // direction.
        Vector2 startDiff = new Vector2(level.Rand.Next(-startRange, startRange) + startOffset * newDir.X, level.Rand.Next(-startRange, startRange) + startOffset * newDir.Y);
        Pos += startDiff;
        CurrentState = (int)ShemechKiss.STATES.FLY;
        base.Fire(newManyList, newPos, newFaceX, newFaceY, newDir, newThreadIndex);
        newDir.Normalize();
        FacingDirX = newFaceX;
        vel = newDir * flyVel;
        // Horizontal speed is always 0.25 in the facing direction, whatever the fire direction's X
        // was.
        vel.X = facingDirX * maxVelX;
        health = healthMax;
        dead = false;
        Angle = MathHelp.VectorToAng(vel);
        CollOn = true;
        // A phase of pi gives a sine of 0, so the shot starts level and its vertical speed turns
        // negative first.
        wavePeriod = (float)Math.PI;
    }
    public void MakeExplosion(int newThreadIndex)
    {
        Vector2 detPos = MathHelp.RandVector2(level.Rand, 1);
        Vector2 detVel = MathHelp.RandVector2(level.Rand, 1);
        // Explosion velocity is always zero; the random vector drawn on the previous line is
        // discarded.
        detVel = Vector2.Zero;
        GameObj newMaker = Maker;
        // Falls back to the shot itself when there is no Maker to credit.
        if (newMaker == null)
            newMaker = this;
        BomberExplosion.MakeBomberExplosionDuringGame(pos + detPos, newMaker, detVel, newThreadIndex);
    }
    public override void Update(FrameTime frameTime, int newThreadIndex)
    {
        float amtMove = frameTime.GetStep();
        base.Update(frameTime, newThreadIndex);
        switch (currentState)
        {
            case (int)STATES.FLY:
                Vector2 oldPos = Pos;
                // Phase grows by step * vel.X * 0.02 * facing. At full speed that is 0.005 per
                // time unit, one wave every about 1257 units; a 0.8 damp after a hit slows it to
                // 0.004.
                wavePeriod += frameTime.GetStep()*vel.X*periodChange*facingDirX;
                // vel.Y is overwritten every frame, so vertical speed follows the wave alone and
                // swings between -1 and 1.
                vel.Y = (float)Math.Sin(wavePeriod) * vertVel;
                Pos += vel * amtMove;
                Angle = 0;
                Vector2 desiredPos = Pos;
                CollSharedInfo collShared = CollSharedInfo.collShared[updateThreadIndex];

                collShared.generalCollHit.Reset();
                // Hits are tested along the path just moved, from the pre-move position to the new
                // one, and only when Shot.bulletColl is set.
                if (Shot.bulletColl && level.LineCollFull(this, attackCollFlags, oldPos, desiredPos, collShared.generalCollHit))
                {
                    collShared.damageInfo.Setup(damageAmount, collShared.generalCollHit.pos, collShared.generalCollHit.normal, collShared.generalCollHit.collNode,
                        damageStyle, this);
                    Vector2 amountToMove = collShared.generalCollHit.pos - desiredPos;
                    // Pulls the shot back to the contact point before the explosion is placed.
                    Pos = pos + amountToMove;

                    GameObj gameObjWrapper = (GameObj)collShared.generalCollHit.gameObj;
                    // A SamSkelObj hit skips damage and the explosion; the shot only sets the hero
                    // Confused and ends.
                    if (gameObjWrapper is SamSkelObj)
                    {
                        GetHero().Confused = true;
                        CurrentState = (int)STATES.HIT;
                        return;
                    }

                    Vector2 surfaceNormal = collShared.generalCollHit.normal;
                    if(surfaceNormal!=Vector2.Zero)
                        surfaceNormal.Normalize();
                    else
                        surfaceNormal = MathHelp.RandVector2Norm(level.Rand);
                    gameObjWrapper.DamageHit(collShared.damageInfo);
                    // Faces the shot along the hit normal, randomised within plus or minus 0.4.
                    Angle = MathHelp.VectorToAng(collShared.generalCollHit.normal) + (float)(level.Rand.NextDouble() * hitAngleRand - 0.5f * hitAngleRand);
                    MakeExplosion(newThreadIndex);
                    CurrentState = (int)STATES.HIT;
                    return;
                }
                // Lifetime runs out without a hit: the shot marks itself dead and is removed with
                // no explosion.
                if (currentStateTime > flyTime)
                {
                    dead = true;
                    Die();
                    return;
                }
                break;
            // HIT lasts one frame: the next Update marks the shot dead and removes it, skipping
            // GatherCollExtents.
            case (int)STATES.HIT:
                dead = true;
                Die();
                return;
        }
        GatherCollExtents(newThreadIndex);
    }
    public override bool DamageHit(DamageInfo damage)
    {
        if (damage.amount <= 0)
            return false;
        Vector2 damageNormal = Vector2.UnitY;
        if (damage.hitColl != null)
        {
            damageNormal = damage.hitPos - damage.hitColl.Pos;
        }
        else
        {
            damageNormal = damage.hitPos - Pos;
        }
        damageNormal.Normalize();
        {
            base.DamageHit(damage);
            if (MidGame.videoCaptureModeOn)
            {	// - so guns don't actually cause any damage :)  The video capture script expects certain things to happen.
            }
            else
                health -= Enemy.DamageMod(damage.amount);

            if (health <= 0 && !dead)
            {
                Enemy.StandardDamageEffects(this, damage.hitPos, damageNormal);
                health = 0;
                // Entering HIT turns off collision, so further hits this frame are not tested.
                CurrentState = (int)STATES.HIT;
                return true;
            }
            else
            {
                PlayLayeredAnim((int)ANIMS.GETHIT_LAYER, AnimBlend.defaultBlendTime, playSpeed);
                // Each non-lethal hit scales velocity by 0.8; vel.X stays reduced because FLY
                // never restores it. Example: 0.25 falls to 0.2, then 0.16.
                vel = damageDamp*vel;
                return true;
            }
        }
    }

}
