/*
 * An inspector-assigned holder for three CharacterMaterials sets, each grouping a helmet, chest
 * and base material. CharacterMaterials is serializable, so it shows inline in the inspector.
 */
using System;
using UnityEngine;

public class AvengingUltraArmorMaterialReference : MonoBehaviour {

    public CharacterMaterials ClayMaterials;
    public CharacterMaterials AaronMaterials;
    public CharacterMaterials AxlMaterials;
}

[Serializable]
public class CharacterMaterials{
    public Material Helmet;
    public Material Chest;
    public Material Base;
}
