/*
 * Buffs the knight found on the data's target with extra crit chance, a dealt-damage multiplier
 * and flat damage. EffectDone adds the same three values negated to undo them, stops the power's
 * sound, and finishes the base effect. The values are copied into fields in Init so the undo
 * subtracts exactly what was added.
 */
using UnityEngine;
using FrimaEngine;

public class LionOfBraveryEffect : StatusEffect
{
    public float m_CriticalMultiplier;
    public float m_DamageMultiplier;
    public int m_FlatBaseDamage;
    public float m_Duration;
    CharacterController m_Target;
	KnightController m_Knight;

    public LionOfBraveryEffect()
    {        
    }

    public override void Init(StatusEffectData aData)
    {
        base.Init(aData);
		
        LionOfBraveryEffectData lT = aData as LionOfBraveryEffectData;

        m_Target = lT.m_Target;
        m_CriticalMultiplier = lT.m_CriticalMultiplier;
        m_DamageMultiplier = lT.m_DamageMultiplier;
        m_FlatBaseDamage = lT.m_FlatBaseDamage;
        m_Duration = lT.m_Duration;

        // Init needs the target to carry a KnightController, since ActivateEffect uses it at once.
        m_Knight = m_Target.GetComponent<KnightController>();

        ActivateEffect();
    }

    void ActivateEffect()
    {
        m_Knight.AddCritChance(m_CriticalMultiplier);
        m_Knight.AddDealtDamageMultiplier(m_DamageMultiplier);
        m_Knight.AddFlatDamage(m_FlatBaseDamage);
    }
	
	protected override void EffectDone()
	{
		m_Knight.AddCritChance(-m_CriticalMultiplier);
		m_Knight.AddDealtDamageMultiplier(-m_DamageMultiplier);
  		m_Knight.AddFlatDamage(-m_FlatBaseDamage);

		MonoSingleton<AudioManager>.Instance.StopSound("Power_LionOfBravery");
		base.EffectDone();
	}
}
