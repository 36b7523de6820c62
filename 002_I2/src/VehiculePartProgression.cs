/// <summary>
/// Serializable save state of one vehicle part, including its upgrade timer.
/// </summary>
[System.Serializable]
public class VehiculePartProgression
{
    public int CurrentLevel;
    public bool IsBuilded;
    public bool IsPlacedOnVehicule;
    public PersistentTimer UpgradeTimer = new PersistentTimer("VehiculePartProgressionTimer");

}
