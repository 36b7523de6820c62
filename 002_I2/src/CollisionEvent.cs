/*
 * Delegate types for a parameterless true/false condition and a callback receiving the colliding
 * GameObject.
 */
using UnityEngine;

public delegate bool CallbackCondition();
public delegate void CollisionEvent(GameObject collidingGO);
