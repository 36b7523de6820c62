/*
 * AvengingUltraArmorData and AvengingUltraArmorPower make the caster a tank for the power's
 * duration. Cast records the shield bone's scale before anything changes it. Unleash plays the FX
 * and sound, enlarges the shield bone, and shows rocks on the armor. It also adds move-speed and
 * received-damage status effects for the duration and grants stun immunity under the key
 * "AvengingUltraArmor". ManagePowerDone undoes each of these with the saved scale and the same
 * key, then resets the caster's look from progression.
 */
using UnityEngine;
using FrimaEngine;

public class AvengingUltraArmorData : PowerData {

   /// <summary>
   /// This multiplies the shield bone's scale on every axis; 1.5 makes it half again as large.
   /// </summary>
   public float SheildSizeMultiplier = 1.5f;
   public float MoveSpeedMultiplier;
   public float ReceivedDamageModifier;
   public RData ShieldEffect;
}

public class AvengingUltraArmorPower : Power {

	private AvengingUltraArmorData mTypedPowerData;
    private Vector3 mNormalScale;

	public override void Cast() {
		mTypedPowerData = PowerUtil.GetPowerData(EPower.AVENGING_ULTRA_ARMOR) as AvengingUltraArmorData;
		// Captured in Cast, before UnleashPower scales the bone, so ManagePowerDone can restore
		// the unscaled value.
		mNormalScale = mCaster.GetShieldBone ().transform.localScale;
		SetPowerData( mTypedPowerData);

       mCaster.CastPower( EPower.AVENGING_ULTRA_ARMOR, UnleashPower);
	}

    public override void UnleashPower (){
        
        base.UnleashPower();

        // Sound
        MonoSingleton<FrimaEngine.AudioManager>.Instance.PlaySound("Power_AvengingUltraArmor");

        // The activate FX lasts the duration plus the fade wait, and is parented to the caster
        // below so it follows them.
        GameObject _fx = MonoSingleton<FXManager>.Instance.PlayFX( EFX.AVENGING_ULTRA_ARMOR_ACTIVATE, 
                                                                   transform.position, 
                                                                   Vector3.forward, GetDuration() + mTypedPowerData.m_WaitingTimeFadeParticules, "Power", GetDuration()).gameObject;

		MonoSingleton<FXManager>.Instance.PlayFX( mTypedPowerData.ShieldEffect, 
												  mCaster.GetShieldTransform ().position, 
												  Vector3.forward, 
												  0.7f);

        // Active la taille du bouclier.
		mCaster.GetShieldBone ().transform.localScale *= mTypedPowerData.SheildSizeMultiplier;
        _fx.transform.SetParent( mCaster.transform );

        AddRocksToArmor( true );

        // Modifie le mouvement du joueur
        ChangeMoveSpeedEffect _changeMoveSpeedEffect = mCaster.AddStatusEffect<ChangeMoveSpeedEffect>(false) as ChangeMoveSpeedEffect;

        if (_changeMoveSpeedEffect != null) {
            ChangeMoveSpeedEffectData _effectData = new ChangeMoveSpeedEffectData();
            // The raw multiplier from the data goes through GetEffect before it is used.
            _effectData.SpeedMultiplier = GetEffect( mTypedPowerData.MoveSpeedMultiplier );
            _effectData.m_Duration = GetDuration();
            _effectData.m_StatusClass = typeof(ChangeMoveSpeedEffect);
            _changeMoveSpeedEffect.Init(_effectData);
        }

        // Reduction des dommages recus.
        ReceivedDamageModifierEffect _damageModifierEffect = mCaster.AddStatusEffect<ReceivedDamageModifierEffect>(false) as ReceivedDamageModifierEffect;

        if (_damageModifierEffect != null) {
            ReceivedDamageModifierEffectData _effectData = new ReceivedDamageModifierEffectData();
            // The damage reduction also goes through GetEffect, and lasts the same duration as the
            // speed change.
            _effectData.DamageReduction = GetEffect(mTypedPowerData.ReceivedDamageModifier);
            _effectData.m_Duration = GetDuration();
            _effectData.m_StatusClass = typeof(ReceivedDamageModifierEffect);
            _damageModifierEffect.Init(_effectData);
        }

        // The same string key must be passed to StopImmunity to lift this immunity.
        mCaster.GetImmuneTo(typeof(StunnedEffect), "AvengingUltraArmor" );
	}

    // Affiche les rochers sur l'armure du joueur.
    private void AddRocksToArmor (bool aActivate) {
        mCaster.VisualController.SetAvengingUltraArmor(aActivate);
    }

    protected override void ManagePowerDone(bool a_IsPowerCanceled){
        base.ManagePowerDone(a_IsPowerCanceled);

        // Shield scale, stun immunity and rocks are reverted whether or not the power was canceled.
        {
            // Restaure la taille normal du bouclier.
            mCaster.GetShieldBone ().transform.localScale = mNormalScale;

            // Retire l'immunité à l'étourdissement.
            mCaster.StopImmunity(typeof(StunnedEffect), "AvengingUltraArmor");

            AddRocksToArmor( false );
        }

        // Stop sound
        MonoSingleton<FrimaEngine.AudioManager>.Instance.StopSound("Power_AvengingUltraArmor");

        // Stops any coroutines running on this component once the power ends.
        StopAllCoroutines();
        
        // Remettre le skin d'origine.
        mCaster.VisualController.SetVisualFromProgression();

        OnPowerDone();
    }
}
