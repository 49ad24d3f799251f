using System;
using System.Linq;
using Microsoft.Xna.Framework;


public class TherizLaser : EnemyShot
{
    // Animation var
    static private float playSpeed = 1.6f;

    /// <summary>
    /// Every animation uses clip 0; the names only tell apart the purpose of each call.
    /// </summary>
    public enum ANIMS { FLY = 0, GETHIT_LAYER = 0, DIE = 0 }

    public enum STATES { FLY, HIT }

    static private float healthMax = 10.0f;
    private float health = 3.0f;

    static private float hitAngleRand = 0.8f;

    private int attackCollFlagsUse = EnemyShot.attackCollFlags;

    public override int CurrentState
    {
        set
        {
            base.CurrentState = value;


            switch(currentState)
            {
                case (int)STATES.FLY:
                    {


                        PlayAnim((int)ANIMS.FLY, 0.0f, 1.0f);

                        // Starts on a random frame so several lasers fired together do not animate
                        // in step.
                        currentClipData.frameNum = level.Rand.Next(1, currentClipData.animClip.FrameEnd - 1);
                    }
                    break;

                case (int)STATES.HIT:
                    {
                        // Turns collision off so a laser that has hit cannot hit again while
                        // dying.
                        CollOn = false;

                        PlayAnim((int)ANIMS.DIE, 0.0f, 1.5f);
                    }
                    break;
            }
        }
    }


    public override void Initialize(Level newLevel, Vector2 startPos, string objName)
    {
        base.Initialize(newLevel, startPos, objName);

        gameplayName = "shots\\theriz_shot";
        drawNodeName = "shots\\theriz_shot";


        damageAmount = 12.0f;
        damageStyle = DamageInfo.Style.BULLET;

        flySpeed = 4.0f;


        // flyTime is compared against the summed frame steps, so these units are milliseconds.
        flyTime = 3000; // 3 seconds


        // Can use seperate speeds for the vel due to anim delays
        flyVel = 0.7f;
    }


    public override void PostLoad()
    {
        base.PostLoad();

        UniformScale = BiomechBase.biomechScale;
    }



    private static int startRange = 10;
    private static float startOffset = 25.0f;

    public static float gravity = -0.001f; // Same as the other projectiles

    private static float damageDamp = 0.8f;

    private static float flyVel = 0.2f;


    private static ManyList objList = null;
    private static int preMakeObjList = 20;

    public static ManyList ObjListAccess { get { return objList; } }


    public static void SpawnObjList(GameObj obj, GameLayer useLayer)
    {
        if (objList == null)
        {
            objList = new ManyList();

            for (int i = 0; i < preMakeObjList; ++i)
            {
                // Builds the pool up front, then DieAll parks the objects so Fire reuses them
                // instead of spawning new ones.
                SpawnObjForList(objList, obj, useLayer);
            }

            // Put into the file
            objList.DieAll();
        }

    }


    private static void SpawnObjForList(ManyList newManyList, GameObj obj, GameLayer useLayer)
    {
        // Reads the static pool, not newManyList, so only the static list is used here.
        TherizLaser newObj = (TherizLaser)objList.GetNew();

        if (newObj == null)
        {
            newObj = (TherizLaser)SpawnObj("TherizLaser",
              obj, obj, obj.Pos, 0.0f, obj.Scale, 1, 1,
                obj.LevelAccess, useLayer, AddStyle.IN_SPECIFIC_LAYER);

            newObj.ManyNode = objList.AddNewObj(newObj);
            newObj.ManyListAccess = newManyList;

            // Pooled shots have to sit in a layer with zero depth.
            obj.ASSERT(obj.DepthFull == 0.0f, "DepthFull is not zero for this shot--probably an object in the wrong layer.");
        }

        // A reused laser also takes the newest spawner as its Maker.
        newObj.Maker = obj;
    }



    public static void LevelDestroyStatic()
    {
        if (objList != null)
        {

            objList.DieAll();

            // Cleared so the next level builds a fresh pool against its own layer.
            objList = null;
        }
    }


