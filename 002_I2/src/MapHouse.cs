/*
 * Squashes a world-map house when an object on the FORTREX layer enters its trigger, and springs
 * it back once that object is more than 4 units away. OnTriggerEnter starts Squish, which stores
 * the stomper that Update then watches. UnSquish returns the house to the scale captured in Start
 * and adds a short wobble.
 */
using UnityEngine;
using System.Collections;

public class MapHouse : MonoBehaviour 
{
    Vector3 mStartScale;
    Vector3 mSquisedScale;
    bool    mIsSquished = false;
    Transform mStomperRef;

    void Start()
    {
        mStartScale = transform.localScale;
        mSquisedScale = mStartScale;
    }

    void Update()
    {
        if (mIsSquished)
        {
            // The flag is reset before UnSquish starts, so this branch fires once rather than
            // every frame while the stomper stays away.
            if (Vector3.Distance(transform.position, mStomperRef.position) > 4.0f)
            {
                mIsSquished = false;
                StopAllCoroutines();
                StartCoroutine("UnSquish");
            }
        }
    }

    void OnTriggerEnter(Collider other)
    {
        if (!mIsSquished && other.gameObject.layer == LayerConstants.FORTREX)
        {
            StopAllCoroutines();
            StartCoroutine("Squish", other.transform);
        }
    }

    IEnumerator Squish(Transform aStomper)
    {
        mIsSquished = true;
        mStomperRef = aStomper;
        // Built from the Start scale, so repeated squishes never compound: a (1,1,1) house
        // flattens to (2,0.1,2).
        mSquisedScale = mStartScale * 2.0f;
        mSquisedScale.y = 0.1f;

        float totalTime = 0.2f;
        float timeDone = 0;

        if (aStomper.gameObject.layer == LayerConstants.FORTREX)
        {
            GameAudioManager.Instance.Play3DSound("Bending_House", aStomper.transform.position);
        }

        while (timeDone <= totalTime)
        {
            transform.localScale = Vector3.Lerp(mStartScale, mSquisedScale, timeDone / totalTime);
            timeDone += Time.deltaTime;
            yield return null;
        }
        transform.localScale = mSquisedScale;
    }

    IEnumerator UnSquish()
    {
        yield return new WaitForSeconds(Random.Range(0.2f, 1.0f));

        FrimaEngine.AudioManager.Instance.PlaySound("Shrinking_House", transform);

        // Starting from the current scale lets a house caught mid-squish return smoothly.
        mSquisedScale = transform.localScale;

        float totalTime = 0.1f;
        float timeDone = 0;

        while (timeDone <= totalTime)
        {
            transform.localScale = Vector3.Lerp(mSquisedScale, mStartScale, timeDone / totalTime);
            timeDone += Time.deltaTime;
            yield return null;
        }

        timeDone = 0;
        totalTime = 0.3f;
        Vector3 scale = mStartScale;
        // The phase grows by 50 radians per second. Over 0.3 s that is about 15 radians, roughly
        // 2.4 swings of ±0.4 on y. The exact Start scale is then restored.
        float mSinIncrement = 0;
        while (timeDone <= totalTime)
        {
            scale.y = mStartScale.y + Mathf.Sin(mSinIncrement) * 0.4f;
            mSinIncrement += 50.0f * Time.deltaTime;
            transform.localScale = scale;
            timeDone += Time.deltaTime;
            yield return null;
        }
        transform.localScale = mStartScale;
    }
}
