/*
 * Maps each EPowerColor to an RData reference. The map asset is loaded through RData on the first
 * access to Value and cached in a static field, and the static helpers read through that cached
 * instance.
 */
using UnityEngine;
using FrimaEngine;

public class EPowerColorMap: EnumMapper<EPowerColor, RData>
{
    static EPowerColorMap m_Mapper = null;
    public static EPowerColorMap Value
    {
        get
        {
            if (m_Mapper == null)
            {
                m_Mapper = new RData("f112caf47bd23c849baa47c2ccbf7ac2").target as EPowerColorMap;
            }
            return m_Mapper;
        }
    }

    public static RData GetValue(EPowerColor aKey)
    {
        return Value[aKey];
    }

    public static PowerColorData GetPowerColorData(EPowerColor aKey)
    {
        // Returns null when the mapped reference has no target, and the as cast also gives null
        // when the target is not a PowerColorData.
        if(Value[aKey].target != null)
            return Value[aKey].target as PowerColorData;

        return null;
    }
}
