/*
 * Popup whose OK button runs an optional callback and then hides itself. InitInfos expects an
 * object array with that System.Action at index 0, and the casts fail on any other shape.
 */
using UnityEngine;
using FrimaEngine;

public class PlainShieldScanPopup : UIScreen
{
    #region Members

    private System.Action mCallback;

    #endregion

    #region Interface

    public override void InitInfos(object a_Infos)
    {
        object[] myInfos = (object[])a_Infos;

        mCallback = (System.Action)myInfos[0];
    }

    public void OKButtonClick()
    {
        if (mCallback != null)
            mCallback();

        UnityScreenManagerGame.Instance.HideWidgetScreen(this);
    }

    #endregion
}
