/*
 * No fields of its own; Rock N Roll uses only the base PowerData settings.
 */
using FrimaEngine;
using UnityEngine;

public class RockNRollData : PowerData
{
}
