using System;
using Microsoft.Xna.Framework;

/// <summary>
/// One clock of the game. Steps are in milliseconds, totalSeconds in seconds. Pausing sets
/// speedMod to 0 and keeps the old value in oldSpeedMod; in step mode a paused clock still runs
/// the number of frames granted by ProgressStepCount, at the speed it had before the pause.
/// </summary>
public class FrameTime
{
    public float totalSeconds;
    public float speedMod = 1f;
    public float oldSpeedMod = 1f;
    public float debugSpeedMod = 1f;

    private float step;
    private float stepNoMod;
    private bool paused;
    private bool stepMode;
    private int stepCount;

    public FrameTime()
    {
    }

    public bool Paused
    {
        get { return paused; }
    }

    public bool StepMode
    {
        get { return stepMode; }
    }

    public void Update(GameTime gameTime)
    {
        stepNoMod = (float)gameTime.ElapsedGameTime.TotalMilliseconds;

        float mod = speedMod;
        if (paused && stepMode && stepCount > 0)
        {
            stepCount--;
            mod = oldSpeedMod;
        }

        step = stepNoMod * mod * debugSpeedMod;
        totalSeconds += step * 0.001f;
    }

    public float GetStep()
    {
        return step;
    }

    public float GetStepHeroMod()
    {
        return step;
    }

    public float GetStepNoMod()
    {
        return stepNoMod;
    }

    public void Pause(bool newStepMode)
    {
        if (paused == false)
        {
            oldSpeedMod = speedMod;
            speedMod = 0;
            paused = true;
        }
        stepMode = newStepMode;
        stepCount = 0;
    }

    public void Unpause()
    {
        if (paused == true)
        {
            speedMod = oldSpeedMod;
            paused = false;
        }
        stepMode = false;
        stepCount = 0;
    }

    public void ProgressStepCount(int count)
    {
        stepCount += count;
    }
}
