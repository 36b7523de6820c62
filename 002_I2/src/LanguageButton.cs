/*
 * Button for choosing a language that reports its languageCode to the assigned LanguagesScreen
 * when clicked. While Selected is true, the button is not interactable and its label turns white.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(ButtonIgloo))]
public class LanguageButton : MonoBehaviour
{
	public string languageCode = string.Empty;
        
    ButtonIgloo mButton;
    Text mText;
    bool mSelected = false;

    public LanguagesScreen LanguageScreen
    {
        get;
        set;
    }

    public bool Selected 
    {
        get { return mSelected; }
        set 
        {
            // Only a change of value touches the button and label, so setting the same value again
            // does nothing. This relies on mButton having been found in Awake.
            if (value != mSelected)
            {                
                mSelected = value;

                mButton.interactable = !mSelected;
                if(mText != null)
                {
                    if(mSelected)
                    {
                        mText.color = Color.white;     
                    }
                    else
                    {
                        mText.color = Color.black;
                    }
                }
            }             
        }
    }

    public void Awake()
    {
        mButton = GetComponent<ButtonIgloo>();
        mText = GetComponentInChildren<Text>();
            
        // The click handler is attached in Awake, once per component, and does nothing until
        // LanguageScreen is assigned.
        UnityEngine.Events.UnityAction listener = new UnityEngine.Events.UnityAction(OnClick);
        mButton.onClick.AddListener( listener );
    }

    void OnClick()
    {
        // When no screen is assigned, clicks are ignored.
        if (LanguageScreen != null)
        {
            LanguageScreen.OnLanguageClick(languageCode);
        }
    }
}
