/*
 * Blocks input with the GameBlocker widget while the level-up animation plays; OnAnimationFinish
 * removes the blocker and hides this screen.
 */
using UnityEngine;
using FrimaEngine;

public class LevelUpScreen : UIScreen {
    public Animator m_Animator;

	// Use this for initialization
	void Start() {
        UnityScreenManagerGame.Instance.ShowWidgetScreen(EScreen.GameBlocker);
        m_Animator.SetTrigger("IsLevelUp");
	}

    public void OnAnimationFinish() {
        UnityScreenManagerGame.Instance.HideWidgetScreen(EScreen.GameBlocker);
        UnityScreenManagerGame.Instance.HideWidgetScreen(this);
    }
}
