/*
 * Drives a boss that hovers, throws a banana explosion at the hero, and on death plays a scripted
 * handover to a linked final boss. Update moves the boss by vel, advances stateTime, then runs the
 * logic of the current state. The CurrentState setter applies each state's entry actions. The
 * normal loop is INIT, then SAFE_WAIT until no movie plays, then FLY and SHOOT in turn. DamageHit
 * sends it to DIE, which leads through MOVIE_WAIT and MOVIE_WARP toward a joint of the FinalBoss,
 * then DEAD_VISIBLE and DEAD. Three editor links name the two movie director volumes and the final
 * boss.
 */
using System;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

[LevEditClass]
public class GeneralBoss : Enemy
{
	private enum ANIMS
	{
		IDLE,
		FLOAT,
		SHOOT,
		DIE
	}

	private float playSpeed = 1f;

	/// <summary>
	/// Paces the hover effects in UpdateAction and the shakes and sounds in MOVIE_WAIT, firing
	/// every 200.
	/// </summary>
	private DelayTimer sparkleTimer = new DelayTimer(200f);

	/// <summary>
	/// Object ids set through the link properties below and resolved with ConnectObj; -1 means
	/// unlinked, and the DIE and MOVIE_WAIT code casts and uses the results directly, so both movie
	/// links must be set.
	/// </summary>
	private int dyingMovieDirectorLink = -1;

	private int deadFlyMovieDirectorLink = -1;

	private FinalBoss finalBossObj = null;

	private int finalBossLink = -1;

	private DelayTimer bloodTimer = new DelayTimer(300f);

	private static float finalZoom = 0.65f;

	/// <summary>
	/// Joint of the final boss that the dead boss flies to during MOVIE_WARP.
	/// </summary>
	private static int seekJointId = 13;

	/// <summary>
	/// Static, so the speed computed in MOVIE_WAIT carries over to every instance and to later
	/// SpawnThis calls.
	/// </summary>
	private static float flySpeed = 0.3f;

	private static float flyTime = 5000f;

	private static float flyTimeBoss = 5000f;

	/// <summary>
	/// Dead zone around the hero's X inside which awayFromPlayer falls back to 1.
	/// </summary>
	private static float facingTestDistX = 50f;

	public override Enemy.STATES CurrentState
	{
		get
		{
			return this.state;
		}
		set
		{
			// Every state change restarts the state clock, so each "stateTime >" test below counts from
			// entry into the current state.
			this.state = value;
			this.stateTime = 0f;
			switch (this.state)
			{
			case Enemy.STATES.SAFE_WAIT:
				this.PlayAnim(0, AnimBlend.defaultBlendTime, this.playSpeed);
				return;
			case Enemy.STATES.FLY:
				this.vel = Vector2.Zero;
				this.PlayAnim(1, AnimBlend.defaultBlendTime, this.playSpeed);
				this.CollOn = true;
				return;
			case Enemy.STATES.SHOOT:
				this.PlayAnim(2, AnimBlend.defaultBlendTime, this.playSpeed);
				return;
			// Entering DIE starts the dying movie, clears the current boss, zeroes health and
			// turns collision off.
			case Enemy.STATES.DIE:
			{
				MovieDirectorVolume movieDirectorVolume = (MovieDirectorVolume)this.ConnectObj(this.dyingMovieDirectorLink);
				movieDirectorVolume.ForceOn();
				MidGame.BossCurrent = null;
				this.PlayAnim(3, AnimBlend.defaultBlendTime, this.playSpeed);
				this.playDeathSound();
				this.health = 0f;
				this.dead = true;
				this.CollOn = false;
				return;
			}
			case Enemy.STATES.MOVIE_WAIT:
				return;
			// DEAD turns off both collision and drawing.
			case Enemy.STATES.DEAD:
				this.CollOn = false;
				this.DrawOn = false;
				this.dead = true;
				return;
			default:
				return;
			}
		}
	}

