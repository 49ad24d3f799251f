/// <summary>
/// The big health pickup that PowerupBase.PickedUpBase greets with the HealthXXL sound. The code
/// gives it no amount or draw node, so it behaves as a plain HealthPupBase.
/// </summary>
public class HealthBigHeart : HealthPupBase
{
}
