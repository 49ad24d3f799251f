/*
 * Flame shot that an enemy fires from a pool. It starts at a random offset along its direction,
 * slows over time, scorches scenery it hits and damages skeleton objects. Fire resets each pooled
 * shot, Update moves it and tests the path it covered, and Draw switches the sprite batch to
 * additive blending around it. SpawnObjList must build the pool before shots are taken, and
 * LevelDestroyStatic clears it when the level ends.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

public class ScarabFlame : EnemyShot
{
    /// <summary>
    /// Fire resets health to this value on every launch.
    /// </summary>
    static float healthMax = 10;
    /// <summary>
    /// Passed to MathHelp.Decel for each velocity axis every frame.
    /// </summary>
    static float decel = 0.0005f;
    static int startRange = 10;
    static float startOffset = 25;
    float health = 3;
    bool dead = false;

    public enum STATES
    {
        FLY,
        HIT,
    }

    /// <summary>
    /// All names map to clip 0, so every state uses the same clip.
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
                    // Starts on a random frame from 1 to FrameEnd - 2, since Random.Next excludes
                    // its upper bound, so flames fired together do not animate in step.
                    currentClipData.frameNum = level.Rand.Next(1, currentClipData.animClip.FrameEnd - 1);
                    break;

                case (int)STATES.HIT:
                    // Collision is off during HIT, and the next Update in this state removes the
                    // flame.
                    CollOn = false;
                    PlayAnim((int)ANIMS.DIE, 0, 1.5f);
                    break;
            }

        }
    }

    public override void Initialize(Level newLevel, Vector2 startPos, string objName)
    {
        base.Initialize(newLevel, startPos, objName);

        gameplayName = "shots\\scarabshot";
        drawNodeName = "shots\\scarabshot";
        // Damage put into the DamageInfo sent to skeleton objects the flame hits.
        damageAmount = 4;
        damageStyle = DamageInfo.Style.BULLET;

        flySpeed = 0.7f;
        // Compared with currentStateTime in Update; once past 2000 the flame is removed without
        // hitting anything.
        flyTime = 2000;
    }

    public override void PostLoad()
    {
        base.PostLoad();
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
        // Built only on the first call in a level: 20 flames are spawned and all marked dead, so
        // they wait as free entries.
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
        // Reuses a free pooled flame when GetNew returns one; otherwise a new one is spawned into
        // the given layer and registered.
        ScarabFlame newObj = (ScarabFlame)objList.GetNew();

        if (newObj == null)
        {
            newObj = (ScarabFlame)SpawnObj("ScarabFlame", obj, obj, obj.Pos, 0, obj.Scale, 1, 1, obj.LevelAccess, useLayer, AddStyle.IN_SPECIFIC_LAYER);
            newObj.ManyNode = objList.AddNewObj(newObj);
            newObj.ManyListAccess = newManyList;

            obj.ASSERT(obj.DepthFull == 0, "DepthFull is not zero for this shot--probably an object in the wrong layer.");
        }

        // Set on reuse as well, because Fire copies the maker's scale.
        newObj.Maker = obj;
    }

    public static void LevelDestroyStatic()
    {
        if (objList != null)
        {
            objList.DieAll();
            objList = null;
        }
    }

    public override void Fire(ManyList newManyList, Vector2 newPos, int newFaceX, int newFaceY, Vector2 newDir, int newThreadIndex)
    {
        // Random.Next(-10, 10) gives -10 to 9, and 25 along the direction is added; newDir (0, 1)
        // gives X -10 to 9 and Y 15 to 34.
        float startRandX = level.Rand.Next(-startRange, startRange) + startOffset * newDir.X;
        float startRandY = level.Rand.Next(-startRange, startRange) + startOffset * newDir.Y;
        Vector2 startRandOffset = new Vector2(startRandX, startRandY);

        Pos = Pos + startRandOffset;

        CurrentState = (int)STATES.FLY;

        base.Fire(newManyList, newPos, newFaceX, newFaceY, newDir, newThreadIndex);

        // newDir is used as the velocity as given, so its length sets the launch speed.
        vel = newDir;
        health = healthMax;
        dead = false;

        FacingDirX = newFaceX;

        Angle = MathHelp.VectorToAng(vel);
        
        // A left-facing flame mirrors its angle: a velocity angle of 0.3 becomes π - 0.3.
        if (facingDirX < 0)
            Angle = -angle + (float)Math.PI;

        CollOn = true;

        // Takes the maker's current scale at each launch; RefreshSkel is then called with the new
        // angle and scale in place.
        UniformScale = maker.UniformScale;

        RefreshSkel(newThreadIndex);
    }

    public override void Update(FrameTime frameTime, int newThreadIndex)
    {
        float updateStep = frameTime.GetStep();

        base.Update(frameTime, newThreadIndex);

        switch (currentState)
        {
            case (int)STATES.FLY:
                {
                    // Start of this frame's collision segment.
                    Vector2 oldPos = Pos;

                    vel.X = MathHelp.Decel(vel.X, updateStep, decel);
                    vel.Y = MathHelp.Decel(vel.Y, updateStep, decel);

                    //Move
                    Pos = Pos + vel * updateStep;
                    Vector2 newPos = Pos;

                    //Handle collisions
                    CollSharedInfo collInfo = CollSharedInfo.collShared[updateThreadIndex];

                    collInfo.generalCollHit.Reset();
                    // The whole segment moved this frame is tested, using one shared hit record
                    // per update thread.
                    if (Shot.bulletColl && level.LineCollFull(this, attackCollFlags, oldPos, newPos, collInfo.generalCollHit))
                    {
                        collInfo.damageInfo.Setup(damageAmount,
                                                  collInfo.generalCollHit.pos,
                                                  collInfo.generalCollHit.normal,
                                                  collInfo.generalCollHit.collNode,
                                                  damageStyle,
                                                  this);
                        // Pulls the flame back to the hit point before the burn mark and the
                        // damage are applied.
                        Vector2 moveBack = collInfo.generalCollHit.pos - newPos;
                        Pos = Pos + moveBack;

                        GameObj hitObj = (GameObj)collInfo.generalCollHit.gameObj;

                        //Special hit: Burn (only on environmental objects with non-zero normal)
                        if (hitObj is EnvObj && collInfo.generalCollHit.normal != Vector2.Zero)
                        {
                            BurnDecal.Launch(MidGameAccess, FxDecalLists.thisObj,
                                             collInfo.generalCollHit.pos, -MathHelp.VectorToAng(collInfo.generalCollHit.normal) + (float)Math.PI * 0.5f, Vector2.One, Color.White);
                        }

                        if (hitObj is SamSkelObj)
                        {
                            hitObj.DamageHit(collInfo.damageInfo);

                            // A skeleton hit switches to HIT, and the next Update removes the
                            // flame; any other hit removes it at once.
                            CurrentState = (int)STATES.HIT;
                        }
                        else
                        {
                            dead = true;
                            Die();
                        }
                        // Every hit or timeout returns here, which skips GatherCollExtents for the
                        // frame.
                        return;
                    }
                    else if (currentStateTime > flyTime)
                    {
                        dead = true;
                        Die();
                        return;
                    }
                }
                break;

            // HIT lasts one Update: the flame is marked dead and removed.
            case (int)STATES.HIT:
                dead = true;
                Die();
                return;
        }

        GatherCollExtents(newThreadIndex);
    }

    public override void Draw(GraphicsDeviceManager graphics, DebugDraw ddraw, CamInfo camInfo)
    {
        // The shared batch is ended and restarted with additive blending so only this flame blends
        // additively; afterwards LowGame.SpriteBatchBegin restarts it for the objects drawn next.
        LowGame.spriteBatch.End();
        LowGame.spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Additive);

        base.Draw(graphics, ddraw, camInfo);

        LowGame.spriteBatch.End();
        LowGame.SpriteBatchBegin();
    }
}
