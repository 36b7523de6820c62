/*
 * Internal contract exposing whether the implementer is the singleton object.
 */
using UnityEngine;

internal interface ISingletonMonoBehaviour
{
    bool isSingletonObject { get; }
}
