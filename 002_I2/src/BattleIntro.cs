/*
 * Shows the combat start banner: Play activates the screen and fills the localized texts, and
 * AnimationEnd hides it again.
 */
using UnityEngine;
using UnityEngine.UI;
using FrimaEngine;
using I2.Loc;
using TMPro;

//On appelle la fonction de cette classe lorsque le combat commence
public class BattleIntro : UIScreen
{
	public TextMeshProUGUI m_BattleText;
	public TextMeshProUGUI m_FightText;
	public Animator m_Animator;

	public void Play()
	{
		this.gameObject.SetActive( true );

		// Zones with infinite spawning show no battle number; otherwise it is FightDoneCount + 1,
		// so the first fight reads as 1.
		if ( MonoSingleton<EnemySpawnManager>.Instance.GetCurrentCombatZone().m_InfiniteSpawnEnemy )
		{
			m_BattleText.text = string.Empty;
		}
		else
		{
			m_BattleText.text = string.Format( LocalizationManager.GetTermTranslation( "BattleStart/BATTLE" ) , 
			                                   MonoSingleton<EnemySpawnManager>.Instance.FightDoneCount + 1 );
		}
		
		m_FightText.text = LocalizationManager.GetTermTranslation( "BattleStart/FIGHT" );
	}
	
	public void AnimationEnd()
	{
		this.gameObject.SetActive( false );
	}
}
