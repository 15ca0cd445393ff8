/*
 * Binds the settings panel to stored preferences. Start sets the four toggles from
 * PlayerPrefsUtility. Each setter writes the new value back and then refreshes the running system:
 * Localisation reloads and the two labels are retranslated, or SoundFXPlayer rereads its data and
 * stops or resumes playback. The panel opens without an overlay, so it closes with
 * closeLastPanel(false).
 */
using UnityEngine;
using UnityEngine.UI;

public class SettingManager : MonoBehaviour 
{
	public Text soundText;
	public Text musicText;
	public Toggle soundTG;
	public Toggle musicTG;
	public Toggle englishTG;
	public Toggle russianTG;
	private PanelManager panelManager;

	// Use this for initialization
	void Start () 
	{
		panelManager = FindObjectOfType<PanelManager> ();
		soundTG.isOn = PlayerPrefsUtility.GetBool (RegistryManager.sound);
		musicTG.isOn = PlayerPrefsUtility.GetBool (RegistryManager.music);
		// A toggle is on only for an exact "EN" or "RU"; any other stored value leaves both
		// toggles off.
		englishTG.isOn = PlayerPrefsUtility.GetString (RegistryManager.localization) == "EN" ? true : false;
		russianTG.isOn = PlayerPrefsUtility.GetString (RegistryManager.localization) == "RU" ? true : false;
	}
	
	// Update is called once per frame
	void Update () 
	{
		
	}

	public void setRU()
	{
		PlayerPrefsUtility.SetString (RegistryManager.localization, "RU");
		Localisation.instance.loadLocalisation ("RU");
		// Only the sound and music labels are refreshed here.
		updateLang ();
	}

	public void setEN()
	{
		PlayerPrefsUtility.SetString (RegistryManager.localization, "EN");
		Localisation.instance.loadLocalisation ("EN");
		updateLang ();
	}

	public void setSound(bool val)
	{
		PlayerPrefsUtility.SetBool (RegistryManager.sound, val);
		SoundFXPlayer.instance.refreshData ();
		// Turning sound on resumes nothing here; turning it off calls stopAllSound.
		if (!val)
		{
			SoundFXPlayer.instance.stopAllSound ();
		}
	}

	public void setMusic(bool val)
	{
		PlayerPrefsUtility.SetBool (RegistryManager.music, val);
		SoundFXPlayer.instance.refreshData ();
		if (!val)
		{
			SoundFXPlayer.instance.stopAllSound ();
		}
		else
		{
			// Turning music on restarts the player's source.
			SoundFXPlayer.instance.source.Play ();
		}
	}

	public void updateLang()
	{
		soundText.text = Localisation.instance.localDictionary ["settings_sound"];
		musicText.text = Localisation.instance.localDictionary ["settings_music"];
	}

	public void openSettings()
	{
		// openPanel is what activates this object, so its Start may not have run yet; this lookup
		// makes sure panelManager is set.
		panelManager = FindObjectOfType<PanelManager> ();
		panelManager.openPanel (gameObject, true);
	}

	public void closeSettings()
	{
		// Closes the newest panel, which is this one only if nothing was opened after it.
		panelManager.closeLastPanel (false);
	}
}
