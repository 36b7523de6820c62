/*
 * Seven loading screen sprite keys, valued 0 through 6 in order.
 */
using UnityEngine;

public enum ELoadingScreenSprite
{
    LOADING_MERLOK,
    LOADING_AARON,
    LOADING_CLAY,
    LOADING_LANCE,
    LOADING_MACY,
    LOADING_AXL,
    LOADING_JESTRO,
}
