/* A single paragraph of a conversation.
*/
public class TalkingBit
{
	/* Fields
	=============================================================*/
	public HudObj.HEAD_TYPE headType = HudObj.HEAD_TYPE.SAM;
	/// <summary>
	/// Whatever a constructor doesn't set keeps these defaults; actorIndex stays -1 unless an actor
	/// constructor sets it from the ACTORS value.
	/// </summary>
	public int talkingAnim = 2,
        idleAnim = 1,
        actorAnim = 0,
        actorIndex = -1;
	public string drawStr;
	/// <summary>
	/// Only the five-argument actor constructor sets this; otherwise it stays null.
	/// </summary>
	public string soundFXName;

	/* Methods
	=============================================================*/
	public TalkingBit(HudObj.HEAD_TYPE newHeadType, int newtalkingAnim, int newidleAnim, string newStr)
	{
		this.headType = newHeadType;
		this.talkingAnim = newtalkingAnim;
		this.idleAnim = newidleAnim;
		this.drawStr = newStr;
	}

	/// <summary>
	/// Actor constructors leave talkingAnim and idleAnim at their defaults of 2 and 1.
	/// </summary>
	public TalkingBit(HudObj.HEAD_TYPE newHeadType, int newActorAnim, MovieDirectorVolume.ACTORS newActorIndex, string newStr)
	{
		this.headType = newHeadType;
		this.actorAnim = newActorAnim;
		this.actorIndex = (int)newActorIndex;
		this.drawStr = newStr;
	}

    public TalkingBit(HudObj.HEAD_TYPE newHeadType, int newActorAnim, MovieDirectorVolume.ACTORS newActorIndex, string soundfx, string newStr)
    {
        this.headType = newHeadType;
        this.actorAnim = newActorAnim;
        this.actorIndex = (int)newActorIndex;
        this.drawStr = newStr;
        this.soundFXName = soundfx;
    }

	/// <summary>
	/// Only head type and text are set, so all animation fields keep their defaults.
	/// </summary>
	public TalkingBit(HudObj.HEAD_TYPE newHeadType, string newStr)
	{
		this.headType = newHeadType;
		this.drawStr = newStr;
	}
}
