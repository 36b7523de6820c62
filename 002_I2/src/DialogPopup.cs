/*
 * Plays a list of dialog lines one at a time in one of two side panels, typing out each line with
 * the speaker's localized name, portrait and optional voice clip. ShowDialog resets the state and
 * shows the first line. Update then reacts to each mouse release: it first finishes a line that is
 * still typing, and once the line is complete and a short delay has passed, it moves to the next
 * line. OnDialogDisplayCompleted fires when the last line has fully appeared, and OnDialogDone
 * fires when a click goes past it. Combat pause and resume hide the popup and later restore its
 * earlier visibility.
 */
using System;
using System.Collections.Generic;
using FrimaEngine;
using UnityEngine;

public class DialogPopup : UIScreen
{
    public event System.Action OnDialogDisplayCompleted; // Called when the dialog has completed displaying all of its text
    public event System.Action OnDialogDone;    // Called when the dialog has been completed & closed

    /// <summary>
    /// Minimum unscaled seconds since ShowDialog before a click may advance. The timer is not reset
    /// between lines, so only the start of a dialog is guarded.
    /// </summary>
    private const float TIME_BEFORE_CLOSE = 2.0f;

    /// <summary>
    /// Index 0 is the left panel and index 1 the right one, so PlayNextText needs both entries.
    /// </summary>
    public List<DialogPanel> DialogPanelList;

    //State!
    private bool mCurrentTextDone = false;
    private List<DialogTextData> mCurrentDialog;
    private int mCurrentDialogIndex = 0;
    private bool mIsDialopDisplayComplete = false;
    private DialogPanel mCurrentSelectedPanel = null;
    /// <summary>
    /// Speaker and side of the line on screen. They are kept so that a Both-direction line can
    /// decide whether to switch sides.
    /// </summary>
    private EDialogSpeaker mCurrentSpeaker = EDialogSpeaker.None;
    private EDialogDirection mCurrentDirection = EDialogDirection.None;

    private float m_TimerToClose = 0f;

    private void Awake()
    {
        // Pausing combat hides the popup and resuming restores it. OnDestroy removes these same
        // handlers, so the singleton does not keep calling a destroyed popup.
        MonoSingleton<CombatManager>.Instance.GamePaused += QuickHide;
        MonoSingleton<CombatManager>.Instance.GameResumed += QuickShow;
    }

    protected override void OnDestroy()
    {
        MonoSingleton<CombatManager>.Instance.GamePaused -= QuickHide;
        MonoSingleton<CombatManager>.Instance.GameResumed -= QuickShow;
    }

    private static string PORTRAIT_NAME_FORMAT = "UiPict{0}_Ui";
    private static string KNIGHT_PORTRAIT_NAME_FORMAT = "UiKnightPict{0}_Ui";
    /// <summary>
    /// Puts the enum member's name into the pattern, so a speaker member named X gives
    /// "UiPictX_Ui".
    /// </summary>
    public static string GetPortraitSpriteName(EDialogSpeaker aSpeaker)
    {
        return string.Format(PORTRAIT_NAME_FORMAT, aSpeaker.ToString());
    }

    public static string GetPortraitSpriteName(EKnightType aSpeaker)
    {
        string format = KNIGHT_PORTRAIT_NAME_FORMAT;
        return string.Format(format, aSpeaker.ToString());
    }

    /// <summary>
    /// aDialog must hold at least one line, because PlayNextText reads index 0 straight away.
    /// </summary>
    public void ShowDialog(List<DialogTextData> aDialog)
    {
        m_TimerToClose = 0f;
        mCurrentDialogIndex = 0;
        mCurrentDialog = aDialog;
        gameObject.SetActive(true);
        PlayNextText();

        if (TutorialManager.Instance.IsTutorialActive)
        {
            AnalyticsManager.Instance.BeginLogEvent(AnalyticsEvent.TutorialDialog);
        }
    }

    #region Hide/Show

