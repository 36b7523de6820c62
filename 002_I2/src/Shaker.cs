/*
 * Shakes the object's position on x and y around where it stood when the shake began, running one
 * coroutine at a time, and puts it back at that spot when the time runs out.
 */
using UnityEngine;
using System.Collections;

public class Shaker : MonoBehaviour 
{
    float m_DurationInSeconds;
    float m_StartMagnitude;
    float m_EndMagnitude;

    Vector3 mOriginalPos;

    bool mIsShaking;

    IEnumerator Shake()
    {
        float elapsed = 0.0f;

        mOriginalPos = transform.position;

        mIsShaking = true;

        while (elapsed < m_DurationInSeconds)
        {
            elapsed += Time.deltaTime;

            float percentComplete = elapsed / m_DurationInSeconds;
            // Full strength for the first 75% of the time, then a linear fade to zero: at 87.5%
            // complete, 4*0.875-3 = 0.5, so damper is 0.5.
            float damper = 1.0f - Mathf.Clamp(4.0f * percentComplete - 3.0f, 0.0f, 1.0f);

            float magnitude = Mathf.Lerp(m_StartMagnitude, m_EndMagnitude, percentComplete);

            float x = Random.value * 2.0f - 1.0f;
            float y = Random.value * 2.0f - 1.0f;
            x *= magnitude * damper;
            y *= magnitude * damper;

            transform.position = new Vector3(mOriginalPos.x + x, mOriginalPos.y + y, mOriginalPos.z);

            yield return null;
        }

        transform.position = mOriginalPos;

        mIsShaking = false;
    }

    public void StartShakeAnimation(float aStartMagnitude, float aEndMagnitude, float aDurationInSeconds)
    {
        // Parameters are overwritten even when a shake is already running, and that coroutine
        // reads them each frame, so it picks up the new values.
        m_DurationInSeconds = aDurationInSeconds;
        m_StartMagnitude = aStartMagnitude;
        m_EndMagnitude = aEndMagnitude;

        if (!mIsShaking)
        {
            StartCoroutine(Shake());
        }
        else
        {
            Debug.LogWarning("CameraShaker::StartCameraShake has already a camera shaking animation that is running!");
        }
    }
}
