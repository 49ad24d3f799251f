/*
 * Base behaviour for hostile game objects: health, a state value, ground contact, surface effects,
 * burning, blood decals, melee hit tests and quick save/load. Update runs once per frame in a
 * fixed order: base update, the damage view timer, knockback, awareness timers, sticky or lava
 * handling, the queued blood splat, then burning damage. Each hit test borrows the collision
 * scratch object for the calling thread, CollSharedInfo.collShared[threadIndex], and stops after
 * one landed hit through the didDamage latch. The static EnemyList gains an enemy when it enters
 * update range and loses it on exit. QuickSave and QuickLoad must write and read fields in the
 * same order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

public class Enemy : GameObj
{
    /// <summary>
    /// Kinds of pending blood-splat request. They are stored as an int in makeBloodSplat, and
    /// Update uses up and clears one request per frame.
    /// </summary>
    public enum BLOOD_SPLATS
    {
        NOTHING,
        POOL,
        DRIPS
    }
    /// <summary>
    /// QuickSave writes the state as its integer value. Reordering or inserting members changes
    /// what older saves load back as.
    /// </summary>
    public enum STATES
    {
        INIT,
        INTRO,
        TRIGGER_WAIT,
        STAND,
        STAND_NEW,
        RUN,
        SHOOT,
        JUMP_UP_PAD,
        DIE,
        DIE_FALLING,
        DEAD,
        DEAD_DELETED,
        DEAD_VISIBLE,
        DEAD_VISIBLE_NO_COLLISION,
        FALLING,
        FALL_RECOVER,
        KNOCK_BACK,
        SWIPE,
        POST_SWIPE,
        DIVE_SWIPE,
        FALLING_DEAD,
        POST_DIVE_STAND,
        EXPLODE_DEAD,
        CHEER,
        FLY,
        HIT,
        HOVER,
        JUMP_ATTACK,
        MELEE,
        IDLE,
        MELEE_WAIT,
        SAFE_WALK,
        SAFE_WAIT,
        FLY_TAKEOFF,
        CHARGE_REV,
        CHARGE,
        CHARGE_END,
        FLYBY_SPECIAL,
        FLY_INTRO,
        SHOOT_UP,
        KISS,
        VOMIT,
        BOMB,
        TURNING,
        ENTERING_TUBE,
        IN_TUBE,
        EXITING_TUBE,
        TAUNT_INTRO,
        MOVIE_WAIT,
        MOVIE_WARP
    };

    public const float heroSuperDamageMod = 10000f;
    public const float heroNormalDamageMod = 1f;

    /// <summary>
    /// Backing value for CurrentState. DieByPurge, StartJumpPad and QuickLoad write through
    /// CurrentState instead, so an overriding setter sees those changes.
    /// </summary>
    protected Enemy.STATES state;

    /// <summary>
    /// While this is positive, Update counts it down by the frame step and holds attackAwareTimer
    /// at reset.
    /// </summary>
    [LevEditFloat]
    public float MagicAwarenessMS
    {
        get { return magicAwareness; }
        set { magicAwareness = value; }
    }

    /// <summary>
    /// AddToView calls ConsiderForViewNormal only while this is true and the view position is
    /// within 900 units of the average player position.
    /// </summary>
    [LevEditBool]
    public bool ConsiderForView
    {
        get { return considerForView; }
        set { considerForView = value; }
    }

    public virtual Enemy.STATES CurrentState
    {
        get { return state; }
        set 
        {
            state = value;
        }
    }

    [LevEditFloat]
    public float Health
    {
        get { return health; }
        set { health = value; }
    }
    public float HealthMax
    {
        get { return healthMax; }
        set { healthMax = value; }
    }
    public Vector3 GetHealthColor()
    {
        // Health fraction is scaled to 0..3 and truncated to pick a color: 0 to under a third
        // gives red, a third to under two thirds gives yellow, above that green. Full health gives
        // index 3, which is why the table has a fourth green entry. Negative health is clamped to
        // index 0, and health above healthMax is clamped to the last entry.
        float healthRange = ((float)health / (float)healthMax) * 3f;
        int index = (int)healthRange;
        if (index < 0)
        {
            index = 0;
        }
        if (index > healthColors.Length - 1)
        {
            index = healthColors.Length - 1;
        }
        return healthColors[index];
    }
    public bool FadesOnDeath
    {
        get { return fadesOnDeath; }
        set { fadesOnDeath = value; }
    }

    public GameObj ObjToAttack
    {
        get { return objToAttack; }
        set { objToAttack = value; }
    }


    public ManyList ManyListAccess
    {
        get { return manyList; }
        set { manyList = value; }
    }
    public GameObjLinkNode ManyNode
    {
        get { return manyNode; }
        set { manyNode = value; }
    }
    public override GameObj Maker
    {
        get { return maker; }
        set { maker = value; }
    }

    /// <summary>
    /// Collision is switched off first in both branches. An enemy without a pool node is deleted
    /// outright. A pooled one runs the base death and has its node moved to the pool's dead list,
    /// which QuickLoad can later move back with toggleToLive.
    /// </summary>
    public override void Die()
    {
        CollOn = false;
        if (manyNode == null)
        {
            Delete();
        }
        else
        {
            base.Die();
            if (manyList != null)
                manyList.Die(manyNode);     
        }
    }

    /// <summary>
    /// targetJointId is read here to build attackTarget, so a different joint has to be set before
    /// this runs. EnemyList is created lazily because LevelDestroy sets it to null.
    /// </summary>
    public override void Initialize(Level newLevel, Vector2 startPos, string objName)
    {
        base.Initialize(newLevel, startPos, objName);

        drawNodeName = string.Empty;

        CollOn = true;
        attackTarget = new GameTargetNode(this, targetJointId);
        listRemoveOnDelete = false;

        if (EnemyList == null)
            EnemyList = new List<Enemy>();

        bloodMakeType = MidGame.BLOOD_TYPE.RED;
    }

    /// <summary>
    /// Registration in the shared EnemyList follows update range: added here and removed in
    /// ExitedUpdateRange.
    /// </summary>
    public override void EnteredUpdateRange()
    {
        base.EnteredUpdateRange();
        if (EnemyList == null)
            EnemyList = new List<Enemy>();
        EnemyList.Add(this);
    }
    /// <summary>
    /// INIT and TRIGGER_WAIT count as not yet fighting. Every other state, the dead ones included,
    /// counts as in the fight.
    /// </summary>
    public bool InFight()
    {
        return (int)state != (int)STATES.INIT && state != STATES.TRIGGER_WAIT;
    }
    /// <summary>
    /// Only the state changes to DEAD. Health, the dead flag and pool membership are left as they
    /// are. Enemies that are not started or are already dead are skipped.
    /// </summary>
    public void DieByPurge()
    {
        if ((int)state == (int)STATES.INIT || state == STATES.DEAD || state == STATES.DEAD_DELETED)
        {
            return;
        }
        CurrentState = STATES.DEAD;
    }
    /// <summary>
    /// Purges in two passes, measured from the hero returned by objCheck. Living pool entries are
    /// purged at GnarrBase.purgeDist or farther. Dead entries are purged at objCheck.U_D minus
    /// maxSightDist_Sub or farther; for example, a U_D of 1500 gives a 1200 limit. Every node's
    /// object is cast to Enemy, so the list must hold only enemies.
    /// </summary>
    public static void DieAllPurgeVolume(ManyList objList, GameObj objCheck)
    {
        if (objList != null)
        {
            HeroObj firstHero = objCheck.GetHero();
            GameObjLinkNode link = objList.Live.head;
            float dist = 0f;
            while (link != null)
            {
                // Dying moves the node to the dead list: the next living one is taken first.
                GameObjLinkNode next = link.next;
                if (link.obj != null)
                {
                    dist = Vector2.Distance(firstHero.Pos, link.obj.Pos);
                    if (dist >= GnarrBase.purgeDist)
                    {
                        Enemy enemy = (Enemy)link.obj;
                        enemy.DieByPurge();
                    }
                }
                link = next;
            }
            link = objList.Dead.head;
            dist = 0f;
            while (link != null)
            {
                if (link.obj != null)
                {
                    dist = Vector2.Distance(firstHero.Pos, link.obj.Pos);
                    if (dist >= objCheck.U_D - Enemy.maxSightDist_Sub)
                    {
                        Enemy enemy = (Enemy)link.obj;
                        enemy.DieByPurge();
                    }
                }
                link = link.next;
            }
        }
    }

    public override void ExitedUpdateRange()
    {
        base.ExitedUpdateRange();
        if (EnemyList != null)
            EnemyList.Remove(this);
    }
    /// <summary>
    /// EnemyList is static, so any one enemy's LevelDestroy clears the list for all enemies.
    /// </summary>
    public override void LevelDestroy()
    {
        base.LevelDestroy();
        EnemyList = null;
    }

    /// <summary>
    /// Both add and remove do nothing unless registerAttackTarget is set. attackTarget is built in
    /// Initialize, so these calls rely on Initialize having run.
    /// </summary>
    public override void AddTargetAttack()
    {
        if (registerAttackTarget)
        {
            base.AddTargetAttack();
            AddToTargetList(attackTarget);
        }
    }
    public override void RemoveTargetAttack()
    {
        if (registerAttackTarget)
        {
            base.RemoveTargetAttack();
            RemoveFromTargetList(attackTarget);
        }
     
    }

    /// <summary>
    /// The horizontal speed follows the facing. For example, a facing of -1 with walkSpeed 0.2
    /// gives vel (-0.2, 0).
    /// </summary>
    protected void CalcWalkSpeedX()
    {
        vel.X = FacingDirX * walkSpeed;
        vel.Y = 0;
    }
    protected void CalcWalkSpeed()
    {
        CalcWalkSpeedX();
        vel.Y = 0;
    }
    /// <summary>
    /// Gravity points along negative Y (see gravityVec), so the positive jumpSpeedY launches
    /// upward. The defaults give (±0.3, 0.6).
    /// </summary>
    public virtual void CalcJumpSpeed()
    {
        vel.X = FacingDirX * jumpSpeedX;
        vel.Y = jumpSpeedY;
    }
    public override GroundInfo GetGroundInfo()
    {
        return groundInfo;
    }
    /// <summary>
    /// GroundTimer restarts only when OnGround flips. Hit flags change only when the ground object
    /// changes, so touching the same object again keeps its first flags. The contact position and
    /// normal are overwritten on every call.
    /// </summary>
    public virtual void NewGround(GameObj newGroundObj, Vector2 newGroundPos, Vector2 newGroundNormal, bool newOnGround, int newHitFlags)
    {
        if (newOnGround != groundInfo.OnGround)
        {
            groundInfo.GroundTimer = 0;
            if (newOnGround)
            {
                groundInfo.OnGround = true;
            }
            else
            {
                groundInfo.OnGround = false;
            }
        }
        if (groundInfo.groundObj != newGroundObj)
        {
            this.groundInfo.groundObj = newGroundObj;
            groundInfo.groundHitFlags = newHitFlags;
        }
        groundInfo.lastGroundPos = newGroundPos;
        groundInfo.lastGroundNormal = newGroundNormal;
    }
    public override void Update(FrameTime frameTime, int newThreadIndex)
    {
        base.Update(frameTime, newThreadIndex);
        UpdateDamageConsiderForView(frameTime);

        knockbackTracker.update(frameTime);

        float step = frameTime.GetStep();

        // Magic awareness counts down first. The attack-aware timer only runs once it has run out.
        if (magicAwareness > 0)
        {
            magicAwareness -= step;
            attackAwareTimer.reset();
        }
        else
        {
            attackAwareTimer.update(frameTime);
        }

        // On sticky ground the horizontal speed is replaced by velXSticky with the same sign, and
        // zero stays zero. Sticky takes precedence, so lava is only processed when not sticky.
        // Both flags come from the last checkForJumpPad call.
        if (touchingSticky)
        {
            if (vel.X > 0)
            {
                vel.X = velXSticky;
            }
            else if (vel.X < 0)
            {
                vel.X = -velXSticky;
            }
        } 
        else if (touchingLava)
        {
            // Every 500 ms on lava this spawns fire slightly above the lava contact. It hurts this
            // enemy, passing the timer delay along, but only while it has a ground object.
            lavaTimer.update(step);
            if (lavaTimer.isReady())
            {
                lavaTimer.reset();
                BurnFire.LaunchGroupSpread(1, null, MidGameAccess,
                FxSparkLists.thisObj, lavaPos + new Vector2(0, 25), (float)(Math.PI * 2), Vector2.UnitY, Vector2.One, false, 1000);
                if (groundInfo.groundObj != null)
                {
                    Lava.HurtThing(updateThreadIndex, pos, Vector2.UnitY, this, groundInfo.groundObj, lavaTimer.Delay);
                }
            }
        }

        // The request is cleared whether or not a decal was made, so a request made while airborne
        // or standing on another enemy is dropped. The decal angle comes from the last ground
        // normal so it lies along the surface.
        if (makeBloodSplat != (int)Enemy.BLOOD_SPLATS.NOTHING)
        {
            if (makeBlood)
            {
    
                if (groundInfo.groundObj != null && !(groundInfo.groundObj is Enemy))
                {
                    if (makeBloodSplat == (int)Enemy.BLOOD_SPLATS.POOL)
                    {
                        BloodDecal.Launch(MidGameAccess, FxDecalLists.thisObj, groundInfo.lastGroundPos, -MathHelp.VectorToAng(groundInfo.lastGroundNormal) + (float)Math.PI / 2, Vector2.One);
                    }
                    else
                    {
                        BloodDecal.LaunchDrips(MidGameAccess, FxDecalLists.thisObj, groundInfo.lastGroundPos, -MathHelp.VectorToAng(groundInfo.lastGroundNormal) + (float)Math.PI / 2, Vector2.One);
                    }
                }
            }
            makeBloodSplat = (int)Enemy.BLOOD_SPLATS.NOTHING;
        }


        // Burning ends when its time runs out or the enemy is dead. Otherwise damageFromBurning
        // times the step builds up in a retained fraction. Each frame the fraction is above 1, one
        // point of BURNING damage is dealt to this enemy itself and 1 is taken off. The default
        // 3000 ms burn builds up 0.005 × 3000 = 15, and at most one point lands per frame.
        if (burning)
        {
            burningTime -= step;
          
            if (burningTime <= 0 || dead)
            {
                burningTime = 0;
                burning = false;
            }
            else
            {
                float dam = damageFromBurning * step;
                damageFromBurningRetained += dam;
                if (damageFromBurningRetained > 1)
                {
                    damageFromBurningRetained--;
                    // The scratch hit is reset, so the damage carries the reset position, normal
                    // and node instead of a real contact.
                    CollSharedInfo cInfo = CollSharedInfo.collShared[updateThreadIndex];
                    cInfo.generalCollHit.Reset();
                    cInfo.damageInfo.Setup(1f, cInfo.generalCollHit.pos, cInfo.generalCollHit.normal, cInfo.generalCollHit.collNode, DamageInfo.Style.BURNING, this);

                    GameObj _target = (GameObj)cInfo.generalCollHit.gameObj;


                    DamageHit(cInfo.damageInfo);
                }
            }
        }
    }

    /// <summary>
    /// Clears the target, any pending blood request, the dead flag, ground contact and velocity.
    /// QuickLoad calls this before restoring saved values.
    /// </summary>
    public override void Reset()
    {
        base.Reset();
        ObjToAttack = null;
        makeBloodSplat = 0;
        dead = false;
        ClearGround();
        vel = Vector2.Zero;
        killedByDamageVolume = false;
    }

    /// <summary>
    /// Only living dinos or heroes other than this enemy are accepted. A null or rejected candidate
    /// keeps the previous target instead of clearing it.
    /// </summary>
    public virtual void SetObjToAttack(GameObj newDamager)
    {
        if (newDamager != this && newDamager != null && !newDamager.IsDead())
        {
            if (newDamager is DinoBase || newDamager is HeroObj)
            {
                ObjToAttack = newDamager;
            }
        }

    }

    /// <summary>
    /// Taking damage first restarts the view timer when considerForViewOnDamage is set, so a hit
    /// enemy stays considered for the camera for a while.
    /// </summary>
    public override bool DamageHit(DamageInfo damage)
    {
        if (considerForViewOnDamage)
        {
            SetDamageConsiderForView();
        }

        return base.DamageHit(damage);
    }
    
    public override Vector2 GetVelocity()
    {
        return vel;
    }
    public float DamageAttackAmount(float damageStart)
    {
        return damageStart;
    }
    /// <summary>
    /// Gives damageConsiderForViewTime, 2000 by default, for UpdateDamageConsiderForView to count
    /// down.
    /// </summary>
    protected void SetDamageConsiderForView()
    {
       damageConsiderForViewTimer = damageConsiderForViewTime;
    }
    public virtual Vector2 GetConsiderForViewPos()
    {
        return this.Pos;
    }
    /// <summary>
    /// While the timer is positive, the enemy is considered for view each frame it is within the
    /// squared distance limit. The timer runs down whether or not it was in range.
    /// </summary>
    protected void UpdateDamageConsiderForView(FrameTime frameTime)
    {
        if (damageConsiderForViewTimer > 0)
        {
            float dist2 = Vector2.DistanceSquared(Pos, MidGameAccess.avgPlayerPos);
            if (dist2 < considerForViewMaxDistSquared)
            {
                ConsiderForViewNormal(GetConsiderForViewPos());
               
            }
            
            damageConsiderForViewTimer -= frameTime.GetStep();
        }
    }
    /// <summary>
    /// Uses the all-hero and all-enemy flag sets.
    /// </summary>
    public GameObj DamageHeroesByContact(float damageAmount, int newThreadIndex)
    {
        return DamageHeroesByContact(damageAmount, CollNode.ALL_HERO, CollNode.ALL_ENEMY, newThreadIndex);
    }
    /// <summary>
    /// Works only while alive, collidable and not already latched. The target is returned, and
    /// didDamage set, only when its DamageHit accepts the hit. A refused hit returns null and
    /// leaves the latch clear, so it can try again on a later frame.
    /// </summary>
    public GameObj DamageHeroesByContact(float damageAmount, int attackeeFlags, int attackerFlags, int newThreadIndex)
    {
        if (!dead && !didDamage && CollOn)
        {
            CollSharedInfo cInfo = CollSharedInfo.collShared[newThreadIndex];

            //default to hit nothing, since I'm doing contact
            cInfo.generalCollHit.Reset();
            level.ObjColl(this, attackeeFlags, attackerFlags, cInfo.generalCollHit);

            if (cInfo.generalCollHit.hit)
            {
                cInfo.damageInfo.Setup(damageAmount, cInfo.generalCollHit.pos,
                    cInfo.generalCollHit.normal, cInfo.generalCollHit.collNode, DamageInfo.Style.CONTACT, this);

                GameObj _target = (GameObj)cInfo.generalCollHit.gameObj;
                //prepares me to attack, and tells target about me.
                if (_target.DamageHit(cInfo.damageInfo))
                {
                    didDamage = true;
                    return _target;
                }
            }
        }
        return null;
    }

    protected virtual void AddToView()
    {
        Vector2 testPos = GetConsiderForViewPos();

        if(considerForView && Vector2.DistanceSquared(testPos, MidGameAccess.avgPlayerPos) < considerForViewMaxDistSquared )
        {
            ConsiderForViewNormal(testPos);
        }
        
    }

    /// <summary>
    /// The first living player that matches wins, and pIndex is written only on success. With no
    /// volume the search radius applies; with a volume the radius is ignored.
    /// </summary>
    public bool FindPlayer(Volume checkVol, float searchRadius, ref int pIndex)
    {
        for (int i = 0; i < MidGameAccess.playerList.Length; i++)
        {
            if (MidGameAccess.playerList[i] != null &&
                !MidGameAccess.playerList[i].IsDead())
            {
                if (checkVol == null && Vector2.Distance(pos, MidGameAccess.playerList[i].Pos) < searchRadius)
                {
                    pIndex = i;
                    return true;
                }
                else if (ObjInVolume(checkVol, MidGameAccess.playerList[i]))
                {
                    pIndex = i;
                    return true;
                }
            }
        }
        return false;
    }
    /// <summary>
    /// Applies the scaled damage and reports whether the rounded health fell by at least one whole
    /// point. For example, from 10.4 (rounds to 10), a 0.3 hit leaves 10.1, which gives false, and
    /// a 1.0 hit leaves 9.4 (rounds to 9), which gives true. Math.Round rounds halves to even, so
    /// 10.5 counts as 10.
    /// </summary>
    public bool DamageReduceBloodCheck(float dAmount)
    {
        int origHealth = (int)Math.Round(health);

        health -= DamageMod(dAmount);

        int newHealth = (int)Math.Round(health);
        return origHealth >= (newHealth + 1);
    }

    /// <summary>
    /// heroDamageMod is static, so it scales damage for every enemy at once.
    /// </summary>
    public static float DamageMod(float dAmount)
    {
        return heroDamageMod * dAmount;
    }
    public override bool CanTakeDamage()
    {
        return true;
    }
    /// <summary>
    /// An enemy counts as dead through either the flag or health at or below zero, so zero health
    /// reads as dead before StandardDeath sets the flag.
    /// </summary>
    public override bool IsDead()
    {
        return dead || health <= 0;
    }
    public static void GibExplosion(GameObj obj, Vector2 hitPos, Vector2 hitNormal, float damageEffectsScale)
    {
    }
    public static void StandardDamageEffects(GameObj obj, Vector2 hitPos, Vector2 hitNormal, float damageEffectsScale = 1f)
    {
    }

    /// <summary>
    /// Casts a line bloodDecalTest units straight down from the enemy. A zero hit normal is
    /// replaced by up so that the decal angle is defined.
    /// </summary>
    public void MakeBloodDecalDown()
    {
        Vector2 end1 = pos;
        Vector2 end2 = pos - bloodDecalTest * Vector2.UnitY;
        CollSharedInfo cInfo = CollSharedInfo.collShared[UpdateThreadIndex];
        cInfo.generalCollHit.Reset();
        if (LevelAccess.LineCollFull(this, 64, end1, end2, cInfo.generalCollHit))
        {
            if (cInfo.generalCollHit.normal == Vector2.Zero)
            {
                cInfo.generalCollHit.normal = Vector2.UnitY;
            }
            BloodDecal.Launch(MidGameAccess, FxDecalLists.thisObj, cInfo.generalCollHit.pos, -MathHelp.VectorToAng(cInfo.generalCollHit.normal) + (float)Math.PI / 2, Vector2.One);
        }
    
    }
    public static void FullDamageEffects(GameObj obj, Vector2 hitPos, Vector2 hitNormal, Vector3 useTint, float damageEffectsScale)
    {
       
    }

    /// <summary>
    /// The distance check runs before any collision query. Its limit shrinks as the camera zooms
    /// in: with U_D 1500 and zoom 2, (1500 − 300) / 2 = 600. Any hit along the line blocks sight.
    /// </summary>
    protected bool LineOfSight(Vector2 testPos)
    {
        CollSharedInfo cInfo = CollSharedInfo.collShared[updateThreadIndex];
        cInfo.generalCollHit.Reset();
        Vector2 start = pos;

        Vector2 end = testPos;

        debugDraw.DrawLine(start, end, Vector3.UnitY);


        float maxDist = (U_D - maxSightDist_Sub) / CamAccess.Zoom;


        if (Vector2.Distance(start, end) > maxDist)
            return false;
        if (level.LineColl(this, 64, start, end, cInfo.generalCollHit))
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Unlike the single-argument form, this starts from any point and has no distance limit.
    /// </summary>
    protected bool LineOfSight(Vector2 pos1, Vector2 testPos)
    {
        CollSharedInfo cInfo = CollSharedInfo.collShared[updateThreadIndex];
        cInfo.generalCollHit.Reset();

        Vector2 end = testPos;

        debugDraw.DrawLine(pos1, end, Vector3.UnitY);

        if (level.LineColl(this, 64, pos1, end, cInfo.generalCollHit))
        {
            return false;
        }
        return true;
    }
    /// <summary>
    /// Returns 0 without a target, which looks the same as being level with it.
    /// </summary>
    protected float AttackDistXAbs()
    {
        GameObj _target = objToAttack;
        if (_target == null)
            return 0;

        return (float)Math.Abs(_target.Pos.X - pos.X);

    }
    protected float AttackDistYAbs()
    {
        GameObj _target = objToAttack;
        if (_target == null)
            return 0;
        return (float)Math.Abs(_target.Pos.Y - pos.Y);

    }

    /// <summary>
    /// A shot credits its maker when it has one, so retaliation goes to the shooter instead of the
    /// projectile. Anything else is its own damager.
    /// </summary>
    protected GameObj DetermineDamager(GameObj bumperObj)
    {
        if (bumperObj != null)
        {
            if (bumperObj is Shot)
            {
                Shot attShot = (Shot)bumperObj;
                if (attShot.Maker != null)
                {
                    return attShot.Maker;
                }
                else
                {
                    return bumperObj;
                }
            }
            else
            {
                return bumperObj;
            }
        }
        return null;
    }

    protected void ObjAttackDamage(float damageAmount, int newThreadIndex)
    {

        ObjAttackDamageFull(damageAmount, CollNode.ALL_HERO | 16, newThreadIndex);
    }


    /// <summary>
    /// Unlike DamageHeroesByContact, this does not check dead or CollOn and returns nothing. It
    /// shares the same didDamage latch.
    /// </summary>
    protected void ObjAttackDamageFull(float damageAmount, int collTestFlags, int newThreadIndex)
    {
        if (!didDamage)
        {

            CollSharedInfo cInfo = CollSharedInfo.collShared[newThreadIndex];
            cInfo.generalCollHit.Reset();

            if (level.ObjColl(this, collTestFlags, 16, cInfo.generalCollHit))
            {
                cInfo.damageInfo.Setup(damageAmount, cInfo.generalCollHit.pos,
                         cInfo.generalCollHit.normal, cInfo.generalCollHit.collNode, DamageInfo.Style.CONTACT, this);


                GameObj _target = (GameObj)cInfo.generalCollHit.gameObj;
                //prepares me to attack, and tells target about me.
                if (_target.DamageHit(cInfo.damageInfo))
                {
                    didDamage = true;
                }
            }
        }
    }

    protected GameObj JointAttackDamage(int jointId, float testRadius, float damageAmount, int newThreadIndex)
    {
        return JointAttackDamageFull
        (
        jointId,
        testRadius,
        damageAmount,
        CollNode.ALL_HERO | 16,
        DamageInfo.Style.CONTACT,
        newThreadIndex);
    }

    protected GameObj JointAttackDamageEnemies(int jointId, float testRadius, float damageAmount, int newThreadIndex)
    {
        return JointAttackDamageFull
        (
        jointId,
        testRadius,
        damageAmount,
        16,
        DamageInfo.Style.CONTACT,
        newThreadIndex);
    }
    /// <summary>
    /// Collision is restored only if it was on before, so an enemy that had collision off stays
    /// off. After a hit the normal is rebuilt to point from the damagee toward this enemy, and
    /// hitPos sits testRadius from the enemy toward the damagee. For example, at (0,0) with the
    /// damagee at (100,0) and radius 30, the normal is (-1,0) and hitPos is (30,0). The damagee is
    /// returned even if it refused the damage.
    /// </summary>
    protected GameObj JointAttackDamageFull(int jointId, float testRadius, float damageAmount, int collFlags, DamageInfo.Style damageStyle, int newThreadIndex)
    {
        GameObj _target = null;
        if (!didDamage)
        {
            CollSharedInfo cInfo = CollSharedInfo.collShared[newThreadIndex];
            cInfo.generalCollHit.Reset();
            //ignore my collisions, they are okay
            bool tempCollOn = collOn;
            collOn = false;
            Vector2 jointPos = GetJoint(jointId).DrawPos;
            debugDraw.DrawCircle(jointPos, testRadius, Vector3.UnitX);
            if (level.CircleColl(this, collFlags, jointPos, testRadius, cInfo.generalCollHit))
            {
                cInfo.damageInfo.Setup(damageAmount, cInfo.generalCollHit.pos,
                         cInfo.generalCollHit.normal, cInfo.generalCollHit.collNode, damageStyle, this);


                GameObj damagee = (GameObj)cInfo.generalCollHit.gameObj;

                cInfo.damageInfo.hitNormal = Pos - damagee.Pos;
                if (cInfo.damageInfo.hitNormal != Vector2.Zero)
                {
                    cInfo.damageInfo.hitNormal.Normalize();
                }

                cInfo.damageInfo.hitPos = -testRadius * cInfo.damageInfo.hitNormal + Pos;

                //prepares me to attack, and tells target about me.
                if (damagee.DamageHit(cInfo.damageInfo))
                {
                    didDamage = true;
                }
                _target = damagee;
            }
            if (tempCollOn)
            {
                collOn = true;
            }
        }
        return _target;
    }

    /// <summary>
    /// Width and height are full sizes and get halved for the query. Unlike the joint version,
    /// hitPos is the damagee's own position.
    /// </summary>
    protected GameObj AttackDamageFull(Vector2 attackPos, float width, float height, float damageAmount, int collFlags, DamageInfo.Style damageStyle, int newThreadIndex)
    {
        GameObj _target = null;
        if (!didDamage)
        {
            CollSharedInfo cInfo = CollSharedInfo.collShared[newThreadIndex];
            cInfo.generalCollHit.Reset();
            //ignore my collisions, they are okay
            bool tempCollOn = collOn;
            collOn = false;
            Vector2 attckPos = attackPos;
            debugDraw.DrawRect(attckPos, width/2, height/2, 0, Vector3.UnitX);
            Vector2 hSides = new Vector2(width / 2, height / 2);
            if (level.RectColl(this, collFlags, attckPos, hSides, 0, cInfo.generalCollHit))
            {
                cInfo.damageInfo.Setup(damageAmount, cInfo.generalCollHit.pos,
                         cInfo.generalCollHit.normal, cInfo.generalCollHit.collNode, damageStyle, this);


                GameObj damagee = (GameObj)cInfo.generalCollHit.gameObj;

                cInfo.damageInfo.hitNormal = Pos - damagee.Pos;
                if (cInfo.damageInfo.hitNormal != Vector2.Zero)
                {
                    cInfo.damageInfo.hitNormal.Normalize();
                }

                cInfo.damageInfo.hitPos = damagee.Pos;

                //prepares me to attack, and tells target about me.
                if (damagee.DamageHit(cInfo.damageInfo))
                {
                    didDamage = true;
                }
                _target = damagee;
            }
            if (tempCollOn)
            {
                collOn = true;
            }
        }
        return _target;
    }
    /// <summary>
    /// Stops one hit from skipping a health phase. For example, with thresholds {0.66, 0.33} and
    /// healthMax 30: a drop to 5 is raised to 19.8 and the index becomes 1; a later drop below 9.9
    /// is raised to 9.9 and the index becomes 2; after that there is no clamping. Thresholds are
    /// expected to go down with the index.
    /// </summary>
    protected void HealthThresholdClamp(ref float testHealth, float[] thresholds, float healthMax, ref int thresholdIndex)
    {
        if (thresholdIndex < thresholds.Length)
        {
            if (testHealth < (thresholds[thresholdIndex] * healthMax))
            {
                testHealth = (thresholds[thresholdIndex] * healthMax);
                if (thresholdIndex < thresholds.Length)
                {
                    thresholdIndex++;
                }
            }
        }
    }
    /// <summary>
    /// The dead flag and the dialog request happen only on the first call, while health is zeroed
    /// on every call. dialogRepeater is static and must be assigned before any enemy gets here.
    /// </summary>
    protected void StandardDeath()
    {
        if (!dead)
        {
            dead = true;

            dialogRepeater.PlayDialogRequest(this);
        }
        health = 0;
    }
    /// <summary>
    /// Both surface flags are cleared first, so they describe only this hit. A jump pad launches
    /// the enemy at the pad angle plus a quarter turn, mirrored when the pad faces left, and
    /// returns before any surface checks. Syrup splashes only while moving sideways or airborne.
    /// </summary>
    protected bool checkForJumpPad(CollSharedInfo cInfo)
    {
        touchingSticky = false;
        touchingLava = false;

        if (cInfo.generalCollHit.HitObj is Jumppad && !IsDead())
        {
            Jumppad jump = (Jumppad)cInfo.generalCollHit.HitObj;
            jump.JumpedOn();
            float ang = jump.Angle + (float)Math.PI / 2;
            if (jump.FacingDirX < 0)
            {
                ang = -jump.Angle + (float)Math.PI / 2;
            }
            Vector2 jumpUp = MathHelp.AngToVector(ang);
            StartJumpPad(jumpUp);
            return true;
        }
        else
        {
            if (cInfo.generalCollHit.collNode.HitMaterial == CollNode.HitMaterialEnum.STICKY)
            {
                touchingSticky = true;
                if (cInfo.generalCollHit.gameObj is Syrup && (vel.X != 0 || !groundInfo.OnGround))
                {
                    Syrup syrupObj = (Syrup)cInfo.generalCollHit.gameObj;
                    syrupObj.MakeSplash(cInfo.generalCollHit.pos);
                }
            }
            if (cInfo.generalCollHit.collNode.HitMaterial == CollNode.HitMaterialEnum.LAVA)
            {
                touchingLava = true;
                lavaPos = cInfo.generalCollHit.pos;
            }
            return false;
        }
    }
    protected void ClearGround()
    {
        NewGround(null, Vector2.Zero, Vector2.UnitY, false, 0);
    }
    /// <summary>
    /// A fresh launch is blocked while already in JUMP_UP_PAD for 500 or less of state time. A push
    /// weaker than walkSpeed is replaced by walking speed in the facing direction. For example,
    /// normal (0,1) gives vel.X = ±0.2 and vel.Y = 0.7 × 2 × 0.5 = 0.7; normal Y −0.5 gives vel.Y =
    /// −0.7 × 0.5 × 0.5 = −0.175.
    /// </summary>
    public void StartJumpPad(Vector2 hitNormal)
    {
        if ((state != Enemy.STATES.JUMP_UP_PAD || stateTime > 500f) && !IsDead())
        {
            ClearGround();
            CurrentState = Enemy.STATES.JUMP_UP_PAD;
            vel.X = jumpPadSpeedX * hitNormal.X;
            if (vel.X > -walkSpeed && vel.X < walkSpeed)
            {
                vel.X = facingDirX * walkSpeed;
            }
            if (hitNormal.Y > -.3f)
            {
                vel.Y = jumpPadSpeedY * (hitNormal.Y + 1) * .5f;
            }
            else
            {
                vel.Y = -jumpPadSpeedY * (hitNormal.Y + 1) * .5f;
            }
            jumpPadVel = vel;
        }
    }
    /// <summary>
    /// Empty sound hooks for subclasses to override.
    /// </summary>
    public virtual void playDeathSound()
    { }
    public virtual void playIdleSound()
    { }
    public virtual void playSightSound()
    { }
    public virtual void playFireSound()
    { }
    public virtual void playWalkSound()
    { }
    public virtual void playWoundSound()
    { }
    /// <summary>
    /// Kills with 999999 damage in NO_DEATH_DROP style, credited to damager, through the normal
    /// DamageHit path. It does nothing if the enemy is deleted or already dead.
    /// </summary>
    protected void InstantDeathBase(GameObj damager, int newThreadIndex)
    {
        if (!deleted && !IsDead())
        {

            CollSharedInfo cInfo = CollSharedInfo.collShared[newThreadIndex];
            cInfo.generalCollHit.Reset();

            cInfo.damageInfo.Setup(999999f, cInfo.generalCollHit.pos,
                cInfo.generalCollHit.normal, cInfo.generalCollHit.collNode, DamageInfo.Style.NO_DEATH_DROP, damager);

            GameObj _target = (GameObj)cInfo.generalCollHit.gameObj;
            DamageHit(cInfo.damageInfo);
        }
    }
    public virtual void InstantDeath(GameObj damager, int newThreadIndex)
    {
    }
    /// <summary>
    /// Restarting always refills the full burn time, burningTimeMax.
    /// </summary>
    public override void StartBurning()
    {
        burning = true;
        burningTime = burningTimeMax;
    }
    /// <summary>
    /// A pool request overrides any pending one. Drips are set only when nothing is pending, so a
    /// pool wins within a frame.
    /// </summary>
    public void BloodSplatRequestPool()
    {
        makeBloodSplat = (int)Enemy.BLOOD_SPLATS.POOL;
    }
    public void BloodSplatRequestDrips()
    {
        if (makeBloodSplat == (int)Enemy.BLOOD_SPLATS.NOTHING)
        {
            makeBloodSplat = (int)Enemy.BLOOD_SPLATS.DRIPS;
        }
    }
    protected float magicAwareness = 0;
    /// <summary>
    /// Kept at reset while magicAwareness is positive.
    /// </summary>
    protected DelayTimer attackAwareTimer = new DelayTimer(4000f);


    protected float walkSpeed = 0.2f;
    protected float walkSpeedBase = 0.22f;
    protected float walkSpeedAdd = 0.01f;
    protected float jumpSpeedX = 0.3f;
    protected float jumpSpeedY = 0.6f;

    protected bool killedByDamageVolume = false;

    protected float damageMod = 1f;
    protected float damageConsiderForViewTimer = 0;
    protected bool considerForView = false;
    /// <summary>
    /// 900 squared, the view distance limit.
    /// </summary>
    protected float considerForViewMaxDistSquared = 810000f;

    protected Vector2 jumpPadGravityVec = new Vector2(0, -.001f);
    protected DelayTimer bodyTimer = new DelayTimer(8000f);
    protected bool hasSight = false;
    /// <summary>
    /// Starts above lostSightTime.
    /// </summary>
    protected float lostSightTimer = lostSightTime + 1;
    protected GroundInfo groundInfo = new GroundInfo();

    public bool changesMusic = true;
    protected bool considerForViewOnDamage = false;

    protected static float maxSightDist_Sub = 300;
    protected static float gibExplodeDistance = 120f;


    public static int envSideCollFlags = 16448;
    public static int envCollFlags = 16576;
    public static int envSpecialCollFlags = 192;

    /// <summary>
    /// Read by DamageMod and shared by all enemies.
    /// </summary>
    public static float heroDamageMod = 1f;
    public static bool invincible = false;

   

    protected static float belowJumpHeight = 50f;
    protected static float jumpXRange = 200;


    private static Vector3 deadBloodTint = new Vector3(.03f, .03f, .03f);
    private static Vector3 bloodSquirtTint = new Vector3(1, 1, 1);
    private static Vector3 bloodDripTint = new Vector3(1, 1, 1);

    private static float bloodDecalTest = 200;

    protected static float damageConsiderForViewTime = 2000;

    protected static float jumpPadSpeedX = 0.7f;
    protected static float jumpPadSpeedY = 0.7f;
    protected static float jumpPadLaunchTime = 2000f;
    protected static float lostSightTime = 4000f;
    protected float stateTime = 0;
    protected float healthMax = 30;
    protected float health = 30;
    /// <summary>
    /// The fourth entry covers exactly full health, where GetHealthColor's index reaches 3.
    /// </summary>
    Vector3[] healthColors = new Vector3[] { new Vector3(1f, 0f, 0f), new Vector3(1f, 1f, 0f), new Vector3(0f, 1f, 0f), new Vector3(0f, 1f, 0f) };
   
    protected static bool makeBlood = true;
    protected bool burning = false;
    protected int makeBloodSplat = (int)BLOOD_SPLATS.NOTHING;
    private float burningTimeMax = 3000;

    private static float damageFromBurning = .005f;

    private float burningTime =0;
    private float damageFromBurningRetained = 1;//make it so that we can do fraction damage and keep it
    protected bool dead = false;
    protected bool deadCollSet = false;
    protected bool fadesOnDeath = true;
    protected bool didDamage = false;
    protected bool touchingSticky = false;
    protected bool touchingLava = false;
    private Vector2 lavaPos = Vector2.Zero;
    private DelayTimer lavaTimer = new DelayTimer(500f);

    protected GameObj objToAttack = null;
    protected GameTargetNode attackTarget = null;
    protected int targetJointId = 0;
    protected bool registerAttackTarget = true;
    protected static float velXSticky = 0.1f;
    protected static float velYSticky = 0.2f;

    protected Vector2 gravityVec = new Vector2(0, -0.003f);
    protected static float maxFallSpeedY = -0.9f;
    protected bool madeDeadPickups = false;
    protected bool madeGibbedPickups = false;
    protected int pickupCount = 1;
    public static float pickupRadius = 100;
    protected float turnAroundRangeX = 100;


    private static Vector3 valdGlowTint = new Vector3(.7f, .9f, 1);

    protected Vector2 oldPos;

    protected DamageTimeTracker knockbackTracker = new DamageTimeTracker(3, 1);

    protected Vector2 vel;

    protected Vector2 loadVel;

    protected Vector2 jumpPadVel;

    protected ManyList manyList = null;
    protected GameObjLinkNode manyNode = null;
    protected GameObj maker = null;
    public static DialogRepeater dialogRepeater = null;
    /// <summary>
    /// Shared across all enemies. Filled on entering update range and cleared by LevelDestroy.
    /// </summary>
    public static List<Enemy> EnemyList = null;

    public Enemy() { }



    #region Save and Load

    /// <summary>
    /// Written as text lines in a fixed order that QuickLoad reads back exactly. With no clip,
    /// three zeros keep the layout the same length.
    /// </summary>
    public override void QuickSave(System.IO.BinaryWriter fs)
    {

        saveId(fs);

        int stateInt = (int)state;
        AnimNode.AddTextLine(fs, stateInt.ToString());
        
        saveDataForQuickload(fs);//data

        if (currentClipData == null)
        {
            float save0 = 0;
            AnimNode.AddTextLine(fs, save0.ToString());
            AnimNode.AddTextLine(fs, save0.ToString());
            int saveInt0 = 0;
            AnimNode.AddTextLine(fs, saveInt0.ToString());

        }
        else
        {
            AnimNode.AddTextLine(fs, GetAnimFrame().ToString());
            AnimNode.AddTextLine(fs , currentClipData.playSpeed.ToString());
            AnimNode.AddTextLine(fs, CurrentAnimIndex().ToString());//currentAnim
        }

        GameObj.saveVector2(vel, fs);

        AnimNode.AddTextLine(fs, health.ToString());
        AnimNode.AddTextLine(fs, dead.ToString());
        AnimNode.AddTextLine(fs, burning.ToString());

        groundInfo.saveState(fs);

        bodyTimer.saveState(fs);

        attackAwareTimer.saveState(fs);

        AnimNode.AddTextLine(fs, UpdateDead.ToString());
        AnimNode.AddTextLine(fs, Updated.ToString());

        GameObj.write(fs, stateTime);
    }
    /// <summary>
    /// Reset runs first so that fields not saved start from their defaults before the saved values
    /// are applied.
    /// </summary>
    public override void QuickLoad(System.IO.BinaryReader sr)
    {
        Reset();

        base.QuickLoad(sr);

        int newStateInt = AnimNode.ReadIntInternational(sr);
        loadDataForQuickload(sr);

        float frame = AnimNode.ReadFloatInternational(sr);
        float playSpeed = AnimNode.ReadFloatInternational(sr);
        int newClipIndex = AnimNode.ReadIntInternational(sr);

        loadVel = GameObj.loadVector2(sr);
        vel = loadVel;

        Health = AnimNode.ReadFloatInternational(sr);
        dead = AnimNode.ReadBool(sr);

        burning = AnimNode.ReadBool(sr);
        // State is applied after health and the dead flag, so an overriding setter that reads them
        // sees the loaded values.
        CurrentState = (Enemy.STATES)newStateInt;

        if (drawNode != null)
        {
            // The saved clip index is range-checked against animClips before playing, and the
            // frame is set only once a clip is active.
            if (newClipIndex > -1 && newClipIndex < animClips.Length)
            {
                PlayAnim(newClipIndex, 0, playSpeed);
            }
            if (currentClipData != null)
                SetAnimFrame(frame);
        }

        groundInfo.loadState(sr, MidGameAccess.actionLevel);

        bodyTimer.loadState(sr);

        attackAwareTimer.loadState(sr);

        UpdateDead = AnimNode.ReadBool(sr);
        Updated = AnimNode.ReadBool(sr);


        // Moves a pooled node between the live and dead lists to match the saved UpdateDead flag.
        if (manyList != null && manyNode != null)
        {
            if (UpdateDead)
            {
                if (manyNode.isLiving)
                {
                    manyList.Die(manyNode);
                }
            }
            else
            {
                if (!manyNode.isLiving)
                {
                    manyList.toggleToLive(manyNode);
                }
            }
        }

        // oldPos is set to the loaded position so no movement is measured from before the load,
        // and the hero is taken again as the target.
        oldPos = Pos;
        SetObjToAttack(GetHero());

        GameObj.read(sr, ref stateTime);
    }

    #endregion
}