    public void HideDialog()
    {
        // Rewinds and hides the panel and forgets the speaker and side, so the next dialog picks
        // its side from scratch.
        if (mCurrentSelectedPanel != null)
        {
            mCurrentSelectedPanel.m_Typewritter.ResetToBeginning();
            mCurrentSelectedPanel.m_NextTriangle.SetActive(false);
            mCurrentSelectedPanel.gameObject.SetActive(false);

            mCurrentSelectedPanel = null;
            mCurrentSpeaker = EDialogSpeaker.None;
            mCurrentDirection = EDialogDirection.None;
        }
        gameObject.SetActive(false);
        mCurrentSelectedPanel = null;

        if (TutorialManager.Instance.IsTutorialActive)
        {
            string[] dialogParameters;
            AnalyticsManager.Instance.CreateParameterArray(3, out dialogParameters);
            AnalyticsManager.Instance.SetupParameter("Duration", AnalyticsManager.Instance.GetEventDuration(AnalyticsEvent.TutorialDialog).ToString(), 2, ref dialogParameters);
            AnalyticsManager.Instance.SetupParameter("Tutorial Step ID", TutorialManager.Instance.GetCurrentSubStep().ToString(), 3, ref dialogParameters);
            AnalyticsManager.Instance.EndLogEventWithParameters(AnalyticsEvent.TutorialDialog, dialogParameters);
        }
    }

    private bool m_WasActive;
    public void QuickHide()
    {
        // Remembers whether the popup was visible when the game paused, so QuickShow does not
        // reveal a popup that was already hidden.
        m_WasActive = gameObject.activeInHierarchy;
        gameObject.SetActive(false);
    }

    public void QuickShow()
    {
        if (mCurrentSelectedPanel != null)
        {
            mCurrentSelectedPanel.gameObject.SetActive(m_WasActive);
        }
        gameObject.SetActive(m_WasActive);
    }

    #endregion

    private void PlayNextText()
    {
        if(mCurrentSelectedPanel!=null)
        mCurrentSelectedPanel.gameObject.SetActive(false);

        

        // A Both line switches sides when the speaker changes and stays on the current side when
        // the same speaker continues. For example, speakers A, B, B, starting with no side, give
        // Left, Right, Right.
        if (mCurrentDialog[mCurrentDialogIndex].DialogDirection == EDialogDirection.Both)
        {
            //Try registering it using speaker
            if (mCurrentSpeaker != mCurrentDialog[mCurrentDialogIndex].Speaker)
            {
                // Only a current Left switches to Right. None or Right switches to Left, so the
                // first Both line of a dialog goes left.
                if(mCurrentDirection == EDialogDirection.Left)
                {
                    mCurrentDirection = EDialogDirection.Right;
                    mCurrentSelectedPanel = DialogPanelList[1];
                }
                else
                {
                    mCurrentDirection = EDialogDirection.Left;
                    mCurrentSelectedPanel = DialogPanelList[0];
                }
            }

            // Rebuilds the panel from the side, which also covers the same-speaker case where the
            // branch above was skipped.
            mCurrentSelectedPanel = mCurrentDirection == EDialogDirection.Right ? DialogPanelList[1] : DialogPanelList[0];
            
        }
        else
        {
            // Explicit directions are used as given: Left takes panel 0 and any other value takes
            // panel 1. The side is stored for a following Both line.
            mCurrentSelectedPanel = mCurrentDialog[mCurrentDialogIndex].DialogDirection == EDialogDirection.Left ? DialogPanelList[0] : DialogPanelList[1];
            mCurrentDirection = mCurrentDialog[mCurrentDialogIndex].DialogDirection;
        }

        mCurrentSelectedPanel.gameObject.SetActive(true);
        mCurrentSpeaker = mCurrentDialog[mCurrentDialogIndex].Speaker;
        mCurrentSelectedPanel.m_NextTriangle.SetActive(false);
        mCurrentTextDone = false;
        string strToLoc = mCurrentDialog[mCurrentDialogIndex].m_LocID.Text;
        if (!string.IsNullOrEmpty(strToLoc))
        {
            mCurrentSelectedPanel.m_MessageLabel.text = strToLoc;
        }

        // Looks up the name under "Cutscene/Character/" plus the enum name, and falls back to the
        // raw enum name when no translation comes back.
        string tLocStr = I2.Loc.LocalizationManager.GetTermTranslation("Cutscene/Character/" + mCurrentDialog[mCurrentDialogIndex].Speaker.ToString());
        if (!string.IsNullOrEmpty(tLocStr))
        {
            mCurrentSelectedPanel.m_NameLabel.text = tLocStr;
        }
        else
        {
            mCurrentSelectedPanel.m_NameLabel.text = mCurrentDialog[mCurrentDialogIndex].Speaker.ToString();
        }
        
        mCurrentSelectedPanel.m_Speaker.sprite = UnityEngine.Resources.Load<Sprite>("Combat/UI/Portraits/" + GetPortraitSpriteName(mCurrentDialog[mCurrentDialogIndex].Speaker));

        mCurrentSelectedPanel.m_Typewritter.Show();
        mIsDialopDisplayComplete = false;
        var audioToPlay = mCurrentDialog[mCurrentDialogIndex].AudioToPlay;
        if(!string.IsNullOrEmpty(audioToPlay))
        {
            var soundBank2LoadAsync = mCurrentDialog[mCurrentDialogIndex].m_SoundBankToLoadAsync;
            // The bank path is rewritten for the current language and made relative to Resources.
            // For example, "Assets/Resources/VO/en-US/Bank.prefab" with language code "fr" becomes
            // "VO/fr/Bank", which is then loaded along with the clip.
            if(!string.IsNullOrEmpty(soundBank2LoadAsync))
            {
                var adjustedSoundBank = soundBank2LoadAsync.Replace("en-US", I2.Loc.LocalizationManager.CurrentLanguageCode );
                adjustedSoundBank = adjustedSoundBank.Replace("Assets/Resources/", string.Empty);
                adjustedSoundBank = adjustedSoundBank.Replace(".prefab", string.Empty);
                var loc_AudioBank = RData.FromPath(adjustedSoundBank, typeof(GameObject));
                MonoSingleton<GameAudioManager>.Instance.PlayVOAsync(audioToPlay, VOType.DialogVO, loc_AudioBank);
            }
            else
            {
                MonoSingleton<GameAudioManager>.Instance.PlayVO(audioToPlay, VOType.DialogVO);
            }
        }
    }

