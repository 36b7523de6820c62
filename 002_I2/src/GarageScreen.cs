/*
 * Lets the player browse the vehicles of unlocked knights and see each part's build state. Start
 * collects the unlocked knight types among Lance, Macy and Clay into a local list, wires the part
 * panels and events, then shows the vehicle at GarageManager's stored index. That index is shared
 * with GarageManager and indexes the local list. Previous and next wrap around the list, and every
 * display redraws all panels from the vehicle's parts and saved progression.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

using FrimaEngine;
using TMPro;
using UnityEngine.UI;

public class GarageScreen : UIScreen {

	public TextMeshProUGUI VehiculeName;
	public TextMeshProUGUI Description;

	public List<VehiculePartPanel> m_PanelPart;

	public Button m_PreviousVehicle;
	public Button m_NextVehicle;

	public ButtonIgloo m_BackButton;

	private VehiculeData mCurrentVehiculeDisplayed;
	private VehiculeProgression mCurrentVehiculeProgression;
    private List<EKnightType> mTypeKnightList = new List<EKnightType>();


	void Start () {
		MonoSingleton<UnityScreenManagerGame>.Instance.HideTransition ();

        

        // The list follows enum declaration order, so index 0 is the first unlocked of the three
        // in that order.
        foreach (EKnightType type in Enum.GetValues(typeof(EKnightType)))
        {
            if(MonoSingleton<ProgressionManager>.Instance.IsKnightTypeUnlocked(type)
                && (type==EKnightType.Lance || type == EKnightType.Macy || type ==EKnightType.Clay)){
                
                mTypeKnightList.Add(type);
            }
        }
		// With one vehicle or none, both arrow buttons are disabled.
		bool flag = mTypeKnightList.Count > 1;
		m_PreviousVehicle.interactable = flag;
		m_NextVehicle.interactable = flag;
		for (int j = 0; j < m_PanelPart.Count; j++) {
			// Each panel stores its position so that its build click reports it back.
			m_PanelPart [j].m_Index = j;
			m_PanelPart [j].ButtonBuildClicked += OnButtonBuildClicked;
		}

		// Every panel is redrawn when GarageManager reports a built part.
		MonoSingleton<GarageManager>.Instance.PartBuilded += UpdateDisplayPart;

		DisplayVehicule (MonoSingleton<GarageManager>.Instance.m_CurrentVehicleIndex);

		MonoSingleton<InputManager>.Instance.OnBackButtonPressed += BackButtonClick;

	}

	protected override void OnDestroy(){
		MonoSingleton<InputManager>.Instance.OnBackButtonPressed -= BackButtonClick;
		for (int i = 0; i < m_PanelPart.Count; i++) {
			m_PanelPart [i].ButtonBuildClicked -= OnButtonBuildClicked;
		}
		// Unsubscribes only when the GarageManager singleton still exists.
		if(MonoSingleton<GarageManager>.IsInstantiated)
		{
			MonoSingleton<GarageManager>.Instance.PartBuilded-= UpdateDisplayPart;
		}
		base.OnDestroy ();

	}
	#region BUTTON_CALLBACK
	public void DisplayPreviousVehiculeClick(){

		for (int i = 0; i < m_PanelPart.Count; ++i) {
			// Panels are cleaned before the next vehicle draws into them.
			m_PanelPart [i].Clean ();
		}
                int index = MonoSingleton<GarageManager>.Instance.m_CurrentVehicleIndex;
                // Wraps backwards: with three vehicles, index 0 becomes 2.
                index = index == 0 ? mTypeKnightList.Count - 1 : index - 1;
                // Stored on GarageManager before drawing, because DisplayPart reads the index from
                // there.
                MonoSingleton<GarageManager>.Instance.m_CurrentVehicleIndex = index;

                DisplayVehicule(index);
	}


	public void DisplayNextVehiculeClick(){

		for (int i = 0; i < m_PanelPart.Count; ++i) {
			m_PanelPart [i].Clean ();
		}
                int index = MonoSingleton<GarageManager>.Instance.m_CurrentVehicleIndex;
                // Wraps forwards: with three vehicles, index 2 becomes 0.
                index = index + 1 == mTypeKnightList.Count ? 0 : index + 1;
                MonoSingleton<GarageManager>.Instance.m_CurrentVehicleIndex = index;

                DisplayVehicule(index); 
	}


	public void BackButtonClick()
    {
        if (m_BackButton.interactable)
        {
            if (!ScreenManager.Instance.ContainsScreen(EScreenMap.GetValue(EScreen.Loading).m_Screen)
            && !MonoSingleton<VideoPlaybackManager>.Instance.IsPlaying)
            {
                // Unsubscribes before leaving, so a second press does not repeat the scene change.
                MonoSingleton<InputManager>.Instance.OnBackButtonPressed -= BackButtonClick;
                MonoSingleton<UnityScreenManagerGame>.Instance.GoToPreviousScene();
                MonoSingleton<SaveManager>.Instance.SaveGameData();
            }
        }
	}

	public void ScanButtonClick(){
		MonoSingleton<UnityScreenManagerGame>.Instance.ChangeLevel(EScene.ShieldScanner, true, null, true, false, true);
		MonoSingleton<SaveManager>.Instance.SaveGameData();
	}

	#endregion

	#region Display
	private void UpdateDisplayPart(VehiculePart aVehiculePart){

		// Redraws every panel for the vehicle at the shared index, using its latest progression.
		EKnightType knightType = mTypeKnightList[MonoSingleton<GarageManager>.Instance.m_CurrentVehicleIndex];
		
		VehiculeProgression vehiculeProgression = ProgressionManager.GarageProgressionManager.GetVehiculeProgressionByKnight(knightType);
		for (int j = 0; j < m_PanelPart.Count; j++) {

			// Panel j shows part j, so the vehicle needs at least as many parts as there are
			// panels.
			VehiculePart vehiculePart = mCurrentVehiculeDisplayed.m_VehiculePart[j];

			VehiculePartProgression partProgression = vehiculeProgression.GetPartProgressionByVehiclePartType(vehiculePart.PartType);
			m_PanelPart[j].DisplayPart(mCurrentVehiculeDisplayed.KnightType, vehiculePart, partProgression);

		}

	}

	private void OnButtonBuildClicked(VehiculePart aVehiculePart, int aIndex){
		
		// Records the panel position on the part before GarageManager switches to the build view.
		aVehiculePart.m_IndexInArray = aIndex;
		MonoSingleton<GarageManager>.Instance.SwitchScreenToBuild (aVehiculePart);
	}

	void DisplayVehicule(int aIndex){

        // The progression stored here comes from the GarageProgression instance; DisplayPart looks
        // it up again through GarageProgressionManager.
        mCurrentVehiculeDisplayed = MonoSingleton<VehiculeManager>.Instance.GetVehiculeDataByKnightType(mTypeKnightList[aIndex]);
        mCurrentVehiculeProgression = MonoSingleton<ProgressionManager>.Instance.GarageProgression.GetVehiculeProgressionByKnight(mTypeKnightList[aIndex]);

		VehiculeName.text = mCurrentVehiculeDisplayed.m_NameLocID.Text;
		Description.text = mCurrentVehiculeDisplayed.m_DescriptionLocID.Text;


		DisplayPart ();

		MonoSingleton<GarageManager>.Instance.DisplayVehicule (mCurrentVehiculeDisplayed);
    }

	private void DisplayPart(){
		
		// Reads the shared index rather than aIndex; both callers store the index before calling
		// DisplayVehicule, so the two match.
		EKnightType knightType = mTypeKnightList[MonoSingleton<GarageManager>.Instance.m_CurrentVehicleIndex];
		
		
		VehiculeProgression vehiculeProgression = ProgressionManager.GarageProgressionManager.GetVehiculeProgressionByKnight(knightType);
		for (int j = 0; j < m_PanelPart.Count; j++) {

			VehiculePart vehiculePart = mCurrentVehiculeDisplayed.m_VehiculePart[j];

			VehiculePartProgression partProgression = vehiculeProgression.GetPartProgressionByVehiclePartType(vehiculePart.PartType);
			m_PanelPart[j].DisplayPart(mCurrentVehiculeDisplayed.KnightType, vehiculePart, partProgression);

		}
	}


	#endregion
}