    public override void Fire(
   ManyList newManyList,
   Vector2 newPos,
   int newFaceX, int newFaceY,
   Vector2 newDir, int newThreadIndex)
    {

        // Random jitter from -10 to 9, since Next leaves out the upper bound, plus 25 along the
        // fire direction so the shot starts off the muzzle.
        Vector2 vecOffset = new Vector2(level.Rand.Next(-startRange, startRange) + startOffset * newDir.X,
                                                            level.Rand.Next(-startRange, startRange) + startOffset * newDir.Y);

        Pos += vecOffset;

        // State is set before base.Fire, so whatever base.Fire does to the state or position comes
        // after.
        CurrentState = (int)STATES.FLY;


        base.Fire(newManyList, newPos, newFaceX, newFaceY, newDir, newThreadIndex);


        newDir.Normalize();
        // Speed stays fixed whatever the length of newDir, which must not be zero before
        // Normalize.
        vel = newDir * flyVel;


        health = healthMax;


        Angle = MathHelp.VectorToAng(vel);

        // Collision looking for objects in the way

        // Can think about making these follow them around -> that might be fun to do simple line intersect -> anyway to tether at a single point?
        CollOn = true;
        // Reset on every Fire so a pooled laser does not keep the flags from an earlier
        // FriendWithPlayer.
        attackCollFlagsUse = EnemyShot.attackCollFlags;
    }


    public void FriendWithPlayer()
    {
        // Don't have hit enemies
        attackCollFlagsUse ^= 1;

        // Add in the hitting of other things

        attackCollFlagsUse |= 16;
    }