    public void OnTypewritterDone()
    {
        mCurrentTextDone = true;
    }

    private void Update()
    {
        // Unscaled time keeps the delay counting while the game's time scale is reduced or paused.
        m_TimerToClose += UnityEngine.Time.unscaledDeltaTime;
        if (Input.GetMouseButtonUp(0))
        {
            // A click on a line that is still typing completes it at once. A click on a finished
            // line advances only after TIME_BEFORE_CLOSE seconds since ShowDialog; before that it
            // is ignored.
            if (mCurrentTextDone || mCurrentSelectedPanel.m_Typewritter.IsDone)
            {
                if (m_TimerToClose > TIME_BEFORE_CLOSE)
                {
                    // Going past the last line raises OnDialogDone, but the popup stays visible
                    // until HideDialog is called.
                    mCurrentDialogIndex++;
                    //No more text
                    if (mCurrentDialogIndex >= mCurrentDialog.Count)
                    {
                        if (OnDialogDone != null)
                            OnDialogDone();
                    }
                    else
                    {
                        PlayNextText();
                    }
                }
            }
            else
            {
                mCurrentSelectedPanel.m_NextTriangle.SetActive(true);
                mCurrentSelectedPanel.m_Typewritter.Finish();
                OnTypewritterDone();
            }

        }

        // Runs every frame while a finished line is shown and displays the next indicator. On the
        // last line it also raises OnDialogDisplayCompleted once; with 3 lines, that happens when
        // index 2 finishes typing.
        if(mCurrentSelectedPanel != null && mCurrentSelectedPanel.m_Typewritter.IsDone && !mIsDialopDisplayComplete)
        {
            mCurrentSelectedPanel.m_NextTriangle.SetActive(true);
            if (mCurrentDialogIndex == mCurrentDialog.Count - 1)
            {
                mIsDialopDisplayComplete = true;
                if (OnDialogDisplayCompleted != null)
                    OnDialogDisplayCompleted();
            }
        }
    }

}
