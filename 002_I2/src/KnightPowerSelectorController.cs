/*
 * Drives a menu-side knight model used for power selection. It strips the gameplay components from
 * the rigged model and installs a dummy that forwards OnPowerActivate back here. Picking a new
 * power stores it in CurrentPower and fires the StartPower trigger. When OnPowerActivate later
 * arrives with that same power, ActivatePower takes its other branch: it waits half a second, puts
 * that power's texture on the shield and plays Flourish. ExitScreen runs TravelKnightToPosition,
 * which pushes the physics body toward a target each frame, and mIsRunning and mIsOutside are
 * shared between that coroutine and the animation entry points.
 */
using UnityEngine;
using System.Collections;

public class KnightPowerSelectorController : MonoBehaviour
{
    #region SERIALIZE FIELDS
    public Animator CharacterAnimator;
    public Transform ShieldRef;
    public GameObject ClayRigged;
    public Transform ShieldGeoRef;

    public Camera CurrentCamera;

    public Vector3 ExitPosition;

    public Vector3 KnightPosition4_3;
    public Vector3 KnightPosition16_9;
    #endregion

    #region PUBLIC PROPERTIES
    public EPower CurrentPower
    {
        get;
        set;
    }
    #endregion

    #region PRIVATE FIELDS
    /// <summary>
    /// Stays true for the whole travel coroutine, and while it is true GoInWaitPowerState does not
    /// fire Flourish.
    /// </summary>
    private bool mIsRunning = false;
    /// <summary>
    /// Starts true. While it is true, the travel coroutine skips the QuitFlourish step and, on
    /// arrival, does not go back to the wait state.
    /// </summary>
    private bool mIsOutside = true;
    #endregion

    #region Engine functions (And variations)
    void Awake()
    {
        // Only the visual rig is kept for the menu. Its gameplay controllers and Rigidbody are
        // removed and replaced by the dummy receiver, which needs this controller to forward
        // calls.
        Destroy(ClayRigged.GetComponent<KnightController>());
        Destroy(ClayRigged.GetComponent<AIKnightController>());
		Destroy(ClayRigged.GetComponent<Rigidbody>());
        ClayRigged.AddComponent<KnightPowerSelectorDummyController>().SetKnightController(this);
    }
    #endregion

    #region PUBLIC METHODS
    public void GoInPosition()
    {
    }

    public void ExitScreen()
    {
        // Cancels any travel or power sequence still running, so only one coroutine moves the
        // knight.
        StopAllCoroutines();
        StartCoroutine(TravelKnightToPosition(ExitPosition));

        // This is set after StartCoroutine, so the coroutine's first step, which runs before its
        // first yield, still reads the earlier value of this flag.
        mIsOutside = true;
    }

    public void GoInWaitPowerState()
    {
        if (!mIsRunning)
        {
            CharacterAnimator.SetTrigger("Flourish");
        }
    }

    public void ActivatePower(EPower aPowerId)
    {
        if (aPowerId != EPower.NONE)
        {
            // An equal power means the call came back through OnPowerActivate after StartPower, so
            // the shield sequence continues. A different power plays the StartPower animation
            // first.
            if (CurrentPower == aPowerId)
            {
                CurrentPower = aPowerId;
                Vector3 shield3DPosBeforeTranslate = ShieldRef.transform.position;
                shield3DPosBeforeTranslate.y += 20;     // Compensate the future translate to make it appears to be in the same place
                StartCoroutine(ContinuePowerSequence(PowerUtil.GetPowerData(CurrentPower).Outro));
            }
            else
            {
                CurrentPower = aPowerId;
                GoInStartPower();
            }
        }
    }
    #endregion

    #region PROTECTED METHODS
    protected IEnumerator ContinuePowerSequence(PowerOutro aPowerOutro)
    {
        yield return new WaitForSeconds(0.5f);

        // start power in game
        ApplyShield(CurrentPower);

        CharacterAnimator.SetTrigger("Flourish");
    }

    public void GoInIdleState()
    {
        if (CurrentPower == EPower.NONE)
        {
            CharacterAnimator.SetTrigger("PowerSwordRaise");
        }
    }

    public virtual void OnPowerActivate()
    {
        if (CurrentPower != EPower.NONE)
        {
            // Re-enters ActivatePower with the power already stored, which always takes the
            // matching-power branch and so starts ContinuePowerSequence.
            ActivatePower(CurrentPower);
        }
    }
    #endregion

    #region PRIVATE METHODS
    void GoInStartPower()
    {
        CharacterAnimator.SetTrigger("StartPower");
    }

    IEnumerator TravelKnightToPosition(Vector3 aTargetPosition)
    {
        if (!mIsRunning && !mIsOutside)
        {
            mIsRunning = true;
            CharacterAnimator.SetTrigger("QuitFlourish");
            yield return new WaitForSeconds(0.2f);
        }
        else
        {
            mIsRunning = true;
        }

        // Physics is enabled only while travelling and is made kinematic again on arrival.
        GetComponent<Rigidbody>().isKinematic = false;
        // GoInWalk
        CharacterAnimator.SetBool("IsRunning", true);

        if (aTargetPosition == ExitPosition)
        {
            transform.LookAt(ExitPosition, Vector3.up);
        }
        else
        {
            transform.LookAt(-ExitPosition, Vector3.up);
        }
        do
        {
            Vector3 dir = aTargetPosition - gameObject.transform.position;
            dir.Normalize();
            // Velocity is reset every frame and then set by a velocity change, so the speed stays
            // constant at 300 * fixedDeltaTime, e.g. 6 units per second with a 0.02 s fixed step.
            GetComponent<Rigidbody>().velocity = Vector3.zero;
            Vector3 moveForce = dir * (300 * Time.fixedDeltaTime);
            GetComponent<Rigidbody>().AddForce(moveForce, ForceMode.VelocityChange);
            yield return null;
        }
        while (Vector3.Distance(transform.position, aTargetPosition) > 0.5f);

        GetComponent<Rigidbody>().isKinematic = true;

        // Turns the knight toward negative z from the point where it stopped.
        transform.LookAt(new Vector3(transform.position.x, transform.position.y, transform.position.z - 10), Vector3.up);

        // return to idle
        CharacterAnimator.SetBool("IsRunning", false);

        mIsRunning = false;

        if (CurrentPower == EPower.NONE && !mIsOutside)
        {
            GoInWaitPowerState();
        }
    }

    private void ApplyShield(EPower aPowerToShow)
    {
        Texture2D shieldTexture = (Texture2D)(PowerUtil.GetPowerData(aPowerToShow).PowerShieldTexture.target as Texture2D);
        // Index 1 is the shield mesh's second material slot, and the texture comes from the
        // power's data entry.
        ShieldGeoRef.GetComponent<Renderer>().materials[1].mainTexture = shieldTexture;
    }
    #endregion
}
