/*
 * Handles clicks and drags on the garage vehicle. In upgrade mode, a click on a fully built
 * vehicle switches the garage to interaction mode. In interaction mode, a press starts a drag
 * whose horizontal mouse motion spins the vehicle, with a speed cap, and the spin slows to a stop
 * after release. A press and release without rotation plays a sound, toggles the Interact animator
 * flag and shows the FX objects for a while, with variations for Macy and Clay.
 */
using FrimaEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class VehiculeInteraction : MonoBehaviour
{
    #region fields
    private const string VEHICLE_ANIM_NAME = "Interact";
    public float m_FXDelay;
    public List<string> m_SoundOnClick = new List<string>();
    public List<GameObject> m_FXToActivate = new List<GameObject>();
    public float m_FXDuration = 1;
    private Animator mAnimator;
    private float m_LastXPos;
    private bool m_Rotated = false;
    private bool m_DragStarted = false;
    private float m_CurRotSpeed = 0;
    private bool m_IsInInteractionMode = false;
    private bool m_IsFXActive = false;
    private bool m_IsAnimPlaying = false;
    private bool m_PlayFX = false;
    private int m_SoundIndex = 0;
    #endregion

    #region MonoBehaviour methods
    private void Awake()
    {
        // Only one animator on vehicule
        mAnimator = GetComponentInChildren<Animator>();
    }

    // Switch to interaction screen if the vehicule is fully build.
    private void OnMouseDown()
    {
        GarageManager lManager = MonoSingleton<GarageManager>.Instance;

        if (lManager.IsInUpgradeMode() && lManager.CurrentVehiculeProgression.IsVehiculeFullyBuilded())
        {
            lManager.SwitchScreenToInteraction();
            return;
        }

        // The mode is cached at press time, so OnMouseUpAsButton judges the click by the mode in
        // which it began.
        m_IsInInteractionMode = lManager.IsInInteractionMode();

        // If we're not in interaction mode then don't rotate the vehicule
        if(!m_IsInInteractionMode)
        {
            return;
        }

        m_LastXPos = Input.mousePosition.x;
        m_DragStarted = true;
        m_Rotated = false;
        m_CurRotSpeed = 0;
    }

    // This will trigger the animation and the FX
    private void OnMouseUpAsButton()
    {
        // A press that turned into a rotation does not count as a click.
        if (m_Rotated || !m_IsInInteractionMode)
        {
            return;
        }

        // Clicks are ignored while a previous StartAnim coroutine is still running.
        if(!m_IsAnimPlaying)
        {
            bool lResetAnimAtEnd = true;

            if(MonoSingleton<GarageManager>.Instance.CurrentVehiculeData.KnightType == EKnightType.Macy)
            {
                // For Macy, m_PlayFX flips on each click, so FX show on every other click, and on
                // the other clicks the flag stays toggled.
                m_PlayFX = !m_PlayFX;
                lResetAnimAtEnd = m_PlayFX;
            }

            // The first argument is true only for Clay and decides whether the Interact flag is
            // flipped back at the end; the second decides whether FX are shown.
            StartCoroutine(StartAnim(MonoSingleton<GarageManager>.Instance.CurrentVehiculeData.KnightType == EKnightType.Clay, lResetAnimAtEnd));
        }
    }

    private void PlaySound()
    {
        MonoSingleton<AudioManager>.Instance.PlaySound(m_SoundOnClick[m_SoundIndex]);
        // Cycles through the sounds: with 3 entries, clicks play 0, 1, 2, 0. The list needs at
        // least one entry.
        m_SoundIndex = (m_SoundIndex + 1) % m_SoundOnClick.Count;
    }

    // Let the player rotate the vehicule
    private void Update()
    {
        // Nothing rotates unless the garage is in interaction mode and a drag began on this
        // vehicle.
        if (!MonoSingleton<GarageManager>.Instance.IsInInteractionMode() || !m_DragStarted)
        {
            m_CurRotSpeed = 0;
            return;
        }

        float lMouseXDelta = Input.mousePosition.x - m_LastXPos;
        m_LastXPos = Input.mousePosition.x;

        if (Input.GetMouseButton(0))
        {
            // This checks the previous frame's speed, so m_Rotated becomes true one frame after
            // the vehicle starts turning.
            if (Mathf.Abs(m_CurRotSpeed) > MonoSingleton<GarageManager>.Instance.m_MaxRotationForClick)
            {
                m_Rotated = true;
            }

            // Example: a 10 px move with factor 20 at 0.016 s per frame gives 3.2 degrees this
            // frame, under the default cap of 40.
            m_CurRotSpeed = lMouseXDelta * MonoSingleton<GarageManager>.Instance.m_RotationSpeed * Time.deltaTime;
            m_CurRotSpeed = Mathf.Min(MonoSingleton<GarageManager>.Instance.m_MaxRotationSpeed, Mathf.Abs(m_CurRotSpeed)) * Mathf.Sign(m_CurRotSpeed);
        }
        else
        {
            m_CurRotSpeed = Mathf.Min(MonoSingleton<GarageManager>.Instance.m_MaxLooseRotationSpeed, Mathf.Abs(m_CurRotSpeed)) * Mathf.Sign(m_CurRotSpeed);
            float lDecel = MonoSingleton<GarageManager>.Instance.m_DecelSpeed * Time.deltaTime * Mathf.Sign(m_CurRotSpeed);

            // Example: 3.2 degrees per frame, slowing by 10 × 0.016 = 0.16 per frame, stops after
            // about 20 frames; the last step sets zero instead of reversing.
            if (Mathf.Abs(lDecel) > Mathf.Abs(m_CurRotSpeed))
            {
                m_DragStarted = false;
                m_CurRotSpeed = 0;
            }
            else
            {
                m_CurRotSpeed -= lDecel;
            }
        }

        MonoSingleton<GarageManager>.Instance.CurrentVehicule.transform.Rotate(0, -m_CurRotSpeed, 0);
    }

    #endregion

    #region methods
    
    /// <summary>
    /// Used to activate or deactivate the fx when clicking the vehicule
    /// </summary>
    /// <param name="aActivate">True to activate the fx.</param>
    public void ActivateFX(bool aActivate)
    {
        // Returning early skips the SetActive loop when the FX are already in the requested state.
        if(m_IsFXActive == aActivate)
        {
            return;
        }

        m_IsFXActive = aActivate;
        for (int i = 0; i < m_FXToActivate.Count; i++)
        {
            m_FXToActivate[i].SetActive(aActivate);
        }
    }

    /// <summary>
    /// Sequence: play a sound, flip Interact, wait m_FXDelay, optionally turn FX on, wait
    /// m_FXDuration, turn FX off, optionally flip Interact back, then allow new clicks.
    /// </summary>
    IEnumerator StartAnim(bool aResetAnimAtEnd, bool aPlayFX)
    {
        m_IsAnimPlaying = true;

        PlaySound();
        mAnimator.SetBool(VEHICLE_ANIM_NAME, !mAnimator.GetBool(VEHICLE_ANIM_NAME));
        yield return new WaitForSeconds(m_FXDelay);
        if (aPlayFX)
        {
            ActivateFX(true);
        }
        yield return new WaitForSeconds(m_FXDuration);
        ActivateFX(false);

        if(aResetAnimAtEnd)
        { 
            mAnimator.SetBool(VEHICLE_ANIM_NAME, !mAnimator.GetBool(VEHICLE_ANIM_NAME));
        }

        m_IsAnimPlaying = false;
    }
    #endregion
}
