/*
 * Shows a combo count on a Text and pops it to 1.5 scale on each text update, easing back toward
 * unit scale over about half a second.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class ComboLabel : MonoBehaviour {

    private Text mLabel;

    public void Show() {
        gameObject.SetActive(true);
        // mLabel is only assigned here, so Show must run before UpdateText or GetLabel.
        mLabel = GetComponent<Text>();
    }

    public void Hide() {
        gameObject.SetActive(false);
    }

    public void UpdateText(string aText) {
        mLabel.text = aText;

        StopCoroutine("IncreaseComboCoroutine");
        StartCoroutine("IncreaseComboCoroutine");
    }

    private IEnumerator IncreaseComboCoroutine() {
        Vector3 lNewScale = new Vector3(1.5f,1.5f,1.5f);
        transform.localScale = lNewScale;

        float lProgress = 0.0f;
        while(lProgress < 1.0f) {
            transform.localScale = Vector3.Lerp(lNewScale, Vector3.one, lProgress);
            lProgress += Time.deltaTime / 0.5f;
            yield return null;
        }
    }

    public Text GetLabel() {
        return mLabel;
    }
}
