/*
 * Serializable container that holds an array of two-dimensional anchor points.
 */
using System;
using UnityEngine;
using FrimaEngine;

[System.Serializable]
public class AnchorList
{
    public Vector2[] Anchors;
}
