/*
 * Pairs a scene value with the ScreenInfo describing which screen opens with it.
 */
using FrimaEngine;

public class LevelInfo
{
    public EScene Level;
    public ScreenInfo OpenedScreenInfo;
    
    public LevelInfo(EScene aLevel, ScreenInfo aOpenedScreenInfo)
    {
        Level = aLevel;
        OpenedScreenInfo = aOpenedScreenInfo;
    }
}
