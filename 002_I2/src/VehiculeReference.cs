using System.Collections.Generic;
using UnityEngine;

public class VehiculeReference : MonoBehaviour
{
    /// <summary>
    /// Indexed like VehiculePart.m_IndexInArray.
    /// </summary>
    public List<VehiculeSkinnedMeshData> PartsData;
}

[System.Serializable]
public class VehiculeSkinnedMeshData
{
    // Use materials instead of sharedmaterials because we need to have different
    // materials sharing the same texture.
    public List<SkinnedMeshRenderer>                  m_Mesh;
    /// <summary>
    /// Both lists are assigned whole to every renderer in m_Mesh.
    /// </summary>
    public List<Material>                     m_BuildedMat;
    public List<Material>                     m_NotBuildedMat;
}
