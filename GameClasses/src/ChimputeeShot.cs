/*
 * Banana projectile thrown by an enemy. Shots are taken from a pool, fired with a random start
 * offset and pulled by gravity. They bounce off scenery a few times and burst into a banana
 * explosion when they hit a skeleton object, run out of bounces, lose their health or fly too
 * long. SpawnObjList must run once per level before shots are taken, and LevelDestroyStatic clears
 * this pool and the explosion pool together. Fire resets per-shot state, Update moves and
 * collides, and DamageHit lets other attacks knock the banana aside or destroy it.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

public class ChimputeeShot : EnemyShot
{
    static float playSpeed = 1;
    /// <summary>
    /// Fraction of speed kept after each scenery bounce; a shot at speed 0.7 leaves its first
    /// bounce at 0.35.
    /// </summary>
    static float bounceDamp = 0.5f;
    static float healthMax = 2;
    static int startRange = 10;
    static float startOffset = 25;
    /// <summary>
    /// Added to vel.Y per unit of frame step, so it steadily pulls the shot toward lower Y.
    /// </summary>
    public static float gravity = -0.0005f;
    /// <summary>
    /// Reset to healthMax on every Fire; DamageHit lowers it, and Update explodes the shot once it
    /// is zero or below.
    /// </summary>
    float health = 2;
    bool dead = false;
    static float damageDamp = 0.8f;
    static float damagePushSpeed = 1.2f;
    /// <summary>
    /// Position before the latest move; a scenery bounce restores it, so the reflected shot
    /// restarts from outside the surface.
    /// </summary>
    Vector2 lastPos = Vector2.Zero;
    /// <summary>
    /// Remaining scenery bounces; Fire sets it to 5, and a scenery hit with 0 left explodes the
    /// shot.
    /// </summary>
    int bounceCount = 2;
    /// <summary>
    /// Base scale; Fire enlarges it when the camera is zoomed out.
    /// </summary>
    public static float BananaScale = 0.4f;
    
    public enum STATES
    {
        FLY,
        HIT,
    }

    /// <summary>
    /// All three names map to clip 0, so flying, getting hit and dying share one clip.
    /// </summary>
    public enum ANIMS
    {
        FLY,
        GETHIT_LAYER = FLY,
        DIE = FLY,
    }

    public override int CurrentState
    {
        set
        {
            base.CurrentState = value;

            switch (currentState)
            {
                case (int)STATES.FLY:
                    PlayAnim((int)ANIMS.FLY, 0, 1);
                    // Starts on a random frame so shots fired together do not animate in step;
                    // Random.Next excludes its upper bound, so the frame is 1 to FrameEnd - 2.
                    currentClipData.frameNum = level.Rand.Next(1, currentClipData.animClip.FrameEnd - 1);
                    break;

                case (int)STATES.HIT:
                    CollOn = false;
                    PlayAnim((int)ANIMS.DIE, 0, 1.5f);
                    break;
            }

        }
    }

    public override void Initialize(Level newLevel, Vector2 startPos, string objName)
    {
        base.Initialize(newLevel, startPos, objName);

        gameplayName = "shots\\banana";
        drawNodeName = "shots\\banana";
        // Zero is the amount put into the DamageInfo that goes to skeleton objects this banana
        // hits.
        damageAmount = 0;
        damageStyle = DamageInfo.Style.BULLET;

        flySpeed = 0.7f;
        // Compared with currentStateTime in Update; once past 3000 the shot explodes.
        flyTime = 3000;

        bounceCount = 5;
    }

    public override void PostLoad()
    {
        base.PostLoad();

        // Sets up the banana explosion list with this shot as the maker, ahead of the explosions
        // that dieGoBoom creates.
        BananaExplosion.SpawnExplodeList(this, level.fxSparkListsLayer);

        UniformScale = BananaScale;
    }

    public override bool IsDead()
    {
        return dead;
    }

    //Optimization handling
    static ManyList objList = null;

    static int preMakeObjList = 20;

    public static ManyList ObjListAccess
    {
        get { return objList; }
    }

    public static void SpawnObjList(GameObj obj, GameLayer useLayer)
    {
        // Only the first call in a level builds the pool: 20 shots are spawned up front and then
        // all marked dead, so they wait as free entries.
        if (objList == null)
        {
            objList = new ManyList();

            for (int i = 0; i < preMakeObjList; i++)
                SpawnObjForList(objList, obj, useLayer);

            objList.DieAll();
        }
    }

    private static void SpawnObjForList(ManyList newManyList, GameObj obj, GameLayer useLayer)
    {
        // Reuses a free pooled shot when GetNew returns one; otherwise a new shot is spawned into
        // the given layer and registered with the pool.
        ChimputeeShot newObj = (ChimputeeShot)objList.GetNew();

        if (newObj == null)
        {
            newObj = (ChimputeeShot)SpawnObj("ChimputeeShot", obj, obj, obj.Pos, 0, obj.Scale, 1, 1, obj.LevelAccess, useLayer, AddStyle.IN_SPECIFIC_LAYER);
            newObj.ManyNode = objList.AddNewObj(newObj);
            newObj.ManyListAccess = newManyList;

            obj.ASSERT(obj.DepthFull == 0, "DepthFull is not zero for this shot--probably an object in the wrong layer.");
        }

        // The maker is set even on reuse; Update reports hits to it when it is a Chimputee.
        newObj.Maker = obj;
    }

    public static void LevelDestroyStatic()
    {
        // The null check makes a repeat call do nothing; the explosion pool is torn down together
        // with this one.
        if (objList != null)
        {
            objList.DieAll();
            objList = null;

            BananaExplosion.LevelDestroyStatic();
        }
    }

    public override void Fire(ManyList newManyList, Vector2 newPos, int newFaceX, int newFaceY, Vector2 newDir, int newThreadIndex)
    {
        // Random.Next(-10, 10) gives -10 to 9, and 25 along the direction is added; for newDir (1,
        // 0) the offset is X 15 to 34 and Y -10 to 9.
        float startRandX = level.Rand.Next(-startRange, startRange) + startOffset * newDir.X;
        float startRandY = level.Rand.Next(-startRange, startRange) + startOffset * newDir.Y;
        Vector2 startRandOffset = new Vector2(startRandX, startRandY);

        Pos = Pos + startRandOffset;

        CurrentState = (int)STATES.FLY;

        base.Fire(newManyList, newPos, newFaceX, newFaceY, newDir, newThreadIndex);

        // newDir is used as the velocity as given, so its length is the launch speed.
        vel = newDir;
        health = healthMax;
        dead = false;
        // Pooled shots keep their fields from their last flight, so each per-shot value is reset
        // here.
        bounceCount = 5;

        Angle = MathHelp.VectorToAng(vel);

        CollOn = true;

        
        //Scale with zoom
        float currentZoom = MidGameAccess.camInfo.Zoom;
        float maxZoom = 1.3f;

        // Below zoom 1.3 the banana grows by half the shortfall: zoom 0.9 gives 0.4 + 0.5 * 0.4 =
        // 0.6.
        if (currentZoom < maxZoom)
        {
            UniformScale = BananaScale + (0.5f * (maxZoom - currentZoom));
        }
        else
        {
            UniformScale = BananaScale;
        }
    }

    public override void Update(FrameTime frameTime, int newThreadIndex)
    {
        float updateStep = frameTime.GetStep();

        base.Update(frameTime, newThreadIndex);

        switch (currentState)
        {
            case (int)STATES.FLY:
                {
                    // oldPos starts the collision segment, and lastPos is the restore point for
                    // bounces; both hold the position before the move.
                    Vector2 oldPos = Pos;
                    vel.Y += gravity * frameTime.GetStep();

                    //Move
                    lastPos = Pos;
                    Pos = Pos + vel * updateStep;
                    Angle = MathHelp.VectorToAng(vel);
                    // DamageHit can drop health to zero between frames; the shot then explodes
                    // after this move and skips collision.
                    if (health <= 0)
                    {
                        dieGoBoom(newThreadIndex, null, null);
                    }
                    else
                    {
                        Vector2 newPos = Pos;

                        //Handle collisions
                        CollSharedInfo collInfo = CollSharedInfo.collShared[updateThreadIndex];

                        collInfo.generalCollHit.Reset();
                        // The whole segment moved this frame is tested, not just the end point,
                        // using one shared hit record per update thread.
                        if (Shot.bulletColl && level.LineCollFull(this, attackCollFlags, oldPos, newPos, collInfo.generalCollHit))
                        {
                            //One way coll
                            if ((collInfo.generalCollHit.collNode.HitFlags & (int)CollNode.FlagEnum.BOUNCE) != 0)
                            {
                                BounceShot(ref collInfo, updateStep);
                            }
                            else
                            {
                                collInfo.damageInfo.Setup(damageAmount,
                                                          collInfo.generalCollHit.pos,
                                                          collInfo.generalCollHit.normal,
                                                          collInfo.generalCollHit.collNode,
                                                          damageStyle,
                                                          this);
                                // Pulls the shot back to the hit point, so the explosion or bounce
                                // starts at the surface.
                                Vector2 moveBack = collInfo.generalCollHit.pos - newPos;
                                Pos = Pos + moveBack;

                                GameObj hitObj = (GameObj)collInfo.generalCollHit.gameObj;

                                // A skeleton object takes the hit: a Chimputee maker is told it
                                // scored, the damage is applied and the banana bursts.
                                if (hitObj is SamSkelObj)
                                {
                                    if (Maker is Chimputee)
                                        (Maker as Chimputee).reportSuccess();
                                    hitObj.DamageHit(collInfo.damageInfo);

                                    dieGoBoom(newThreadIndex, hitObj, collInfo);
                                    return;
                                }
                                else
                                {
                                    Vector2 normal = collInfo.generalCollHit.normal;
                                    // A zero normal cannot be normalized, so a random unit vector
                                    // is used for the reflection instead.
                                    if (normal != Vector2.Zero)
                                        normal.Normalize();
                                    else
                                        normal = MathHelp.RandVector2Norm(level.Rand);

                                    if (bounceCount > 0)
                                    {
                                        // Reflects off the surface at half speed and returns to
                                        // the position before the move; starting from 5, the sixth
                                        // such hit explodes.
                                        vel = bounceDamp * ReflectVector(vel, normal);
                                        Pos = lastPos;
                                        bounceCount--;

                                    }
                                    else
                                    {
                                        dieGoBoom(newThreadIndex, hitObj, collInfo);
                                    }
                                    // Both scenery outcomes return early, which skips the timeout
                                    // check and GatherCollExtents for this frame.
                                    return;
                                }
                            }
                        }

                        // Reached only on frames with no hit or with a BOUNCE surface hit.
                        if (currentStateTime > flyTime)
                        {
                            dieGoBoom(newThreadIndex, null, null);
                            return;
                        }
                    }
                }
                break;

            case (int)STATES.HIT:
                break;
        }

        // Collision extents are refreshed only when Update runs to the end.
        GatherCollExtents(newThreadIndex);
    }

    public override bool DamageHit(DamageInfo damage)
    {
        // Zero or negative damage is ignored; this is the only path that returns false.
        if (damage.amount <= 0) return false;
        Vector2 hitDir = Vector2.UnitY;

        if (damage.hitColl != null)
        {
            // The hit direction is measured from the colliding node when there is one, otherwise
            // from the shot's own position.
            hitDir = damage.hitPos - damage.hitColl.Pos;
        }
        else
        {
            hitDir = damage.hitPos - Pos;
        }
        hitDir.Normalize();

        base.DamageHit(damage);

        // In video capture mode shots still react to hits but never lose health.
        if(!MidGame.videoCaptureModeOn)
            health -= Enemy.DamageMod(damage.amount);

        // When health runs out, only the hit effects play here; the burst comes from Update on the
        // next flying frame.
        if (health <= 0 && !dead)
        {
            Enemy.StandardDamageEffects(this, damage.hitPos, hitDir, 1);
            return true;
        }
        else
        {

            PlayLayeredAnim(0, AnimBlend.defaultBlendTime, playSpeed);

            //Force things: apply damage from the bullet and/or just dampen the colliding dir
            Vector2 damagerVel = damage.damager.GetVelocity();
            if (damagerVel != Vector2.Zero)
            {
                damagerVel.Normalize();

                // The push takes the damager's direction, scaled to this shot's speed and then by
                // 1.2: at speed 0.7 with a damager moving along +X, vel gains (0.84, 0).
                damagerVel *= vel.Length();

                vel += damagePushSpeed * damagerVel;
            }
            else
            {
                // A damager with no velocity just slows the shot to 80 percent.
                vel = damageDamp * vel;
            }

            return true;
        }
    }

    public void dieGoBoom(int newThreadIndex, GameObj hitObj, CollSharedInfo cInfo)
    {
        // The explosion is placed at a random offset from the shot and starts with zero velocity,
        // since randVel is reset; then the shot is marked dead and removed.
        Vector2 randDir = MathHelp.RandVector2(level.Rand, 1);
        Vector2 randVel = MathHelp.RandVector2(level.Rand, 1);
        randVel = Vector2.Zero;
        BananaExplosion.MakeBananaExplosionDuringGame(pos + randDir, this, randVel, newThreadIndex);
        dead = true;
        Die();
    }

    /// <summary>
    /// Reflection r = i - 2n(i·n), which needs a unit normal: i (1, -1) against n (0, 1) gives (1,
    /// 1).
    /// </summary>
    public static Vector2 ReflectVector(Vector2 incident, Vector2 normal)
    {
        Vector2 reflected;
        reflected = incident - 2 * normal
            * Vector2.Dot(incident, normal);
        return reflected;
    }
}
