using System;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

// This class is the shot fired by biomechs.
public class GorillaLaser : EnemyShot
{
    private float health = 3.0f;    
    public enum ANIMS
    {
        FLY = 0,

        /// <summary>
        /// GETHIT_LAYER and DIE share index 0 with FLY, so a hit or death plays the same clip as
        /// flight.
        /// </summary>
        GETHIT_LAYER = 0,
        DIE = 0
    }

    public enum STATES
    {
        FLY = 0,
        HIT = 1
    }

    public override int CurrentState
    {
        set
        {
            base.CurrentState = value;
            switch (currentState)
            {
            case (int)STATES.FLY:
                PlayAnim((int)ANIMS.FLY, 0, 1f);
                // Starts the flight clip on a random frame between 1 and FrameEnd - 2, so shots
                // fired together do not animate in lockstep.
                currentClipData.frameNum = level.Rand.Next(1, currentClipData.animClip.FrameEnd - 1);
                break;

            case (int)STATES.HIT:
                // Collision goes off as soon as the shot is hit, so the dying shot cannot be
                // struck again or strike anything during its last frame.
                CollOn = false;
                PlayAnim((int)ANIMS.DIE, 0f, 1.5f);
                break;
            }
        }
    }

    // This member is a speed playback multiplier for animations.
    private static float playSpeed = 1.0f;
    private static float healthMax = 10.0f;

    // This variable controls how much randomness there is, when the shot rebounds
    // off of something.
    private static float hitAngleRand = 0.8f;

    /// <summary>
    /// A shot starts up to startRange units off on each axis (Random.Next excludes the upper bound,
    /// so -10..9), plus startOffset along the fire direction.
    /// </summary>
    private static int startRange = 10;
    private static float startOffset = 25f;

    public override void Initialize(
        Level newLevel,
        Vector2 startPos,
        string objName )
    {
        base.Initialize(newLevel, startPos, objName );

        gameplayName = "shots\\lasershot";
        drawNodeName = "shots\\biomech_laser";
        damageAmount = 10.0f;
        damageStyle = DamageInfo.Style.BULLET;
        flySpeed = 8.0f;
        flyTime = 3000f;
        // This assigns the static flyVel, so every GorillaLaser shares the 1.3 set here and the
        // 0.4 field initializer is overwritten once any shot is initialized.
        flyVel = 1.3f;
    }

    public override void  PostLoad()
    {
 	     base.PostLoad();

        // Shots take the biomech scale so they match the size of the enemies that fire them.
        UniformScale = BiomechBase.biomechScale;
    }

    public static float gravity = -0.001f;
    private static float damageDamp = 0.8f;
    private static float flyVel = 0.4f;

    /// <summary>
    /// Line tests in Update only look for heroes and obstacles, so shots pass through other
    /// enemies.
    /// </summary>
    static int attackCollFlagsGorilla = CollNode.ALL_HERO | CollNode.OBSTACLE;

    private static ManyList objList = null;
    private static int preMakeObjList = 20;

    public static ManyList ObjListAccess
    {
        get { return objList; }
    }

    // Sets up prealloced shots for the level night. There is a matching
    // LevelDestroyStatic() that needs to be called at level end to dispose of these
    // objs. This function needs to be made static, else two objects for the same
    // layer could end up spawning in the list (because spawning happens after a function
    // elapsed start in an EnemyGen)
    public static void SpawnObjList( GameObj obj, GameLayer useLayer)
    {
        // Only the first call builds the pool; later calls in the same level do nothing until
        // LevelDestroyStatic sets objList back to null.
        if ( objList == null )
        {
            objList = new ManyList( );

            for ( int i = 0; i < preMakeObjList; ++i )
            {
                SpawnObjForList( objList, obj, useLayer );
            }

            // turn all the shots off
            objList.DieAll( );
        }
    }

