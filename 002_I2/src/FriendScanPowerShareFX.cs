/*
 * Dresses a spawned power-share effect: it textures the first material of two renderers and sets a
 * particle system's start color.
 */
using UnityEngine;

public class FriendScanPowerShareFX : MonoBehaviour
{
    public GameObject m_Power;
    public GameObject m_CodeBG;
    public GameObject m_Code;
    #region Methods
    public void SetCode(Texture2D aPowerTexture, Texture2D aCodeTexture, Color aCodeBGColor)
    {
        m_Power.GetComponent<Renderer>().materials[0].mainTexture = aPowerTexture;
        
        m_Code.GetComponent<Renderer>().materials[0].mainTexture = aCodeTexture;
       
        m_CodeBG.GetComponent<ParticleSystem>().startColor = aCodeBGColor;
    }
    #endregion
}
