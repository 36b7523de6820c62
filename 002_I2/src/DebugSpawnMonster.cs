/*
 * Debug screen that clones its "Button" child once per enemy type 1 through 31, lays the copies
 * out in a grid and gives each a keyboard shortcut. SpawnMonster creates the chosen enemy at the
 * current combat zone's center, or at the controlled knight when there is no zone. Destroying the
 * screen restores time scale 1 and resumes combat if a combat manager exists.
 */
using System;
using UnityEngine;
using FrimaEngine;
using TMPro;
using UnityEngine.EventSystems;

public class DebugSpawnMonster : UIScreen
{
    private GameObject m_ButtonBase;

    private int m_ButtonCount;
    private int m_Row;
    private KeyCode m_KeyboardShortcut = KeyCode.A;

	private void Start()
	{
	    m_ButtonBase = transform.FindChild("Button").gameObject;

		for(int i = 1; i < 32; ++i)
		{
			AddButton((EEnemy)i);
		}
	}

    protected override void OnDestroy()
    {
        Time.timeScale = 1.0f;
        if (MonoSingleton<CombatManager>.IsInstantiated)
        {
            MonoSingleton<CombatManager>.Instance.OnGameResumed();
        }
        base.OnDestroy();
    }

	public void UnpauseGame()
	{
        MonoSingleton<UnityScreenManagerGame>.Instance.HideWidgetScreen(this);
	}

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            MonoSingleton<UnityScreenManagerGame>.Instance.HideWidgetScreen(this);
        }
    }

    public void OnMonsterClick(PointerEventData aEvent)
    {
    }

	private void AddButton(EEnemy aType)
	{
		m_ButtonCount++;

	    // Columns hold five buttons: count 7 gives row 1, so x is 350, and slot 2, so y is -300.
	    m_Row = (int) Math.Floor(m_ButtonCount/5d);

        GameObject lButtonObject = Instantiate<GameObject>(m_ButtonBase);
		lButtonObject.transform.SetParent(m_ButtonBase.transform.parent);
		lButtonObject.transform.localScale = Vector3.one;
		// Labels read as the class name followed by the shortcut, such as "Name (A)".
		lButtonObject.GetComponentInChildren<TextMeshProUGUI>().text = (EEnemyMap.GetValue(aType).target as CharacterData).m_CharacterClassName + " (" +  m_KeyboardShortcut +")";
        lButtonObject.transform.localPosition = m_ButtonBase.transform.localPosition + new Vector3(m_Row * 350, m_ButtonCount % 5 * -150, 0);


		DebugSpawnMonsterButton lButton = lButtonObject.GetComponent<DebugSpawnMonsterButton>();
		lButton.m_Enemy = aType;
		lButton.m_KeyboardShortCut = m_KeyboardShortcut;
        // Shortcuts run A to Z for the first 26 enemies, then continue from Keypad0 for the
        // remaining five.
        m_KeyboardShortcut = m_KeyboardShortcut + 1;

        if (m_KeyboardShortcut == KeyCode.Z + 1)
        {
            m_KeyboardShortcut = KeyCode.Keypad0;
        }
    }

	public void SpawnMonster(EEnemy aEnemyData)
    {
        KnightController lKnight = MonoSingleton<CombatManager>.Instance.GetControlledKnight();
        Vector3 lSpawnPosition = lKnight.transform.position;

        if (MonoSingleton<EnemySpawnManager>.Instance.GetCurrentCombatZone() != null)
        {
            lSpawnPosition = MonoSingleton<EnemySpawnManager>.Instance.GetCurrentCombatZone().m_Center.transform.position;
        }

        MonoSingleton<EnemySpawnManager>.Instance.CreateEnemy(aEnemyData, lSpawnPosition, null, false, true, true, true);
	}
}
