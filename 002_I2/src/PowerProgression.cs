/*
 * Per-power record pairing one EPower with its upgrade star count.
 */
using UnityEngine;

public class PowerProgression
{
    public EPower Power;

    public int StarCount;
    
    public int CurVersion
    {
        get {
            return 0;
        }
    }

}
