/*
 * Ways to choose which sub-items play: disabled, random, sequential, simultaneous, or looped
 * sequence.
 */
using System;
using UnityEngine;

public enum AudioPickSubItemMode
{
    Disabled,

    Random,
    RandomNotSameTwice,

    Sequence,
    SequenceWithRandomStart,

    AllSimultaneously,
    TwoSimultaneously,

    StartLoopSequenceWithFirst,
	RandomNotSameTwiceOddsEvens
}
