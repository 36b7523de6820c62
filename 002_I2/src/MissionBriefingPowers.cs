/*
 * On Start, fills the briefing's power icon slots from the equipped powers. Slot i shows power i,
 * using the atlas of that power's color and the sprite named by its PowerNameID.
 */
using UnityEngine;
using System.Collections.Generic;
using FrimaEngine;

public class MissionBriefingPowers : MonoBehaviour
{
    public List<ImageIgloo> m_PowerIconList;

    void Start()
    {
        System.Collections.ObjectModel.ReadOnlyCollection<EPower> EquippedPowerList = InventoryManager.Instance.GetEquippedPowers();

        for(int i = 0; i < m_PowerIconList.Count; i++)
        {
            // Slots past the end of the equipped list, or holding EPower.NONE, are hidden; for
            // example, three slots with two equipped powers hides the third slot.
            if(i >= EquippedPowerList.Count || EquippedPowerList[i] == EPower.NONE)
            {
                m_PowerIconList[i].gameObject.SetActive(false);
            }
            else
            {
                EPowerColor powercolor = PowerUtil.GetPowerData(EquippedPowerList[i]).PowerColor;
                PowerColorData data = EPowerColorMap.GetPowerColorData(powercolor);
                AtlasIgloo atlas = data.m_Atlas.target as AtlasIgloo;
                m_PowerIconList[i].ChangeAtlasAndSprite(atlas, PowerUtil.GetPowerData(EquippedPowerList[i]).PowerNameID);

            }
        }
    }
}
