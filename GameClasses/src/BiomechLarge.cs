/*
 * A large biomech that uses the base state machine with 300 health, 1.75 times the base scale and
 * rocket shots fired at animation frame 4 from joint laserLimb toward the hero. Every spawn copies
 * its collision nodes from a shared draw node taken from the first loaded instance. DamageHit
 * keeps track of whether only chainsaw or enemy damage was dealt, and unlocks an achievement on
 * that kind of kill. Static helpers pre-build a pool of these robots and tear it down.
 */
using Microsoft.Xna.Framework;

[LevEditClass]
public class BiomechLarge : BiomechBase
{
	public bool allowChainsawHitCheck = true;

	/// <summary>
	/// Shared by all instances; SpawnInGameplay copies its collision nodes back into each reused
	/// robot.
	/// </summary>
	private static ObjScene staticDrawNodeReference = null;

	public static int laserLimb = 24;

	private static ManyList objList = null;

	private static int preMakeObjList = 5;

	public override void Initialize(Level newLevel, Vector2 startPos, string objName)
	{
		base.Initialize(newLevel, startPos, objName);
		drawNodeName = "monsters\\biomechbig";
		gameplayName = "monsters\\biomechbig";
		healthMax = 300f;
		health = healthMax;
		gunShootFrame = 4f;
	}

	public override void PostLoad()
	{
		base.PostLoad();
		BiomechRocket.SpawnObjList(this, layer);
		UniformScale = BiomechBase.biomechScale * 1.75f;
		// Knockback thresholds set again from the larger healthMax.
		knockbackTracker = new DamageTimeTracker(healthMax / 3f, 1f);
		if (staticDrawNodeReference == null)
		{
			staticDrawNodeReference = new ObjScene(MidGameAccess, "drawNode");
			staticDrawNodeReference.Copy(drawNode, level.ContentMan, LowGame.loadingThreadIndex);
		}
	}

	public override void SpawnInGameplay(ManyList newManyList, Vector2 newPos, Vector2 startVel, int newThreadIndex, bool newUseAttachInfo, bool newDoIntro)
	{
		base.SpawnInGameplay(newManyList, newPos, startVel, newThreadIndex, newUseAttachInfo, newDoIntro);
		drawNode.CopyCollNodes(staticDrawNodeReference);
		allowChainsawHitCheck = true;
	}

	public override void fireGun(int newThreadIndex)
	{
		base.fireGun(newThreadIndex);
		ManyList objListAccess = BiomechRocket.ObjListAccess;
		BiomechRocket biomechRocket = null;
		biomechRocket = (BiomechRocket)objListAccess.GetNew();
		// A null rocket means the pool has none free, so no shot is fired.
		if (biomechRocket != null)
		{
			biomechRocket.Maker = this;
			biomechRocket.UpdateDead = false;
			Joint joint = GetJoint(laserLimb);
			Vector2 drawPos = joint.DrawPos;
			// Saved in lastShotVec so AimGuns keeps the arms on the last shot during SHOOT.
			lastShotVec = GetHero().PosSam - drawPos;
			biomechRocket.Fire(objListAccess, drawPos, facingDirX, 1, lastShotVec, newThreadIndex);
		}
	}

	public override bool DamageHit(DamageInfo damage)
	{
		bool wasDead = IsDead();
		bool result = base.DamageHit(damage);
		// Skipped only for hits on a robot that was already dead.
		if (!IsDead() || !wasDead)
		{
			bool chainsawHit = damage.damager != null && damage.damager is Chainsaw;
			// Any hit that is neither a chainsaw nor ordinary enemy damage clears the flag;
			// SpawnInGameplay sets it again.
			if (!chainsawHit && (!(damage.damager is Enemy) || damage.style == DamageInfo.Style.INSTANT_DEATH))
			{
				allowChainsawHitCheck = false;
			}
		}
		// Unlocks only on the hit that kills.
		if (IsDead() && !wasDead && allowChainsawHitCheck)
		{
			MidGameAccess.unlockAchievement(DALSATIX.SteamFacade.ACH_INDEX.ACH_LUMBERJACK_SAM);
		}
		return result;
	}

	public override void LevelDestroy()
	{
		base.LevelDestroy();
		LevelDestroyStatic();
		if (staticDrawNodeReference != null)
		{
			staticDrawNodeReference = null;
		}
	}

	public static void LevelDestroyStatic()
	{
		BiomechRocket.LevelDestroyStatic();
	}

	public static ManyList ObjListAccess
	{
		get
		{
			return objList;
		}
	}

	public static void SpawnObjList(GameObj obj, GameLayer useLayer)
	{
		if (objList == null)
		{
			objList = new ManyList();
			for (int i = 0; i < preMakeObjList; i++)
			{
				SpawnObjForList(objList, obj, useLayer);
			}
			// The pre-made robots are marked dead right away, so GetNew hands them out later.
			objList.DieAll();
		}
	}

	private static void SpawnObjForList(ManyList newManyList, GameObj obj, GameLayer useLayer)
	{
		// A free pooled robot is reused; otherwise a new one is spawned into the layer and added
		// to the pool.
		BiomechLarge biomechLarge = (BiomechLarge)objList.GetNew();
		if (biomechLarge == null)
		{
			biomechLarge = (BiomechLarge)SpawnObj("BiomechLarge", obj, obj, obj.Pos, 0f, obj.Scale, 1, 1, obj.LevelAccess, useLayer, AddStyle.IN_SPECIFIC_LAYER);
			biomechLarge.ManyNode = objList.AddNewObj(biomechLarge);
			biomechLarge.ManyListAccess = newManyList;
			obj.ASSERT(obj.DepthFull == 0f, "DepthFull is not zero for this shot--probably an object in the wrong layer.");
		}
		biomechLarge.Maker = obj;
	}

	public static void destroyObjList()
	{
		if (objList != null)
		{
			objList.DieAll();
			objList = null;
			LevelDestroyStatic();
		}
	}

	public override void playWalkSound()
	{
		base.playWalkSound();
		PlaySound("BiomechBigWalk");
	}

	public override void playDeathSound()
	{
		base.playDeathSound();
		PlaySound("BiomechBigDeath");
	}

	public override void playSightSound()
	{
		base.playSightSound();
		PlaySound("BiomechBigSight");
	}

	public override void playWoundSound()
	{
		base.playWoundSound();
	}

	public override void playFireSound()
	{
		base.playFireSound();
		PlaySound("BiomechBigFire");
	}
}
