/*
 * Virtual scroll list subtype that adds no members of its own.
 */
using UnityEngine;
using FrimaEngine;

public class PowerSelectorScroll : VirtualScrollList
{
}
