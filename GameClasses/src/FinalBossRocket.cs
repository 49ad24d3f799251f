/*
 * Pooled rocket that flies, explodes on a hit or timeout and, when its maker is a FinalBoss,
 * leaves a lingering smoke cloud that keeps calling the boss's smoke damage. SpawnObjList builds a
 * static pool of 40 dead rockets, and PostLoad sets up the BomberExplosion pool; the overloaded
 * Fire enters FLY and sets speed, spin, flight type, target and climb time. In FLY or DROPPING,
 * Update moves the rocket, steers it toward a point near the hero (DIRECT_FLIGHT) or turns it
 * after upFlyTime until it faces the fire-facing side (TALL_ARCH), and tests the swept segment
 * against hitColFlags. DAMAGED spins it with growing torque. Every hit, timeout or close approach
 * passes through HIT into CLOUD, and Die sets the flag IsDead reports.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

public class FinalBossRocket : EnemyShot
{
    /// <summary>
    /// Checked before steering in both flight types; Fire sets it false.
    /// </summary>
    bool destinationReached = false;
    private float destinationHeight;

    public Vector2 TargetPos
    {
        get { return targetPos; }
        set { targetPos = value; }
    }

    public float DestinationHeight
    {
        get { return destinationHeight; }
        set { destinationHeight = value; }
    }

    /// <summary>
    /// How long the CLOUD state lasts before the rocket dies.
    /// </summary>
    private float smokeTime = 6000;
    /// <summary>
    /// Time limit for the DAMAGED state, set to 20000 in Initialize.
    /// </summary>
    private float damageFlyTime;//how long before it explodes

    public override int CurrentState
    {
        set
        {
            base.CurrentState = value;
            // Clears the state timer on every state change, so flyTime, damageFlyTime, upFlyTime
            // and smokeTime each count from entering their state.
            currentStateTime = 0.0f;

            switch ((STATES)currentState)
            {
                case STATES.DROPPING:
                    PlayAnim((int)ANIMS.FLY, 0.0f, 1.0f);
                    break;
                case STATES.FLY:
                    PlayAnim((int)ANIMS.FLY, 0.0f, 1.0f);
                    currentClipData.frameNum = level.Rand.Next(1, currentClipData.animClip.FrameEnd - 1);
                    vel.Y = 0;
                    Joint j = GetJoint(fireLimb);
                    j.Alpha = 1.0f;
                    // Entering FLY zeroes vertical speed, fully shows joint 4 and aims at the
                    // hero; Fire then replaces both velocity and target.
                    TargetPos = GetHero().PosSam;
                    break;
                case STATES.HIT:
                    CollOn = false;
                    PlayAnim((int)ANIMS.DIE, 0.0f, 1.5f);
                    break;
                case STATES.DAMAGED:
                    // Reverses and slows the rocket: a velocity of (1.2, 0) becomes (-0.12, 0).
                    vel *= -.1f;
                    break;
                case STATES.CLOUD:
                    // The cloud is invisible and has no collision; its effect comes from the smoke
                    // puffs and the boss's smoke damage in Update.
                    DrawOn = false;
                    CollOn = false;
                    break;

            }
        }
    }
    /// <summary>
    /// Mask used by the FLY and DROPPING collision test: ALL_HERO plus the bit of value 64; DAMAGED
    /// uses the inherited attackCollFlags.
    /// </summary>
    public static int hitColFlags = CollNode.ALL_HERO | 64;

    public enum STATES
    {
        DROPPING,
        FLY,
        DAMAGED,
        HIT,
        CLOUD
    }

    private float torque = 0f;
    public enum FLIGHT_TYPE
    {
        DIRECT_FLIGHT,
        TALL_ARCH
    }

    /// <summary>
    /// Chosen per shot by Fire; TALL_ARCH switches itself to DIRECT_FLIGHT once turned toward
    /// spinDir.
    /// </summary>
    private FLIGHT_TYPE flightType = FLIGHT_TYPE.DIRECT_FLIGHT;

    /// <summary>
    /// Set from the fire facing in Fire; the arch turn direction and the heading X it must reach.
    /// </summary>
    private float spinDir = 1.0f;
    /// <summary>
    /// Turn rate per step unit for TALL_ARCH, drawn in Fire from 0.001 up to 0.0015.
    /// </summary>
    private float spinSpeed = 1.0f;
    private Vector2 targetPos = Vector2.Zero;

	new public enum ANIMS
	{
		FLY,
		GETHIT_LAYER = FLY,
		DIE = FLY,
	};

	private float health = 3;
    private bool dead = false;

	/// <summary>
	/// Launch speed and the speed DIRECT_FLIGHT steers toward.
	/// </summary>
	private static float maxFlyVel = 1.2f;
    /// <summary>
    /// Cap on DAMAGED speed, reached as spinAccel adds speed along the heading.
    /// </summary>
    private static float maxSpinVel = 3.3f;
    private static float spinAccel = 0.00013f;
	private static int fireLimb = 4;


    /// <summary>
    /// Emits one trail particle every 60 while flying.
    /// </summary>
    protected DelayTimer smokeTimer = new DelayTimer(60);
	private static float healthMax = 10;

	private static float rocketSize = 30;

    public static float gravity = -.001f;

	private static ManyList objList = null;

	private static int preMakeObjList = 40;	// only 1 of these necessary.

    private float upFlyTime = 0;
    /// <summary>
    /// Period between smoke puffs in the cloud state.
    /// </summary>
    private DelayTimer poisonCounter = new DelayTimer(100);

    /// <summary>
    /// Set to +1 or -1 in PostLoad; the DAMAGED spin direction.
    /// </summary>
    private float rotDir = 1;

	public FinalBossRocket()
	{

	}

	public override void Initialize( Level newLevel, Vector2 startPos, String objName )
	{
		base.Initialize( newLevel, startPos, objName );

		gameplayName = @"shots\spider_rocket";
		drawNodeName = @"shots\spider_rocket";

		damageAmount = 1;
		damageStyle = DamageInfo.Style.BULLET;
        // Long flight limit: a rocket still flying after 50000 in FLY goes to HIT.
        flyTime = 50000;
		damageFlyTime = 20000;
	}
    public override void PostLoad()
    {
        base.PostLoad();
        Tint = new Vector3(1, .9f, 1);
        // Readies the BomberExplosion pool in the spark layer alongside the rocket pool.
        BomberExplosion.SpawnExplodeList(this, level.fxSparkListsLayer);
        // Next(2) is 0 or 1, so this gives 1 or -1, fixed per rocket after loading.
        rotDir = 1-MidGame.Rand.Next(2)*2;

        UniformScale = 1.0f;
        A_U = true;
        SetAlwaysUpdateLayers(true);
        // Collision stays off after loading; Fire is what turns it on.
        CollOn = false;
    }

    /// <summary>
    /// Reports the flag Die sets and Fire clears, not an inherited state.
    /// </summary>
    public override bool IsDead()
    {
        return dead;
    }


	public static ManyList ObjListAccess
	{
		get { return objList; }
	}

	public static void SpawnObjList( GameObj obj, GameLayer useLayer )
	{
		// Calls while a pool already exists do nothing; the pool holds 40 rockets.
		if ( objList == null )
		{
			objList = new ManyList();

            for (int i = 0; i < preMakeObjList; i++)
            {
                SpawnObjForList(objList, obj, useLayer);
            }

            // All pre-made rockets start dead so none flies until fired.
            objList.DieAll();
		}

	}

	// When adding your own item to Many list system, use the provided many list stuff here
	// so their pools will be separate
	private static void SpawnObjForList( ManyList newManyList, GameObj obj, GameLayer useLayer )
	{
		// Reuses a dead rocket when one is free; null means a new one is spawned and registered.
		FinalBossRocket newRocket = (FinalBossRocket)objList.GetNew();

		if ( newRocket == null )
		{
			newRocket = (FinalBossRocket)GameObj.SpawnObj( "FinalBossRocket", obj, ( obj ),
				obj.Pos, 0.0f, obj.Scale,
				1, 1, obj.LevelAccess, useLayer, GameObj.AddStyle.AFTER_OBJ );
			newRocket.ManyNode = objList.AddNewObj( newRocket );
            newRocket.ManyListAccess = newManyList;
			obj.ASSERT( obj.DepthFull == 0.0f, "DepthFull is not zero for this shot--probably an object in the wrong layer." );
		}

		newRocket.Maker = obj as GameObj;// if they are not derived from GameObj, maker no good
	}

	public static void LevelDestroyStatic()
	{
		if ( objList != null )
		{
			objList.DieAll();
			objList = null;
            // The explosion pool is released only when a rocket pool existed.
            BomberExplosion.LevelDestroyStatic();
		}
	}

    /// <summary>
    /// Separate overload with flight type, target and climb time rather than an override of the
    /// base Fire.
    /// </summary>
    public void Fire(ManyList newManyList, Vector2 newPos, int newFaceX,
                        int newFaceY, Vector2 newDir, int newThreadIndex,
                        FLIGHT_TYPE newFlightType, Vector2 newTarget, float newUpFlyTime)
	{
		// Entering FLY first resets the timer, the animation and the joint before base.Fire runs.
		CurrentState = (int)STATES.FLY;
		

		base.Fire( newManyList, newPos, newFaceX, newFaceY, newDir, newThreadIndex );

		newDir.Normalize();

        spinDir = newFaceX;
        // Random turn rate from 0.001 up to 0.0015; at 0.00125 and a step of 16 the arch turns
        // 0.02 per update.
        spinSpeed = 0.001f + (float)MidGame.Rand.NextDouble() * 0.0005f;

        FacingDirX = 1;   
                    
		destinationReached = false;
		
        // Direction is normalised, so launch speed is exactly maxFlyVel, 1.2.
        vel = maxFlyVel*newDir;
        Angle = MathHelp.VectorToAng(vel);

		health = healthMax;

		dead = false;
		DrawOn = true;
		CollOn = true;

        UniformScale = .7f;
        // Launch puff sits behind the rocket by vel * 30 * scale.X; at speed 1.2 and scale 0.7
        // that is 25.2 units.
        SmokeTrail.LaunchGroupSpread(1, MidGameAccess, FxSparkLists.thisObj, pos - vel*rocketSize*scale.X, 0.0f,
            vel, new Vector2(.6f, .6f), 4.0f, .5f, true, Color.Purple);
        flightType = newFlightType;
        // Replaces the hero position the FLY setter stored.
        targetPos = newTarget;
        torque = 0;
        upFlyTime = newUpFlyTime;

	}


    public void MakeExplosion(int newThreadIndex)
    {
            Vector2 pos = MathHelp.RandVector2(level.Rand, 1);
            Vector2 vel = MathHelp.RandVector2(level.Rand, 1);
            vel = Vector2.Zero;

            GameObj useMaker = maker;
            if (useMaker == null)
                useMaker = this as GameObj;
    }

	public void smokePuff()
	{
        Color[] poissonColors = { Color.Purple, Color.Plum, Color.Violet };
        // Two puffs at pos plus a MathHelp.RandVector2 offset built with 300, barely drifting,
        // sized from 2 up to 3 per axis, in one of three purple shades chosen at random.
        SmokeTrail.LaunchGroupSpread(2, MidGameAccess, FxSparkLists.thisObj,
            pos + MathHelp.RandVector2(MidGame.Rand, 300), 0.0f, Vector2.One*0.001f, 
            Vector2.One*2 + Vector2.One*(float)MidGame.Rand.NextDouble() * 1, 4.0f, .2f, 
            true, poissonColors[MidGame.Rand.Next(poissonColors.Length)]);

	}

	public override void Update( FrameTime frameTime, int newThreadIndex )
	{
        float step = frameTime.GetStep();
        // Step converted by /1000 for the per-second steering blend below.
        float stepSec = step / 1000.0f;
		base.Update( frameTime, newThreadIndex );

		switch ( (STATES)currentState )
		{
            case STATES.DROPPING:
            case STATES.FLY:
			{
				Vector2 startPos2 = Pos;

				// Trail particles are spawned behind the nose along the unit velocity, at most
				// once per timer period.
				smokeTimer.update( frameTime );
				if ( smokeTimer.isReady() )
				{
					smokeTimer.reset();
                    Vector2 smokeDir = vel;
                    smokeDir.Normalize();
                    SmokeTrail.LaunchGroupSpread(1, MidGameAccess, FxSparkLists.thisObj, pos - smokeDir * rocketSize * scale.X, 0.0f,
                        smokeDir, new Vector2(.6f, .6f), 1.0f, .5f, true, Color.Purple);
				}

                Vector2 prevPos = Pos;
			    Pos += vel*frameTime.GetStep();
                // Heading follows the actual displacement this frame; TALL_ARCH may overwrite it
                // below.
                Angle = MathHelp.VectorToAng(Pos - prevPos);
                switch (flightType)
                {

                    case FLIGHT_TYPE.DIRECT_FLIGHT:
                        if (!destinationReached)
                        {
                            // The target is recomputed every update as 200 units along +Y from the
                            // hero's PosSam, and a debug circle marks it.
                            targetPos = GetHero().PosSam + Vector2.UnitY * 200;
                            debugDraw.DrawCircle(targetPos, 3, Vector3.One);
                            Vector2 newDir = targetPos - Pos;
                            newDir.Normalize();
                            newDir *= maxFlyVel;
                            // Blends velocity toward maxFlyVel aimed at the target; at a step of
                            // 16, stepSec is 0.016 and lerp is 0.0152, moving velocity about 1.5%
                            // of the way per update.
                            float lerp = 0.95f*stepSec;
                            vel =vel*(1-lerp) + (newDir)*lerp;

                            // Getting within 200 of the target counts as arrival and sends the
                            // rocket straight to HIT.
                            if ((targetPos - Pos).Length() < 200)
                            {
                                CurrentState = (int)STATES.HIT;
                            }

                        }
                        break;
                    
                    case FLIGHT_TYPE.TALL_ARCH:

                        if (!destinationReached)
                        {
                            // The launch heading is kept until upFlyTime has passed in FLY.
                            if (currentStateTime > upFlyTime)
                            {
                                // With spinDir 1 the heading's X must exceed 0.9, within about 26
                                // degrees of +X; the return skips collision and GatherCollExtents
                                // for that update.
                                if(Math.Abs(MathHelp.AngToVector(Angle).X-spinDir) < .1f)//if we are moving towards the player
                                {
                                    flightType = FLIGHT_TYPE.DIRECT_FLIGHT;//begin flying in a straight line
                                    return;
                                }
                                Angle += (spinSpeed * frameTime.GetStep())*spinDir;
                                // Turning keeps the current speed and only rotates velocity to the
                                // new heading.
                                vel = vel.Length() * MathHelp.AngToVector(Angle);
                            }

                        }
                        break;
                }
				
                    Vector2 endPos2 = Pos;

                    CollSharedInfo collInfo = CollSharedInfo.collShared[updateThreadIndex];
                    // The test below uses hitColFlags; a hit on an Enemy returns with no damage or
                    // state change, so the rocket keeps flying.
                    collInfo.generalCollHit.Reset();

                    // This checks what lies between the new and old position to see if the reticle has crossed an object
                    // Check in order
                    // Look for things I hit between last frame and now.  Find nearest hit
                    if (bulletColl && level.LineCollFull(this, hitColFlags,
                                    startPos2, endPos2, collInfo.generalCollHit))
                    {
                        //can't hit other enemies
                        if (collInfo.generalCollHit.HitObj is Enemy)
                            return;

                        collInfo.damageInfo.Setup(damageAmount, collInfo.generalCollHit.pos, collInfo.generalCollHit.normal,
                            collInfo.generalCollHit.collNode, damageStyle, this as GameObj);


                        // Moves the rocket from where it moved to onto the contact point before it
                        // damages and explodes.
                        Vector2 values = collInfo.generalCollHit.pos - endPos2;
                        // Adjust projectile to new position
                        Pos += values;

                        GameObj hitObj = (GameObj)collInfo.generalCollHit.gameObj;

                        // We never ricochet off Sam

                        if (hitObj is SamSkelObj)
                        {
                            //die immediately
                            hitObj.DamageHit(collInfo.damageInfo);
                            // Sam is damaged and the rocket goes to HIT at once.
                            CurrentState = (int)STATES.HIT;
                            return;
                        }

                        Vector2 newDir = collInfo.generalCollHit.normal;
                        if (newDir != Vector2.Zero)
                        {
                            newDir.Normalize();
                        }
                        else
                        {
                            newDir = MathHelp.RandVector2Norm(level.Rand);
                        }
                        // Any other target is damaged, then the rocket goes to HIT.
                        hitObj.DamageHit(collInfo.damageInfo);
                        MakeExplosion(newThreadIndex);
                        CurrentState = (int)STATES.HIT;
                        return;
                    }

                // The flight ends in HIT, and so in a cloud, after flyTime even without a hit.
                if (currentStateTime > flyTime)
				{
                    CurrentState = (int)STATES.HIT;
                    return;
				}
                    break;
			}//end case fly

            case STATES.DAMAGED:
                {

                    Vector2 startPos2 = Pos;

                    // Spin speeds up every update: at step 16 torque grows by 0.8, so after ten
                    // updates it is 8 and the heading turns 0.128 per update.
                    Angle += (torque*frameTime.GetStep()/1000.0f) * rotDir;
                    torque += .05f * frameTime.GetStep();

                    float elapsed = frameTime.GetStep();
                    // Pushes along the heading, scaled by FacingDirX, which Fire sets to 1; at
                    // step 16 that adds 0.00208 per update.
                    vel += spinAccel * MathHelp.AngToVector(angle) * frameTime.GetStep() * FacingDirX;

                    
                    // Clamps speed to 3.3 while keeping direction.
                    if(vel.Length()>maxSpinVel)
                    {
                        vel.Normalize();
                        vel *= maxSpinVel;
                    }

                    // Moves after the clamp, so the swept segment never exceeds 3.3 times step.
                    Pos += vel * frameTime.GetStep();



                    Vector2 endPos2 = Pos;

                    CollSharedInfo collInfo = CollSharedInfo.collShared[updateThreadIndex];
                    collInfo.generalCollHit.Reset();

                    // This checks what lies between the new and old position to see if the reticle has crossed an object
                    // Check in order
                    // Look for things I hit between last frame and now.  Find nearest hit
                    if (bulletColl && level.LineCollFull(this, attackCollFlags,
                                    startPos2, endPos2, collInfo.generalCollHit))
                    {
                        // DAMAGED tests the inherited attackCollFlags, and a fence bounces the
                        // rocket instead of detonating it.
                        if ((collInfo.generalCollHit.collNode.HitFlags & CollNode.FENCE) != 0)
                        {
                            BounceShot(ref collInfo, elapsed);
                        }
                        else
                        {
                            collInfo.damageInfo.Setup(damageAmount, collInfo.generalCollHit.pos, collInfo.generalCollHit.normal,
                                collInfo.generalCollHit.collNode, damageStyle, this as GameObj);


                            Vector2 values = collInfo.generalCollHit.pos - endPos2;
                            // Adjust projectile to new position
                            Pos += values;

                            GameObj hitObj = (GameObj)collInfo.generalCollHit.gameObj;

                            // We never ricochet off Sam

                            if (hitObj is SamSkelObj)
                            {
                                //die immediately
                                MakeExplosion(newThreadIndex);
                                // Sam is damaged and the rocket goes to HIT.
                                hitObj.DamageHit(collInfo.damageInfo);

                                CurrentState = (int)STATES.HIT;
                                return;
                            }

                            Vector2 newDir = collInfo.generalCollHit.normal;
                            if (newDir != Vector2.Zero)
                            {
                                newDir.Normalize();
                            }
                            else
                            {
                                newDir = MathHelp.RandVector2Norm(level.Rand);
                            }

                            //hit it
                            hitObj.DamageHit(collInfo.damageInfo);
                            MakeExplosion(newThreadIndex);
                            CurrentState = (int)STATES.HIT;
                            return;
                        }
                    }

                // An unspent DAMAGED rocket ends in HIT after damageFlyTime, 20000.
                if (currentStateTime > damageFlyTime)
				{
                    CurrentState = (int)STATES.HIT;
                    return;
				}
                    break;
			}

		case STATES.HIT:
			{
				// HIT lasts one update and always hands over to CLOUD; the setter has already
				// disabled collision.
				AnimDone();
				MakeExplosion(updateThreadIndex);
				CurrentState = (int)STATES.CLOUD;
				return;
			}
			case STATES.CLOUD:
			{
                // The cloud lingers only when the maker is a FinalBoss, which receives the cloud
                // position every update; otherwise the rocket dies at once.
                if (maker is FinalBoss)
                {
                    FinalBoss boss = (FinalBoss)maker;
                    boss.makeSmokeDamage(Pos);

                    poisonCounter.update(frameTime);
                    // A puff every 100 keeps the cloud visible while it lasts.
                    if (poisonCounter.isReady() && currentStateTime < smokeTime - 500) //dont spawn new smokes on last half second of poison time.
                    {
                        smokePuff();
                        poisonCounter.reset();
                    }
                }else
                {
                    Die();
                    return;
                }
				// The cloud lasts smokeTime, 6000, counted from entering CLOUD.
				if (currentStateTime > smokeTime)
				{
					Die();
					return;
				}

				break;
			}
           
		}// end switch state

		// Reached only when FLY, DROPPING, DAMAGED or CLOUD ends with a break.
		GatherCollExtents(newThreadIndex);
	}


    public override void Die()
    {
        // Flag set before base.Die, so IsDead reports true from here on until Fire clears it.
        dead = true;
        base.Die();
	}


	public override bool DamageHit( DamageInfo damage )
	{
        // Non-positive damage is refused and reported as not taken.
        if (damage.amount <= 0) return false;

        Vector2 touchDirect = Vector2.UnitY;
        if (damage.hitColl != null)
        {
            touchDirect = damage.hitPos - ((AnimNode)damage.hitColl).Pos;
        }
        else
        {
            touchDirect = damage.hitPos - Pos;
        }
		touchDirect.Normalize();

		base.DamageHit( damage );

        // Video capture mode keeps health unchanged but still runs base.DamageHit and the target
        // nudge below.
        if (MidGame.videoCaptureModeOn)
        {
        }
        else health -= Enemy.DamageMod(damage.amount);

        //sucked away!
        if (touchDirect.X > 0)
        {
            // Shifts the stored target 5 units along X, opposite the sign of touchDirect.X.
            targetPos.X += -5;
        }
        else
        {
            targetPos.X += 5;
        }

	    // The dead check stops a second kill from replaying death effects once the rocket has
	    // died.
	    if (health <= 0 && !dead)
	    {
	        // A kill plays death effects and sends the rocket into HIT and then its cloud, not
	        // straight to Die.
	        Enemy.StandardDamageEffects(this, damage.hitPos, touchDirect, 1.0f);

	        health = 0;

            CurrentState = (int)STATES.HIT;
            return true;
	    }
	    return true;
	}
}
