/*
 * Two hub sections, News and Video, valued 0 and 1.
 */
using UnityEngine;

public enum EHub
{
    News,
    Video,
}
