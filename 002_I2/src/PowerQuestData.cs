/*
 * Power quest definition: localized name, required powers, bit reward, associated visual, image
 * atlas and sprite name.
 */
using UnityEngine;
using System;
using FrimaEngine;


[Serializable]
public struct PowerQuestData
{
    public LocalizationID m_NameLocID;
    public EPower[] m_PowerRequired;
    public int m_BitReward;
    public RData m_AssociatedVisual;
    public RData m_QuestImageAtlas;
    public string m_QuestImageSprite;
}
