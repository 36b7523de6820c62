/*
 * Holds a screen type and its argument array exactly as given to the constructor, with no copying
 * or checks.
 */
using FrimaEngine;
using UnityEngine;

public class ScreenInfo
{
    public EScreen ScreenType;
    public object[] ScreenParams;

    public ScreenInfo(EScreen aType, params object[] aParams)
    {
        ScreenType = aType;
        ScreenParams = aParams;
    }

}
