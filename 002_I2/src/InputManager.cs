/*
 * Tracks the left mouse button across frames to expose whether it is held, raises
 * OnBackButtonPressed when Escape is pressed and, when cheats are active, opens the cheat menu
 * after a very long drag.
 */
using System;
using UnityEngine;
using FrimaEngine;

/// <summary>
/// This manager let the gameplay know the kind of input we
/// are using. Also, it hook all the input differences between non-mobile
/// plateform into a single place.
/// </summary>
public class InputManager : MonoSingleton<InputManager>
{
    #region fields
    private bool mWasMouseButtonUp = true;
    private Vector3 mMouseDownPosition = new Vector3();
    #endregion

    #region event
    public event Action OnBackButtonPressed;
    #endregion

    #region MonoCallback
    private void Update()
    {
        // While the button is up, the position is resampled every frame, so the value kept is the
        // one from the frame the press was detected.
        if (mWasMouseButtonUp)
        {
            mWasMouseButtonUp = !Input.GetMouseButtonDown(0);
            mMouseDownPosition = Input.mousePosition;
        }
        else
        {
            mWasMouseButtonUp = Input.GetMouseButtonUp(0);
            
            // Check for cheat input
            if(mWasMouseButtonUp)
            {
                // Runs once per release, on the frame the button comes up.
                UpdateMouseTouchDectection();
            }
        }

        if (Input.GetKeyDown(KeyCode.Escape) && OnBackButtonPressed != null)
        {
            OnBackButtonPressed();
        }
    }

    private void UpdateMouseTouchDectection()
    {
        if (CheatManagerNex.IsCheatActive)
        {
            // Example: on a 1920x1080 screen the drag must exceed 1536 px horizontally and 864 px
            // vertically, which is nearly corner to corner.
            float lThreshHoldHorizontal = 0.8f * Screen.width;
            float lThreeholdVertical = 0.8f * Screen.height;

            Vector3 lDeltaVec = Input.mousePosition - mMouseDownPosition;
            if (Mathf.Abs(lDeltaVec.x) > lThreshHoldHorizontal && 
                Mathf.Abs(lDeltaVec.y) > lThreeholdVertical)
            {
                FrimaEngine.MonoSingleton<CheatManagerNex>.Instance.ShowCheats();
            }
        }
    }
    #endregion

    #region Accessors
    public bool MouseButtonDown { get { return !mWasMouseButtonUp; } }
    #endregion

    #region MonoSingleton overriden
    protected override void Init()
    {
    }
    #endregion
}
