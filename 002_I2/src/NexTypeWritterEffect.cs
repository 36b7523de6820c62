/*
 * Reveals a TextMeshPro label one character at a time on unscaled time. Show captures the label's
 * current text as the target and empties the label. Update appends characters until the label
 * matches the target, and Finish jumps straight to the end.
 */
using UnityEngine;
using TMPro;

[ExecuteInEditMode]
public class NexTypeWritterEffect : MonoBehaviour
{
    public int CharsPerSecond = 20;

    private TextMeshProUGUI mLabel;
    private string mFullText = string.Empty;
    private float mTimeByCharacter;
    private float mTimeIncrement;
    private int mCurrentCharacter;

    public void Show()
    {
        // The reset clears mFullText, so each Show re-reads whatever text the label holds at that
        // moment and uses it as the new target.
        ResetToBeginning();
        if (mLabel == null)
        {
            mLabel = GetComponent<TMPro.TextMeshProUGUI>();
            // The delay per character is computed only when the label is first found. At the
            // default of 20, each character takes 0.05 s, and later changes to CharsPerSecond have
            // no effect.
            mTimeByCharacter = 1.0f / CharsPerSecond;
        }

        if (mFullText == string.Empty)
        {
            mFullText = mLabel.text;
            mLabel.text = string.Empty;
        }

    }

    private void Update()
    {
        if (mLabel == null)
        {
            return;
        }

        if (!IsDone && mLabel.text != mFullText)
        {
            mTimeIncrement += Time.unscaledDeltaTime;
            // At most one character is added per frame, so at low frame rates typing runs slower
            // than CharsPerSecond.
            if (mTimeIncrement > mTimeByCharacter)
            {
                mTimeIncrement -= mTimeByCharacter;
                mLabel.text += mFullText.Substring(mCurrentCharacter, 1);
                mCurrentCharacter++;
            }
        }

        if (mLabel.text == mFullText)
        {
            IsDone = true;
        }
    }

    public void ResetToBeginning()
    {
        mFullText = string.Empty;
        IsDone = false;
        mTimeIncrement = 0f;
        mCurrentCharacter = 0;
    }

    public void Finish()
    {
        mLabel.text = mFullText;
        IsDone = true;
    }

    public bool IsDone { get; set; } 
}
