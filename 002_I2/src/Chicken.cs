/*
 * Holds references to a chicken object and its yellow and red aggro objects.
 */
using UnityEngine;

public class Chicken : MonoBehaviour
{
	public GameObject m_Chicken;
	public GameObject m_Aggro_Yellow;
	public GameObject m_Aggro_Red;
}
