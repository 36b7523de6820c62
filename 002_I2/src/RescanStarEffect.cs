/*
 * Shows exactly one of two assigned objects, the icon variant or the right-side variant, for the
 * rescan star effect.
 */
using UnityEngine;

public class RescanStarEffect : MonoBehaviour
{
    public GameObject m_OnIconObj;
    public GameObject m_RightSideObj;
    
    public void Activate_OnIcon()
    {
        m_OnIconObj.SetActive(true);
        m_RightSideObj.SetActive(false);
    }

    public void Activate_OnFamilyIcon()
    {
        m_OnIconObj.SetActive(false);
        m_RightSideObj.SetActive(true);
    }
}
