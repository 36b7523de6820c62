using FrimaEngine;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Data class for VenomBite.
/// </summary>
[System.Serializable]
public class VenomBiteData
{
    /// <summary>
    /// Prefab of the VenomBall.
    /// </summary>
    public RData m_VenomBall;

    /// <summary>
    /// Data class for VenomBall.
    /// </summary>
    public VenomBallData m_VenomBallData;

    /// <summary>
    /// Count of VenomBall waves.
    /// </summary>
    public int m_VenomBiteWaveCount = 5;

    /// <summary>
    /// Venom ball count per wave.
    /// </summary>
    public int m_VenomBallsPerWave = 5;

    /// <summary>
    /// Delay between attacks.
    /// </summary>
    public float m_DelayBetweenAttacks = 1;

    /// <summary>
    /// Maximum venom bite range.
    /// </summary>
    public float m_VenomBiteMaxRange = 15;
}

/// <summary>
/// Class that handles venombite behaviour.
/// </summary>
public class VenomBite : MonoBehaviour
{
    /// <summary>
    /// Target FrimaEngine.HitableObject.
    /// </summary>
    private HitableObject m_Target;

    /// <summary>
    /// Caster game object.
    /// </summary>
    private GameObject m_Caster;

    /// <summary>
    /// VenomBite data class.
    /// </summary>
    private VenomBiteData m_VenomBiteData;

    /// <summary>
    /// VenomBall explosion damage.
    /// </summary>
    private HitData m_VenomBallExplosionDamage;

    /// <summary>
    /// VenomBall poison damage.
    /// </summary>
    private HitData m_VenomBallPoisonDamage;

    /// <summary>
    /// List of all the venomballs.
    /// </summary>
    private List<VenomBall> m_VenomBalls;

    /// <summary>
    /// Height of venomballs height.
    /// </summary>
    private Vector3 m_VenomBallHeight;

    /// <summary>
    /// VenomBall target position.
    /// </summary>
    private Vector3 m_VenomBallTargetPosition;

    /// <summary>
    /// Initialization of the venombite.
    /// </summary>
    /// <param name="aTarget">Target.</param>
    /// <param name="aVenomBiteData">VenomBite data.</param>
    /// <param name="aVenomBallExplosionDamage">VenomBall explosion damage.</param>
    /// <param name="aVenomBallPoisonDamage">VenomBall poison damage.</param>
    /// <param name="aCaster">Caster.</param>
    public void Init(HitableObject aTarget, VenomBiteData aVenomBiteData, HitData aVenomBallExplosionDamage, HitData aVenomBallPoisonDamage,GameObject aCaster)
    {
        m_Target = aTarget;
        m_VenomBiteData = aVenomBiteData;
        m_VenomBallExplosionDamage = aVenomBallExplosionDamage;
        m_VenomBallPoisonDamage = aVenomBallPoisonDamage;
        // Spawn offset straight up from the chosen ground point.
        m_VenomBallHeight = new Vector3(0, m_VenomBiteData.m_VenomBallData.m_VenomBallHeight, 0);
        m_Caster = aCaster;
        // A new list on each Init, so balls from an earlier use are not tracked.
        m_VenomBalls = new List<VenomBall>();
    }

    /// <summary>
    /// Shoots venomball projectile.
    /// </summary>
    public void ShootVenomBall()
    {
        // When no ground is found, no ball spawns, so a wave can have fewer balls than configured.
        if (CalculateRandomPositions())
        {
            m_VenomBalls.Add(MonoSingleton<FXManager>.Instance.PlayFX(m_VenomBiteData.m_VenomBall, m_VenomBallTargetPosition + m_VenomBallHeight, Quaternion.identity.eulerAngles, m_VenomBiteData.m_VenomBallData.m_VenomBallDuration,POOLS.COMBAT_SPECIFIC,-1f,false).gameObject.GetComponent<VenomBall>());
            // Passing this links the ball back to this VenomBite, so the ball's Kill removes it
            // from the list.
            m_VenomBalls[m_VenomBalls.Count - 1].Init(m_VenomBiteData.m_VenomBallData, m_VenomBallExplosionDamage, m_VenomBallPoisonDamage, m_Caster, POOLS.COMBAT_SPECIFIC, this);
        }
    }

    /// <summary>
    /// Calculates random position for venom ball.
    /// </summary>
    /// <returns>True if a ground position was found.</returns>
    private bool CalculateRandomPositions()
    {
        Vector3 aRandomRayDirection, aHitPosistion;
        Ray aRay;
        RaycastHit aHitInfo;
        bool aCheckPosition = true;
        int i = 0;
        while (aCheckPosition)
        {
            // Six attempts at most (i from 0 to 5).
            if (i > 5)
            {
                return false;
            }
            // Horizontal direction only. Integer Random.Range gives -100 to 99 per axis. An
            // all-zero draw normalizes to zero and places the ball on the target.
            aRandomRayDirection = new Vector3(Random.Range(-100, 100), 0, Random.Range(-100, 100));
            aRandomRayDirection.Normalize();
            // The distance is a random float from 0 to the max range. Example: direction (0.6, 0,
            // 0.8) and distance 10 give an offset of (6, 0, 8) from the target.
            aHitPosistion = aRandomRayDirection * Random.Range(0,m_VenomBiteData.m_VenomBiteMaxRange) + m_Target.transform.position;
            // World height 2, then a downward ray. Ground higher than that is not found.
            aHitPosistion.y = 2;
            aRay = new Ray(aHitPosistion, Vector3.down);
            if (Physics.Raycast(aRay, out aHitInfo, Mathf.Infinity, (int)LayerMaskConstants.GROUND))
            {
                m_VenomBallTargetPosition = aHitInfo.point;
                return true;
            }
            i++;
        }
        return false;
    }

    /// <summary>
    /// Remove venom balls from list.
    /// </summary>
    /// <param name="aVenomBall">VenomBall to remove.</param>
    public void RemoveVenomBallFromList(VenomBall aVenomBall)
    {
        m_VenomBalls.Remove(aVenomBall);
    }

    /// <summary>
    /// Kills the venom bite.
    /// </summary>
    public void Kill()
    {
        if (m_VenomBalls != null)
        {
            while (m_VenomBalls.Any())
            {
                // The last ball is always handled. An active one removes itself through
                // RemoveVenomBallFromList inside its Kill, and an inactive one is removed here.
                // Each pass shrinks the list, so the loop ends.
                if (m_VenomBalls[m_VenomBalls.Count - 1].gameObject.activeSelf)
                {
                    m_VenomBalls[m_VenomBalls.Count - 1].Kill();
                }
                else
                {
                    m_VenomBalls.Remove(m_VenomBalls[m_VenomBalls.Count - 1]);
                }
            }
        }

        // Destroys only this component, not its game object.
        Destroy(this);
    }

}
