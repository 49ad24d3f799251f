/*
 * A small one-health enemy that hops at the hero and blows itself up on contact. Its behaviour is
 * a state machine driven through the CurrentState setter, which resets stateTime, starts the
 * matching animation and applies entry effects. Update refreshes line of sight once per second,
 * runs line-probe collision on a timer, integrates velocity with gravity chosen by state, then
 * advances the state: STAND rolls a random timer and jumps, JUMP_ATTACK deals contact damage and
 * dies if it landed a hit. DIE spawns a MarshExplosion at frame 5 and ends in DEAD. Instances can
 * be pre-made into a static pool and reset by SpawnInGameplay.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;


[LevEditClass]
public class Marshhopper : Enemy
{
    /// <summary>
    /// Animation clip indices passed to PlayAnim; the order must match the clips of the loaded
    /// model.
    /// </summary>
    enum ANIMS
    {
        STAND,
        JUMP,
        DIE,
    }
    /// <summary>
    /// Set in PostLoad to between 1.0 and 1.2; it only scales the delay between attack checks, so a
    /// larger value means a slower hopper.
    /// </summary>
    float playSpeed = 1.0f;
    /// <summary>
    /// Length of the vertical ground probe before scaling: PostLoad sets it to 70 plus
    /// Rand.Next(-5, 15), and CollTest multiplies it by UniformScale.
    /// </summary>
    protected float footDownTestLen = 0.0f;
    /// <summary>
    /// Weaker pull than the normal gravityVec, applied only while airborne in JUMP_ATTACK, which
    /// gives the dive its long arc.
    /// </summary>
    protected Vector2 diveGravityVec = new Vector2(0, -0.001f);
    /// <summary>
    /// CollTest runs whenever this drops below zero; Update refills it only in grounded states, so
    /// while jumping or falling the probes run every frame.
    /// </summary>
    float collTestTimer = 0.0f;
    float checkAttackTimer = 100.0f;
    /// <summary>
    /// Set by the forward wall probe in CollTest and read when entering JUMP_ATTACK, where it
    /// doubles the upward speed so the next hop can clear the wall.
    /// </summary>
    bool hittingWall = false;
    protected DelayTimer sightTimer = new DelayTimer(1000);

    static float playSpeedAdd = 0.2f;
    static float playSpeedBase = 1.0f;
    static float playSpeedDef = 1.0f;

    static float footDownTestLenBase = 70.0f;
    public static int footDownTestLenVar = 5;

    static float forwardTestLen = 70.0f;
    /// <summary>
    /// A zero threshold means losing the ground probe clears the ground as soon as GroundTimer is
    /// above zero.
    /// </summary>
    static float realFallTime = 0.0f;
    static float jumpDamage = 10.0f;
    /// <summary>
    /// CalcJumpSpeedX gives a horizontal speed of 0.3 to 0.8 in the facing direction; the Y pair
    /// gives 0.2 to 0.3 upward, or 0.4 to 0.6 after a wall.
    /// </summary>
    static float diveSpeedXBase = 0.3f;
    static float diveSpeedXAdd = 0.5f;
    static float diveSpeedYBase = 0.2f;
    static float diveSpeedYAdd = 0.1f;
    static float collTestTime = 50.0f;
    static float checkAttackTimeAdd = 300.0f;
    static float checkAttackTimeBase = 100.0f;

    public static float marshScale = 0.4f;
    private static ManyList objList = null;
    private static int preMakeObjList = 10;

    public override Enemy.STATES CurrentState
    {
        get
        {
            return state;
        }
        set
        {
            Enemy.STATES oldState = state;
            float blendTime = AnimBlend.defaultBlendTime;
            state = value;
            stateTime = 0.0f;

            switch (state)
            {
                case Enemy.STATES.STAND:
                    vel = Vector2.Zero;
                    PlayAnim((int)ANIMS.STAND, blendTime, playSpeedDef);
                    break;
                case Enemy.STATES.FALLING:
                    vel.X = 0;
                    PlayAnim((int)ANIMS.JUMP, AnimBlend.defaultBlendTime, playSpeedDef);
                    break;
                // didDamage is cleared here because Update turns the first successful contact of
                // this jump into DIE.
                case Enemy.STATES.JUMP_ATTACK:
                    PlaySound("Gizmo_Attack");
                    didDamage = false;
                    CalcJumpSpeed();
                    if (hittingWall)
                        vel.Y *= 2;
                    PlayAnim((int)ANIMS.JUMP, AnimBlend.defaultBlendTime, playSpeedDef);
                    playFireSound();
                    break;
                case Enemy.STATES.JUMP_UP_PAD:
                    PlayAnim((int)ANIMS.JUMP, AnimBlend.defaultBlendTime, playSpeedDef);
                    break;
                // Marks the enemy dead and switches off collision at once, so it cannot be hit or
                // land again while the death animation plays.
                case Enemy.STATES.DIE:
                    playDeathSound();
                    PlayAnim((int)ANIMS.DIE, AnimBlend.defaultBlendTime, playSpeedDef);
                    health = 0;
                    dead = true;
                    CollOn = false;
                    vel = Vector2.Zero;
                    break;
                case Enemy.STATES.DEAD:
                    Die();
                    break;
            }
        }
    }
    public override void Initialize(Level newLevel, Vector2 startPos, String objName)
    {
        base.Initialize(newLevel, startPos, objName);
        drawNodeName = "";
        gameplayName = "monsters\\Marshhopper";
        healthMax = 1;
        bloodMakeType = MidGame.BLOOD_TYPE.GREEN;
    }
    public override void PostLoad()
    {
        base.PostLoad();
        UniformScale = marshScale;
        health = healthMax;
        playSpeed = playSpeedBase + (float)level.Rand.NextDouble() * playSpeedAdd;
        // INIT does nothing here; Update moves it to STAND on its first frame.
        CurrentState = Enemy.STATES.INIT;
        ClearGround();

        CollOn = true;
        MarshExplosion.SpawnExplodeList(this, level.fxSparkListsLayer);
        // Example: Rand.Next returning 7 gives a probe of 77, which becomes about 31 units at
        // scale 0.4.
        footDownTestLen = footDownTestLenBase + LevelAccess.Rand.Next(-footDownTestLenVar, footDownTestLenVar * 3);
        oldPos = Pos;
        objToAttack = GetHero();

        // The hero must be this far behind the facing direction before CheckAttack turns around;
        // with forwardTestLen 70 and a scale of 0.4 that is 28 units.
        turnAroundRangeX = Math.Abs(forwardTestLen * scale.X);
    }
    public override void LevelDestroy()
    {
        LevelDestroyStatic();
    }
    public static void LevelDestroyStatic()
    {
        destroyObjList();
        MarshExplosion.LevelDestroyStatic();
    }
    /// <summary>
    /// Brings a pooled instance back into play at newPos with full health, collision on and its
    /// skeleton refreshed; startVel is not read.
    /// </summary>
    public void SpawnInGameplay(ManyList newManyList, Vector2 newPos, Vector2 startVel, int newThreadIndex)
    {
        manyList = newManyList;
        Reset();
        CurrentState = Enemy.STATES.STAND;
        CurrentState = Enemy.STATES.STAND;  // Gotta do it twice
        Pos = newPos;
        oldPos = Pos;
        vel = Vector2.Zero;
        health = healthMax;
        dead = false;
        Angle = 0;
        CollOn = true;
        Alpha = 1;
        RefreshSkel(newThreadIndex);
        objToAttack = GetHero();
    }
    private void CalcJumpSpeedX()
    {
        // The random part is drawn again on each call, and Update calls this every JUMP_ATTACK
        // frame, so horizontal speed jitters through the dive.
        vel.X = FacingDirX * (diveSpeedXBase + (float)level.Rand.NextDouble() * diveSpeedXAdd);
    }
    public override void CalcJumpSpeed()
    {
        CalcJumpSpeedX();
        vel.Y = diveSpeedYBase + (float)level.Rand.NextDouble() * diveSpeedYAdd;
    }
    void CollTest()
    {
        CollSharedInfo collShared = CollSharedInfo.collShared[updateThreadIndex];

        //Ground Test
        Vector2 currentPos = oldPos;
        // Positive Y is up here, since gravity vectors point along negative Y; the probe goes up
        // while rising and down otherwise.
        int dirMult = (vel.Y > 0) ? 1 : -1;
        Vector2 desiredPos = Pos + dirMult * footDownTestLen * UniformScale * Vector2.UnitY;

        collShared.generalCollHit.Reset();
        debugDraw.DrawLine(currentPos, desiredPos, Vector3.UnitZ);
        if (level.LineCollFull(this, envCollFlags, currentPos, desiredPos, collShared.generalCollHit))
        {
            if (checkForJumpPad(collShared))
                return;

            // Solid surfaces always stop the probe; one-sided surfaces stop it only when the probe
            // did not start inside them and the enemy is not moving upward.
            if ((collShared.generalCollHit.collNode != null) &&
                ((collShared.generalCollHit.collNode.HitFlags & CollNode.SOLID) != 0 ||
                ((collShared.generalCollHit.collNode.HitFlags & CollNode.ONE_SIDED_PASSTHROUGH) != 0 && !collShared.generalCollHit.startInside && vel.Y <= 0)))
            {
                collTestTimer = 0;
                // Shifts the body so the probe's end lands on the hit point, less one unit.
                // Example: falling from Y 100 with a 28-unit probe, a hit at Y 80 moves Pos to
                // 107.
                Vector2 amountToMove = collShared.generalCollHit.pos - desiredPos;
                Pos = pos + amountToMove - Vector2.UnitY;

                if (collShared.generalCollHit.startInside)
                {
                    oldPos = Pos;
                }
                vel.Y = 0;
                // Only a downward hit while not yet grounded counts as landing; an upward hit
                // against a ceiling just stops vertical speed.
                if (!groundInfo.OnGround)
                {
                    if (dirMult < 0)
                    {
                        if (IsDead())
                        {
                        }
                        else
                        {
                            CurrentState = Enemy.STATES.STAND;
                        }
                        NewGround(collShared.generalCollHit.HitObj, collShared.generalCollHit.pos, collShared.generalCollHit.normal, true, collShared.generalCollHit.collNode.HitFlags);
                    }
                }
            }
        }
        else
        {
            // Losing the floor drops an idle hopper into FALLING, but a hopper already jumping or
            // falling keeps its state.
            if (groundInfo.GroundTimer > realFallTime && groundInfo.OnGround)
            {
                ClearGround();
                if (!IsDead())
                {
                    if (state != STATES.JUMP_ATTACK && state != STATES.FALLING)
                    {
                        CurrentState = Enemy.STATES.FALLING;
                    }
                }
            }
        }
        currentPos = oldPos;
        // Side probes follow the sign of vel.X; with no horizontal speed they use the facing
        // direction.
        dirMult = (vel.X > 0) ? 1 : -1;
        if (vel.X == 0)
            dirMult = facingDirX;
        if (state == Enemy.STATES.FALLING)
        {
            // While falling, a second probe looks behind the enemy, so it is pushed off walls on
            // both sides.
            desiredPos = Pos - forwardTestLen*dirMult*UniformScale*Vector2.UnitX;	//Would be better with an angle for this
            collShared.generalCollHit.Reset();
            debugDraw.DrawLine(currentPos, desiredPos, Vector3.UnitZ);
            if (level.LineCollFull(this, envSideCollFlags, currentPos, desiredPos, collShared.generalCollHit))
            {
                if (!collShared.generalCollHit.startInside && collShared.generalCollHit.collNode != null &&
                    (collShared.generalCollHit.collNode.HitFlags & CollNode.SOLID) != 0)
                {
                    collTestTimer = 0;
                    Vector2 amountToMove = collShared.generalCollHit.pos - desiredPos;
                    // The push-out and the velocity stop use only hits in the facing direction of
                    // travel; moving against facing keeps vel.X.
                    Pos = pos + amountToMove - Vector2.UnitX;
                    if ((vel.X > 0 && facingDirX > 0) || (vel.X < 0 && facingDirX < 0))
                    {
                        vel.X = 0;
                    }
                }
            }
        }

        desiredPos = Pos + forwardTestLen * dirMult * UniformScale * Vector2.UnitX;
        collShared.generalCollHit.Reset();
        debugDraw.DrawLine(currentPos, desiredPos, Vector3.UnitZ);
        // Cleared on every test with horizontal speed, and on a turn, so that only a wall found by
        // this forward probe can boost the next jump.
        if (vel.X != 0)
            hittingWall = false;
        // Forward probe from the pre-move position, along the direction chosen above, for a scaled
        // distance of forwardTestLen.
        if (level.LineCollFull(this, envSideCollFlags, currentPos, desiredPos, collShared.generalCollHit))
        {
            if (!collShared.generalCollHit.startInside && collShared.generalCollHit.collNode != null &&
                (collShared.generalCollHit.collNode.HitFlags & CollNode.SOLID)!=0)
            {
                collTestTimer = 0;
                Vector2 amountToMove = collShared.generalCollHit.pos - desiredPos;
                Pos = pos + amountToMove - Vector2.UnitX;
                if ((vel.X > 0 && facingDirX > 0) || (vel.X < 0 && facingDirX < 0))
                {
                    hittingWall = true;
                    vel.X = 0;
                }
            }
        }
    }
    void CheckAttack(FrameTime frameTime)
    {
        checkAttackTimer -= frameTime.GetStep();
        if (checkAttackTimer <= 0)
        {
            // Next check comes after playSpeed times 100 to 400. Example: playSpeed 1.1 and a
            // random 0.5 give 1.1 * (100 + 150) = 275.
            checkAttackTimer = playSpeed*(checkAttackTimeBase + (float)level.Rand.NextDouble()*checkAttackTimeAdd);
            if (objToAttack != null && !objToAttack.IsDead())
            {
                float diffX = Math.Abs(objToAttack.Pos.X - Pos.X);
                float diffY = Math.Abs(objToAttack.Pos.Y - Pos.Y);
                {
                    // Turning clears hittingWall, since the wall found facing the other way no
                    // longer blocks the next jump.
                    if (objToAttack.Pos.X < pos.X-turnAroundRangeX && facingDirX > 0)
                    {
                        FacingDirX = -1;
                        hittingWall = false;
                    }
                    else if (objToAttack.Pos.X > pos.X + turnAroundRangeX && facingDirX < 0)
                    {
                        FacingDirX = 1;
                        hittingWall = false;
                    }
                    // Once the hero is alive, each expired timer starts a jump, whatever the
                    // distance to the hero.
                    CurrentState = Enemy.STATES.JUMP_ATTACK;
                }
            }
        }

    }
    public override void Update(FrameTime frameTime, int newThreadIndex)
    {
        base.Update(frameTime, newThreadIndex);
        sightTimer.update(frameTime);
        // Line of sight is tested at most once per sightTimer period; while attackAwareTimer is
        // above zero the hopper counts as seeing without a test.
        if (sightTimer.isReady() && objToAttack!=null)
        {
            sightTimer.reset();
            if (attackAwareTimer.GreaterThanZero() || LineOfSight(objToAttack.Pos))
            {
                if(!hasSight)
                    PlaySound("Gizmo_Sight");
                hasSight = true;
            }
            else
            {
                hasSight = false;
            }
        }

        // Sight is still updated during movies, but movement, collision and state changes are
        // held.
        if (MidGame.MoviePlaying || MidGame.NonHeroMoviePlaying)
            return;

        float amtToMove = frameTime.GetStep();
        collTestTimer -= amtToMove;
        if (collTestTimer < 0)
        {
            // Grounded states refill the timer; airborne states leave it negative so CollTest runs
            // every frame until landing.
            if (state != Enemy.STATES.FALLING && state != Enemy.STATES.JUMP_ATTACK && state != Enemy.STATES.JUMP_UP_PAD)
                collTestTimer = collTestTime;
            CollTest();
        }

        // Caps falling speed: vel.Y is negative when falling, so values below maxFallSpeedY are
        // raised to it.
        if (vel.Y < maxFallSpeedY)
            vel.Y = maxFallSpeedY;

        oldPos = Pos;
        Pos = pos + vel * frameTime.GetStep();
        if (!groundInfo.OnGround)
        {
            if (state == Enemy.STATES.JUMP_ATTACK)
                vel += frameTime.GetStep() * diveGravityVec;
            else if (state == Enemy.STATES.JUMP_UP_PAD)
                vel += frameTime.GetStep() * jumpPadGravityVec;
            else
                vel += frameTime.GetStep() * gravityVec;
        }

        stateTime += amtToMove;
        groundInfo.GroundTimer += amtToMove;
        switch (state)
        {
            case STATES.INIT:
                CurrentState = Enemy.STATES.STAND;
                break;
            case STATES.STAND:
                CheckAttack(frameTime);
                break;
            case STATES.JUMP_UP_PAD:
                vel.X = jumpPadVel.X;
                if (stateTime > jumpPadLaunchTime)
                {
                    CurrentState = Enemy.STATES.FALLING;
                }
                break;
            case STATES.JUMP_ATTACK:
                CalcJumpSpeedX();
                DamageHeroesByContact(DamageAttackAmount(jumpDamage), newThreadIndex);
                // A hit on the hero ends the jump in DIE, so a Marshhopper damages the hero at
                // most once.
                if (didDamage)
                {
                    CurrentState = Enemy.STATES.DIE;
                }
                else if (groundInfo.OnGround)
                {
                    CurrentState = Enemy.STATES.STAND;
                }
                break;
            case STATES.DIE:
                // Explosion and sound fire once, when the death animation passes frame 5; DEAD and
                // Die follow when the clip ends.
                if (JustPastFrame(5))
                {
                    MarshExplosion.MakeMarshExplosionDuringGame(pos, this, Vector2.Zero, newThreadIndex);
                    PlaySound("Gizmo_explode_Death");
                }
                if (AnimDone())
                    CurrentState = Enemy.STATES.DEAD;
                break;
        }
        GatherCollExtents(newThreadIndex);
    }
    public override bool DamageHit(DamageInfo damage)
    {
        if (damage.amount <= 0)
            return false;

        // Points from the hit collider's centre, or the enemy's own position, toward the hit
        // point; used only for the death effects.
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

        // While invincible the hit is ignored and false is returned, so base.DamageHit does not
        // run either.
        if (!invincible)
        {
            base.DamageHit(damage);
            if (MidGame.videoCaptureModeOn)
            {	// - so guns don't actually cause any damage :)  The video capture script expects certain things to happen.
            }
            else
                health -= DamageMod(damage.amount);

            // Death needs health at or below zero and dead still false, so a second hit during the
            // death animation does not restart DIE.
            if (health <= 0 && !dead)
            {
                Enemy.StandardDamageEffects(this, damage.hitPos, damageNormal);
                health = 0;
                CurrentState = Enemy.STATES.DIE;
            }
            else
            {
                // A hit that does not kill switches the attack target to whatever dealt it.
                SetObjToAttack(damage.damager);
            }
            return true;
        }
        else
            return false;
    }
    public static ManyList ObjListAccess
    {
        get { return objList; }
    }

    /// <summary>
    /// Builds the shared pool once, with 10 instances spawned and then killed so they stay inactive
    /// until SpawnInGameplay; later calls do nothing while objList is set.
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
            objList.DieAll();			// Don't want these guys running around!
        }
    }
    static void SpawnObjForList(ManyList newManyList, GameObj obj, GameLayer useLayer)
    {
        Marshhopper newObj = (Marshhopper)objList.GetNew();
        if (newObj == null)
        {
            newObj = (Marshhopper)GameObj.SpawnObj("Marshhopper", obj, obj, obj.Pos, 0, obj.Scale, 1, 1, obj.LevelAccess,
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
            // objList is set to null before LevelDestroyStatic runs, so that call's destroyObjList
            // returns at once and only MarshExplosion is torn down.
            objList.DieAll();
            objList = null;
            LevelDestroyStatic(); // This unloads graphics, which are needed earlier for other shot types.
        }
    }
    public override void InstantDeath(GameObj damager, int newThreadIndex)
    {
        InstantDeathBase(damager, newThreadIndex);
    }
}
