/*
 * Base flow for a scripted fight interruption. Launch puts the player's knight under max-priority
 * crowd control and shows the loading transition. When the transition screen finishes animating
 * in, Load runs, and a subclass calls LoadDone once it is ready. LoadDone hides the combat HUD and
 * the transition and then calls Run. Subclasses finish by calling EventDone, which raises
 * OnEventDone.
 */
using UnityEngine;
using FrimaEngine;

public class FightEvent : MonoBehaviour 
{
    public event System.Action OnEventDone;

    public virtual void Launch()
    {
        KnightController aKnight = MonoSingleton<CombatManager>.Instance.GetControlledKnight();
        aKnight.GetCrowdControlled(new CrowdControlledInfo("CutScene", null, ECrowdControlPriority.MAX));

        ScreenManager.OnScreenAnimationInDone += OnTransitionInDone;
        MonoSingleton<LoadingTransitionManager>.Instance.ShowTransition();
    }

    private void OnTransitionInDone(RData aRData, UIScreen aScreen)
    {
        // The handler is removed first so that this static event triggers Load only once per
        // Launch.
        ScreenManager.OnScreenAnimationInDone -= OnTransitionInDone;
        Load();
    }

    /// <summary>
    /// Ilya pas besoin forcement de loading
    /// </summary>
    public virtual void Load()
    {
    }

    public virtual void LoadDone()
    {
        MonoSingleton<UnityScreenManagerGame>.Instance.HideWidgetScreen(EScreen.CombatHUD);
        MonoSingleton<LoadingTransitionManager>.Instance.HideTransition();
        Run();
    }

    public virtual void Run()
    {
    }

    protected virtual void EventDone()
    {
        if (OnEventDone != null)
        {
            OnEventDone();
        }
    }
}
