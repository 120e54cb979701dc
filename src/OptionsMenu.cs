/*
 * Main-menu options screen: toggles music and sfx mute through AudioManager, loads the credits
 * scene, opens the user list and a privacy page, and switches or activates LIM. The LIM button
 * label follows GlobalFlags. Once LIM is activated, the label offers to turn LIM off or on
 * according to its current state; otherwise it offers activation, which hands over to
 * LIMActivationScreen and hides this menu.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public   class OptionsMenu : MonoBehaviour {

	public Button music;
	public GameObject musicBarred;

	public Button sfx;
	public GameObject sfxBarred;

	public Button vibration;
	public GameObject vibrationBarred;

	public MainMenu mainMenu;

	public GameObject credits;

	public MyText limButtonText;
	public Button limButton;
	public GameObject LIMScreen;

	// Use this for initialization
	void Start () {

		musicBarred.SetActive (AudioManager.Instance.isThemeMuted);
		sfxBarred.SetActive (AudioManager.Instance.isSFXMuted);

		// The vibration button is hidden at start, as in the in-game options.
		vibration.gameObject.SetActive (false);

		if (GlobalFlags.Instance.LIM_Activated) {
			if (GlobalFlags.Instance.LIM) {
				limButtonText.text = "LIM Off";
			} else {
				limButtonText.text = "LIM on";
			}
		} else {
			limButtonText.text = "Attiva LIM";
		}

	}

	public void SetMusic () {

		AudioManager.Instance.MuteTheme (!AudioManager.Instance.isThemeMuted);

		musicBarred.SetActive (AudioManager.Instance.isThemeMuted);

	}

	public void SetSFX() {

		AudioManager.Instance.MuteSFX (!AudioManager.Instance.isSFXMuted);

		sfxBarred.SetActive (AudioManager.Instance.isSFXMuted);

	}

	public void SetVibration () {

		VibrationManager.Instance.DisableVibration (!VibrationManager.Instance.isVibrationDisabled);

		vibrationBarred.SetActive (VibrationManager.Instance.isVibrationDisabled);

	}

	public void Credits () {

		SceneManager.LoadScene ("Credits");

	}

    public void Users () {
		// Users are blocked only while LIM is on and expired; the popup is shown instead of the
		// switch to the user menu.
		if (GlobalFlags.Instance.LIM && GlobalFlags.Instance.isExpired ()) {
			mainMenu.GeneratePopUp ("Licenza scaduta!", 20, "Ok", 30, false);
			return;
		}

        mainMenu.optionsMenu.SetActive(false);
        mainMenu.userMenu.SetActive(true);
		mainMenu.userMenu.GetComponent <UserMenu> ().Fill (NetworkManager.Instance.GetUsers,false);
		// Records this menu as the caller on the user menu's ScreenBack.
		mainMenu.userMenu.GetComponent <ScreenBack> ().caller = gameObject;

	}

	public void Privacy () {

		Application.OpenURL ("http://www.iubenda.com/privacy-policy/PRIVACY_POLICY_ID");

	}

	public void ActivateLIM () {
		if (GlobalFlags.Instance.LIM_Activated) {
			GlobalFlags.Instance.ToggleLim ();
			// The label is read after toggling, so it names the next action: "LIM Off" while LIM
			// is on.
			if (GlobalFlags.Instance.LIM) {
				limButtonText.text = "LIM Off";
			} else {
				limButtonText.text = "LIM on";
			}
		} else {
			LIMScreen.SetActive (true);
			// Reset returns the activation screen to its disclaimer, with both result windows
			// hidden.
			LIMScreen.GetComponent <LIMActivationScreen> ().Reset ();
			gameObject.SetActive (false);
		}
	}

}
