/*
 * Pickup that heals a character on contact. Init stores the caster, makes the Rigidbody dynamic so
 * the cheese falls under gravity, and builds heal data from the power's m_HealPer. A trigger whose
 * layer is in the first mask freezes the cheese as kinematic. A trigger whose layer is in the
 * second mask heals that character, plays a sound and hands the object back to FXManager's "Power"
 * pool.
 */
using UnityEngine;

public class Cheese : MonoBehaviour
{
    private HealEffectData m_HealData;
    private CharacterController m_Caster;
    private PlayingFX m_CheeseFX;
    private Rigidbody m_Rigidbody;

    public void Init(MouseTrapData aData, CharacterController aKnight, int aIndex)
    {
        m_Caster = aKnight;
        m_Rigidbody = gameObject.GetComponent<Rigidbody>();
        SetRigidBody(false);

        InitEffect(aData, aKnight);
    }

    void InitEffect(MouseTrapData aData, CharacterController aKnight)
    {
        m_HealData = new HealEffectData(aData.m_HealPer);
        m_HealData.m_Caster = aKnight.gameObject;
        m_HealData.m_StatusClass = typeof(HealEffect);
    }

    void OnTriggerEnter(Collider aCol)
    {
        // Shifts 1 by the collider's layer index and ANDs the result with a fixed mask, so each
        // branch runs only when that layer's bit is set.
        if ((1 << aCol.gameObject.layer & 1024) != 0)
        {
            SetRigidBody(true);
        }
        else if ((1 << aCol.gameObject.layer & 32768) != 0)
        {
            AddHealEffect(aCol.gameObject.GetComponent<CharacterController>());
            GameAudioManager.Instance.Play3DSoundWithParent(" Heal_SFX", aCol.transform);
            FXManager.Instance.AddToPool(gameObject, "Power");
        }
    }

    private void AddHealEffect(CharacterController aCharacter)
    {
        HealEffect _Heal = aCharacter.GetComponent<HealEffect>();
        // If the character already has a heal whose Caster is the character itself, that heal is
        // restarted instead of adding a second HealEffect.
        if (_Heal != null && _Heal.Caster == aCharacter.gameObject)
        {
            _Heal.Reset();
            return;
        }

        _Heal = aCharacter.AddStatusEffect<HealEffect>();
        if (_Heal != null)
        {
            _Heal.Init(m_HealData);
        }
    }

    private void SetRigidBody(bool aIsKinematic)
    {
        m_Rigidbody.isKinematic = aIsKinematic;
        m_Rigidbody.useGravity = !aIsKinematic;
    }
}
