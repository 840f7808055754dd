/// <summary>
/// Adds no members, so it behaves exactly as BladeWave does.
/// </summary>
public class IceRain : BladeWave
{

}
