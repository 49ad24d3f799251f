/*
 * Pooled enemy projectile that flies under gravity while spinning, and on a collision either
 * bounces off fences, is removed at once against a SamSkelObj, or stops and burns in place. A
 * static pool is pre-filled by SpawnObjList and reused through Fire, which resets position,
 * velocity, health, scale and tint for each launch. The CurrentState setter switches animation,
 * collision and movement, and Update advances the active state each frame. While burning, the shot
 * fades, emits fire sparks and damages heroes by contact until it goes to HIT. In HIT it is marked
 * dead and removed on its next update.
 */
using Microsoft.Xna.Framework;
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Graphics.PackedVector;
using System.Xml.Serialization;

#endregion

public class GollemDrop : EnemyShot
{
	static float playSpeed = 1.0f;

    /// <summary>
    /// All three members equal 0, so flying, the layered hit reaction and death all play the same
    /// clip index.
    /// </summary>
    public enum ANIMS
    {
        FLY = 0,
        GETHIT_LAYER = 0,
        DIE = 0,
    }

    public enum STATES
    {
        FLY = 0,
        HIT = 1,
        BURN = 2,
    }

    /// <summary>
    /// Flags for the line test in Update; FENCE is included so fence hits can be detected and
    /// turned into bounces.
    /// </summary>
    int attackCollFlagsSpec = CollNode.ALL_HERO | CollNode.FRONT_BODY | CollNode.HERO_MELEE_RECIEVE | CollNode.VULNERABLE | CollNode.FENCE;
    float health = healthMax;
    const float healthMax = 2.0f;
    bool dead = false;
    float spinSpeed = 0;
    /// <summary>
    /// Fire's start offset is a random integer in [-10, 10) plus 25 times the direction component,
    /// e.g. direction (1,0) gives X between 15 and 34 and Y between -10 and 9.
    /// </summary>
    const int startRange = 10;
    const float startOffset = 25.0f;
   
    public static float gravity = -0.001f;
    const float damageDamp = 0.8f;
    const float extraScale = 0.2f;      //  NEW
    /// <summary>
    /// CalcSpinSpeed scales this by a random fraction, so spin stays between zero and this
    /// magnitude.
    /// </summary>
    const float spinSpeedMax = -0.01f;
	static Vector2 sparkScale = new Vector2(0.3f, 0.3f);  //  NEW

    GameObj bombHitObj = null;
	/// <summary>
	/// Limits makeFire to one spark group per timer period; it ticks in every state, not only while
	/// burning.
	/// </summary>
	DelayTimer sparksTimer = new DelayTimer(800);   //  NEW
	/// <summary>
	/// Paces contact damage while burning.
	/// </summary>
	DelayTimer damageTimer = new DelayTimer(500);   //  NEW
	
	//  OBJECT POOLING
	static ManyList objList = null;
	static int preMakeObjList = 50;

    public override int CurrentState
    {
        set
        {
            base.CurrentState = value;
            switch (currentState)
            {
                case (int)STATES.FLY:
                    PlayAnim((int)ANIMS.FLY, 0, playSpeed);
					// Next excludes its upper bound, so the start frame is 1 through FrameEnd-2,
					// which keeps pooled shots from animating in step.
					currentClipData.frameNum = level.Rand.Next(1, currentClipData.animClip.FrameEnd - 1);
                    break;

                case (int)STATES.HIT:
                    {
                        // Turning collision off in HIT stops further hits and damage while the
                        // shot is being removed.
                        CollOn = false;
                        PlayAnim((int)ANIMS.DIE, 0, 1.5f);
                        break;
                    }
                case (int)STATES.BURN:
                    {
                        // BURN has no movement code in Update, so zeroing velocity leaves the shot
                        // where it landed.
                        vel = Vector2.Zero;
                        break;
                    }
            }
        }
    }

