/*
 * Serializable cutscene event: a name, an animation name, a target object and dialog lines.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

[Serializable]
public struct	CutsceneEventYo
{
	public String m_Name;
	public String m_AnimName;
	public GameObject m_Object;
	public List<DialogTextData> m_Dialog;
}
