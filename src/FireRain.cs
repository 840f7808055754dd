/// <summary>
/// Inherits everything from BladeWave and adds no members.
/// </summary>
public class FireRain : BladeWave
{
}
