/*
 * Adds no settings beyond those inherited from PowerData for this power.
 */
using FrimaEngine;

public class SkunkStenchData : PowerData
{
}
