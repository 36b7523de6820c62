/*
 * Tips a world-map tree over when a FORTREX- or ROCK-layer object enters its trigger, and stands
 * it back up once that object is more than 4 units away. Bend turns the tree to face the intruder,
 * keeps that facing as its rest rotation and tilts it to 85 degrees on z. Update watches the
 * stored intruder and starts UnBend.
 */
using UnityEngine;
using System.Collections;
using FrimaEngine;

public class MapTree : MonoBehaviour 
{
    Quaternion mStartRotation;
    Quaternion mBendedRotation;
    bool       mIsBended = false;
    Transform mStomperRef;

    void Start()
    {
        mStartRotation = transform.rotation;
        mBendedRotation = mStartRotation;
    }

    void Update()
    {
        if (mIsBended)
        {
            if (Vector3.Distance(transform.position, mStomperRef.position) > 4.0f)
            {
                mIsBended = false;
                StopAllCoroutines();
                StartCoroutine("UnBend");
            }
        }
    }

    void OnTriggerEnter(Collider other)
    {
        // There is no already-bent check, so each new entry restarts Bend and replays its sound.
        if (other.gameObject.layer == LayerConstants.FORTREX || other.gameObject.layer == LayerConstants.ROCK)
        {
            StopAllCoroutines();
            StartCoroutine("Bend",other.transform);
            // Bend has already stored mStomperRef before its first yield, so Update can read it on
            // the next frame.
            mIsBended = true;
        }
    }

    IEnumerator Bend(Transform aStomper)
    {
        AudioManager.Instance.PlaySound("Bending_Tree", transform);
        mStomperRef = aStomper;

        // Make the tree look at the stomper
        Vector3 lookPos = mStomperRef.position;
        lookPos.y = transform.position.y;
        transform.LookAt(lookPos, Vector3.up);

        // The rest rotation is retaken after LookAt, so after UnBend the tree keeps facing where
        // its last intruder was.
        mStartRotation = transform.rotation;

        Vector3 euler = mStartRotation.eulerAngles;
        euler.z = 85.0f;
        mBendedRotation.eulerAngles = euler;

        float totalTime = 0.2f;
        float timeDone = 0;

        while( timeDone <= totalTime)
        {
            transform.rotation = Quaternion.Lerp(mStartRotation,mBendedRotation,timeDone/totalTime);
            timeDone += Time.deltaTime;
            yield return null;
        }
        transform.rotation = mBendedRotation;
    }

    IEnumerator UnBend()
    {
        AudioManager.Instance.PlaySound("Releasing_Tree", transform);

        mBendedRotation = transform.rotation;

        float totalTime = 0.2f;
        float timeDone = 0;

        while( timeDone <= totalTime)
        {
            transform.rotation = Quaternion.Lerp(mBendedRotation,mStartRotation,timeDone/totalTime);
            timeDone += Time.deltaTime;
            yield return null;
        }
        transform.rotation = mStartRotation;
    }
}
