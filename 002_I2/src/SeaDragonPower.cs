/*
 * Casts the sea dragon with a jump-start callback that shows the dragon effect. On unleash it
 * plays the cast-end effect and a roar. It then gives the caster a trail status effect that hits
 * the enemy layer for the power's duration, using the collider and trail effects from the data.
 */
using UnityEngine;
using FrimaEngine;

public class SeaDragonPower : Power
{
	private SeaDragonData mTypedPowerData;
	
	public SeaDragonPower():base()
	{
	}
	
	public override void Cast()
	{

        mTypedPowerData = PowerUtil.GetPowerData(EPower.SEA_DRAGON) as SeaDragonData;
		SetPowerData(mTypedPowerData);
		mCaster.CastPower(EPower.SEA_DRAGON, UnleashPower,OnJumpStartCallback);
    }

    private void OnJumpStartCallback()
    {
        FXManager.Instance.PlayFX(mTypedPowerData.m_DragonFX, mCaster.transform.position, Vector3.zero, 3f, "Power");
    }

	public override void UnleashPower()
	{
		//Sound implemented here !
        FXManager.Instance.PlayFX(mTypedPowerData.m_CastEndFX, mCaster.transform.position, Vector3.zero, 3f, "Power");

		AudioManager.Instance.PlaySound("SeaDragon_Roar_SFX");

        SeaDragonTrailEffect aEffect = mCaster.AddStatusEffect<SeaDragonTrailEffect>();
        SeaDragonData dRData = PowerUtil.GetPowerData(EPower.SEA_DRAGON) as SeaDragonData;
        if(aEffect != null)
		{
			SeaDragonTrailEffectData aData = new SeaDragonTrailEffectData();

            aData.m_Duration = GetDuration();
            aData.m_StatusClass = typeof(SeaDragonTrailEffect);
            aData.m_ColliderRData = dRData.m_ColliderFX;
            aData.m_TrailRData = dRData.m_TrailFX;
            aData.m_HitLayer = LayerMaskConstants.ENEMY;
            aData.m_Parent = mCaster;

			aEffect.Init(aData);
		}
		
		// Ends the power at once; the trail effect added above lasts on its own for m_Duration.
		OnPowerDone();
	}
}
