/*
 * Floats a pooled text label away from a point with a random upward velocity that gravity pulls
 * down. After half a second it fades and the label returns to the "CombatGeneric" pool.
 */
using UnityEngine;
using TMPro;

public class FloatingText : MonoBehaviour {

	public TextMeshProUGUI m_Label;
	Vector3 mDir;
	float m_FadeDelay = 0.5f;

	public void Init (string aText, Vector3 aPosition, Color aColor)
	{
		// Resets the fade delay, because a pooled label may already have used it up.
		m_FadeDelay = 0.5f;
		m_Label.text = aText;
		m_Label.color = Color.white;
		transform.position = aPosition;

		mDir = Vector3.up * Random.Range(1.5f, 2f) + Vector3.right * Random.Range(-0.5f ,0.5f) + Vector3.forward * Random.Range(-0.5f ,0.5f);
	}

	void Update()
	{
		transform.position +=mDir * Time.deltaTime * 5;
		// Vertical speed drops by a fixed amount each frame, not each second, which bends the path
		// into an arc.
		mDir.y -=0.065f;

		m_FadeDelay -=Time.deltaTime;

		if(m_FadeDelay <=0)
		{
			Color aTemp = m_Label.color;
			// Alpha falls by 2 per second, so a fully opaque label vanishes about 0.5 s after the
			// delay ends.
			aTemp.a -=2f*Time.deltaTime;
			m_Label.color = aTemp;
			
			if(m_Label.color.a <=0)
			{
				FXManager.Instance.AddToPool(gameObject,"CombatGeneric");		
			}
		}
	}
}
