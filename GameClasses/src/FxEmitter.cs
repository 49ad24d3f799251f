/*
 * Emitter volume that, once active, waits out a start delay and then, on each spawn-timer tick,
 * launches SpawnedEachTime particles at random points inside itself. Only particle index 0
 * (falling bugs from the shared BugFallingFx pool) produces anything. It becomes active through
 * TriggerOn, which Update calls while the linked trigger object is active, or from PostLoad when
 * no trigger link resolves. A linked turn-off object freezes it while that object is active.
 * maxSpawned counts successful batches down, and QuickSave and QuickLoad carry that count, both
 * timers and the active flag.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using System.IO;

[LevEditClass]
public class FxEmitter : Volume
{
    [LevEditGameObjLink]
    public int TriggerLink
    {
        get { return triggerLink; }
        set { triggerLink = value; }
    }
    /// <summary>
    /// Resolved into triggerVol by ConnectObj in PostLoad; the level editor sets it.
    /// </summary>
    protected int triggerLink = -1;
    protected GameObj triggerVol = null;

	[LevEditFloat]
	public float TimeBetweenSpawnsMS
	{
		get { return timeBetweenSpawnsMS; }
		set { timeBetweenSpawnsMS = value; }
	}
	protected float timeBetweenSpawnsMS = 1000.0f;

	[LevEditInt]
	public int MaxSpawned
	{
		get { return maxSpawned; }
		set { maxSpawned = value; }
	}
	/// <summary>
	/// Batch budget: -1 means unlimited, because Update decrements only values above 0 and stops
	/// only at 0 or below when the value is not -1. Example: 2 allows two successful batches, then
	/// 0 ends spawning.
	/// </summary>
	protected int maxSpawned = -1;

	protected enum PARTICLE_TYPES
	{
		BUGS_FALLING = 0,
	}

	DelayTimer startTimer = null;
	[LevEditFloat]
	public float StartDelayMS
	{
		get { return startDelay; }
		set { startDelay = value; }
	}
	protected float startDelay = 0;

	private DelayTimer spawnTimer;

	private int numToSpawn = 1;
	[LevEditInt]
	public int SpawnedEachTime
	{
		get { return numToSpawn; }
		set
		{
			if (value <= 0)
			{
				numToSpawn = 1;
			}
			else
			{
				numToSpawn = value;
			}
		}
	}

	private float particleLifetime = 1000.0f;
	[LevEditFloat]
	public float ParticleLifetime
	{
		get { return particleLifetime; }
		set { particleLifetime = value; }
	}
	private float particleSpeedStart = 0.3f;
	[LevEditFloat]
	public float ParticleSpeedStart
	{
		get { return particleSpeedStart; }
		set { particleSpeedStart = value; }
	}
	private float particleSpinBase = 0.0f;
	[LevEditFloat]
	public float ParticleSpinBase
	{
		get { return particleSpinBase; }
		set { particleSpinBase = value; }
	}
	private float particleGravityY = -0.002f;
	[LevEditFloat]
	public float ParticleGravityY
	{
		get { return particleGravityY; }
		set { particleGravityY = value; }
	}
	protected int particleIndex = 0;
	[LevEditInt]
	public int ParticleIndex
	{
		get { return particleIndex; }
		// Negative indices clamp to 0; only index 0 spawns anything, and any other index returns
		// true without spawning.
		set 
		{ 
			if (value <= 0)
			{
				particleIndex = 0;
			}
			else
			{
				particleIndex = value;
			}
		}
	}

	protected GameObj turnOffObj = null;
	protected int turnOffLink = -1;
	[LevEditGameObjLink]
	public int TurnOffLink
	{
		get { return turnOffLink; }
		set { turnOffLink = value; }
	}

	public int totalSpawned = 0;
	public bool active = false;
		
	public override void Initialize(Level newLevel, Vector2 startPos, string objName)
	{
		base.Initialize(newLevel, startPos, objName);
	}

    public override void PostLoad()
    {
        base.PostLoad();

		// The delay also restarts in TriggerOn when the emitter goes from inactive to active, so a
		// triggered emitter counts its delay from the trigger. An untriggered one counts it from
		// here.
		startTimer = new DelayTimer(startDelay);
		startTimer.reset();

		spawnTimer = new DelayTimer(timeBetweenSpawnsMS);

        triggerVol = ConnectObj(triggerLink);
        if (triggerVol == null)
        {
            active = true;
            // With no trigger link, the emitter starts active and points at itself.
            triggerVol = this;
        }

		turnOffObj = ConnectObj(turnOffLink);

		// Example: MaxSpawned 5 with 3 each time gives 15. With the default -1 the result is
		// negative.
		totalSpawned = maxSpawned * SpawnedEachTime;
    }

	public int getTotalSpawned()
	{
		return totalSpawned;
	}

	public override void TriggerOn(int number)
	{
		base.TriggerOn(number);
		if (!active)
		{
			startTimer.reset();
		}
		active = true;
	}

	/// <summary>
	/// Returns whether a particle was launched. BugFallingFx.Launch returns false when no free pool
	/// entry is accepted, and that result feeds the batch count in Update. Angle, Scale, Tint and
	/// U_D pass straight through as launch angle, scale, colour and update range.
	/// </summary>
	public virtual bool spawn(int newThreadIndex, Vector2 spawnPos)
	{
		int index = ParticleIndex;
		switch (index)
		{
			case 0:
				return BugFallingFx.Launch(MidGameAccess, this, spawnPos, Angle, Scale, particleSpeedStart, particleLifetime,
					particleSpinBase, new Color(Tint), particleGravityY, U_D);
		}
		return true;
	}
    public override void Update(FrameTime frameTime, int newThreadIndex)
    {
        //if this volume isn't active quit
        base.Update(frameTime, newThreadIndex);

		// This check comes before either timer is updated, so both timers pause, rather than run
		// on, while the turn-off object is active.
		if (turnOffObj != null && turnOffObj.isActive())
		{
			return;
		}

        if (active)
        {
			startTimer.update(frameTime);
			if (!startTimer.isReady())
			{
				return;
			}

			// Only reached when maxSpawned counts down to 0 or is set below -1.
			if (maxSpawned != -1 && maxSpawned <= 0)
			{
				// Once the budget is used up, this runs on every later tick instead of spawning.
				activate();
				return;
			}

            spawnTimer.update(frameTime);

            if (spawnTimer.isReady())
            {
				bool success = false;
                for (int k = 0; k < numToSpawn; ++k)
                {
					// Every spawn in the batch resets the timer, so the next tick comes after the
					// base delay plus up to 0.1 of random jitter.
					spawnTimer.resetRand((float)level.Rand.NextDouble() * 0.1f);
					Console.WriteLine(HalfSizeX);

 					Vector2 spawnPos = GetRandomPoint();

					success = spawn(newThreadIndex, spawnPos);
                }
				// Only the last spawn of the batch decides whether one batch is counted against
				// maxSpawned.
				if (success)
				{
					if (maxSpawned > 0)
					{
						--maxSpawned;
					}
				}
            }
        }
        else
        {
            // While inactive, triggerVol is polled each frame, and the first frame it reports
            // active starts the emitter.
            if (triggerVol != null)
            {
                if (triggerVol.isActive()) 
                {
                    TriggerOn(0);
                }
            }
            else
            {
                TriggerOn(0);
            }

        }
    }

    static Vector3 debugMemColor = new Vector3(0,1, 0.3f);
    public override void DebugDrawLevEditor(ObjScene editorDrawNode, DebugDraw ddraw)
    {
        // collNodeColor is static, so it is set here just before the collision nodes are drawn
        // with it.
        CollNode.collNodeColor = debugMemColor;
        editorDrawNode.CollNodes.DebugDrawLevEditor(ddraw);
        ddraw.DrawPoint(editorDrawNode.DrawPos, 20.0f, debugMemColor);
    }

	public override void QuickSave(BinaryWriter fs)
	{
		base.QuickSave(fs);
		saveId(fs);
		saveDataForQuickloadNoDraw(fs);
		// totalSpawned is not written, so after a load it keeps the value computed in PostLoad,
		// while maxSpawned resumes from the saved countdown.
		write(fs, maxSpawned);
		// The load order must mirror the save order exactly. saveId has no read in QuickLoad.
		startTimer.saveState(fs);
		spawnTimer.saveState(fs);
		write(fs, active);
	}

	public override void QuickLoad(BinaryReader fs)
	{
		base.QuickLoad(fs);
		loadDataForQuickloadNoDraw(fs);
		read(fs, ref maxSpawned);
		startTimer.loadState(fs);
		spawnTimer.loadState(fs);
		read(fs, ref active);
	}
}