    // Used to create a GorillaLaser you can use in a prealloced shot list.
    private static void SpawnObjForList( ManyList newManyList, GameObj obj,
        GameLayer useLayer)
    {
        // Pull an unused object out of the reserve list
        GorillaLaser tempGorillaLaser = (GorillaLaser)objList.GetNew( );

        // If tempGorillaLaser is null, then we should create a new GorillaLaser and
        // put it in the reserved list
        if ( tempGorillaLaser == null )
        {
            // GetNew returned nothing, so a fresh shot is spawned right after the maker object and
            // registered with the pool.
            tempGorillaLaser =
                (GorillaLaser)GameObj.SpawnObj(  "GorillaLaser",
                                                    obj,
                                                    obj,
                                                    obj.Pos,
                                                    0,
                                                    obj.Scale,
                                                    1,
                                                    1,
                                                    obj.LevelAccess,
                                                    useLayer,
                                                    GameObj.AddStyle.AFTER_OBJ );

            // Set flags and put in the reserve list
            tempGorillaLaser.ManyNode = objList.AddNewObj( tempGorillaLaser );

            // For ManyList style delete
            tempGorillaLaser.ManyListAccess = newManyList;
            // Pooled shots are expected to live at depth 0; the assert flags a maker placed in
            // another layer.
            obj.ASSERT( obj.DepthFull == 0, "DepthFull is not zero for this shot--probably an object in the wrong layer." );

        }

        // Set maker
        tempGorillaLaser.Maker = obj;
    }

    // Kills all gorillaLaser shots in objList. Used when the level ends.
    // Must be static to work with SpawnObjList( );
    // Do NOT put "stuff in basic collision groups" in this function.
    // Remember that this function is static, and therefor can mess up other
    // gorillalaser instances.
    public static void LevelDestroyStatic()
    {
        if (objList != null)
        {
            objList.DieAll();
            objList = null;
        }
    }

    // This is called when the shot is spawned in the level, and becomes important in the update environment
    public override void  Fire(ManyList newManyList, Vector2 newPos, int newFaceX, int newFaceY, Vector2 newDir, int newThreadIndex)
    {
        // Example: with newDir = (1, 0), the offset is X in 15..34 and Y in -10..9, so the shot
        // appears ahead of the muzzle with some scatter.
        Vector2 startPoint = new Vector2(level.Rand.Next(-startRange, startRange) + startOffset * newDir.X,
                                         level.Rand.Next(-startRange, startRange) + startOffset * newDir.Y);

        Pos = Pos + startPoint;

        CurrentState = (int)STATES.FLY;
        // FLY is set before base.Fire, then vel, health, angle and collision are set after it, so
        // these values hold even if base.Fire changes them.
        base.Fire(newManyList, newPos, newFaceX, newFaceY, newDir, newThreadIndex);
        // Normalizing makes the speed always flyVel whatever length newDir had; a zero newDir
        // gives no usable direction.
        newDir.Normalize();
        vel = newDir * flyVel;
        health = healthMax;

        // Setup the angle of rotation to coincide with the direction shot.
        Angle = MathHelp.VectorToAng( vel );
        CollOn = true;
        // Vector3.UnitX is (1, 0, 0), which tints the shot red.
        Tint = Vector3.UnitX;
    }

