/// <summary>
/// Keeps the raw value apart from a copy clamped to [min, max], so the raw value can drift past
/// either limit and later deltas only count movement inside the range.
/// </summary>
public class CharacterStatusValue
{
    // min value
    private float mMinValue;
    // value cap to max and min
    private float mCappedValue;
   // actual value no min max (use this for healths, speeds, etc)
    private float mRealValue;
   // max value
    private float mMaxValue;

    /// <summary>
    /// The capped value starts unclamped, so a starting value outside the range stays as given
    /// until the first AddValue or SetValue.
    /// </summary>
    public CharacterStatusValue(float aValue, float aMinValue, float aMaxValue)
    {
        mMinValue = aMinValue;
        mCappedValue = aValue;
        mMaxValue = aMaxValue;
        mRealValue = aValue;
    }

    public float GetCappedValue()
    {
        return mCappedValue;
    }

    public float GetRealValue()
    {
        return mRealValue;
    }

    /// <summary>
    /// Add a value but returns the value capped by min/max
    /// </summary>
    /// <param name="aValue"></param>
    /// <returns> the calculated delta after passing a cap or 0</returns>
    public float AddValue(float aValue)
    {
        // adds the real value
        mRealValue += aValue;

        // caps the value
        float tOldValue = mCappedValue;
        mCappedValue = mRealValue;
        mCappedValue = mCappedValue > mMaxValue ? mMaxValue : mCappedValue;
        // Max is applied before min, so if min exceeds max the result is min.
        mCappedValue = mCappedValue < mMinValue ? mMinValue : mCappedValue;

        // calculates the real delta based on the capped value
        float tDelta = (mCappedValue - tOldValue);

        // Example: range 0..100 at 90, adding 20 gives real 110, capped 100 and returns 10. A
        // further -15 leaves real 95 and returns -5.
        return tDelta;
    }

    public void SetValue(float aValue)
    {
        // sets the real value
        mRealValue = aValue;

        // caps the value
        mCappedValue = mRealValue;
        mCappedValue = mCappedValue > mMaxValue ? mMaxValue : mCappedValue;
        mCappedValue = mCappedValue < mMinValue ? mMinValue : mCappedValue;
    }
}
