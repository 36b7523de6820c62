/// <summary>
/// Holds a level and an unlocked tier for each of three parts, as unsigned integers.
/// </summary>
public class KnightVehicleProgression
{
    public uint Part1Level;
    public uint Part1UnlockedTier;
    public uint Part2Level;
    public uint Part2UnlockedTier;
    public uint Part3Level;
    public uint Part3UnlockedTier;
}
