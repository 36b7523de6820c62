/*
 * Callback receiving the previously selected and the newly selected knight controllers.
 */
using UnityEngine;

public delegate void OnKnightSwitched(KnightController aPreviouslySelected, KnightController aSelected);