	[LevEditGameObjLink]
	public int DyingMovieDirectorLink
	{
		get
		{
			return this.dyingMovieDirectorLink;
		}
		set
		{
			this.dyingMovieDirectorLink = value;
		}
	}

	[LevEditGameObjLink]
	public int DeadFlyMovieDirectorLink
	{
		get
		{
			return this.deadFlyMovieDirectorLink;
		}
		set
		{
			this.deadFlyMovieDirectorLink = value;
		}
	}

	[LevEditGameObjLink]
	public int FinalBossLink
	{
		get
		{
			return this.finalBossLink;
		}
		set
		{
			this.finalBossLink = value;
		}
	}

	public GeneralBoss()
	{
	}

	public override void Initialize(Level newLevel, Vector2 startPos, string objName)
	{
		base.Initialize(newLevel, startPos, objName);
		this.drawNodeName = "";
		this.gameplayName = "monsters\\general_fight";
	}

	public override void PostLoad()
	{
		base.PostLoad();
		// Starts at 200 health in INIT, which the first Update turns into SAFE_WAIT.
		this.healthMax = 200f;
		this.health = this.healthMax;
		this.CurrentState = Enemy.STATES.INIT;
		this.ClearGround();
		this.CollOn = true;
		this.UniformScale = 0.25f;
		// Prepares the explosions FireShot uses; LevelDestroy tears them down again through
		// LevelDestroyStatic.
		BananaExplosion.SpawnExplodeList(this, this.layer);
		this.oldPos = this.Pos;
		this.objToAttack = this.GetHero();
		// Resolved once here; MOVIE_WAIT and MOVIE_WARP rely on it.
		this.finalBossObj = (FinalBoss)this.ConnectObj(this.finalBossLink);
	}

	public override void LevelDestroy()
	{
		GeneralBoss.LevelDestroyStatic();
		base.LevelDestroy();
	}

	public static void LevelDestroyStatic()
	{
		BananaExplosion.LevelDestroyStatic();
	}

	/// <summary>
	/// Reuses this boss as a spawned copy: it is placed, reset, put in FLY and given the maker's
	/// scale, and a non-zero newDir is scaled to flySpeed.
	/// </summary>
	public void SpawnThis(ManyList newManyList, GameObj newMaker, Vector2 newPos, int newFaceX, Vector2 newDir, int newThreadIndex)
	{
		this.Pos = newPos;
		this.oldPos = this.Pos;
		this.manyList = newManyList;
		this.RefreshSkel(newThreadIndex);
		this.FacingDirX = newFaceX;
		this.Reset();
		this.CurrentState = Enemy.STATES.FLY;
		this.vel = newDir;
		if (this.vel != Vector2.Zero)
		{
			this.vel.Normalize();
			this.vel = GeneralBoss.flySpeed * this.vel;
		}
		this.health = this.healthMax;
		this.dead = false;
		this.Angle = 0f;
		this.CollOn = true;
		this.maker = newMaker;
		this.UniformScale = this.maker.UniformScale;
	}

	private void FireShot(int newThreadIndex)
	{
		// Targets the hero's position at the moment of the shot.
		BananaExplosion.MakeBananaExplosionDuringGame(this.GetHero().Pos, this, Vector2.Zero, newThreadIndex);
	}

	/// <summary>
	/// Returns 1 when the boss is more than 50 right of the hero, -1 when more than 50 left, and 1
	/// otherwise, including when there is no hero; boss at X 100 with hero at 200 gives -1.
	/// </summary>
	protected int awayFromPlayer()
	{
		HeroObj hero = this.GetHero();
		if (hero != null)
		{
			Vector2 pos = hero.Pos;
			if (this.Pos.X > pos.X + GeneralBoss.facingTestDistX)
			{
				return 1;
			}
			if (this.pos.X < pos.X - GeneralBoss.facingTestDistX)
			{
				return -1;
			}
		}
		return 1;
	}

