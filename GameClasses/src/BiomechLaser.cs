/*
 * Defines a pooled enemy laser shot that flies in a straight line, tests each movement step for
 * hits, and can itself be shot down. SpawnObjList fills one shared static pool with twenty shots
 * and kills them at once, so later firing reuses idle shots; LevelDestroyStatic kills the pool and
 * drops it so the next level rebuilds it. Fire places and aims a shot and enters FLY. Update moves
 * it, bounces it off fences or damages what it hits and enters HIT, and the HIT state removes the
 * shot on its next update. DamageHit lowers health and either slows the shot or ends it.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;



public class BiomechLaser : EnemyShot
{
    static float playSpeed = 1.0f;

    /// <summary>
    /// All three names share one clip index, so flying, dying and the hit layer play the same
    /// animation.
    /// </summary>
    public enum ANIMS { FLY, DIE=FLY, GETHIT_LAYER=FLY };
    public enum STATES { FLY,HIT }

    /// <summary>
    /// Fire resets health to this value, so the field initializer of health only applies before a
    /// shot is first fired.
    /// </summary>
    static float healthMax = 10;
    float health = 3;

    static float hitAngleRand = .8f;

    public override int CurrentState
    {
        set
        {
            base.CurrentState = value;
            switch ((STATES)currentState)
            {
                case STATES.FLY:
                    PlayAnim((int)ANIMS.FLY, 0f, 1f);
                    // The random start frame keeps shots fired together from animating in
                    // lockstep; Next excludes its upper bound, so the frame runs from 1 to
                    // FrameEnd-2.
                    currentClipData.frameNum = level.Rand.Next(1,currentClipData.animClip.FrameEnd-1);
                    break;
                case STATES.HIT:
                    {
                        // Turning collision off keeps an ending shot from being hit again during
                        // its final update.
                        CollOn = false;
                        PlayAnim((int)ANIMS.DIE, 0f, 1.5f);
                    }
                    break;
            }
        }
    }


    public override void Initialize(Level newLevel, Vector2 startPos, string objName)
    {
        base.Initialize(newLevel, startPos, objName);
        gameplayName = "shots\\lasershot";
        drawNodeName = "shots\\biomech_laser";

        damageAmount = 10;
        damageStyle = DamageInfo.Style.BULLET;

        // flyTime is compared against currentStateTime in Update to end a shot that never hit
        // anything.
        flySpeed = 4;
        flyTime = 3000;
        // flyVel is static, so every Initialize overwrites the shared .2 default with .9 for all
        // BiomechLaser shots.
        flyVel = .9f;
    }

    public override void PostLoad()
    {
        base.PostLoad();
        // Shots use the same scale as the biomech enemies.
        UniformScale = BiomechBase.biomechScale;
    }

    // Obj List

    static ManyList objList = null;
    static int preMakeObjList = 20;
    public static ManyList ObjListAccess
    {
        get { return objList; }
    }

    public static void SpawnObjList(GameObj obj, GameLayer useLayer)
    {
        if (objList == null)
        {
            objList = new ManyList();
            for (int i = 0; i < preMakeObjList; ++i)
            {
                SpawnObjForList(objList, obj, useLayer);
            }
            // The pre-made shots are killed straight away so they wait idle in the pool until
            // GetNew hands them out.
            objList.DieAll();
        }
    }

    // This spawns a single object into a generic list. It can be called by a different object than the one that maintains the list.
    private static void SpawnObjForList(ManyList newManyList, GameObj obj, GameLayer useLayer)
    {
        BiomechLaser newObj;
        // An idle pooled shot is reused when there is one; a new object is spawned and added to
        // the pool only when GetNew returns null.
        newObj = (BiomechLaser)objList.GetNew();
        if (newObj==null)
        {
            newObj = (BiomechLaser)SpawnObj("BiomechLaser", obj, obj, obj.Pos, 0, obj.Scale, 1, 1, obj.LevelAccess, useLayer, AddStyle.IN_SPECIFIC_LAYER);
            newObj.ManyNode = objList.AddNewObj(newObj);
            newObj.ManyListAccess = newManyList;

            obj.ASSERT(obj.DepthFull == 0, "DepthFull is not zero for this shot--probably an object in the wrong layer.");
        }

        // Maker is updated for both reused and newly spawned shots.
        newObj.Maker = obj;
    }

    public static void LevelDestroyStatic()
    {
        if (objList != null)
        {
            objList.DieAll();
            // Clearing the reference lets the next SpawnObjList call build a fresh pool.
            objList = null;
        }
    }

    // Instance stuff

    static int startRange=10;
    static float startOffset = 25;
    public override void Fire(ManyList newManyList, Vector2 newPos, int newFaceX, int newFaceY, Vector2 newDir, int newThreadIndex)
    {
        // The jitter uses newDir before it is normalized: for newDir (1,0), X moves by 25 plus
        // -10..9 (15 to 34) and Y by -10..9.
        Vector2 JitterStart = new Vector2(level.Rand.Next(-startRange,startRange) + startOffset*newDir.X, level.Rand.Next(-startRange,startRange) + startOffset*newDir.Y);
        Pos += JitterStart;

        CurrentState = (int)STATES.FLY;

        base.Fire(newManyList, newPos, newFaceX, newFaceY, newDir, newThreadIndex);

        // Normalizing here makes the speed equal to flyVel whatever the length of the direction
        // passed in.
        newDir.Normalize();
        vel = newDir * flyVel;
        // A reused shot gets full health back.
        health = healthMax;

        // Set ang
        Angle = MathHelp.VectorToAng(vel);
        CollOn = true;
    }

    public static float gravity = -0.001f;
    static float damageDamp = .8f;

    static float flyVel = .2f;
    public override void Update(FrameTime frameTime, int newThreadIndex)
    {
        // Movement is scaled by the frame step so the speed stays per unit of time.
        float timeMult = frameTime.GetStep(); 

        base.Update(frameTime, newThreadIndex);

        switch (currentState)
        {
            case (int)STATES.FLY:
                {
                    Vector2 oldPos = Pos;
                    Pos += vel * timeMult;

                    Angle = MathHelp.VectorToAng(vel);

                    Vector2 end = Pos;
                    CollSharedInfo collShared = CollSharedInfo.collShared[updateThreadIndex];
                    collShared.generalCollHit.Reset();
                    // The line test covers the whole segment from the old position to the new one,
                    // so a hit anywhere along this step is found.
                    if (Shot.bulletColl && level.LineCollFull(this, attackCollFlags, oldPos, end, collShared.generalCollHit))
                    {
                        if ((collShared.generalCollHit.collNode.HitFlags & CollNode.FENCE) != 0)
                        {
                            BounceShot(ref collShared, timeMult);
                        }
                        else
                        {
                            collShared.damageInfo.Setup(damageAmount, collShared.generalCollHit.pos, collShared.generalCollHit.normal, collShared.generalCollHit.collNode, damageStyle, this);
                            Vector2 backHitDist = (collShared.generalCollHit.pos - end);
                            // Adds the offset from the moved position back to the hit point,
                            // pulling the shot back from its overshoot.
                            Pos = pos + backHitDist;

                            GameObj hitGameObj = (GameObj)collShared.generalCollHit.gameObj;
                            // A hit on a SamSkelObj only deals damage and ends the shot, with no
                            // sparks, flash, decal or sound.
                            if (hitGameObj is SamSkelObj)
                            {
                                hitGameObj.DamageHit(collShared.damageInfo);

                                CurrentState = (int)STATES.HIT;
                                return;
                            }

                            // If there is no normal then shooting right at center of model we fake it
                            // by randomizing the normal.
                            Vector2 useNormal = collShared.generalCollHit.normal;
                            if (useNormal != Vector2.Zero)
                            {
                                useNormal.Normalize();
                            }
                            else
                            {
                                useNormal = MathHelp.RandVector2Norm(level.Rand);
                            }

                            hitGameObj.DamageHit(collShared.damageInfo);

                            // The random term is NextDouble*0.8 - 0.4, so the spark angle lands
                            // within 0.4 either side of the surface normal's angle.
                            Angle = MathHelp.VectorToAng(collShared.generalCollHit.normal) + (float)(level.Rand.NextDouble()*hitAngleRand - .5 * hitAngleRand);
                            CurrentState = (int)STATES.HIT;

                            SparkNormal.LaunchGroupSpread(4, MidGameAccess, FxSparkLists.thisObj, collShared.generalCollHit.pos, 2, collShared.generalCollHit.normal, new Vector2(2), true, Color.White);
                            SparkHit.LaunchGroupSpread(1, MidGameAccess, FxSparkLists.thisObj, collShared.generalCollHit.pos, .4f, collShared.generalCollHit.normal, new Vector2(2), true, Color.White);
                            FlashObj.LaunchGroupSpread(1, MidGameAccess, this, collShared.generalCollHit.pos, 1, 3, 300, Color.Blue);

                            // Let's try to put a hole in the nearby
                            if (collShared.generalCollHit.gameObj is EnvObj &&
                                collShared.generalCollHit.normal != Vector2.Zero &&
                                collShared.generalCollHit.collNode.HitMaterial != CollNode.HitMaterialEnum.Metal)
                            {
                                // A decal is placed only on environment objects with a real normal
                                // and a material other than Metal.
                                BulletHole.Launch(MidGameAccess, FxDecalLists.thisObj, collShared.generalCollHit.pos, -MathHelp.VectorToAng(collShared.generalCollHit.normal) + MathHelper.PiOver2, new Vector2(1.5f), Color.White);
                            }

                            PlaySound("shotHit");
                            return;
                        }
                    }

                    // With flyTime 3000, a shot that has flown longer than that without hitting
                    // anything is removed.
                    if (currentStateTime > flyTime)
                    {
                        Die();
                        return;
                    }
                }
                break;

            case (int)STATES.HIT:
                {
                    // HIT lasts a single update: the shot dies on the first update after entering
                    // this state.
                    AnimDone();
                    Die();
                    return;
                }
        }

        // Collision extents are refreshed only while the shot keeps flying, because every hit and
        // timeout path returns first.
        GatherCollExtents(newThreadIndex);

    }

    public override bool DamageHit(DamageInfo damage)
    {
        // This is the only path that returns false: zero or negative damage is ignored.
        if (damage.amount <= 0)
            return false;

        // The normal points from the hitting object's position to the hit point, or from this
        // shot's position when there is no hitColl.
        Vector2 hitNormal = Vector2.UnitY;
        if (damage.hitColl != null)
        {
            hitNormal = damage.hitPos - damage.hitColl.Pos;
        }
        else
        {
            hitNormal = damage.hitPos - Pos;
        }

        hitNormal.Normalize();

        base.DamageHit(damage);

        // In video capture mode the shot loses no health, so it only slows down and never dies
        // from damage.
        if (!MidGame.videoCaptureModeOn)
            health -= Enemy.DamageMod(damage.amount);

        if (health <= 0)
        {
            Enemy.StandardDamageEffects(this, damage.hitPos, hitNormal, 1);
            health = 0;

            CurrentState = (int)STATES.HIT;
            return true;
        }
        else
        {
            PlayLayeredAnim((int)ANIMS.GETHIT_LAYER, AnimBlend.defaultBlendTime, playSpeed);

            // Each surviving hit scales the speed by 0.8, so with flyVel .9 the speed goes .9,
            // .72, .576.
            vel = damageDamp * vel;
            return true;
        }
    }
}
