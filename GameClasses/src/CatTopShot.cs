/*
 * Pooled enemy bomb that flies along its launch velocity, drops into a falling arc, and explodes
 * on contact, on a timeout or when shot down. SpawnObjList builds a static pool of 20 shots before
 * play, Fire resets a pooled shot for reuse, and Update runs a FLY, FALL, HIT state machine. Each
 * move is followed by a line collision test from the last tested point, which records what was
 * struck and switches to HIT. The next Update turns HIT into an explosion and removes the shot.
 * LevelDestroyStatic clears the static pool between levels so that the next level rebuilds it.
 */
using System;
using Microsoft.Xna.Framework;

public class CatTopShot : EnemyShot
{
    /// <summary>
    /// FLY, GETHIT_LAYER and DIE all play clip 0; only FALL uses a separate clip.
    /// </summary>
    public enum ANIMS : int
    {
        FLY = 0,
        GETHIT_LAYER = 0,
        DIE = 0,
        FALL = 1,
    }

    public enum STATES : int
    {
        FLY = 0,
        FALL = 1,
        HIT = 2,
    }

    /// <summary>
    /// Starts at healthMax (2), and every Fire restores it, because pooled shots are reused.
    /// </summary>
    private float health = healthMax;
    private bool dead = false;
    private float spinSpeed = 0f;
    /// <summary>
    /// Object struck by the last collision test; the HIT state reads it so the explosion can damage
    /// that object directly.
    /// </summary>
    private GameObj bombHitObj = null;
    private DelayTimer sparksTimer = new DelayTimer(100f);
    /// <summary>
    /// Chosen at random between 0 and maxHorFlyTime ms in Fire; FLY switches to FALL once the state
    /// has lasted longer than this.
    /// </summary>
    protected float horFlyTime = 0f;
    /// <summary>
    /// Start of the next collision segment; Fire sets it to Pos so the first test does not sweep
    /// from where the shot was in its previous use.
    /// </summary>
    private Vector2 lastTestPos = Vector2.Zero;

    private static float playSpeed = 1f;
    private static float healthMax = 2f;
    public static float gravity = -0.0001f;
    private static float damageDamp = 0.8f;
    private static float spinSpeedMax = -0.01f;
    private static float catBombScale = 0.5f;
    private static int sparksJointId = 1;
    private static Vector2 sparkScale = new Vector2(0.3f, 0.3f);
    protected static float maxHorFlyTime = 3000f;
    /// <summary>
    /// Static pool shared by every CatTopShot in the level; null until SpawnObjList runs, and null
    /// again after LevelDestroyStatic.
    /// </summary>
    private static ManyList objList = null;
    private static int preMakeObjList = 20;

    public CatTopShot()
    {
    }

    public override int CurrentState
    {
        // Every state change restarts currentStateTime, so the FLY and FALL timeouts count from
        // entry into that state. Entering HIT turns collision off, so the shot takes no further
        // hits while it waits to explode.
        set
        {
            base.CurrentState = value;
            currentStateTime = 0f;
            switch (currentState)
            {
                case (int)STATES.FLY:
                    PlayAnim((int)ANIMS.FLY, 0f, 1f);
                    break;
                case (int)STATES.FALL:
                    PlayAnim((int)ANIMS.FALL, 800f, 1.3f);
                    break;
                case (int)STATES.HIT:
                    CollOn = false;
                    PlayAnim((int)ANIMS.DIE, 0f, 1.5f);
                    break;
            }
        }
    }