	private void UpdateBlood(float timeStep)
	{
		this.bloodTimer.update(timeStep);
		if (this.bloodTimer.isReady())
		{
			// Shakes and plays the death sound only in the first 1000 of the state and while
			// IsDead() is false; blood spawns on every tick regardless.
			if (!this.IsDead() && this.stateTime < 1000f)
			{
				MidGameAccess.CamShakeAndControllerVibration(MidGame.Rand, 0.5f, 10f, 300f, 5f, 5f, 300f);
				this.playDeathSound();
			}
			this.bloodTimer.reset();
			BloodHit.LaunchGroupSpread(2, this.MidGameAccess, FxSparkLists.thisObj, this.Pos, 6f, Vector2.UnitY, new Vector2(2f), 1);
			BloodSpew.LaunchGroupSpread(3, this.MidGameAccess, FxSparkLists.thisObj, this.Pos, 6f, Vector2.UnitY, new Vector2(2f), 1f, 1);
		}
	}

	private void UpdateAction(FrameTime frameTime)
	{
		// Every 200 the boss turns away from the hero and throws sparkles, green sparks and two
		// flash groups; once dead the flash sizes are halved.
		this.sparkleTimer.update(frameTime.GetStep());
		if (this.sparkleTimer.isReady())
		{
			this.FacingDirX = this.awayFromPlayer();
			this.sparkleTimer.reset();
			DustPuff.LaunchSparkle(this.MidGameAccess, this, this.Pos + MathHelp.RandVector2(level.Rand, 50f), MathHelp.RandVector2(level.Rand, 1f) - Vector2.UnitY, new Vector2(1f), (this.dead ? 0.3f : 0.7f));
			SparkNormal.LaunchGroupSpread(2, this.MidGameAccess, this, this.Pos, 5f, MathHelp.RandVector2(level.Rand, 1f) + Vector2.UnitY, new Vector2(0.8f, 0.8f), true, Color.LightGreen);
			if (!this.dead)
			{
				FlashObj.LaunchGroupSpread(3, this.MidGameAccess, this, this.Pos + MathHelp.RandVector2(level.Rand, 200f), 0.5f, 1f, 500f, Color.Green);
				FlashObj.LaunchGroupSpread(4, this.MidGameAccess, this, this.Pos + MathHelp.RandVector2(level.Rand, 200f), 1f, 2f, 500f, Color.LightGreen);
			}
			else
			{
				FlashObj.LaunchGroupSpread(3, this.MidGameAccess, this, this.Pos + MathHelp.RandVector2(level.Rand, 200f), 0.25f, 0.5f, 500f, Color.Green);
				FlashObj.LaunchGroupSpread(4, this.MidGameAccess, this, this.Pos + MathHelp.RandVector2(level.Rand, 200f), 0.5f, 1f, 500f, Color.LightGreen);
			}
		}
	}

