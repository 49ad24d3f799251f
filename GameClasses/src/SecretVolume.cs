/// <summary>
/// An editor-placeable VolumeSimple subclass with no members of its own.
/// </summary>
[LevEditClass]
public class SecretVolume : VolumeSimple
{
}