    public override void Initialize(Level newLevel, Vector2 startPos, string objName)
    {
        base.Initialize(newLevel, startPos, objName);
        gameplayName = "shots\\catshot_bomb";
        drawNodeName = "shots\\catshot_bomb";
        damageAmount = 1f;
        damageStyle = DamageInfo.Style.BULLET;
        flySpeed = 0.7f;
        flyTime = 10000f;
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

    /// <summary>
    /// Builds the pool only once per level: twenty shots are spawned, then DieAll marks them all
    /// inactive so Fire can claim them later. Later calls do nothing while objList exists.
    /// </summary>
    public static void SpawnObjList(GameObj obj, GameLayer useLayer)
    {
        if (objList == null)
        {
            objList = new ManyList();
            for (int index = 0; index < preMakeObjList; index++)
            {
                SpawnObjForList(objList, obj, useLayer);
            }
            objList.DieAll();
        }
    }

    /// <summary>
    /// Reuses a free pooled shot when GetNew returns one; otherwise it spawns a new CatTopShot next
    /// to obj in useLayer and links it to the pool. Either way, obj becomes the shot's Maker, which
    /// owns its explosion.
    /// </summary>
    private static void SpawnObjForList(ManyList newManyList, GameObj obj, GameLayer useLayer)
    {
        CatTopShot shot = (CatTopShot)objList.GetNew();
        if (shot == null)
        {
            shot = (CatTopShot)GameObj.SpawnObj("CatTopShot", obj, obj, obj.Pos, 0f, obj.Scale, 1, 1, obj.LevelAccess, useLayer, GameObj.AddStyle.AFTER_OBJ);
            shot.ManyNode = objList.AddNewObj(shot);
            shot.ManyListAccess = newManyList;
            obj.ASSERT(obj.DepthFull == 0f, "DepthFull is not zero for this shot--probably an object in the wrong layer.");
        }
        shot.Maker = obj;
    }

    /// <summary>
    /// Kills and drops the pool and also clears the shared explosion pool, so the next SpawnObjList
    /// starts from scratch.
    /// </summary>
    public static void LevelDestroyStatic()
    {
        if (objList != null)
        {
            objList.DieAll();
            objList = null;
            BomberExplosion.LevelDestroyStatic();
        }
    }

    public override void Fire(ManyList newManyList, Vector2 newPos, int newFaceX, int newFaceY, Vector2 newDir, int newThreadIndex)
    {
        // The state is set before base.Fire; the fields below then reset everything a previous
        // flight may have left behind.
        CurrentState = (int)STATES.FLY;
        base.Fire(newManyList, newPos, newFaceX, newFaceY, newDir, newThreadIndex);
        // Velocity is taken from newDir as given, without normalizing, so the length of newDir
        // sets the speed.
        vel = newDir;
        bombHitObj = null;
        health = healthMax;
        dead = false;
        CollOn = true;
        UniformScale = catBombScale;
        // Example: a NextDouble of 0.5 gives 1500 ms of level flight before the fall.
        horFlyTime = (float)MidGame.Rand.NextDouble() * maxHorFlyTime;
        lastTestPos = Pos;
        FacingDirX = newFaceX;
    }

    public void MakeExplosion(int newThreadIndex, GameObj hitObj, CollSharedInfo cInfo)
    {
        // The explosion credits the shooter when there is one, and falls back to the shot itself
        // otherwise.
        GameObj owner = Maker;
        if (owner == null)
        {
            owner = this;
        }
        Vector2 offset = MathHelp.RandVector2(level.Rand, 1f);
        Vector2 explodeVel = MathHelp.RandVector2(level.Rand, 1f);
        explodeVel = Vector2.Zero;
        // The explosion is placed at a random offset from RandVector2 with range 1. When an
        // explosion is produced, it also damages hitObj directly, using the shared collision info.
        BomberExplosion explosion = BomberExplosion.MakeBomberExplosionDuringGame(pos + offset, owner, explodeVel, newThreadIndex);
        if (explosion != null)
        {
            explosion.DamageDirectlyObj(hitObj, cInfo);
        }
    }

    private void CalcSpinSpeed()
    {
        spinSpeed = spinSpeedMax * (float)level.Rand.NextDouble();
        if (vel.X < 0f)
        {
            spinSpeed = -spinSpeed;
        }
    }

    private void UpdateSparks(float timeStep)
    {
        sparksTimer.update(timeStep);
        if (sparksTimer.isReady())
        {
            sparksTimer.reset();
            Joint sparksJoint = GetJoint(sparksJointId);
            Vector2 sparkPos = sparksJoint.DrawPos;
            float sparkAngle = sparksJoint.drawInfo.angle + MathHelper.PiOver2;
            if (facingDirX < 0)
            {
                sparkAngle = -sparkAngle - MathHelper.Pi;
            }
            SparkHit.LaunchGroupSpread(1, MidGameAccess, FxSparkLists.thisObj, sparkPos, 0.2f, MathHelp.AngToVector(sparkAngle), sparkScale + MathHelp.RandVector2(level.Rand, 0.1f), true, Color.White);
        }
    }

    public void collTest()
    {
        // Tests the segment from the previous test point to the current position, so a fast shot
        // cannot step over a thin collider between frames.
        Vector2 startPos = lastTestPos;
        Vector2 endPos = Pos;
        lastTestPos = Pos;
        // Collision scratch data is shared per update thread, so Reset clears any hit left by an
        // earlier test.
        CollSharedInfo collInfo = CollSharedInfo.collShared[updateThreadIndex];
        collInfo.generalCollHit.Reset();
        if (Shot.bulletColl && level.LineCollFull(this, EnemyShot.attackCollFlags, startPos, endPos, collInfo.generalCollHit))
        {
            collInfo.damageInfo.Setup(damageAmount, collInfo.generalCollHit.pos, collInfo.generalCollHit.normal, collInfo.generalCollHit.collNode, damageStyle, this);
            // Moves the shot back onto the hit point: adding (hit minus end) to the current
            // position leaves Pos at the contact.
            Vector2 posAdjust = collInfo.generalCollHit.pos - endPos;
            Pos = pos + posAdjust;
            // Stored for the explosion in the HIT state. Both branches below end the flight,
            // whether or not the struck object is a SamSkelObj.
            bombHitObj = (GameObj)collInfo.generalCollHit.gameObj;
            if (bombHitObj is SamSkelObj)
            {
                CurrentState = (int)STATES.HIT;
            }
            else
            {
                Vector2 hitNormal = collInfo.generalCollHit.normal;
                if (hitNormal != Vector2.Zero)
                {
                    hitNormal.Normalize();
                }
                else
                {
                    hitNormal = MathHelp.RandVector2Norm(level.Rand);
                }
                CurrentState = (int)STATES.HIT;
            }
        }
    }

    public override void Update(FrameTime frameTime, int newThreadIndex)
    {
        float step = frameTime.GetStep();
        base.Update(frameTime, newThreadIndex);
        Vector2 prevPos;
        float flyAngle;
        switch (currentState)
        {
            case (int)STATES.FLY:
                prevPos = Pos;
                Pos = Pos + vel * step;
                // For a left-facing shot, the travel angle is mirrored (negated, then pi added) to
                // match the flipped facing.
                flyAngle = MathHelp.VectorToAng(Pos - prevPos);
                if (facingDirX < 0)
                {
                    flyAngle = -flyAngle;
                    flyAngle += MathHelper.Pi;
                }
                Angle = flyAngle;
                collTest();
                // The shot falls once level flight has lasted longer than horFlyTime, or as soon
                // as vel.Y is below 0.05.
                if (CurrentStateTime > horFlyTime || vel.Y < 0.05f)
                {
                    CurrentState = (int)STATES.FALL;
                }
                // A flight that lasts longer than flyTime (10000 ms, set in Initialize) explodes
                // even without a hit.
                if (currentStateTime > flyTime)
                {
                    CurrentState = (int)STATES.HIT;
                    return;
                }
                break;
            case (int)STATES.FALL:
                prevPos = pos;
                // Gravity is applied per ms: with a 16 ms step, vel.Y loses 0.0016 each frame.
                vel.Y += gravity * frameTime.GetStep();
                // While horizontal speed remains and vel.Y is below 0.05, drag of 0.1 percent of
                // speed per ms, with a minimum of 0.0001, is applied against FacingDirX. Example:
                // facing right with vel.X 0.5 and a 16 ms step, drag is 0.0005, so vel.X drops by
                // 0.008 to 0.492. If a step would flip the sign of vel.X, it is set to 0 instead.
                if (vel.X != 0f && vel.Y < 0.05f)
                {
                    float oldVelX = vel.X;
                    float drag = FacingDirX * vel.X * 0.001f;
                    if (drag < 0.0001f) drag = 0.0001f;
                    vel.X -= drag * FacingDirX * frameTime.GetStep();
                    if (oldVelX * vel.X < 0f) vel.X = 0f;
                }
                else if (vel.Y > 0.05f && AnimDone())
                {
                    vel.Y -= 0.001f * step;
                }
                Pos = Pos + vel * step;
                flyAngle = MathHelp.VectorToAng(Pos - prevPos);
                if (facingDirX < 0)
                {
                    flyAngle = -flyAngle;
                    flyAngle += MathHelper.Pi;
                }
                Angle = flyAngle;
                collTest();
                break;
            case (int)STATES.HIT:
                // The explosion is made one update after the hit, aimed at the object stored in
                // bombHitObj. dead is set before Die so that IsDead reports true from here on.
                CollSharedInfo collInfo = CollSharedInfo.collShared[updateThreadIndex];
                MakeExplosion(newThreadIndex, bombHitObj, collInfo);
                dead = true;
                Die();
                return;
        }
        // The HIT path returns after Die, so it skips this call.
        GatherCollExtents(newThreadIndex);
    }

    public override bool DamageHit(DamageInfo damage)
    {
        // Zero or negative damage is ignored and reported as not taken.
        if (damage.amount <= 0f)
        {
            return false;
        }
        Vector2 hitDir = Vector2.UnitY;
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
        // In video capture mode, health is left unchanged, so damage cannot destroy the shot.
        if (!MidGame.videoCaptureModeOn)
        {
            health -= Enemy.DamageMod(damage.amount);
        }
        // The dead check stops a finished shot from entering HIT again.
        if (health <= 0f && !dead)
        {
            CurrentState = (int)STATES.HIT;
            health = 0f;
            return true;
        }
        // After a hit it survives, the shot plays the layered hit clip and keeps 80 percent of its
        // velocity: (0.7, 0.2) becomes (0.56, 0.16).
        PlayLayeredAnim((int)ANIMS.GETHIT_LAYER, AnimBlend.defaultBlendTime, playSpeed);
        vel = damageDamp * vel;
        return true;
    }
}