    public override void Initialize(Level newLevel, Vector2 startPos, string objName)
    {
        base.Initialize(newLevel, startPos, objName);
        gameplayName = "shots\\lava_shot";
        drawNodeName = "shots\\lava_shot";
        damageAmount = 1.0f;
        damageStyle = DamageInfo.Style.BULLET;
        flySpeed = 0.7f;
        // Update moves the shot to BURN once currentStateTime passes flyTime.
        flyTime = 3000.0f;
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
	
	//------------------------------------------------
	//  OBJ LISTS
	//------------------------------------------------
	static public ManyList ObjListAccess
	{
		get
		{
			return objList;
		}
	}
	
	static public void SpawnObjList(GameObj obj, GameLayer useLayer)
	{
		// The pool is built only once per level; later calls do nothing until LevelDestroyStatic
		// clears it. DieAll marks every pre-made shot inactive so all are free to fire.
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

	static private void SpawnObjForList(ManyList newManyList, GameObj obj, GameLayer useLayer)
	{
		// Reuses a free pooled shot if one exists, otherwise spawns and registers a new one; Maker
		// is set in both cases.
		GollemDrop newObj = (GollemDrop)objList.GetNew();
		if (newObj == null)
		{
			newObj = (GollemDrop)GameObj.SpawnObj("GollemDrop", obj, obj, obj.Pos, 0, obj.Scale,
				 1, 1, obj.LevelAccess, useLayer, AddStyle.IN_SPECIFIC_LAYER);
			newObj.ManyNode = objList.AddNewObj(newObj);
			newObj.ManyListAccess = newManyList;
			obj.ASSERT(obj.DepthFull == 0, "DepthFull is not zero for this shot--probably an object in the wrong layer.");
		}
		newObj.Maker = obj;
	}	

	static public void LevelDestroyStatic()
	{
		if (objList != null)
		{
			objList.DieAll();
			// Dropping the static reference lets the next SpawnObjList build a fresh pool for the
			// new level.
			objList = null;
		}
	}
	//------------------------------------------------
	//  END:  OBJ LIST
	//------------------------------------------------

    public override void Fire(ManyList newManyList, Vector2 newPos, int newFaceX, int newFaceY, Vector2 newDir, int newThreadIndex)
    {
        Vector2 randOffset = new Vector2(level.Rand.Next(-startRange, startRange) + startOffset * newDir.X, level.Rand.Next(-startRange, startRange) + startOffset * newDir.Y);
        Pos += randOffset;
        CurrentState = (int)STATES.FLY;
        base.Fire(newManyList, newPos, newFaceX, newFaceY, newDir, newThreadIndex);
        // Velocity is the direction vector itself, so its length sets the launch speed.
        vel = newDir;
        bombHitObj = null;
        health = healthMax;
        dead = false;
		Angle = MathHelp.VectorToAng(vel);
        CollOn = true;
		// The shot is drawn slightly larger than its maker, e.g. maker scale 1.0 gives 1.2.
		UniformScale = maker.UniformScale + extraScale;  //  NEW
		// Must run after vel is set, because the spin direction depends on vel.X.
		CalcSpinSpeed();
		manyList = newManyList;
		// BURN fades tint and alpha, so a reused shot needs them restored.
		Tint = Vector3.One;  //  RESET
		Alpha = 1;  //  RESET
    }

	public void MakeExplosion(int newThreadIndex, GameObj hitObj, CollSharedInfo cInfo)
	{
		// Falls back to the shot itself when no maker is set. The explosion spawns within a unit
		// offset of the shot, and hitObj is damaged only if the spawn returned an object.
		GameObj newMaker = Maker;
		if (newMaker == null)
		{
			newMaker = this;
		}
		Vector2 randPos = MathHelp.RandVector2(level.Rand, 1.0f);
		Vector2 randVel = MathHelp.RandVector2(level.Rand, 1.0f);  //  UNUSED
		randVel = Vector2.Zero;  //  BUG FIX:  may have mistakenly assumed had to be moving to effect...
		BomberExplosion explodeCheck = BomberExplosion.MakeBomberExplosionDuringGame(pos + randPos, newMaker, randVel, newThreadIndex);
		if (explodeCheck != null)
		{
			explodeCheck.DamageDirectlyObj(hitObj, cInfo);
		}
	}

	private void CalcSpinSpeed()
	{
		// NextDouble is in [0,1), so spinSpeed lies in (-0.01, 0], and in [0, 0.01) for shots
		// moving left.
		spinSpeed = spinSpeedMax * (float)level.Rand.NextDouble();
		if (vel.X < 0)
		{
			spinSpeed = -spinSpeed;
		}
	}

	public override void Update(FrameTime frameTime, int newThreadIndex)
	{
		float step = frameTime.GetStep();
		base.Update(frameTime, newThreadIndex);
        sparksTimer.update(step);
		CollSharedInfo cInfo;
		switch (currentState)
		{
			case (int)STATES.FLY:
                Vector2 oldPos = Pos;
                vel.Y += gravity * frameTime.GetStep();
                Pos += vel * step;
				//  BUG FIX
				Angle = angle + spinSpeed * step;
                Vector2 newPos = Pos;


                // Per-thread shared collision scratch; it is reset first so the test never reads a
                // stale hit.
                cInfo = CollSharedInfo.collShared[this.updateThreadIndex];
                cInfo.generalCollHit.Reset();


                // Tests the segment travelled this frame, and only when Shot.bulletColl is on.
                if (Shot.bulletColl && level.LineCollFull(this, attackCollFlagsSpec, oldPos, newPos, cInfo.generalCollHit))
                {
                    //  NEW:  CHECK FOR BOUNCE
                    if((cInfo.generalCollHit.collNode.HitFlags&CollNode.FENCE) != 0)
                    {
                        // Fence hits bounce and keep the shot in FLY.
                        BounceShot(ref cInfo, step);
                    }
                    else
                    {
                        cInfo.damageInfo.Setup(damageAmount, cInfo.generalCollHit.pos, cInfo.generalCollHit.normal, cInfo.generalCollHit.collNode, damageStyle, this);

                        Vector2 diff = cInfo.generalCollHit.pos - newPos;
                        // Pos equals newPos here, so adding the difference puts the shot exactly
                        // on the hit point.
                        Pos = pos + diff;

                        //  NEW
                        bombHitObj = cInfo.generalCollHit.gameObj;

                        // EHHHHH, I know, I know, it's an special case!
                        if (bombHitObj is SamSkelObj)
                        {
                            CurrentState = (int)STATES.HIT;
                            return;
                        }

                        Vector2 newVel = cInfo.generalCollHit.normal;

                        if (newVel != Vector2.Zero)
                        {
                            newVel.Normalize();
                        }
                        else
                        {
                            newVel = MathHelp.RandVector2Norm(level.Rand);
                        }

                        CurrentState = (int)STATES.BURN;
                        return;
                    }
                }

                //  NEW:  Don't last TOO long
                if (currentStateTime > flyTime)
                {
                    CurrentState = (int)STATES.BURN;
                    return;
                }


                break;

				case (int)STATES.HIT:
                    cInfo = CollSharedInfo.collShared[this.updateThreadIndex];
                    dead = true;
                    Die();
					return;

				case (int)STATES.BURN:
					//  FADE OUT
					Tint -= (Vector3.One * 0.0002f * frameTime.GetStep());
					if (Tint.X < 0.5f)
					{
						Tint = Vector3.One * 0.5f;
						Alpha -= 0.02f * frameTime.GetStep();
						if (Alpha < 0)
						{
							CurrentState = (int)STATES.HIT;
						}
					}
					else
					{
						makeFire();
					}
					damageTimer.update(frameTime);
					// Contact damage keeps firing on each timer period throughout the fade.
					if (damageTimer.isReady())
					{
						damageTimer.reset();
						DamageHeroesByContact(CollNode.ALL_HIT_FLAGS, newThreadIndex);
					}
					break;
			}
			// Runs after FLY and BURN but not after HIT or the early returns.
			GatherCollExtents(newThreadIndex);
		}
		
		public void makeFire()
		{
			if(sparksTimer.isReady())
			{
                sparksTimer.reset();
                BurnFire.LaunchGroupSpread(1, null, MidGameAccess, FxSparkLists.thisObj, Pos, MathHelper.TwoPi, Vector2.UnitY, Vector2.One, false, 1500);
			}
		}
		
    public override bool DamageHit(DamageInfo damage)
    {
        // Zero or negative damage is ignored and reports no hit.
        if (damage.amount <= 0)
        {
            return false;
        }
		Vector2 diffNorm = Vector2.UnitY;
		if(damage.hitColl != null)
		{
			diffNorm = damage.hitPos - damage.hitColl.Pos;
		}
		else
		{
			diffNorm = damage.hitPos - Pos;
		}
		diffNorm.Normalize();

        base.DamageHit(damage);
        //  BUG FIX:  Key Collecting:  crazy damage
        if (MidGame.videoCaptureModeOn)
        {
        }
        else
            health -= Enemy.DamageMod(damage.amount);

        // The !dead check keeps a dying shot from re-entering HIT; with healthMax 2, two hits that
        // DamageMod turns into 1 each destroy it. In video capture mode health never drops.
        if (health <= 0 && !dead)
        {
            CurrentState = (int)STATES.HIT;
            health = 0;
            return true;
        }
		else
		{
			PlayLayeredAnim((int)ANIMS.GETHIT_LAYER, AnimBlend.defaultBlendTime, playSpeed);
			// A surviving hit slows the shot, e.g. velocity (0.5, 0) becomes (0.4, 0).
			vel = damageDamp * vel;
            return true;
		}
	}
}
