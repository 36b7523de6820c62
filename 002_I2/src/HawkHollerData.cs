/// <summary>
/// Holds no fields beyond the base power data.
/// </summary>
public class HawkHollerData : PowerData {

}
