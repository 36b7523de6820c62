/*
 * Shows the game version, plus the asset bundle version when bundles are active, in an overlay
 * that survives scene loads.
 */
using UnityEngine;
using TMPro;
using FrimaEngine;

public class GameVersionOverlay : UIScreen {


    private const string VERSION_FORMAT = "version: {0}";

    public TextMeshProUGUI m_VersionText;
    public TextMeshProUGUI m_BuildText;
	public TextMeshProUGUI m_AssetBundleVersion;

    // Use this for initialization
    void Start()
    {
        // Keeps the overlay across scene changes.
        DontDestroyOnLoad(this.gameObject);
        SetBuildType();
        UpdateVersionDisplay();
    }

    private void SetBuildType()
    {
        // The build label is always cleared.
        m_BuildText.text = string.Empty;
    }

    private void UpdateVersionDisplay()
    {
        m_VersionText.text = string.Format(VERSION_FORMAT, MonoSingleton<ApplicationManager>.Instance.GameVersion);
        if (MonoSingleton<AssetBundleManager>.Instance.AssetBundleActive) SetBundleVersion = ResourcesLoader.Instance.AssetBundleVersion;
    }
	
	/// <summary>
	/// Write-only property that prefixes the number with its label text.
	/// </summary>
	public int SetBundleVersion{
		set{
			m_AssetBundleVersion.text ="AssetBundleVersion: "+ value;
		}
	}
}
