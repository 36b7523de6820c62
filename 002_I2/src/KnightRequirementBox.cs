/*
 * Inspector references for one knight type, its checkbox and name label.
 */
using UnityEngine;
using TMPro;

public class KnightRequirementBox : MonoBehaviour {

    public EKnightType KnightType;
    public GameObject Checkbox;
	public TextMeshProUGUI m_KnightName;
}
