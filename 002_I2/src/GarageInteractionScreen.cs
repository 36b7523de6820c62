/*
 * Garage screen that loads its sound bank on Start and unloads it on destroy. It shows a
 * vehicle-finished celebration with the current vehicle's name and plays a sound. Back returns to
 * the garage's upgrade view.
 */
using UnityEngine;
using UnityEngine.UI;

public class GarageInteractionScreen : FrimaEngine.UIScreen {


	public string m_CelebrationSound;
	public FrimaEngine.SoundBankInfo m_SoundBankInfo ;
	public TMPro.TextMeshProUGUI m_VehicleName;
	public TMPro.TextMeshProUGUI m_TapToPlayText;
	public GameObject m_VehicleFinishedCelebration;

	// Use this for initialization
	void Start () {
	
		FrimaEngine.MonoSingleton<FrimaEngine.AudioManager>.Instance.LoadSoundBank (m_SoundBankInfo);

	}


	protected override void OnDestroy ()
	{
		// Pairs with the load in Start, so the bank lives only as long as this screen.
		FrimaEngine.MonoSingleton<FrimaEngine.AudioManager>.Instance.UnloadSoundBank (m_SoundBankInfo.m_RData);
	}


	public void PlayCelebration(){
		// The vehicle name and the completed text are both uppercased and split onto two lines.
		m_VehicleName.text = FrimaEngine.MonoSingleton<GarageManager>.Instance.CurrentVehiculeData.m_NameLocID.Text.ToUpper() +"\n " + FrimaEngine.MonoSingleton<GarageManager>.Instance.m_CompletedID.Text.ToUpper();

		m_VehicleFinishedCelebration.SetActive (true);
		FrimaEngine.MonoSingleton<FrimaEngine.AudioManager>.Instance.PlaySound(m_CelebrationSound);

	}
	#region BUTTON_CALLBACK

	public void BackButtonClick(){

		// Back switches the garage to its upgrade view instead of leaving the scene.
		FrimaEngine.MonoSingleton<GarageManager>.Instance.SwitchScreenToUpgradeView ();
	}


	#endregion

}
