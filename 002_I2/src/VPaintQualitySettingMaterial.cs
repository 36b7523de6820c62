/*
 * Variant of QualitySettingMaterial that also hands the new material to the VPaintObject on the
 * same GameObject.
 */
using UnityEngine;
using FrimaEngine;

class VPaintQualitySettingMaterial : QualitySettingMaterial
{
    private VPaintObject m_VPaintObject;

    protected override void Awake()
    {
		// Fetched before base.Awake, which calls OnQualityChanged at once and would otherwise see
		// a null m_VPaintObject and skip the swap.
		m_VPaintObject = GetComponent<VPaintObject>();
		base.Awake();
    }

    protected override void OnQualityChanged(int aQuality, FrimaEngine.QualitySettings aQualitySetting)
    {
        if(m_VPaintObject!=null)
        {
            var newMaterial = GetMaterialFromQualitySetting((EQualitySettings)aQuality);
            var oldMaterial = m_Renderer.sharedMaterial;
            if (newMaterial != oldMaterial)
            {
                base.OnQualityChanged(aQuality, aQualitySetting);
                m_VPaintObject.SetInstanceMaterial(newMaterial);
                Resources.UnloadAsset(oldMaterial);
            }
        }
    }
}
