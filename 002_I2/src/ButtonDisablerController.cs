/*
 * Sets the object's button interactable each frame only when every ButtonDisabler on the same
 * object reports enabled, so a single false disables the button.
 */
using UnityEngine;
using UnityEngine.UI;

public class ButtonDisablerController : MonoBehaviour
{
    protected ButtonIgloo m_Button;
    protected ButtonDisabler[] m_DisablerList;

    protected virtual void Awake()
    {
        m_Button = GetComponent<ButtonIgloo>();
        m_DisablerList = GetComponents<ButtonDisabler>();
    }

    protected virtual void Update()
    {
        if (m_Button == null)
        {
            m_Button = GetComponent<ButtonIgloo>();
        }
        // Disablers are looked up again only while none were found before, so disablers added
        // later are picked up only if the list was empty. With zero disablers the loop does not
        // run and the button stays interactable.
        if (m_DisablerList == null || m_DisablerList.Length == 0)
        {
            m_DisablerList = GetComponents<ButtonDisabler>();
        }
        bool isButtonActivated = true;
        for (int i = 0; i < m_DisablerList.Length; ++i)
        {
            if (!m_DisablerList[i].IsButtonEnabled())
            {
                isButtonActivated = false;
                break;
            }
        }
        m_Button.interactable = isButtonActivated;
    }
}