	public override void Update(FrameTime frameTime, int newThreadIndex)
	{
		base.Update(frameTime, newThreadIndex);
		// The move uses the previous frame's vel before the switch, so a vel set below takes
		// effect on the next frame.
		this.oldPos = this.Pos;
		this.Pos = this.pos + this.vel * frameTime.GetStep();
		this.stateTime += frameTime.GetStep();
		this.groundInfo.GroundTimer = this.groundInfo.GroundTimer + frameTime.GetStep();
		switch (this.state)
		{
		case Enemy.STATES.INIT:
		{
			this.CurrentState = Enemy.STATES.SAFE_WAIT;
			break;
		}
		case Enemy.STATES.SAFE_WAIT:
		{
			// Registers as the current boss and starts the fight only once no movie is playing.
			if (!MidGame.MoviePlaying && !MidGame.NonHeroMoviePlaying)
			{
				MidGame.BossCurrent = this;
				this.CurrentState = Enemy.STATES.FLY;
				this.PlaySound("TherizHurt");
				this.PlaySound("TherizAngrySwipe");
			}
			break;
		}
		case Enemy.STATES.SHOOT:
		{
			this.vel = Vector2.Zero;
			this.UpdateAction(frameTime);
			// The shot is tied to frame 20 of the shoot animation, and finishing the animation
			// returns to FLY.
			if (this.JustPastFrame(20f))
			{
				this.FireShot(newThreadIndex);
			}
			if (this.AnimDone())
			{
				this.CurrentState = Enemy.STATES.FLY;
			}
			break;
		}
		case Enemy.STATES.DIE:
		{
			this.UpdateBlood(frameTime.GetStep());
			// DIE lasts at least 1000 and waits for movies to end; the A_U and always-update
			// settings made here are what QuickLoad restores for a DEAD boss.
			if (!MidGame.NonHeroMoviePlaying && !MidGame.MoviePlaying && this.stateTime > 1000f)
			{
				this.CurrentState = Enemy.STATES.MOVIE_WAIT;
				this.A_U = true;
				this.SetAlwaysUpdateLayers(true);
			}
			break;
		}
		case Enemy.STATES.DIE_FALLING:
		case Enemy.STATES.DEAD_DELETED:
		{
			break;
		}
		case Enemy.STATES.DEAD_VISIBLE:
		{
			// A 200 pause after arrival, then DEAD, and a quick save is started.
			if (this.stateTime > 200f)
			{
				this.CurrentState = Enemy.STATES.DEAD;
				this.MidGameAccess.QuickSaveGameDataStart();
			}
			break;
		}
		case Enemy.STATES.DEAD:
		{
			// Reapplied every frame while DEAD so the final zoom holds.
			this.SetFinalCamera();
			break;
		}
		case Enemy.STATES.FLY:
		{
			// Hovers in place; after flyTime (5000) in FLY it switches to SHOOT.
			this.vel = Vector2.Zero;
			this.UpdateAction(frameTime);
			if (this.stateTime > GeneralBoss.flyTime)
			{
				this.CurrentState = Enemy.STATES.SHOOT;
			}
			break;
		}
		case Enemy.STATES.MOVIE_WAIT:
		{
			this.sparkleTimer.update(frameTime.GetStep());
			if (this.sparkleTimer.isReady())
			{
				this.sparkleTimer.reset();
				this.MidGameAccess.CamShakeAndControllerVibration(MidGame.Rand, 0.5f, 10f, 300f, 5f, 5f, 300f);
				this.PlaySound("ExplosionBanana");
				this.PlaySound("TimeWarpLong");
			}
			// With no movie playing and more than 2000 elapsed, the fly movie is forced on each
			// frame; once a movie plays and more than 3000 have elapsed, the warp starts.
			if (!MidGame.NonHeroMoviePlaying && !MidGame.MoviePlaying)
			{
				if (this.stateTime > 2000f)
				{
					MovieDirectorVolume movieDirectorVolume = (MovieDirectorVolume)this.ConnectObj(this.deadFlyMovieDirectorLink);
					movieDirectorVolume.ForceOn();
				}
			}
			else if (this.stateTime > 3000f)
			{
				this.CurrentState = Enemy.STATES.MOVIE_WARP;
				this.finalBossObj.WarpIn();
				this.vel = this.finalBossObj.GetJoint(GeneralBoss.seekJointId).DrawPos - this.Pos;
				if (this.vel != Vector2.Zero)
				{
					// flySpeed becomes distance over flyTimeBoss so the trip takes about 5000;
					// 1500 units gives 0.3. vel is zeroed so this frame adds no movement.
					GeneralBoss.flySpeed = this.vel.Length() / GeneralBoss.flyTimeBoss;
					this.vel = Vector2.Zero;
				}
			}
			break;
		}
		case Enemy.STATES.MOVIE_WARP:
		{
			// Re-aims at the joint's current draw position on every frame.
			this.vel = this.finalBossObj.GetJoint(GeneralBoss.seekJointId).DrawPos - this.Pos;
			if (this.vel != Vector2.Zero)
			{
				float dist = this.vel.Length();
				// Within 100 units counts as arrival. This stops the boss overshooting the joint
				// by a full step at flySpeed; arrived, it stays there (the offset left in vel
				// would move it on by that much every millisecond).
				if (dist < 100f)
				{
					this.finalBossObj.StartFight();
					this.CurrentState = Enemy.STATES.DEAD_VISIBLE;
					this.vel = Vector2.Zero;
					FlashObj.LaunchGroupSpread(1, this.MidGameAccess, this, this.Pos, 5f, 30f, 1000f, Color.Green);
					FlashObj.LaunchGroupSpread(3, this.MidGameAccess, this, this.Pos + MathHelp.RandVector2(level.Rand, 100f), 2f, 10f, 1000f, Color.White);
					MovieDirectorVolume movieDirectorVolume1 = (MovieDirectorVolume)this.ConnectObj(this.deadFlyMovieDirectorLink);
					movieDirectorVolume1.ForceEnd();
				}
				else
				{
					this.vel.Normalize();
					this.vel = this.vel * GeneralBoss.flySpeed;
				}
			}
			break;
		}
		default:
		{
			this.GatherCollExtents(newThreadIndex);
			return;
		}
		}
		this.GatherCollExtents(newThreadIndex);
	}

