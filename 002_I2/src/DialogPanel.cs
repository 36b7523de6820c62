/*
 * Holds one dialog panel's speaker image, name and message labels, next indicator and typewriter
 * effect.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class DialogPanel : MonoBehaviour
{
    public Image m_Speaker;
    public TextMeshProUGUI m_MessageLabel;
    public TextMeshProUGUI m_NameLabel;
    public GameObject m_NextTriangle;
    public NexTypeWritterEffect m_Typewritter;
}
