/*
 * Drives a character through scripted cutscene movement. MoveToPosition runs a coroutine that
 * pushes the Rigidbody toward a point until it is within 0.5 units. It then stops the body, clears
 * the running animation flag and raises OnPositionReached. Separately, LookAtThat and StopLooking
 * toggle turning toward an object on every physics step. Awake caches the Animator, so it must run
 * before MoveToPosition is called.
 */
using UnityEngine;
using System.Collections;
using System;

public class CutSceneController : MonoBehaviour
{
    protected Animator mAnimator;
    private GameObject m_LookAt;
    private bool m_IsLooking;

    public event Action OnPositionReached;

    void Awake()
    {
        mAnimator = GetComponent<Animator>();
    }

    private void FixedUpdate()
    {
        Looking();
    }

    public virtual void MoveToPosition(Vector3 aPos)
    {
        mAnimator.SetBool("IsRunning", true);

        // Cancels any earlier move first, so only one coroutine drives the velocity. This works
        // only because MoveTo is also started by its string name.
        StopCoroutine("MoveTo");

        StartCoroutine("MoveTo", aPos);
    }

    protected virtual IEnumerator MoveTo(Vector3 aDestination)
    {
        while (Vector3.Distance(gameObject.transform.position, aDestination) > 0.5f)
        {
            transform.LookAt(aDestination, Vector3.up);

            Vector3 dir = aDestination - gameObject.transform.position;
            dir.Normalize();

            GetComponent<Rigidbody>().velocity = Vector3.zero;

            int multiplierBulletTime = 1;

            // Velocity was just zeroed, so with VelocityChange this sets the speed each frame. At
            // a 0.02 s fixed step, that is 300 × 0.02 = 6 units per second toward the destination.
            GetComponent<Rigidbody>().AddForce(dir * 300f * Time.fixedDeltaTime * multiplierBulletTime, ForceMode.VelocityChange);

            yield return null;
        }

        GetComponent<Rigidbody>().velocity = Vector3.zero;
        mAnimator.SetBool("IsRunning", false);

        if (OnPositionReached != null)
        {
            OnPositionReached();
        }

        CharacterController tCharCont = gameObject.GetComponent<CharacterController>();
        if (tCharCont != null)
        {
            gameObject.GetComponent<CharacterController>().FreezeRotationY(true);
        }
    }

    public void LookAtThat(GameObject aLookAt)
    {
        m_IsLooking = true;
        m_LookAt = aLookAt;
    }

    private void Looking()
    {
        if(m_IsLooking)
        {
            // m_LookAt is set together with the flag in LookAtThat and cleared with it in
            // StopLooking.
            transform.LookAt(m_LookAt.transform.position, Vector3.up);
        }
    }

    public void StopLooking()
    {
        m_IsLooking = false;
        m_LookAt = null;
    }
}
