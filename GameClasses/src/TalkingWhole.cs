/* An entire conversation event.

*/
public class TalkingWhole
{
	/* Fields/Properties
	============================================================*/
	public TalkingBit[] bits;

	/* Methods
	============================================================*/
	public TalkingWhole(TalkingBit[] newBits)
	{
		// The array is stored as given, not copied.
		this.bits = newBits;
	}
}
