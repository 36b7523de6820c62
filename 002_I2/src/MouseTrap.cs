/*
 * Trap that falls, settles, and deals a fixed hit to living hitable objects that touch it. Init
 * resets the animation and impact object, and makes the Rigidbody dynamic. It also computes the
 * HitData once, from the power's flat damage, trap multiplier and colour.
 */
using UnityEngine;

public class MouseTrap : MonoBehaviour
{
    public Animation m_Animation;
    public GameObject m_ImpactFX;
    private CharacterController m_Caster;
    private Rigidbody m_Rigidbody;
    private HitData m_HitData;
    private MouseTrapData m_Data;

    public void Init(MouseTrapData aData, CharacterController aKnight, int aIndex)
    {
        m_Caster = aKnight;
        m_Rigidbody = gameObject.GetComponent<Rigidbody>();
        SetRigidBody(false);

        m_Data = aData;
        
        // Stopping the animation and hiding the impact object put the trap back in its idle look
        // each time Init runs.
        m_Animation.Stop();
        m_ImpactFX.SetActive(false);

        InitEffect(aData, aKnight);
    }

    void InitEffect(MouseTrapData aData, CharacterController aKnight)
    {
        int _DammageAmount = PowerUtil.GetDamage(aData.m_FlatBaseDamage, aData.m_TrapDamage, aData.PowerColor);
        m_HitData = new HitData(_DammageAmount, null, aData.PowerColor);
    }

    void OnTriggerEnter(Collider aCol)
    {
        // A layer in the first mask freezes the trap and shows its impact object. A layer in the
        // second mask gives a living HitableObject the precomputed hit, with sound, animation and
        // a pooled impact FX.
        if ((1 << aCol.gameObject.layer & 1024) != 0)
        {
            SetRigidBody(true);
            m_ImpactFX.SetActive(true);
        }
        else if ((1 << aCol.gameObject.layer & 65536) != 0)
        {
            HitableObject _HitableObject = aCol.gameObject.GetComponent<HitableObject>();
            if (_HitableObject != null && !_HitableObject.IsDead())
            {
                GameAudioManager.Instance.Play3DSoundWithParent("AttackHit_SFX", aCol.transform);
                m_Animation.Play();
                _HitableObject.ReceiveHit(m_HitData);

                FXManager.Instance.PlayFX(m_Data.m_ImpactFX, aCol.transform.position, Vector3.zero, 1.5f, "Power", -1);
            }
        }
    }

    private void SetRigidBody(bool aIsKinematic)
    {
        m_Rigidbody.isKinematic = aIsKinematic;
        m_Rigidbody.useGravity = !aIsKinematic;
    }
}
