/*
 * A serializable wrapper around a localization term key whose Text property looks up the
 * translation through I2 Localization each time it is read.
 */
using System;
using UnityEngine;

[Serializable]
public class LocalizationID
{
	public String m_TextID;

	public LocalizationID()
	{
		m_TextID = System.String.Empty;
	}

	public LocalizationID(System.String a_TextID)
	{
		this.m_TextID = a_TextID;
	}

	public System.String Text
	{
		get
		{
			System.String Translation = I2.Loc.LocalizationManager.GetTermTranslation(this.m_TextID);

			return Translation;
		}

	}

}
