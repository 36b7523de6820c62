/*
 * Sits on the knight's rig in place of its gameplay controllers and relays OnPowerActivate to the
 * KnightPowerSelectorController given through SetKnightController. The empty methods give calls
 * made by name a receiver.
 */
using UnityEngine;

public class KnightPowerSelectorDummyController : MonoBehaviour
{
    #region PRIVATE MEMBERS
    private KnightPowerSelectorController mKnightController;
    #endregion

    #region PUBLIC METHODS
    public void SetKnightController(KnightPowerSelectorController aKnightController)
    {
        this.mKnightController = aKnightController;
    }
    #endregion

    #region PROTECTED METHODS
    protected virtual void OnPowerActivate()
    {
        mKnightController.OnPowerActivate();
    }

    protected virtual void OnPowerHit()
    {
    }
    #endregion

    #region PRIVATE METHODS
    void PlayFootStep() // (ALLOW US TO REMOVE WARNING FROM UNITY CONSOLE ABOUT this METHOD NOT EXIST)
    {
    }
    #endregion
}
