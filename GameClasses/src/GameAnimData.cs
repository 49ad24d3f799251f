/*
 * Tracks playback of one animation clip for a game object. A start call resets the counters, sets
 * the clip and speed, and connects the object's skeleton to the clip's channels. Update is then
 * called each step to advance frameNum and to wrap or clamp it at the clip's frame range.
 */
using Microsoft.Xna.Framework;

public class GameAnimData
{
    public bool playing = false;
    public int loopedCount = 0;
    public float oldFrameNum = 0.0f;
    public float frameNum = 0.0f;
    public float playSpeed = 0.0f;
    public AnimClip animClip = null;

    /// <summary>
    /// Shared reset for both start methods. It must run before the skeleton hookup, because that
    /// hookup reads animClip.
    /// </summary>
    protected void StartPlayBasic(GameObj gameObj, AnimClip newClip, float newSpeed)
    {
        loopedCount = 0;
        playing = true;
        playSpeed = newSpeed;
        animClip = newClip;
        // A negative speed plays backwards, so playback begins at the clip's last frame instead of
        // its first.
        if (newSpeed < 0.0f)
        {
            frameNum = animClip.FrameEnd;
        }
        else
        {
            frameNum = animClip.FrameStart;
        }
    }

    public void StartPlay(GameObj gameObj, AnimClip newClip, float newSpeed)
    {
        StartPlayBasic(gameObj, newClip, newSpeed);
        gameObj.DrawNode.Skel.ConnectToRefChannels(gameObj.RefPose, animClip.ChannelList);
    }

    public void StartPlayLayered(GameObj gameObj, AnimClip newClip, float newSpeed)
    {
        StartPlayBasic(gameObj, newClip, newSpeed);
        // Same as StartPlay, except that the skeleton is connected through the layered channel
        // call.
        gameObj.DrawNode.Skel.ConnectLayeredToRefChannels(gameObj.RefPose, animClip.ChannelList);
    }

    public void StopPlay()
    {
        playing = false;
    }

    public void Update(float timeStep)
    {
        if (playing)
        {
            oldFrameNum = frameNum;
            frameNum = frameNum + (AnimClip.playSpeedMult * playSpeed * timeStep);

            // Example with FrameStart 0, FrameEnd 30 and looping on: frameNum 29 plus a step of 3
            // gives 32, which wraps to 2 and bumps loopedCount. With looping off, it clamps to 30
            // and stops.
            if (frameNum > animClip.FrameEnd)
            {
                if (!animClip.Looping)
                {
                    frameNum = animClip.FrameEnd;
                    StopPlay();
                }
                else
                {
                    frameNum = frameNum - (animClip.FrameEnd - animClip.FrameStart);
                    loopedCount++;
                }
            }
            else if (frameNum < animClip.FrameStart)
            {
                if (!animClip.Looping)
                {
                    frameNum = animClip.FrameStart;
                    StopPlay();
                }
                else
                {
                    frameNum = frameNum + (animClip.FrameEnd - animClip.FrameStart);
                    loopedCount++;
                }
            }
        }
    }
}
