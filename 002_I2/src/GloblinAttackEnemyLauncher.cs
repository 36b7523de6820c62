/*
 * Pooled projectile that switches its trail on at Start. When it collides with anything on the
 * "Ground" layer, it calls OnEnemySpawn with itself and its landing position, then destroys its
 * own GameObject. Entering the pool hides the trail again.
 */
using UnityEngine;
using FrimaEngine;
using System;

public class GloblinAttackEnemyLauncher : MonoBehaviour, IPoolableObject
{
    #region Fields
    private GameObject m_LaunchFX;

    [SerializeField]
    public CollisionSampler m_CollisionSampler;

    [SerializeField]
    public GameObject m_EnemyTrail;

    public Action<GloblinAttackEnemyLauncher, Vector3> OnEnemySpawn;
    #endregion

    #region Unity Callbacks

    void Start()
    {
        m_EnemyTrail.SetActive(true);
    }

    void Update()
    {

    }

    void OnCollisionEnter(Collision collision)
    {
        if (collision.gameObject.layer == LayerMask.NameToLayer("Ground"))
        {
            // With no subscriber the launcher is still destroyed, only without the spawn callback.
            if (OnEnemySpawn != null)
            {
                OnEnemySpawn(this, transform.position);
            }
            Destroy(gameObject);
        }
    }

    #endregion

    #region IPollableObject Functions
    public void OnEnterPool()
    {
        m_EnemyTrail.SetActive(false);
    }

    public void OnExitPool()
    {
    }
    #endregion
}
