using UnityEngine;

/// <summary>
/// Cheat panel that unlocks knights and sets the party to a single chosen knight.
/// </summary>
public class KnightCheatsPanel : CheatSectionPanel {
	
	/// <summary>
	/// Unlocks the aaron.
	/// </summary>
	public void UnlockAaron() {
        FrimaEngine.MonoSingleton<ProgressionManager>.Instance.UnlockCharacter(EKnightType.Aaron);
    }
	
	/// <summary>
	/// Unlocks the axel.
	/// </summary>
    public void UnlockAxel() {
        FrimaEngine.MonoSingleton<ProgressionManager>.Instance.UnlockCharacter(EKnightType.Axl);
    }

	/// <summary>
	/// Unlocks the lance.
	/// </summary>
    public void UnlockLance() {
        FrimaEngine.MonoSingleton<ProgressionManager>.Instance.UnlockCharacter(EKnightType.Axl);
    }
	
	/// <summary>
	/// Unlocks the macy.
	/// </summary>
    public void UnlockMacy() {
        FrimaEngine.MonoSingleton<ProgressionManager>.Instance.UnlockCharacter(EKnightType.Macy);
    }
	
	/// <summary>
	/// Selects the aaron.
	/// </summary>
	public void SelectAaron() {
        // The knight is unlocked first, then ClearParty empties the party so it ends with only
        // this knight.
        UnlockAaron();
        FrimaEngine.MonoSingleton<ProgressionManager>.Instance.ClearParty();
        FrimaEngine.MonoSingleton<ProgressionManager>.Instance.AddPlayerToParty(EKnightType.Aaron);
    }

	/// <summary>
	/// Selects the axl.
	/// </summary>
    public void SelectAxl() {
        UnlockAxel();
        FrimaEngine.MonoSingleton<ProgressionManager>.Instance.ClearParty();
        FrimaEngine.MonoSingleton<ProgressionManager>.Instance.AddPlayerToParty(EKnightType.Axl);
    }
	/// <summary>
	/// Selects the clay.
	/// </summary>
    public void SelectClay() {
        // Clay is not unlocked here, so the party is set without changing Clay's unlock state.
        FrimaEngine.MonoSingleton<ProgressionManager>.Instance.ClearParty();
        FrimaEngine.MonoSingleton<ProgressionManager>.Instance.AddPlayerToParty(EKnightType.Clay);
    }

	/// <summary>
	/// Unlocks all knights.
	/// </summary>
    public void UnlockAllKnights() {
        // Goes through the single unlock methods, so any change to one of them carries over here.
        UnlockAxel();
        UnlockAaron();
        UnlockLance();
        UnlockMacy();
    }
}
