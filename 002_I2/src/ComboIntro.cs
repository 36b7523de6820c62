/*
 * Plays a one-shot flash on a Text: Show resets the label to full opacity and unit scale, then a
 * coroutine fades it out while growing it and finally deactivates the object.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class ComboIntro : MonoBehaviour {

    private Text mLabel;

    public void Show() {
        gameObject.SetActive(true);

        mLabel = GetComponent<Text>();
        mLabel.color = new Color(mLabel.color.r, mLabel.color.g, mLabel.color.b, 1.0f);
        transform.localScale = Vector3.one;

        // Stopping first restarts the fade from zero when Show is called mid-animation; both calls
        // use the same name string.
        StopCoroutine("FadeOut");
        StartCoroutine("FadeOut");
    }

    public void Hide() {
        StopCoroutine("FadeOut");
        gameObject.SetActive(false);
    }

    public void UpdateText(string aText) {
        if(mLabel != null) {
            mLabel.text = aText;
        }
    }

    private IEnumerator FadeOut() {
        float lProgress = 0.0f;

        while(lProgress < 1.0f) {
            lProgress += Time.deltaTime;
            mLabel.color = new Color(mLabel.color.r, mLabel.color.g, mLabel.color.b, 1.0f - lProgress);
            // Growth accumulates each frame: at a steady 60 fps the added scale sums to about 1.2,
            // ending near 2.2.
            transform.localScale += Vector3.one * (lProgress * 0.04f);
            yield return null;
        }

        gameObject.SetActive(false);
    }
}
