/*
 * Plays a click sound for a UI Button, or a negation sound when ButtonIsActive is false. When the
 * button turns non-interactable, an EventTrigger is added so clicks on the disabled button still
 * play the negation sound, and it is destroyed once the button is interactable again.
 */
using UnityEngine;

using UnityEngine.EventSystems;
using UnityEngine.UI;


/// <summary>
/// Update also runs in the editor, hence the Application.isPlaying check before triggers are
/// touched.
/// </summary>
[ExecuteInEditMode]
public class PlaySoundOnClick : MonoBehaviour 
{
	public ESFX m_SoundToPlay;
	public ESFX m_NegationSoundToPlay = ESFX.NegationButtonClick;
	public Button ButtonToTrigger;
    public bool ButtonIsActive = true;

	/// <summary>
	/// Starts true, so a button that begins non-interactable gets its trigger on the first played
	/// frame.
	/// </summary>
	private bool m_LasteInteractableState = true;
	public bool m_DontApplyEventTrigger;
	// Use this for initialization
	void Start ()
	{
		if(ButtonToTrigger == null)
		{
			ButtonToTrigger = GetComponent<Button>();
		}

		if(ButtonToTrigger != null)
		{
			ButtonToTrigger.onClick.AddListener(OnClick);
		}
	}

	public void Update()
	{
		if(ButtonToTrigger != null && Application.isPlaying)
		{
			if(m_LasteInteractableState != ButtonToTrigger.IsInteractable())
			{
				// With m_DontApplyEventTrigger set, no trigger is added, and any interactable
				// change only runs RemoveEventTrigger.
				if(m_LasteInteractableState && !m_DontApplyEventTrigger){
					//On deactive, remplace par un event trigger
					AddEventTrigger();
				}else{
					//On reactive, detruit l'eventTrigger
					RemoveEventTrigger();
				}
			}
			
			m_LasteInteractableState = ButtonToTrigger.IsInteractable();
		}
	}

    void OnClick()
    {
        // The breadcrumb uses the button's name, so it needs the button that Start found.
        CrittercismManager.Instance.LoggingBreadcrumbs(CrittercismManager.Instance.m_ButtonBC + ButtonToTrigger.name);
        if (ButtonIsActive)
        {
            if (m_SoundToPlay != ESFX.None)
            {
                FrimaEngine.MonoSingleton<FrimaEngine.AudioManager>.Instance.PlaySound(m_SoundToPlay.ToString(), 1f, 0f, 0f);
            }
        }
        else
        {
            if (m_NegationSoundToPlay != ESFX.None)
            {
                FrimaEngine.MonoSingleton<FrimaEngine.AudioManager>.Instance.PlaySound(m_NegationSoundToPlay.ToString(), 1f, 0f, 0f);
            }
        }
    }

    public void OnNegativeClick(BaseEventData baseEvent)
    {
        CrittercismManager.Instance.LoggingBreadcrumbs(CrittercismManager.Instance.m_ButtonBC + ButtonToTrigger.name);
        if (m_NegationSoundToPlay != ESFX.None)
        {
            FrimaEngine.MonoSingleton<FrimaEngine.AudioManager>.Instance.PlaySound(m_NegationSoundToPlay.ToString(), 1f, 0f, 0f);
        }
    }

	void OnDestroy()
	{
		RemoveEventTrigger();
	}
	
	private void RemoveEventTrigger()
	{
		// Destroys any EventTrigger on the object, including one this script did not add.
		EventTrigger t = GetComponent<EventTrigger>();
		if(t != null)
			Destroy(t);
	}
	
	private void AddEventTrigger()
	{
		EventTrigger t = GetComponent<EventTrigger>();
		// An EventTrigger already on the object is left as it is, with no negation entry added.
		if(t == null)
		{
			t = gameObject.AddComponent<EventTrigger>();
			
			if(t.delegates == null)
				t.delegates = new System.Collections.Generic.List<EventTrigger.Entry>();
			
			EventTrigger.Entry entry = new EventTrigger.Entry();
			// A pointer click on the disabled button routes to OnNegativeClick.
			entry.eventID =  EventTriggerType.PointerClick;
			
			entry.callback = new EventTrigger.TriggerEvent();
			entry.callback.AddListener(OnNegativeClick);
			
			t.delegates.Add(entry);
		}
	}
}
