/*
 * Holds the four MatCap texture references set in the inspector and returns the one matching a
 * MatCApType. MatCapApplicator reads them from the object tagged LevelLoader.
 */
using UnityEngine;
using UnityEngine.UI;

using FrimaEngine;

public class LevelLoader : MonoBehaviour 
{

	#region MatCaps

	[Header("MatCap:")]
	public RData m_MatCap_Gloss;
	public RData m_MatCap_SemiGloss;
	public RData m_MatCap_Matte;
	public RData m_MatCap_Lava;

	public RData MatCap(MatCapApplicator.MatCApType aMatCapType)
	{
		switch (aMatCapType)
		{
		case MatCapApplicator.MatCApType.Gloss:
			return m_MatCap_Gloss;
			
		case MatCapApplicator.MatCApType.SemiGloss:
			return m_MatCap_SemiGloss;
			
		case MatCapApplicator.MatCApType.Matte:
			return m_MatCap_Matte;
			
		case MatCapApplicator.MatCApType.Lava:
			return m_MatCap_Lava;
			
		// Unmapped enum values log a message and return null, which makes MatCapApplicator remove
		// itself before finishing.
		default:
			Debug.Log("This Should Never Happen Default Case in LevelLoader::MatCap(MatCapApplicator.MatCApType aMatCapType)");
			return null;
		}
	}

	#endregion



}
