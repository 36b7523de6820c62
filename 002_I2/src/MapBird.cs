using UnityEngine;
using FrimaEngine;

public class MapBird : MonoBehaviour
{
    Transform mFrightener;
    bool mAlreadyFrightened = false;

    void Start()
    {
        // Found by name, so the scene needs an object called WorldMapFortrex or .transform throws.
        mFrightener = GameObject.Find("WorldMapFortrex").transform;
    }

    void Update()
    {
        // The flag makes the bird sound play at most once per bird; the component then removes itself.
        if (mAlreadyFrightened == false)
        {
            if (Vector3.Distance(transform.position, mFrightener.position) < 8.0f)
            {
                mAlreadyFrightened = true;
                AudioManager.Instance.PlaySound("Birds", transform);
                Destroy(this);
            }
        }
    }
}
