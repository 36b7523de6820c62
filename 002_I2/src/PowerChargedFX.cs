/*
 * Holds line effect objects and maps a power color to its deplete line.
 */
using UnityEngine;

public class PowerChargedFX : MonoBehaviour 
{
	public GameObject m_BlueLine;
	public GameObject m_GreenLine;
	public GameObject m_RedLine;
	public GameObject m_WhiteLine;
	public GameObject m_YellowLine;
	public GameObject m_TopPixels;
	public GameObject m_Outline;

    /// <summary>
    /// Any color outside the four named cases returns the yellow line, and the top pixels and
    /// outline objects are never returned here.
    /// </summary>
    public GameObject GetDepleteLine(EPowerColor aColor)
    {
        switch (aColor)
        {
            case EPowerColor.BLUE:
                return m_BlueLine;

            case EPowerColor.GREEN:
                return m_GreenLine;

            case EPowerColor.RED:
                return m_RedLine;

            case EPowerColor.WHITE:
                return m_WhiteLine;

            //this is the wildcard
            default:
                return m_YellowLine;
        }
    }
}
