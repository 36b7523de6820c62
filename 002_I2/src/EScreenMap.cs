/*
 * Loads the screen-to-resource-and-layer mapping asset on first access and looks up entries by
 * screen. If the cast fails the field stays null, so the next access tries loading again.
 */
using FrimaEngine;
using UnityEngine;

public class EScreenMap : EnumMapper<EScreen, RDataAndLayer>
{
    private static EScreenMap m_Mapper = null;
    public static EScreenMap Value
    {
        get
        {
            if (m_Mapper == null)
            {
                m_Mapper = new RData("0aef33e7ccdb61744b0981e302f2b399").target as EScreenMap;
            }
            return m_Mapper;
        }
    }

    public static RDataAndLayer GetValue(EScreen aKey)
    {
        return Value[aKey];
    }
}
