/*
 * Plays a UI effect each time a button is clicked. The effect is placed beside the button under
 * the same parent, at a fixed depth on the UI layer, and its realtime particle helpers are
 * switched on or off.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class ClickFX : MonoBehaviour
{
    public Button ButtonToTrigger;
    public EFX FxToPlay = EFX.UI_CLICK;
    public float m_Depth = -1000f;
    public bool m_IsParticleSystemRealtime;

    void Start()
    {
        // With no button assigned, this falls back to a Button on this object. If there is none,
        // no listener is added and the effect never plays.
        if (ButtonToTrigger == null)
        {
            ButtonToTrigger = GetComponent<Button>();
        }

        if (ButtonToTrigger != null)
        {
            ButtonToTrigger.onClick.AddListener(OnClick);
        }
    }

    private void OnClick()
    {
        if (enabled)
        {
            GameObject FX = FrimaEngine.MonoSingleton<FXManager>.Instance.PlayFX(FxToPlay, Vector3.zero, Vector3.zero, 1f, "Generic", -1f, false).gameObject;
            FX.transform.parent = transform.parent;
            // Copies the button's local x and y but replaces z with m_Depth (-1000 by default), so
            // the effect sits at that depth whatever the button's own z is.
            FX.transform.localPosition = new Vector3(gameObject.transform.localPosition.x, gameObject.transform.localPosition.y, m_Depth);
            FX.transform.localScale = Vector3.one;
            FX.layer = LayerConstants.UI;
            // Every ParticleSystemRealtime under the spawned effect is enabled or disabled to
            // match m_IsParticleSystemRealtime.
            SetParticleSystemRealtime(FX.GetComponentsInChildren<ParticleSystemRealtime>());
        }
    }
    
    void SetParticleSystemRealtime(ParticleSystemRealtime[] a_List)
    {
        ParticleSystemRealtime[] l_Array = a_List;
        int l_Length = l_Array.Length;
        for (int l_Current = 0; l_Current < l_Length; ++l_Current)
        {
            l_Array[l_Current].enabled = m_IsParticleSystemRealtime;
        }
    }
}
