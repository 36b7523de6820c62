/*
 * Fades the alpha of a UI image toward a target value over a set time, then raises OnFadeDone.
 * FadeScreen packs both values into an object array, because the string-based StartCoroutine
 * passes only one argument. It stops any running fade first, so only one coroutine changes the
 * alpha at a time.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using I2.Loc;

public class ScreenFader : FrimaEngine.UIScreen
{
    public event Action OnFadeDone;

    public ImageIgloo m_Fader;

    private void Start()
    {
    }

    private void Update()
    {
    }

    public void SetColor(Color aColor)
    {
        m_Fader.color = aColor;
    }

    public void FadeScreen(float aFadeStrength = 0.85f, float aFadeDuration = 1)
    {
        object[] parameters = new object[2] {aFadeStrength, aFadeDuration };

        StopCoroutine("UpdateFade");
        StartCoroutine("UpdateFade", parameters);
    }

    //nouveau coroutine pour mettre à jour le changement d'alpha de notre fader
    private IEnumerator UpdateFade(object[] aParams)
    {
        // The "strength" is the final alpha, not an amount added to the current one.
        float targetAlpha = (float)aParams[0];
        float fadeDuration = (float)aParams[1];
        float fadeDurationDone = 0;
        float initialAlpha = m_Fader.color.a;

        while (fadeDurationDone < fadeDuration)
        {
            fadeDurationDone += Time.deltaTime;
            // Example: alpha starts at 0, target 0.85, duration 1; after 0.5 s the alpha is 0.425.
            // The last step can push the ratio past 1, but Lerp clamps it, so the alpha ends
            // exactly at the target.
            m_Fader.color = new Color(m_Fader.color.r, m_Fader.color.g, m_Fader.color.b, Mathf.Lerp(initialAlpha, targetAlpha, fadeDurationDone / fadeDuration));
            yield return null;
        }

        // This is reached only when the loop finishes. A fade stopped by a newer FadeScreen never
        // raises the event. A zero duration skips the loop and raises it at once.
        if (OnFadeDone != null)
            OnFadeDone();
    }
}
