/*
 * Pooled enemy laser shot that flies straight from a randomised point ahead of its firing
 * direction, tests the segment it sweeps each frame against collision, and either bounces off
 * fences or damages what it struck before dying. SpawnObjList builds a static ManyList of 20 dead
 * instances once, and LevelDestroyStatic kills and drops it. Fire readies a shot by offsetting its
 * position, entering FLY and setting velocity, health, collision and its collision mask. The
 * CurrentState setter starts the matching clip, Update runs FLY and HIT, and DamageHit lets other
 * attacks slow or destroy the shot.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

public class CatLaser : EnemyShot
{
    /// <summary>
    /// Per-shot copy of the inherited attackCollFlags mask that Update passes to the line test;
    /// Fire restores it and FriendWithPlayer alters it.
    /// </summary>
    int attackCollFlagsUse = attackCollFlags;

	/// <summary>
	/// All three names resolve to clip 0, so flying, hit reaction and death play one clip and
	/// differ only in speed and in whether it is layered.
	/// </summary>
	new public enum ANIMS
	{
		FLY,
		GETHIT_LAYER = FLY,
		DIE = FLY,
	};
	public override int CurrentState
	{
		set
		{
			base.CurrentState = value;
            switch ((STATES)currentState)
			{
				case STATES.FLY:
					PlayAnim( (int)ANIMS.FLY, 0.0f, 1.5f );
					// Random.Next excludes its upper bound, so the start frame lies from 1 to
					// FrameEnd - 2, which puts shots fired together out of step.
					currentClipData.frameNum = level.Rand.Next( 1, currentClipData.animClip.FrameEnd - 1 );
					break;

				case STATES.HIT:
					// Collision goes off on entering HIT; Fire switches it back on when the pooled
					// shot is reused.
					CollOn = false;
					PlayAnim( (int)ANIMS.DIE, 0.0f, 1.5f );
					break;
			}
		}
	}
    public enum STATES
    {
        FLY,
        HIT,
    }

	/// <summary>
	/// Fire resets this to healthMax, so damage is taken from 10, not 3.
	/// </summary>
	private float health = 3;

    private static float playSpeed = 1.6f;
    private static float healthMax = 10;

	private static int startRange = 10;	// random start offset
	private static float startOffset = 25;	// start in front of player

    private static float hitAngleRand = .8f;

    public static float gravity = -.001f;

    private static float damageDamp = .8f;

    /// <summary>
    /// Static, so every CatLaser shares one value; Initialize sets it to 0.7 for all of them.
    /// </summary>
    private static float flyVel = 0.2f;

    /// <summary>
    /// Pool shared by every CatLaser; null until SpawnObjList runs and again after
    /// LevelDestroyStatic.
    /// </summary>
    private static ManyList objList = null;
    private static int preMakeObjList = 20;	// only 1 of these necessary.

	public CatLaser()
	{

	}

	
	public override void Initialize( Level newLevel, Vector2 startPos, String objName )
	{
		base.Initialize( newLevel, startPos, objName );

		gameplayName = @"shots\catshot_laser";
		drawNodeName = @"shots\catshot_laser";

		damageAmount = 10;
		damageStyle = DamageInfo.Style.BULLET;
		flySpeed = 4;
		flyTime = 3000;
		flyVel = .7f;
	}
    public override void PostLoad()
    {
        base.PostLoad();
        UniformScale = BiomechBase.biomechScale;

    }

	public static ManyList ObjListAccess
	{
		get { return objList; }
	}

	public static void SpawnObjList( GameObj obj, GameLayer useLayer )
	{
		// Repeated calls do nothing while a pool exists, so it is built once until
		// LevelDestroyStatic clears it.
		if ( objList == null )
		{
			objList = new ManyList();

			for ( int i = 0; i < preMakeObjList; i++ )
			{
				SpawnObjForList( objList, obj, useLayer );
			}

			// Every pre-made shot is put into the dead state so none is active until it is fired.
			objList.DieAll();
		}

	}

	// When adding your own item to Many list system, use the provided many list stuff here
	// so their pools will be separate
	private static void SpawnObjForList( ManyList newManyList, GameObj obj, GameLayer useLayer )
	{
		// GetNew hands back a dead pool entry when there is one; null means a new object is
		// spawned and registered.
		CatLaser newShooter = (CatLaser)objList.GetNew();

        string assemblyName = GameObj.GetGameClassAssembly().FullName;
		if ( newShooter == null )
		{
            newShooter = (CatLaser)GameObj.SpawnObj("CatLaser", obj, obj as GameObj,
				obj.Pos, 0.0f, obj.Scale,
				1, 1, obj.LevelAccess, useLayer, GameObj.AddStyle.IN_SPECIFIC_LAYER);
			newShooter.ManyNode = objList.AddNewObj( newShooter );
            newShooter.ManyListAccess = newManyList;
			obj.ASSERT( obj.DepthFull == 0.0f, "DepthFull is not zero for this shot--probably an object in the wrong layer." );
		}

		newShooter.Maker = obj as GameObj;// if they are not derived from GameObj, maker no good
	}

	public static void LevelDestroyStatic()
	{
		if ( objList != null )
		{
			// Kills every pooled shot before dropping the list, so the next SpawnObjList builds a
			// new pool.
			objList.DieAll();
			objList = null;
		}
	}

    public override void Fire(ManyList newManyList, Vector2 newPos, int newFaceX,
        int newFaceY, Vector2 newDir, int newThreadIndex)
    {
        // Each axis gets an integer jitter from -10 to 9 plus 25 times the direction as passed,
        // before it is normalised below; direction (1, 0) with draws 3 and -4 gives an offset of
        // (28, -4).
        Vector2 posAdjust = new Vector2(level.Rand.Next(-startRange, startRange) + startOffset * newDir.X,
            level.Rand.Next(-startRange, startRange) + startOffset * newDir.Y);

        Pos += posAdjust;


        CurrentState = (int)STATES.FLY;

        base.Fire(newManyList, newPos, newFaceX, newFaceY, newDir, newThreadIndex);

        newDir.Normalize();
        // After normalising, speed equals flyVel (0.7) whatever the passed direction's length.
        vel = newDir * flyVel;
        
        health = healthMax;

        Angle = MathHelp.VectorToAng(vel);

        // Collision is re-enabled because entering HIT turned it off on the shot's previous use.
        CollOn = true;
        attackCollFlagsUse = attackCollFlags;
    }

    /// <summary>
    /// Flips the bit of value 1 and sets the bit of value 16 in this shot's mask; calling twice
    /// flips bit 1 back but leaves 16 set, and the next Fire restores the inherited mask.
    /// </summary>
    public void FriendWithPlayer()
    {
        attackCollFlagsUse ^= 1;
        attackCollFlagsUse |= 16;
    }

	public override void Update( FrameTime frameTime, int newThreadIndex )
	{
        // Captured before base.Update and handed to BounceShot on a fence hit.
        float step = frameTime.GetStep();
		base.Update( frameTime, newThreadIndex );

		switch ( (STATES)currentState )
		{
			case STATES.FLY:
				{
					Vector2 startPos = Pos;

				    // The segment from startPos to endPos covers everything swept this frame.
				    Pos += vel*frameTime.GetStep();
				    Angle = MathHelp.VectorToAng( vel );

                    Vector2 endPos = Pos;

					// Per-thread scratch record, reset so a result from an earlier query is not
					// read as this one.
					CollSharedInfo collInfo = CollSharedInfo.collShared[updateThreadIndex];
					collInfo.generalCollHit.Reset();

					// This checks what lies between the new and old position to see if the reticle has crossed an object
					// Check in order
					// Look for things I hit between last frame and now.  Find nearest hit
                    if (bulletColl && level.LineCollFull(this, attackCollFlagsUse,
						startPos, endPos, collInfo.generalCollHit ) )
					{
						// A fence bounces the shot with no damage, and the update then carries on
						// to the lifetime check.
						if ( (collInfo.generalCollHit.collNode.HitFlags & CollNode.FENCE) != 0 )
						{
							BounceShot( ref collInfo, step );
						}
						else
						{
							collInfo.damageInfo.Setup( damageAmount, collInfo.generalCollHit.pos, collInfo.generalCollHit.normal,
								collInfo.generalCollHit.collNode, damageStyle, this as GameObj );


							// Pulls the shot back onto the contact point so effects and the final
							// position sit at the surface.
							Vector2 values = collInfo.generalCollHit.pos - endPos;
							// Adjust projectile to new position
							Pos += values;

							GameObj hitObj = (GameObj)collInfo.generalCollHit.gameObj;
							// We never ricochet off Sam

							if ( hitObj is SamSkelObj )
							{
                                // A Sam hit returns here, skipping the sparks, decal and hit sound
                                // other targets get.
                                hitObj.DamageHit(collInfo.damageInfo);
                                CurrentState = (int)STATES.HIT;
                                return;
							}

							else
							{

								// We want the direction, but make a perfect normal
								Vector2 newDir = collInfo.generalCollHit.normal;
								// If we got no normal, then use random direction or
								// normalize to perfectly normal normal
								if ( newDir != Vector2.Zero )
								{
									newDir.Normalize();
								}
								else
								{
									newDir = MathHelp.RandVector2Norm( level.Rand );
								}

                                // The shot is then turned to the surface normal plus NextDouble *
                                // 0.8 - 0.4, a jitter from -0.4 up to 0.4; a draw of 0.25 gives
                                // -0.2.
                                hitObj.DamageHit(collInfo.damageInfo);

								//calculate jitter values for reflection vector
								Angle = MathHelp.VectorToAng( collInfo.generalCollHit.normal )
								 + ( float )( level.Rand.NextDouble() * hitAngleRand - 0.5f * hitAngleRand );

								CurrentState = ( int )STATES.HIT;

								// make sparks
								SparkNormal.LaunchGroupSpread( 4, MidGameAccess, FxSparkLists.thisObj,
									collInfo.generalCollHit.pos, 0.5f, collInfo.generalCollHit.normal, Vector2.One, true, Color.White );

								SparkHit.LaunchGroupSpread( 1, MidGameAccess, FxSparkLists.thisObj,
									collInfo.generalCollHit.pos, 0.3f, collInfo.generalCollHit.normal, Vector2.One, true, Color.White );

								// The normal sets the decal's rotation, so decals need environment
								// objects with a non-zero normal, and fabric surfaces get none.
								if ( collInfo.generalCollHit.gameObj is EnvObj &&
									collInfo.generalCollHit.normal != Vector2.Zero &&
									collInfo.generalCollHit.collNode.HitMaterial != CollNode.HitMaterialEnum.FABRIC )
								{

									BulletHole.Launch( MidGameAccess, FxDecalLists.thisObj,
										collInfo.generalCollHit.pos,
										-MathHelp.VectorToAng( collInfo.generalCollHit.normal ) + MathHelper.PiOver2,
										new Vector2( 1.5f, 1.5f ), Color.White );
								}
							}

							// Played only for non-Sam, non-fence hits.
							PlaySound( "shotHit" );
							return;
						}
					}


					// A shot with no hit dies once its time in FLY passes flyTime (3000 after
					// Initialize).
					if ( currentStateTime > flyTime )
					{
						Die();
						return;
					}


					break;
				}//end case fly
			case STATES.HIT:
				{
					// HIT lasts a single update: the shot dies on the first update after entering
					// it.
					AnimDone();

					Die();
					return;
				}
		}//end switch state


		// Reached only when FLY ends in a break, after a fence bounce or an update with no hit.
		GatherCollExtents(newThreadIndex);
	}

	public override bool DamageHit( DamageInfo damage )
	{
        // Zero or negative damage is refused and reported as not taken.
        if (damage.amount <= 0) return false;
        Vector2 touchDirect = Vector2.UnitY;
        if (damage.hitColl != null)
        {
            // Direction from the struck node, or the shot itself, to the hit point; used only for
            // the death effects.
            touchDirect = damage.hitPos - ((AnimNode)damage.hitColl).Pos;
        }
        else
        {
            touchDirect = damage.hitPos - Pos;
        }
        touchDirect.Normalize();

        base.DamageHit(damage);

        // In video capture mode the hit still runs base.DamageHit and the reactions below, but
        // health is not reduced.
        if (MidGame.videoCaptureModeOn)
        {
        }
        else health -= Enemy.DamageMod(damage.amount);

		if ( health <= 0 )
		{
            Enemy.StandardDamageEffects(this, damage.hitPos, touchDirect, 1.0f);

			health = 0;

            CurrentState = (int)STATES.HIT;
            return true;
		}
		else
		{
			// A survived hit layers the hit clip and scales speed by 0.8, so 0.7 becomes 0.56
			// after one hit and 0.448 after two.
			PlayLayeredAnim( (int)ANIMS.GETHIT_LAYER, AnimBlend.defaultBlendTime, playSpeed );
            vel = damageDamp * vel;

            return true;
		}
	}

}
