/*
 * Screen that switches its left and right warning objects on or off independently, from the two
 * flags given to Init.
 */
using UnityEngine;
using FrimaEngine;

public class FlamaWarningScreen : UIScreen {

	public GameObject m_LeftWarning;
	public GameObject m_RightWarning;

	public void Init(bool aShowLeftWarning, bool aShowRightWarning) 
	{
		m_LeftWarning.SetActive( aShowLeftWarning );
		m_RightWarning.SetActive( aShowRightWarning );
	}
}
