/*
 * Drives one sound bank cue through a fade state machine. STARTING fades the volume in over 2000,
 * PLAYING holds full volume, ENDING fades out over 12000, and PLAYING_SILENT_WAIT leaves the cue
 * playing at zero volume. Update must be called every frame for the fades to advance. The volume
 * is set through the cue variable "setVolume". Cues are created and stopped only while
 * MidGame.debugMusicOn is set.
 */
using Microsoft.Xna.Framework.Audio;

public class MusicPlayer
{
	private Cue musicCue = null;

	private float currentStateTime = 0;
	private static float blendInTime = 2000;
	private static float blendOutTime = 12000;
	private string musicStr = string.Empty;

	private enum STATES
	{
		OFF = 0,
		STARTING,
		PLAYING,
		ENDING,
		PLAYING_SILENT_WAIT,
	}
	private STATES currentState = STATES.OFF;
	private STATES CurrentState
	{
		get { return currentState; }
		// Setting the state resets the timer. Callers that need a different start time assign
		// currentStateTime after setting the state.
		set
		{
			currentState = value;
			currentStateTime = 0;
		}
	}

	public void StopMusicBlend()
	{
		if (currentState != STATES.ENDING
			&& currentState != STATES.PLAYING_SILENT_WAIT 
			&& currentState != STATES.OFF)
		{
			// When stopped during STARTING, the fade-out lasts only as long as the fade-in had
			// run. Example: stopping 500 into the fade-in sets the timer to 11500, so 500 of
			// fade-out remains, starting at 500/12000 of full volume. From PLAYING, the full 12000
			// is used.
			float timeToBlendOut = currentStateTime;
			if (currentState != STATES.STARTING)
			{
				timeToBlendOut = blendOutTime;
			}

			CurrentState = STATES.ENDING;

			if (timeToBlendOut < blendOutTime)
			{
				currentStateTime = blendOutTime - timeToBlendOut;
			}
		}
	}

	public void StopMusicNow()
	{
		CurrentState = STATES.OFF;
		currentStateTime = blendOutTime;
		StopMusic();
	}

	public void PauseMusic()
	{
		if (musicCue != null)
		{
			if (!musicCue.IsStopped)
			{
				musicCue.Pause();
			}
		}
	}

	public void UnpauseMusic()
	{
		if (musicCue != null)
		{
			if (!musicCue.IsStopped)
			{
				musicCue.Resume();
			}
		}
	}

	private void StopMusic()
	{
		if (MidGame.debugMusicOn && musicCue != null)
		{
			musicCue.Stop(AudioStopOptions.Immediate);
			musicCue = null;
		}
	}

	/// <summary>
	/// Ignored while PLAYING or STARTING. From ENDING or the silent wait, this restarts the fade-in
	/// from zero.
	/// </summary>
	public void PlayMusicBlend(string cueName, GameFileMan fileman)
	{
		if (currentState != STATES.PLAYING && currentState != STATES.STARTING)
		{
			CurrentState = STATES.STARTING;
			PlayMusic(cueName, fileman);
		}
	}

	public void PlayMusicNow(string cueName, GameFileMan fileman)
	{
		if (currentState != STATES.PLAYING)
		{
			CurrentState = STATES.PLAYING;
			// Setting the timer to the end of the fade-in marks the blend as already done.
			currentStateTime = blendInTime;
			PlayMusic(cueName, fileman);
		}
	}

	public bool IsPlaying()
	{
		if (musicCue == null || currentState != STATES.PLAYING)
		{
			return false;
		}

		return true;
	}

	private void PlayMusic(string cueName, GameFileMan fileman)
	{
		if (MidGame.debugMusicOn)
		{
			// When the cue name matches, the existing cue is kept without being replayed. A new
			// name stops the old cue first.
			if (musicCue == null || cueName != musicStr)
			{
				if (cueName != musicStr)
				{
					StopMusic();
				}
				musicStr = cueName;
				musicCue = fileman.soundBank.GetCue(cueName);
				musicCue.Play();
			}
			if (currentState == STATES.PLAYING)
			{
				SetVolume(1.0f);
			}
			else if (currentState == STATES.STARTING)
			{
				SetVolume(0.0f);
			}
		}
	}

	private void SetVolume(float newVol)
	{
		if (musicCue != null)
		{
			musicCue.SetVariable("setVolume", newVol);
		}
	}

	public void Update(FrameTime frameTime)
	{
		currentStateTime += frameTime.GetStepNoMod();

		float newVol;

		switch (currentState)
		{
			case STATES.STARTING:
				if (currentStateTime < blendInTime)
				{
					// Example: 1000 into the fade-in gives a volume of 0.5.
					newVol = currentStateTime / blendInTime;
					SetVolume(newVol);
				}
				else
				{
					SetVolume(1.0f);
					CurrentState = STATES.PLAYING;
				}
				break;

			case STATES.ENDING:
				if (currentStateTime < blendOutTime)
				{
					// Example: 3000 into the fade-out gives (12000 - 3000) / 12000 = 0.75.
					newVol = (blendOutTime - currentStateTime) / blendOutTime;
					SetVolume(newVol);
				}
				else
				{
					SetVolume(0.0f);
					// The cue is not stopped here; it keeps playing silently until StopMusicNow.
					CurrentState = STATES.PLAYING_SILENT_WAIT;
				}
				break;

			default:
				break;
		}
	}
}
