/*
 * Wobbles the object sideways in world space along a sine wave, advancing its phase each frame.
 */
using UnityEngine;

public class DialogNextTriangle : MonoBehaviour
{
    private float mSinIncrement;
    
    void Update()
    {
        this.mSinIncrement += 0.1f;
        this.transform.Translate(Mathf.Sin(this.mSinIncrement) * 0.001f, 0, 0, Space.World);
    }
}
