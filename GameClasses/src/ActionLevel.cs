/*
 * A level that collects the hero warps and effect lists it loads, spawns the players' heroes at
 * the start warp and picks attack targets. During post-load, each HeroWarp fills the next free
 * slot of a fixed array, and the first one flagged HeroStart becomes the start warp. Each spark,
 * special or decal list found is kept here and also copied to the matching static MidGame field.
 * The post-load callback has to run before SpawnStartHero, because with no start warp the spawn
 * does nothing. GetClosestAttackTarget walks the target list and chooses a target by direction,
 * distance, weight and target flags.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

public class ActionLevel : Level
{
	/// <summary>
	/// Sets the size of heroWarps. Once all eight slots are filled, any further warps found during
	/// post-load are not recorded.
	/// </summary>
	public static int HERO_WARP_MAX = 8;

	/// <summary>
	/// Holds the slot that SendToNextHeroWarp used last. Because it starts at 0, the first call
	/// begins its search at slot 1.
	/// </summary>
	protected int heroWarpIndex = 0;

	protected HeroWarp heroStartWarp;
	public HeroWarp HeroStartWarp
	{
		get { return heroStartWarp; }
	}
	protected HeroWarp[] heroWarps;

	protected GameTargetList gameTargetList;
	public override GameTargetList GameTargetListAccess
	{
		get { return gameTargetList; }
	}

	protected FxListSpecial fxSpecialListsAccess = null;
	public FxListSpecial FxSpecialListsAccess
	{
		get{ return fxSpecialListsAccess;}
	}

	protected FxSparkLists fxSparkListsAccess = null;
	public FxSparkLists FxSparkListsAccess
	{
		get{ return fxSparkListsAccess;}
	}
	/// <summary>
	/// When no spark list was found at post-load, this falls back to the layer that
	/// FindNextLayerEnd reaches from the start of the object list.
	/// </summary>
	public override GameLayer fxSparkListsLayer
	{
		get 
		{ 
			if (fxSparkListsAccess != null)
			{
				return fxSparkListsAccess.Layer;
			}
			else
			{
				GameObj cur = gameObjList.ObjStart;
				cur = GameObj.FindNextLayerEnd(cur);	// should find the background layer
				return (GameLayer)cur;
			}
		}
	}

	protected FxDecalLists fxDecalListsAccess = null;
	public FxDecalLists FxDecalListsAccess
	{
		get{ return fxDecalListsAccess;}
	}
	public override GameLayer fxDecalListsLayer
	{
		get 
		{ 
			if (fxDecalListsAccess != null)
			{
				return fxDecalListsAccess.Layer;
			}
			else
			{
				GameObj cur = gameObjList.ObjStart;
				cur = GameObj.FindNextLayerEnd(cur);	// should find the background layer
				return (GameLayer)cur;
			}
		}
	}

	public ActionLevel()
	{
		heroWarps = new HeroWarp[HERO_WARP_MAX];
		heroStartWarp = null;

		gameTargetList = new GameTargetList();
	}
 
	public override void GamePostLoad()
	{
		base.GamePostLoad();
	}

	public void SpawnStartHero()
	{
		if (heroStartWarp != null)
		{
			// Each active player overwrites this, so it ends as the highest active index. It stays
			// 0 when no player is active.
			int firstActivePlayer = 0;
			int k;
			// Every slot is cleared first so that slots of inactive players stay null after the
			// spawn loop.
			for (k = 0; k < midGame.playerList.Length; ++k)
			{
				midGame.playerList[k] = null;
			}

			for (k = 0; k < midGame.playerList.Length; ++k)
			{
                if (midGame.activePlayers[k])
                {
                    midGame.NewHeroSpawn(k, this, heroStartWarp, true, heroStartWarp.DoTimeWarp, LowGame.loadingThreadIndex);
                    firstActivePlayer = k;
                }
			}

			midGame.HeroLevelActive = true;
			// The camera position is stored here as the negated hero position.
			midGame.camInfo.Pos = -midGame.playerList[firstActivePlayer].Pos;
			midGame.camInfo.Zoom = CamInfo.gameStartZoom;

			HudObj.SpawnStatic(midGame.playerList[0]);
		}
	}

	protected override void RecursivePostLoadCallback(GameObj gameObj)
	{
		base.RecursivePostLoadCallback(gameObj);
		if (gameObj is HeroWarp)
		{
			int k;
			for (k = 0; k < heroWarps.Length; ++k)
			{
				// A warp goes into the first null slot, and the break keeps it from filling more
				// than one slot.
				if (heroWarps[k] == null)
				{
					heroWarps[k] = (HeroWarp)gameObj;
					if (heroStartWarp == null && heroWarps[k].HeroStart)
					{
						heroStartWarp = heroWarps[k];
					}
					break;
				}
			}
		}

		// The latest object of each list type wins. The else-if chain tests FxSparkLists first.
		if (gameObj is FxSparkLists)
		{
			fxSparkListsAccess = (FxSparkLists)gameObj;
			MidGame.fxSparkLists = fxSparkListsAccess;
		}
		else if (gameObj is FxListSpecial)
		{
			fxSpecialListsAccess = (FxListSpecial)gameObj;
			MidGame.fxSpecialLists = fxSpecialListsAccess;
		}
		else if (gameObj is FxDecalLists)
		{
			fxDecalListsAccess = (FxDecalLists)gameObj;
			MidGame.fxDecalLists = fxDecalListsAccess;
		}
	}

	public override void GameUpdate(FrameTime frameTime, bool canPauseUpdate)
	{
		// The cast to int drops any fractional part of the step.
		midGame.totalGameplayTime.AddStep((int)frameTime.GetStep());

		base.GameUpdate(frameTime, canPauseUpdate);
	}

	private void DebugDrawTargetList(GraphicsDeviceManager graphics)
	{
		Vector2 pos = new Vector2(-100, 250);
		Color color = new Color(Vector3.UnitY);
		pos = TBox.PosToScreen(graphics, pos);

		LowGame.fonts[3].DrawString("active target list:", pos, color);
		pos.Y += 30.0f;
		for (GameTargetNode node = gameTargetList.head;
			node != null;
			node = node.next)
		{
			LowGame.fonts[3].DrawString("j:" + node.jointId
				+ " obj: " + node.gameObj.GetType().ToString() + " id: " + node.gameObj.id, pos, color);
			pos.Y += 30.0f;
		}
	}

	public override void GameDraw(GraphicsDeviceManager graphics, DebugDraw ddraw, CamInfo camInfo)
	{
		base.GameDraw(graphics, ddraw, camInfo);
	}

	public override void DebugUpdate(FrameTime frameTime)
	{
		CheckHeroWarp();
	}

	/// <summary>
	/// Searches circularly from the slot after heroWarpIndex and warps all players to the first
	/// non-null warp. The old slot itself is checked last. Example: with warps in slots 0 and 2 and
	/// the index at 0, slot 1 is skipped and slot 2 is used. The next call then wraps from 3
	/// through 7 to slot 0. With no warps, the loop runs eight steps and does nothing.
	/// </summary>
	public void SendToNextHeroWarp()
	{
		int stop = heroWarpIndex;
		do
		{
			++heroWarpIndex;
			if (heroWarpIndex >= HERO_WARP_MAX)
			{
				heroWarpIndex = 0;
			}
			if (heroWarps[heroWarpIndex] != null)
			{
				heroWarps[heroWarpIndex].WarpAllPlayers();
				break;
			}
		}
		while (heroWarpIndex != stop);
	}

	private void CheckHeroWarp()
	{
	}

	/// <summary>
	/// Returns null when no target qualifies. A candidate needs a live, valid object that shares a
	/// flag with testTargetFlags and lies within testDist. Targets are excluded when they have flag
	/// 16 and the test has 32, or when they have 64 and the test has 128. If both the target and
	/// the test have flag 4, the best dot product above minTargetDot wins. If the test has 8, the
	/// last living candidate in the list wins. Otherwise the nearest target of at least the top
	/// weight wins. Living targets beat dead ones, and targets without flag 16 beat those with it.
	/// </summary>
	public override GameTargetNode GetClosestAttackTarget(float testDist,
		Vector2 startPos, Vector2 aimPos, int testTargetFlags)
	{
		Vector2 aimVec = aimPos - startPos;
		aimVec.Normalize();

		GameTargetNode target = gameTargetList.head;
		// The search starts at the minimum dot, a weight of 1 and the full test distance. A target
		// with a weight below 1 can therefore never win through the first clause.
		float highestWeightedDot = GameTargetNode.minTargetDot;
		int topWeight = 1;
		float closestTargetDist = testDist;

		GameTargetNode topTarget = null;
		for (; target != null; target = target.next)
		{
			if (target.gameObj != null && !target.gameObj.Deleted && target.targetValid 
				&& (target.TargetFlags & testTargetFlags) != 0)
			{
				Vector2 checkVec = target.GetTargetJointPos() - startPos;
				float targetDist = checkVec.Length();
				if (targetDist < testDist)
				{
					checkVec.Normalize();

					float targetDirDot = Vector2.Dot(checkVec, aimVec);
					float targetClose = targetDist / testDist;			// zero is super close, 1.0 is farther away

					// players and allies aren't targeted if attacking down
					if ((target.TargetFlags & 16) == 0
						|| (testTargetFlags & 32) == 0)
					{
						if ((target.TargetFlags & 64) == 0
							|| (testTargetFlags & 128) == 0)
						{
							if ((testTargetFlags & 4) != 0
								&& (target.TargetFlags & 4) != 0)
							{
								// The later clauses check topTarget for null before reading it. They are
								// only reached once the first clause has failed, and on the first
								// candidate that clause holds only when the target's dot beats
								// minTargetDot and its weight is at least 1.
								if ((targetDirDot > highestWeightedDot && target.TargetWeight >= topWeight)
									|| (targetDirDot > GameTargetNode.minTargetDot
									&& topTarget != null && topTarget.gameObj.IsDead() && !target.gameObj.IsDead())
									|| (targetDirDot > GameTargetNode.minTargetDot
									&& topTarget != null && !topTarget.IsThrowable && target.IsThrowable)
									|| (targetDirDot > GameTargetNode.minTargetDot
									&& topTarget != null && (topTarget.TargetFlags & 16) != 0
									&& (target.TargetFlags & 16) == 0))
								{
									highestWeightedDot = targetDirDot;
									topTarget = target;
									closestTargetDist = targetDist;
									topWeight = target.TargetWeight;
								}
							}
							else
							{
								// In this mode distance and weight are not compared, so a later
								// living candidate replaces an earlier one.
								if ((testTargetFlags & 8) != 0)
								{
									if (!target.gameObj.IsDead())
									{
										topTarget = target;
									}
								}
								else
								{
									// The same null check applies here: topTarget must
									// be set before it is read.
									if ((target.TargetWeight >= topWeight && targetDist < closestTargetDist)
										|| (topTarget != null && topTarget.gameObj.IsDead() && !target.gameObj.IsDead())
										|| (topTarget != null && (topTarget.TargetFlags & 16) != 0
										&& (target.TargetFlags & 16) == 0))
									{
										topTarget = target;
										topWeight = target.TargetWeight;
										closestTargetDist = targetDist;
									}
								}
							}
						}
					}
				}
			}
		}
		return topTarget;
	}
}
