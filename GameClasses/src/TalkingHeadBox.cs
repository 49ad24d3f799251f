using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

/// <summary>
/// Draw a specific character portrait based on what the dialogbox wants them to say/emote
/// </summary>
public class TalkingHeadBox : GameObj
{
    public enum ANIMS
    {
        OFF = 0,

        IDLE,
        TALK, 
        HURT,
        SMILE_IDLE,
        
    };

    public enum HEADS
    {
        SAM,
        NET,
        GENERAL,
        BLANK,


        MAX,
    };


    /// <summary>
    /// Any mood other than NORMAL replaces index. Its numeric value goes straight to PlayAnim, so
    /// each such mood must be a valid animation index for this head.
    /// </summary>
    public void PlayAnimHead(int index, float blendTime, float playSpeed, HudObj.HEAD_MOOD mood)
    {
        if (mood != HudObj.HEAD_MOOD.NORMAL)
        {           
                PlayAnim((int)mood, blendTime, playSpeed);
        }
        else
        {
            PlayAnim(index, blendTime, playSpeed);
        }
    }
}
