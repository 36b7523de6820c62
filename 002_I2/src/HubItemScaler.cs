using UnityEngine;

[RequireComponent(typeof(CanvasGroup))]
public class HubItemScaler : MonoBehaviour
{
    private CanvasGroup m_CanvasGroup;

    [Tooltip("The distance from 0 at which scale should be zero.")]
    public int m_CutoffDistance = 2500;

    [Tooltip("Affect alpha too.")]
    public float m_AlphaRatio = 2;

    // Use this for initialization
    void Awake()
    {
        m_CanvasGroup = GetComponent<CanvasGroup>();
    }

    // Start is called just before any of the Update methods is called the first time.
    void Start()
    {
        SetScale();
    }

    // Update is called every frame, if the MonoBehaviour is enabled.
    void Update()
    {
        SetScale();
    }

    private void SetScale()
    {
        // The ratio is 1 minus the combined parent and own x distance divided by the cutoff,
        // clamped to 0..1. For example, 1250 / 2500 gives a scale of 0.5. m_CutoffDistance must
        // not be zero.
        float ratio = Mathf.Clamp(1 - Mathf.Abs((transform.parent.localPosition.x + transform.localPosition.x) / m_CutoffDistance), 0, 1);
        transform.localScale = Vector3.one * ratio;
        // With m_AlphaRatio 2, alpha reaches 0 at half the cutoff. For example, a ratio of 0.5
        // gives 2 * (0.5 - 1) + 1 = 0.
        m_CanvasGroup.alpha = m_AlphaRatio * (ratio - 1) + 1;
    }
}
