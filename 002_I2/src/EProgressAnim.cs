/*
 * Progress animation order: background first, frontground first, at the same time, or no
 * animation.
 */
using UnityEngine;

public enum EProgressAnim
{
    BackgroundFirst,
    FrontgroundFirst,
    SameTime,
    NoAnim,
}