	private void SetFinalCamera()
	{
		this.CamAccess.LockGameZoom(GeneralBoss.finalZoom);
		// If 0.65 is below the level's minimum zoom, that minimum is forced down to it too.
		if (GeneralBoss.finalZoom < this.CamAccess.levelZoomMin)
		{
			this.CamAccess.ForceZoomMin(GeneralBoss.finalZoom);
		}
	}

	public override bool DamageHit(DamageInfo damage)
	{
		// Non-positive damage is ignored and reports no hit.
		if (damage.amount <= 0f)
		{
			return false;
		}
		Vector2 hitDir = Vector2.UnitY;
		// The direction runs from the hit collider, or from the boss centre when there is none, to
		// the hit point; it only feeds the death effects.
		if (damage.hitColl != null)
		{
			hitDir = damage.hitPos - damage.hitColl.Pos;
		}
		else
		{
			hitDir = damage.hitPos - this.Pos;
		}
		hitDir.Normalize();
		// Invincibility is checked before any damage is applied and reports no hit.
		if (Enemy.invincible)
		{
			return false;
		}
		base.DamageHit(damage);
		// Video capture mode leaves health unchanged.
		if (!MidGame.videoCaptureModeOn)
		{
			this.health = this.health - Enemy.DamageMod(damage.amount);
		}
		// The !dead guard means the death transition happens once even if hits keep arriving.
		if (this.health <= 0f && !this.dead)
		{
			Enemy.StandardDamageEffects(this, damage.hitPos, hitDir, 1f);
			this.health = 0f;
			this.CurrentState = Enemy.STATES.DIE;
			return true;
		}
		// A hit the boss survives retargets it to the damager.
		this.SetObjToAttack(damage.damager);
		return true;
	}

	public override void playDeathSound()
	{
		base.playDeathSound();
		this.PlaySound("ThalasHurt");
		this.PlaySound("TherizDies");
	}

	public override void QuickLoad(BinaryReader sr)
	{
		base.QuickLoad(sr);
		// A save taken in FLY or SHOOT gets the current-boss registration and final camera back; a
		// DEAD save gets the always-update settings back.
		if (this.state == Enemy.STATES.FLY || this.state == Enemy.STATES.SHOOT)
		{
			MidGame.BossCurrent = this;
			this.SetFinalCamera();
		}
		if (this.state == Enemy.STATES.DEAD)
		{
			this.A_U = true;
			this.SetAlwaysUpdateLayers(true);
		}
	}
}