    public override void Update(FrameTime frameTime, int newThreadIndex)
    {
        float updateStep = frameTime.GetStep();

        // Update frame
        base.Update(frameTime, newThreadIndex);

        switch (currentState)
        {

            case (int)STATES.FLY:
                {
                    // Do the collision
                    Vector2 oldPos = Pos;
                    // Move first, then sweep a line from the old position to the new one, so fast
                    // shots cannot pass through thin colliders.
                    Pos += vel * updateStep;

                    Angle = MathHelp.VectorToAng(vel);

                    Vector2 newPos = Pos;

                    CollSharedInfo thread = CollSharedInfo.collShared[updateThreadIndex];

                    // Do line coll
                    thread.generalCollHit.Reset();


                    // Line-sweep hit test from the old to the new position, using the flags set in
                    // Fire or FriendWithPlayer.
                    if (bulletColl && level.LineCollFull(this, (int)attackCollFlagsUse, oldPos, newPos, thread.generalCollHit))
                    {

                        // Interactive environment makes the shot bounce instead of taking damage.
                        if ((thread.generalCollHit.collNode.HitFlags & CollNode.FENCE) != 0)
                        {
                            // Hit an interactive env
                            BounceShot(ref thread, updateStep);
                        }
                        else
                        {
                            // Did hit something
                            thread.damageInfo.Setup(
                                damageAmount,
                                thread.generalCollHit.pos,
                                thread.generalCollHit.normal,
                                thread.generalCollHit.collNode,
                                damageStyle, this);

                            Vector2 coolMove = thread.generalCollHit.pos - newPos;

                            // Pulls the laser back to the contact point so the hit effects appear
                            // on the surface.
                            Pos = pos + coolMove;
                           
                            GameObj hitObj = thread.generalCollHit.gameObj;

                            // This hit type takes damage with no sparks, hole or sound.
                            if(hitObj is SamSkelObj)
                            {
                                hitObj.DamageHit(thread.damageInfo);


                                CurrentState = (int)STATES.HIT;

                                return;
                            }


                            Vector2 surfaceNormal = thread.generalCollHit.normal;

                            if (surfaceNormal != Vector2.Zero)
                            {
                                surfaceNormal.Normalize();
                            }
                            else
                            {
                                // A zero normal cannot be normalized, so a random direction is
                                // used.
                                surfaceNormal = MathHelp.RandVector2Norm(level.Rand);
                            }


                            // I hit a fucking thing! Spray bullet hole and die-- need to dust the raycast as well
                            // This will be instant damage -> but we need to pick a fucking direction.
                            // In Blam damage is considered a point radiating from whereever
                            // I'll figure out a nice message to add into Damageable that will create the right effect -> might just be this object and its pos

                            hitObj.DamageHit(thread.damageInfo);

                            //  Then things can test the messages


                            // Rotate to match the angle of the wall I hit so dust shows above on the ground
                            Angle = MathHelp.VectorToAng(thread.generalCollHit.normal) + (float)(level.Rand.NextDouble() * hitAngleRand - 0.5f * hitAngleRand);

                            // Disable the line and wait for the dust to end col
                            CurrentState = (int)STATES.HIT;


                            // SMALL SPARK
                            // Die with the right looking burst -> might want to bounce instead?
                            // Launch burst of sparks, responds to wind and has a damped velocity with timed burst
                            // Boundtime gets set randomly within a particular range
                            SparkNormal.LaunchGroupSpread((int)4.0f, MidGameAccess, FxSparkLists.thisObj, thread.generalCollHit.pos, 0.5f,
                                thread.generalCollHit.normal, new Vector2(1.0f), true, Color.White);

                            // BIG SPARK
                            // Based on the normal
                            SparkHit.LaunchGroupSpread((int)1f, MidGameAccess, FxSparkLists.thisObj, thread.generalCollHit.pos, 0.3f,
                                thread.generalCollHit.normal, new Vector2(1.0f), true, Color.White);

                            // Bullet hole on environment surfaces
                            if (thread.generalCollHit.gameObj is EnvObj && thread.generalCollHit.normal != Vector2.Zero
                                && thread.generalCollHit.collNode.HitMaterial != CollNode.HitMaterialEnum.FLESH)
                            {
                                // Holes are left only on environment that is not flesh and has a
                                // real normal, turned to lie along the surface.
                                BulletHole.Launch(MidGameAccess, FxDecalLists.thisObj, thread.generalCollHit.pos,
                                    -MathHelp.VectorToAng(thread.generalCollHit.normal) + (float)Math.PI / 2.0f, new Vector2(1.5f), Color.White);
                            }


                            // Play the sound with new voices every time to account for multiple hits in a single update
                            PlaySound("shotHit");

                            return;
                        }



                    }

                    // Check to see if I'm dead
                    if (currentStateTime > flyTime)
                    {

                        // All that trailing short lived shit makes it actually look cool

                        Die();

                        return;
                    }
                }
                break;



            case (int)STATES.HIT:
                {

                    // Do not update my angle

                    // We should have died

                    // If I'm at the end of my animation I should die -> normal in case you want to hit a surface and run along it
                   
                    // Otherwise will want to stick some damn popped sleeve sticking out of a wall
                    AnimDone();


                    // The hit state lasts one update: the laser is removed on the next frame,
                    // whatever the animation state.
                    Die();

                    return;
                }



            default:

                break;



        }

        // Only reached on fly frames with no hit and no timeout.
        GatherCollExtents(newThreadIndex);

    }




    public override bool DamageHit(DamageInfo damage)
    {

        // Zero or negative damage is ignored and counts as no hit.
        if (damage.amount <= 0.0f)
            return false;

        Vector2 hitDir = Vector2.UnitY;
        // The hit direction comes from the collider's centre when there is one; equal points would
        // give a zero vector to Normalize.
        if (damage.hitColl != null)
        {
            hitDir = damage.hitPos - damage.hitColl.Pos;
        }
        else
        {
            hitDir = damage.hitPos - Pos;
        }
        hitDir.Normalize();

        base.DamageHit(damage);

        // Video capture mode never lowers health, so the laser survives any hit.
        if (MidGame.videoCaptureModeOn)
        {
        }
        else
            health -= Enemy.DamageMod(damage.amount);

        if (health <= 0.0f)
        {
            Enemy.StandardDamageEffects(this, damage.hitPos, hitDir, 1.0f);

            health = 0.0f;

            CurrentState = (int)STATES.HIT;

            return true;
        }

        
        // If we are hit play the hit animation - same as above, plays on a layer
        PlayLayeredAnim((int)ANIMS.GETHIT_LAYER, AnimBlend.defaultBlendTime, playSpeed);

        // Bounce the thing
        vel = damageDamp * vel;
        return true;
    }

}
