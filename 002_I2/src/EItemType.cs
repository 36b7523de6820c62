/*
 * Item kinds valued 2 and 3, so the default zero names no member.
 */
using UnityEngine;

public enum EItemType
{
    Currency = 2,
    Blueprint = 3,
}
