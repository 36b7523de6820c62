/*
 * Adds each hit's intensity to a running value capped at 1 and sets every listed image to white at
 * that alpha, fading it toward zero over frames. Each new Flash restarts the fade from the raised
 * value.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using FrimaEngine;

public class CombatDamageFX : UIScreen
{
    public List<Image> m_ImageList;
    private float mCurrentIntensity;

    public void Flash(float aIntensity)
    {
        mCurrentIntensity += aIntensity;

        mCurrentIntensity = Mathf.Min(mCurrentIntensity, 1);

        // Stopping by name before starting keeps only one fade running, so two hits don't subtract
        // twice per frame.
        this.StopCoroutine("FlashCoroutine");
        this.StartCoroutine("FlashCoroutine");
    }

    IEnumerator FlashCoroutine()
    {
        while (mCurrentIntensity >= 0)
        {
            Color white = Color.white;
            white.a = mCurrentIntensity;

            for (int i = m_ImageList.Count - 1; i >= 0; i--)
            {
                m_ImageList[i].color = white;
            }

            // Halving deltaTime makes a full intensity of 1 take about two seconds to fade out.
            mCurrentIntensity -= Time.deltaTime / 2.0f;

            yield return null;
        }
        // The loop ends once the value dips below zero, so it is reset to exactly zero for the
        // next Flash to add onto.
        mCurrentIntensity = 0;
    }

}
