/*
 * Pooled effect that plays the clone summoning. Spawn picks the clone set for the knight type,
 * moves the circuit tips to the given positions and starts DrawCircuits. DrawCircuits starts
 * SpawnClones, dissolves the floor stamp in, then hands off to RemoveCircuits, which dissolves it
 * out after half a second. Meanwhile SpawnClones activates the branch tips and clones, sets the
 * clones' HP and dissolves them in.
 */
using UnityEngine;
using FrimaEngine;
using System.Collections;
using System.Collections.Generic;

public class CloneFX : MonoBehaviour, IPoolableObject
{
    public GameObject m_FXActivate;
    public GameObject m_FloorStamp;

    public List<Transform> m_CircuitTipList;
    public List<GameObject> m_BranchTipList;

    public List<KnightClone> m_ClayCloneList;
    public List<KnightClone> m_AxlCloneList;
    public List<KnightClone> m_AaronCloneList;
    public List<KnightClone> m_MacyCloneList;
    public List<KnightClone> m_LanceCloneList;

    /// <summary>
    /// One of the five lists above; GetCloneList hands out this same reference.
    /// </summary>
    private List<KnightClone> mCloneList;

    private int m_CloneMaxHP;

    public void Spawn(EKnightType aKnight, List<Vector3> a_ClonePosList, int aCloneMaxHP)
    {
        m_CloneMaxHP = aCloneMaxHP;

        SetCloneList(aKnight);

        m_FXActivate.SetActive(true);
        for (int i = 0, length = m_CircuitTipList.Count; i < length; i++)
            m_CircuitTipList[i].position = a_ClonePosList[i];
        
        
        StartCoroutine(DrawCircuits());
    }

    IEnumerator DrawCircuits()
    {
        var dissolve = 0f;

        // SpawnClones runs up to its first yield right away, so the clones are active with HP set
        // before Spawn returns and callers can read them.
        StartCoroutine(SpawnClones());

        while (dissolve < 1f)
        {
            // Rising by 0.04 per frame, the value reaches 1 after about 25 frames.
            dissolve += 0.04f;
            m_FloorStamp.GetComponent<Renderer>().material.SetFloat("_Dissolve", dissolve);
            yield return null;
        }

        StartCoroutine(RemoveCircuits());
    }

    IEnumerator RemoveCircuits()
    {
        yield return new WaitForSeconds(0.5f);

        var dissolve = 1f;
        while (dissolve > 0f)
        {
            dissolve -= 0.04f;
            m_FloorStamp.GetComponent<Renderer>().material.SetFloat("_Dissolve", dissolve);
            yield return null;
        }
    }

    IEnumerator SpawnClones()
    {
        var length = m_BranchTipList.Count;
        for (int i = 0; i < length; i++)
            m_BranchTipList[i].SetActive(true);

        length = mCloneList.Count;
        for (int i = length - 1; i >= 0; i--)
        {
            mCloneList[i].gameObject.SetActive(true);
            mCloneList[i].gameObject.GetComponent<KnightClone>().HP = m_CloneMaxHP;
        }

        var dissolve = 0f;
        while (dissolve < 1)
        {
            // Half the stamp's step, so the clones take about 50 frames to appear.
            dissolve += 0.02f;

            length = mCloneList.Count;
            for (int i = length - 1; i >= 0; i--)
                mCloneList[i].GetComponent<Renderer>().material.SetFloat("_Dissolve", dissolve);

            yield return null;
        }
    }

    private void SetCloneList(EKnightType aKnight)
    {
        // A knight type outside these cases keeps the previous list, which is null on first use.
        switch (aKnight)
        {
            case EKnightType.Clay:
                mCloneList = m_ClayCloneList;
                break;
            case EKnightType.Aaron:
                mCloneList = m_AaronCloneList;
                break;
            case EKnightType.Axl:
                mCloneList = m_AxlCloneList;
                break;
            case EKnightType.Macy:
                mCloneList = m_MacyCloneList;
                break;
            case EKnightType.Lance:
                mCloneList = m_LanceCloneList;
                break;
        }
    }

    public List<KnightClone> GetCloneList()
    {
        return mCloneList;
    }

    #region IPoolableObject implementation
    public void OnEnterPool() { }
    public void OnExitPool() { }
    #endregion
}
