/*
 * Displays one ScoreEntry row. The Score setter passes rank, name, powers and the score, read as
 * milliseconds, to write-only properties that each update one text field or the icons.
 */
using TimeSpan=System.TimeSpan;

using UnityEngine;
using UnityEngine.UI;
using FrimaEngine;
using TMPro;

public class TimeScoreView : MonoBehaviour 
{
	public TextMeshProUGUI m_RankTextfield;
	public TextMeshProUGUI m_NameTextfield;
	public TextMeshProUGUI m_TimeTextfield;
    public PowerIcon[] m_PowerIcons;


    public ScoreEntry Score
    {
		set
		{
			Rank  = value.m_Rank;
			Name  = value.m_Username;
			Powers = value.m_Powers;
			Time  = TimeSpan.FromMilliseconds(value.m_Score);
		}
    }

	public int Rank
	{
		set { m_RankTextfield.text = value.ToString(); }
	}

	public string Name
	{
		set { m_NameTextfield.text = value; }
	}

	public EPower[] Powers
	{
		set
		{
            for (int i = 0; i < m_PowerIcons.Length; i++)
            {
                PowerIcon icon = m_PowerIcons[i];
                // Icons past the end of the powers array, or holding NONE, are hidden. With 2
                // powers and 3 icons, the third icon is hidden.
                EPower power = i < value.Length ? value[i] : EPower.NONE;

				if (i < value.Length && power != EPower.NONE)
                {
					icon.gameObject.SetActive(true);
                    icon.SetPower(power);
                }
                else
                {
                    icon.gameObject.SetActive(false);
                }
            }
		}
	}

	public TimeSpan Time
	{
		set
		{
			// The first field is total minutes, so times over an hour still show as minutes.
			// 83,456 ms gives 01:23:45, where the last field is hundredths of a second from
			// integer division of the milliseconds by 10.
			m_TimeTextfield.text = string.Format("{0:00}:{1:00}:{2:00}", (int)value.TotalMinutes, value.Seconds, Mathf.RoundToInt(value.Milliseconds / 10));
		}
	}
}
