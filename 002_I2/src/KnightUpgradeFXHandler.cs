/*
 * Keeps an inspector-assigned list of UpgradeFx components and has no behavior of its own.
 */
using System.Collections.Generic;
using UnityEngine;

public class KnightUpgradeFXHandler : MonoBehaviour
{
	public List<UpgradeFx> m_UpgradeFXs;
}
