using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using FrimaEngine;

public class CreditsScreen : UIScreen
{
    public TextAsset m_CreditText;
    public ScrollRect m_ScrollWindow;
    public Text m_Creds;

    private Dictionary<string, int> m_TagsSizeDictionnary;

    // Place this the height in px from the bottom border
    public float m_TopBorder = 3600.5f;

    public float m_BottomBorder = 3621f;
    public float m_ScrollSpeed = 100f;

    void Start()
    {
        MonoSingleton<InputManager>.Instance.OnBackButtonPressed += OnBackBtnClick;

        m_TagsSizeDictionnary = new Dictionary<string, int>();

        m_TagsSizeDictionnary.Add("{COMPAGNY_TITLE_SIZE}", 50);
        m_TagsSizeDictionnary.Add("{TRADES_SIZE}", 34);
        m_TagsSizeDictionnary.Add("{NAME_SIZE}", 30);

        m_Creds.text = ResizeFont();

        if (MonoSingleton<WorldMapManager>.IsInstantiated)
        {
            MonoSingleton<WorldMapManager>.Instance.m_Fortrex.DisableControls();
        }
        m_ScrollWindow.velocity = new Vector2(0, m_ScrollSpeed);
    }

    private string ResizeFont()
    {
        string lResult = m_CreditText.text;
        foreach (KeyValuePair<string, int> tags in m_TagsSizeDictionnary)
        {
            // We need to variable so that we don't modify the source value
            int aFontSize = tags.Value;

#if UNITY_IPHONE || UNITY_ANDROID
            // Resize the text to preferer value depending on hardware detected
            if (MonoSingleton<QualityManagerNex>.Instance.GetQuality() == EQualitySettings.Fastest)
            {
                aFontSize = (int)(MonoSingleton<QualityManagerNex>.Instance.GetHardwareScalingFactor() * aFontSize);
            }
#endif

            lResult = lResult.Replace(tags.Key, aFontSize.ToString());
        }
        return lResult;
    }

    private void Update()
    {
        if (Input.touchCount < 1)
        {
            if (m_ScrollWindow.velocity.y < m_ScrollSpeed)
            {
                m_ScrollWindow.velocity = new Vector2(0, m_ScrollSpeed);
            }
        }
        else
        {
            m_ScrollWindow.velocity = new Vector2(0, 0);
        }

        if (m_Creds.rectTransform.position.y < m_TopBorder)
        {
            m_Creds.rectTransform.position =
                new Vector2(m_Creds.rectTransform.position.x, m_TopBorder);
        }

        if (m_Creds.rectTransform.position.y > m_BottomBorder && !MonoSingleton<WorldMapManager>.IsInstantiated)
        {
            OnBackBtnClick();
        }
    }

    public void OnBackBtnClick()
    {
        MonoSingleton<InputManager>.Instance.OnBackButtonPressed -= OnBackBtnClick;

        // Added a test to make the popup go back to where it originaly was on the worldmap.
        if (MonoSingleton<WorldMapManager>.IsInstantiated)
        {
            MonoSingleton<WorldMapManager>.Instance.m_Fortrex.EnableControls();
            MonoSingleton<UnityScreenManagerGame>.Instance.HideWidgetScreen(this);
        }
        else
        {
            MonoSingleton<UnityScreenManagerGame>.Instance.GoBack(true);
        }
    }
}
