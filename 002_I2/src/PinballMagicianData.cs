/*
 * Data type for the pinball power, with no fields beyond PowerData.
 */
using FrimaEngine;

public class PinballMagicianData : PowerData
{
}
