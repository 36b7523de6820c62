/*
 * Drives a timed visual sequence that ends by spawning a bot. Init caches three renderers, resets
 * their shader _Dissolve value and starts SpawnFXs. That coroutine picks the bot for the caster's
 * knight type, fades the cannons in, then the circuits, and shows the tip. It then plays a glow
 * and the bot at the spawn point and initializes the bot. Finally it fades the circuits and
 * cannons back out and returns this object to the "Power" pool. Each step waits for the one
 * before, because each fade is awaited with yield return StartCoroutine.
 */
using UnityEngine;
using System.Collections;
using FrimaEngine;

public class MechMasterFXActivation : MonoBehaviour 
{
    #region Fields

    /// <summary>
    /// Subtracted from the power duration when timing the glow and bot, which only appear after the
    /// fade-ins have run.
    /// </summary>
    private const float FX_ACTIVATION_TIME = 2f;
    private const float GLOW_PARTICLES_LIFETIME = 1.5f;

    public GameObject m_CircuitsFX;
    public GameObject m_TipFX;
    public GameObject m_LCanon;
    public GameObject m_RCanon;
    public Transform m_BotSpawnPoint;

    private KnightController m_Caster;
    private MechMasterData m_Data;
    /// <summary>
    /// Chosen by GetBotToSpawn. Since this object is pooled, a knight type not in that switch keeps
    /// whatever value a previous use left here.
    /// </summary>
    private RData m_CurrentBot;

    private Renderer m_CircuitsRenderer;
    private Renderer m_LCanonRenderer;
    private Renderer m_RCanonRenderer;

    #endregion

    #region UnityMethods

    #endregion

    #region Public
    public void Init(MechMasterData aData)
    {
        m_Data = aData;
        m_Caster = m_Data.m_Caster as KnightController;

        m_LCanonRenderer = m_LCanon.GetComponentInChildren<Renderer>();
        m_RCanonRenderer = m_RCanon.GetComponentInChildren<Renderer>();
        m_CircuitsRenderer = m_CircuitsFX.GetComponentInChildren<Renderer>();
        // Set to 0 so the fade-ins start from the same value their loops count up from.
        m_LCanonRenderer.material.SetFloat("_Dissolve", 0);
        m_RCanonRenderer.material.SetFloat("_Dissolve", 0);
        m_CircuitsRenderer.material.SetFloat("_Dissolve", 0);
        m_CircuitsFX.SetActive(false);
        m_TipFX.SetActive(false);

        StartCoroutine(SpawnFXs());
    }
    #endregion

    #region Private

    #region HELPERS

    private IEnumerator SpawnFXs()
    {
        GetBotToSpawn();

        yield return StartCoroutine(SpawnCanons());

        m_CircuitsFX.SetActive(true);
        m_TipFX.SetActive(false);
        yield return StartCoroutine(SpawnCircuits());
        
        m_TipFX.SetActive(true);
        yield return new WaitForSeconds(0.2f);
        
        // Worked example: a blue duration of 10 s gives duration 8. With
        // m_WaitingTimeFadeParticules at 1, realDuration is 9, so the effects get one more second
        // beyond the duration passed alongside it.
        float duration = PowerUtil.GetDuration(m_Data.Duration, EPowerColor.BLUE) - FX_ACTIVATION_TIME;
        float realDuration = duration + m_Data.m_WaitingTimeFadeParticules;

        GameObject glowFX = FXManager.Instance.PlayFX(m_Data.m_BotFX, m_BotSpawnPoint.position, Vector3.zero, realDuration, "Power", duration, false).gameObject;
        FXManager.Instance.SetTimeParticleEmitters(glowFX, GLOW_PARTICLES_LIFETIME);
        
        GameObject botFX = FXManager.Instance.PlayFX(m_CurrentBot, m_BotSpawnPoint.position, Vector3.zero, realDuration, "Power", duration, m_Data.m_WantDissolveSpawnIn).gameObject;
        // Parenting the glow to the bot makes it follow the bot's transform.
        glowFX.transform.parent = botFX.transform;
        botFX.GetComponentInChildren<MechMasterBot>().Init(m_Data, m_BotSpawnPoint.position);

        yield return StartCoroutine(UnSpawnCircuits());
        yield return StartCoroutine(UnSpawnCanons());

        // Only reached if nothing stops this object's coroutines first.
        FXManager.Instance.AddToPool(gameObject, "Power");
    }

    private void GetBotToSpawn()
    {
        switch(m_Caster.GetKnightType())
        {
            case EKnightType.Clay:
                m_CurrentBot = m_Data.m_ClayBot;
                break;
            case EKnightType.Aaron:
                m_CurrentBot = m_Data.m_AaronBot;
                break;
            case EKnightType.Macy:
                m_CurrentBot = m_Data.m_MacyBot;
                break;
            case EKnightType.Lance:
                m_CurrentBot = m_Data.m_LanceBot;
                break;
            case EKnightType.Axl:
                m_CurrentBot = m_Data.m_AxlBot;
                break;
        }
    }

    #region Spawn/Unspawn

    private IEnumerator SpawnCircuits()
    {
        float dissolve = 0;
        // Adds the frame time each frame, so the fade lasts about one second whatever the frame
        // rate. The last value set can slightly exceed 1: 0.98 plus a 0.03 s frame gives 1.01.
        while(dissolve < 1)
        {
            dissolve += Time.deltaTime;
            m_CircuitsRenderer.material.SetFloat("_Dissolve", dissolve);
            yield return null;
        }
    }

    private IEnumerator UnSpawnCircuits()
    {
        float dissolve = 1;
        while(dissolve > 0)
        {
            dissolve -= Time.deltaTime;
            m_CircuitsRenderer.material.SetFloat("_Dissolve", dissolve);
            yield return null;
        }
    }

    private IEnumerator SpawnCanons()
    {
        float dissolve = 0;
        while(dissolve < 1)
        {
            dissolve += Time.deltaTime;
            m_LCanonRenderer.material.SetFloat("_Dissolve", dissolve);
            m_RCanonRenderer.material.SetFloat("_Dissolve", dissolve);
            yield return null;
        }
    }

    private IEnumerator UnSpawnCanons()
    {
        // Emitters under this object are stopped before the cannons fade out.
        FXManager.Instance.StopParticleEmitters(gameObject);
        float dissolve = 1;
        while(dissolve > 0)
        {
            dissolve -= Time.deltaTime;
            m_LCanonRenderer.material.SetFloat("_Dissolve", dissolve);
            m_RCanonRenderer.material.SetFloat("_Dissolve", dissolve);
            yield return null;
        }
    }

    #endregion

    #endregion
    #endregion
}