    // This is what is called each frame to update the position of the shot, and what happens when it hits
    // something or reaches the end of its path.
    public override void  Update(FrameTime frameTime, int newThreadIndex)
    {
        float timeStep = frameTime.GetStep();
        base.Update(frameTime, newThreadIndex);

        switch (currentState)
        {
            case (int)STATES.FLY:
                Vector2 oldPos = Pos;
                // The old and new positions are both kept so the line test covers the whole step
                // and fast shots cannot skip over thin geometry.
                Pos = Pos + vel * timeStep;
                Angle = MathHelp.VectorToAng( vel );
                
                Vector2 newPos = Pos;
                // Collision scratch data is kept per update thread, so it is indexed by
                // updateThreadIndex and reset before each test.
                CollSharedInfo collShared = CollSharedInfo.collShared[updateThreadIndex];
                collShared.generalCollHit.Reset();

                if (bulletColl && level.LineCollFull(this, attackCollFlagsGorilla, oldPos, newPos, collShared.generalCollHit))
                {                    
                    collShared.damageInfo.Setup(damageAmount, collShared.generalCollHit.pos,
                                                collShared.generalCollHit.normal, 
                                                collShared.generalCollHit.collNode,
                                                damageStyle, this);
                    // Actually move the laser ontop of the it's hit position before detonating it
                    Vector2 backVector = (Vector2)( collShared.generalCollHit.pos - newPos );
                    
                    // Moves the shot back from the end of its step to the exact contact point, so
                    // effects and the death animation appear where it hit.
                    Pos = pos + backVector;
                    GameObj hitObj = (GameObj)collShared.generalCollHit.gameObj;

                    // A SamSkelObj takes the damage and the shot dies at once, with no rebound,
                    // sparks, hole or hit sound.
                    if ( hitObj is SamSkelObj )
                    {
                        // Detonate the damn thing
                        hitObj.DamageHit( collShared.damageInfo );

                        CurrentState = (int)STATES.HIT;
                        return;
                    }
                    else
                    {
                        Vector2 hitNormal = collShared.generalCollHit.normal;
                        // A zero normal cannot be normalized, so a random unit vector is used in
                        // its place.
                        if ( hitNormal != Vector2.Zero )
                        {
                            hitNormal.Normalize( );
                        }
                        else hitNormal = MathHelp.RandVector2Norm( level.Rand );

                        // Detonate the damn thing
                        hitObj.DamageHit( collShared.damageInfo );

                        // Rebound the crossbow shot off of the enemy
                        Angle = MathHelp.VectorToAng( collShared.generalCollHit.normal )
                                + (float)( level.Rand.NextDouble( ) * (double)hitAngleRand - 0.5f * hitAngleRand );

                        CurrentState = (int)STATES.HIT;

                        // Send in some FX. These should be muzzle flash, spark distribution, and crossbow mist.
                        SparkNormal.LaunchGroupSpread( 4, MidGameAccess, FxSparkLists.thisObj,
                                                     collShared.generalCollHit.pos, 2f, collShared.generalCollHit.normal, new Vector2( 2f, 2f ),
                                                     true, Color.White );
                        SparkHit.LaunchGroupSpread( 1, MidGameAccess, FxSparkLists.thisObj,
                                                     collShared.generalCollHit.pos, .4f, collShared.generalCollHit.normal, new Vector2( 2f, 2f ),
                                                     true, Color.White );
                        FlashObj.LaunchGroupSpread( 1, MidGameAccess, this, collShared.generalCollHit.pos, 1f, 4f, 400f, Color.Red );

                        // Leave a bullet hole on level geometry.
                        if ( collShared.generalCollHit.gameObj is EnvObj
                             && collShared.generalCollHit.normal != Vector2.Zero
                             && collShared.generalCollHit.collNode.HitMaterial != CollNode.HitMaterialEnum.WATER )
                        {
                            BulletHole.Launch( MidGameAccess, FxDecalLists.thisObj, collShared.generalCollHit.pos,
                                               -MathHelp.VectorToAng( collShared.generalCollHit.normal ) + (float)Math.PI * 0.5f,
                                               new Vector2( 1.5f, 1.5f ), Color.White );
                        }
                    }

                    PlaySound( "shotHit" );
                    return;
                }
                else if ( currentStateTime > flyTime )
                {
                   Die( );
                   return;
                }

                break;

            case (int)STATES.HIT:
                AnimDone();
                // HIT lasts a single update: the shot is removed on the frame after it is hit.
                Die();
                return;
        }

        // Collision extents are only gathered for shots still flying; every exit above returns
        // first.
        GatherCollExtents(newThreadIndex);
    }

    // Damage taken from player or whatever
    public override bool DamageHit( DamageInfo damage )
    {
        // Do nothing if shot is fired as it will result in some crazy angles
        if ( damage.amount <= 0f ) { return false; }

        Vector2 hurtVel = Vector2.UnitY;
        if ( damage.hitColl != null )
        {
            hurtVel = damage.hitPos - damage.hitColl.Pos;
        }
        else
        {
            hurtVel = damage.hitPos - Pos;
        }
        // hurtVel is normalized without a zero check; if hitPos equals the reference point the
        // result is not a number.
        hurtVel.Normalize( );

        base.DamageHit( damage );

        // In video capture mode shots take no health loss.
        if ( MidGame.videoCaptureModeOn ) { }// Do not kill biomechs in video capture mode!
        else health -= Enemy.DamageMod( damage.amount );

        if ( health <= 0f )
        {
            Enemy.StandardDamageEffects( this, damage.hitPos, hurtVel, 1f );
            health = 0f;
            CurrentState = (int)GorillaLaser.STATES.HIT;
            return true;
        }
        else
        {
            PlayLayeredAnim( (int)ANIMS.GETHIT_LAYER, AnimBlend.defaultBlendTime, playSpeed );
            // flinches from injury
            vel = damageDamp * vel;
            return true;
        }
    }
}
