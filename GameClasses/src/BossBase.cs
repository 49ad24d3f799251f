/*
 * Lets a boss clear the level by walking the level's object tree and killing live enemies, plus
 * either every spawner or only active ones. KillAllEnemiesAndSpawners and
 * KillAllEnemiesActiveSpawners start the walk at level.GameObjList, and the thread index is passed
 * down to each InstantDeath call.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

public class BossBase : Enemy
{
	protected void RecursiveKillAll(GameObj gameObj, int newThreadIndex)
	{
		// Deleted nodes are skipped, but their children and siblings are still walked. A node's
		// whole child subtree is handled before its next sibling.
		if (gameObj != null)
		{
			if (!gameObj.Deleted)
			{
				KillAllRecurseCheck(gameObj, newThreadIndex);
			}
			if (gameObj.StartChild != null) RecursiveKillAll(gameObj.StartChild, newThreadIndex);
			if (gameObj.Next != null) RecursiveKillAll(gameObj.Next, newThreadIndex);
		}
	}

	protected void KillAllRecurseCheck(GameObj obj, int newThreadIndex)
	{
		// The enemy test comes first, so an object that is both Enemy and Spawner is only killed
		// as an enemy. Enemies that are already dead are left alone.
		if (obj is Enemy && !obj.IsDead())
		{
			Enemy enemy = obj as Enemy;
			enemy.InstantDeath(this, newThreadIndex);
		}
		else if (obj is Spawner)
		{
			obj.Die();
			obj.LevelDestroy();
		}
	}

	protected void KillAllEnemiesAndSpawners(int newThreadIndex)
	{
		RecursiveKillAll(level.GameObjList, newThreadIndex);
	}



	protected void RecursiveKillAllActive(GameObj gameObj, int newThreadIndex)
	{
		if (gameObj != null)
		{
			if (!gameObj.Deleted)
			{
				KillAllRecurseCheckActive(gameObj, newThreadIndex);
			}
			if (gameObj.StartChild != null) RecursiveKillAllActive(gameObj.StartChild, newThreadIndex);
			if (gameObj.Next != null) RecursiveKillAllActive(gameObj.Next, newThreadIndex);
		}
	}

	protected void KillAllRecurseCheckActive(GameObj obj, int newThreadIndex)
	{
		if (obj is Enemy && !obj.IsDead())
		{
			Enemy enemy = obj as Enemy;
			enemy.InstantDeath(this, newThreadIndex);
		}
		else if (obj is Spawner)
		{
			// Unlike KillAllRecurseCheck, this keeps inactive spawners, while enemies are still
			// killed whether active or not.
			if (obj.isActive())
			{
				obj.Die();
				obj.LevelDestroy();
			}
		}
	}

	protected void KillAllEnemiesActiveSpawners(int newThreadIndex)
	{
		RecursiveKillAllActive(level.GameObjList, newThreadIndex);
	}
}
