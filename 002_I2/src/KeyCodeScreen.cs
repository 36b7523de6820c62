/*
 * Gates entry behind a typed code. The confirm handler compares the input text with CODE and
 * either opens the splash screen or shows the wrong-code label. Any later edit to the field hides
 * that label again. On a match the confirm button is disabled so the splash coroutine starts only
 * once. The coroutine waits for the splash widget, enables its buttons, then hides this screen.
 */
using System.Collections;
using FrimaEngine;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class KeyCodeScreen : UIScreen
{
    public const string CODE = "futureknights";

    public InputField m_PasswordInputField;
    public ButtonIgloo m_Button;
    public TextMeshProUGUI m_StaticText;
    public TextMeshProUGUI WrongPasswordText;

    void Awake() {
        // The background is removed only if its instance exists.
        if (ObbBackground.Instance != null) {
            ObbBackground.Instance.Remove();
        }
    }

    void Start() {
        m_PasswordInputField.onValueChange.AddListener(OnValueChange);
    }

    public void EnableScreenInteractivity() {
        m_Button.gameObject.SetActive(true);
        m_PasswordInputField.gameObject.SetActive(true);
        m_StaticText.gameObject.SetActive(true);
    }

    void OnValueChange(string aValue) {
        WrongPasswordText.gameObject.SetActive(false);
    }

    protected override void OnDestroy() {
        m_PasswordInputField.onValueChange.RemoveListener(OnValueChange);
        base.OnDestroy();
    }

    public void OnConfirmationClick()
    {
        // String equality here is exact and case-sensitive.
        if (m_PasswordInputField.text == CODE)
        {
            m_Button.interactable = false;
            StartCoroutine(ShowSplashScreen());
        }
        else
        {
            WrongPasswordText.gameObject.SetActive(true);
        }

    }

    IEnumerator ShowSplashScreen()
    {
        // Shown as a widget, as the restart shows it, so that the level change of its Play hides it.
        Coroutine<UIScreen> coroutine = MonoSingleton<UnityScreenManagerGame>.Instance.ShowWidgetScreen(EScreen.SplashScreen);
        yield return coroutine;

        // The coroutine's Value holds the screen it showed and is read only after the yield
        // completes.
        SplashScreen splashScreen = (SplashScreen)coroutine.Value;
        splashScreen.ActivateButtons(true);

        MonoSingleton<UnityScreenManagerGame>.Instance.HideWidgetScreen(this);
    }
}
