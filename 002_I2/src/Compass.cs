/*
 * Places a compass sprite on a ring around the screen centre, pointing from the Fortrex toward a
 * target transform. The compass fades in while the target is outside the main camera's view and
 * fades out once it is inside. Changing to a different target first fades the sprite to zero with
 * the FadeOut coroutine, then swaps the target in. The Fortrex transform is read in Start, and
 * SetCamera must supply the camera used to turn screen points into the sprite's world position
 * before any target is set.
 */
using UnityEngine;
using System.Collections;
using FrimaEngine;
using UnityEngine.UI;

public class Compass : MonoBehaviour
{
    public ImageIgloo m_Sprite;
    public RData m_AtlasResource;

    Transform mTarget = null;
    Transform mFortrex = null;
    Camera mScreenCamera = null;

    Transform mNextTarget = null;

    private void Awake()
    {
        StartCoroutine(LoadAtlas());
    }

    private void Start()
    {
        mFortrex = MonoSingleton<WorldMapManager>.Instance.m_Fortrex.transform;
    }

    /// <summary>
    /// Waits for the atlas resource to load when one is assigned, then switches the sprite to the
    /// compass frame of that atlas.
    /// </summary>
    private IEnumerator LoadAtlas()
    {
        if (m_AtlasResource != null)
        {
            yield return m_AtlasResource.Load();
        }

        // Inject game-specific atlas
        m_Sprite.Atlas = m_AtlasResource.target as AtlasIgloo;
        m_Sprite.ChangeAtlasAndSprite(m_Sprite.Atlas, "UiCompass_Ui");
    }

    private void Update()
    {
        if (mTarget != null)
        {
            // fadeout / fadein alpha compass to show new target
            if (mNextTarget == null)
            {
                Plane[] planes = GeometryUtility.CalculateFrustumPlanes(Camera.main);
                Bounds bounds = new Bounds(mTarget.transform.position, Vector3.zero);
                bool planesTest = GeometryUtility.TestPlanesAABB(planes, bounds);

                if (!planesTest)
                {
                    m_Sprite.color = new Color(m_Sprite.color.r, m_Sprite.color.g, m_Sprite.color.b, Mathf.Min(1.0f, m_Sprite.color.a + 0.1f));
                }
                else
                {
                    m_Sprite.color = new Color(m_Sprite.color.r, m_Sprite.color.g, m_Sprite.color.b, Mathf.Max(0.0f, m_Sprite.color.a - 0.1f));
                }
            }

            Vector3 targetPos = mTarget.position;
            Vector3 fortrexPos = mFortrex.position;
            Vector3 screenCenter = new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0);


            // The world direction to the target is turned into a screen direction by projecting
            // the Fortrex and a point one unit toward the target. The two points are flattened to
            // z = 0 before they are subtracted.
            Vector3 dir = targetPos - fortrexPos;
            dir.Normalize();
            Vector3 dirScreenPos = fortrexPos + dir;
            Vector3 fortrexScreenPos = Camera.main.WorldToScreenPoint(fortrexPos);
            fortrexScreenPos.z = 0;
            Vector3 dirScreenPosScreen = Camera.main.WorldToScreenPoint(dirScreenPos);
            dirScreenPosScreen.z = 0;
            Vector3 compassDir = dirScreenPosScreen - fortrexScreenPos;
            compassDir.Normalize();

            // Radius is 30% of screen height. For example, at 1080 pixels the compass sits 324
            // pixels from the centre along compassDir.
            dirScreenPosScreen = screenCenter + compassDir * (float)Screen.height * 0.3f;
            float angle = Mathf.Atan2((dirScreenPosScreen.y - screenCenter.y), (dirScreenPosScreen.x - screenCenter.x));
            this.transform.rotation = Quaternion.Euler(new Vector3(0, 0, angle * Mathf.Rad2Deg));
            Vector3 position = mScreenCamera.ScreenToWorldPoint(dirScreenPosScreen);
            // Moves the sprite one unit further along z after converting the screen point to world
            // space through mScreenCamera.
            position.z += 1.0f;
            this.transform.position = position;
        }
    }

    /// <summary>
    /// When a target already exists and this one is new and not already queued, it is queued and
    /// FadeOut restarts. With no current target, or with the same target and nothing queued, it is
    /// assigned directly. Any other call while a swap is pending is ignored.
    /// </summary>
    public void SetTarget(Transform aTarget)
    {
        if (mTarget != null && mTarget != aTarget && mNextTarget != aTarget)
        {
            mNextTarget = aTarget;
            // String-based StopCoroutine only stops coroutines started by name, which is why
            // FadeOut is started and stopped by its name string.
            StopCoroutine("FadeOut");
            StartCoroutine("FadeOut");
        }
        else if (mNextTarget == null)
        {
            mTarget = aTarget;
        }
    }

    /// <summary>
    /// Lowers alpha by 0.1 per frame until it is no longer positive, then promotes the queued
    /// target and clears the queue. Clearing the queue lets Update's fade logic run again.
    /// </summary>
    private IEnumerator FadeOut()
    {
        while (m_Sprite.color.a > 0)
        {
            m_Sprite.color = new Color(m_Sprite.color.r, m_Sprite.color.g, m_Sprite.color.b, m_Sprite.color.a - 0.1f);
            yield return null;
        }
        mTarget = mNextTarget;
        mNextTarget = null;
        yield break;
    }

    public void SetCamera(Camera aCamera)
    {
        mScreenCamera = aCamera;
    }

    private void OnDestroy()
    {
        StopCoroutine("FadeOut");
    }
}
