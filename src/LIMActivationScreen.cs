/*
 * Runs the LIM activation flow: a disclaimer, then a login form whose credentials go to
 * NetworkManager.Login inside a coroutine. A failed login restores the form and shows a popup
 * through MainMenu for offline or wrong-password errors, or the fail window when no error code is
 * set. A successful login shows the success window with the expiry date from GlobalFlags.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections;

public   class LIMActivationScreen : MonoBehaviour {

	public MainMenu mainMenu;

	public GameObject disclaimer;
	public GameObject loginScreen;

	public GameObject successWindow;
	public MyText expire_output;
	public GameObject failWindow;
	public GameObject loadingWindow;

	public InputField userInput;
	public InputField passwordInput;

	public VerticalLayoutGroup disclaimerContent;

	private string user;
	private string passwd;


	// Use this for initialization
	void Start () {
		Reset ();
	}

	public void Forward () {
		disclaimer.SetActive (false);
		loginScreen.SetActive (true);

	}

	public void Login () {

		StartCoroutine ("LoginFormComms");

	}

	public void Reset () {

		disclaimer.SetActive (true);
		loginScreen.SetActive (false);

		failWindow.SetActive (false);
		successWindow.SetActive (false);

		// Re-enables every ContentSizeFitter under the disclaimer content each time the screen
		// resets.
		ContentSizeFitter[] list = disclaimerContent.GetComponentsInChildren <ContentSizeFitter>();
		foreach (var ele in list) {

			ele.enabled= true;

		}

	}

	void CheckError (NetErrors error ) {

		switch (error) {

		case NetErrors.OFFLINE:
			mainMenu.GeneratePopUp ("Niente connessione!", 20, "Ok", 30, false);
			break;
		case NetErrors.PASSWORD:
			mainMenu.GeneratePopUp ("Nome utente o password\nsbagliati!", 15, "Ok", 30, false);
			break;
		// NONE after a failed login means no specific cause was reported, so the generic fail
		// window is shown instead of a popup.
		case NetErrors.NONE:
			Fail ();
			break;
		}
	}

	IEnumerator LoginFormComms () {

		loadingWindow.SetActive (true);

		user = userInput.text;
		passwd = passwordInput.text;

		// LOGIN
		loginScreen.SetActive (false);

		NetErrors error = NetErrors.NONE;
		// The login call does not yield; it returns before the coroutine's first yield.
		if (!NetworkManager.Instance.Login (user, passwd, out error, true)) {
			loadingWindow.SetActive (false);
			loginScreen.SetActive (true);
			Debug.LogError ("Not Logged! " + error);

			CheckError (error);

			yield break;

		}



		yield return null;

		loadingWindow.SetActive (false);
		successWindow.SetActive (true);
		// Day, month and year are joined with slashes and no zero padding, e.g. day 5 and month 3
		// give "5/3/" followed by the year.
		expire_output.text = GlobalFlags.Instance.expireDate.Day.ToString () + "/" + GlobalFlags.Instance.expireDate.Month.ToString () + "/" + GlobalFlags.Instance.expireDate.Year.ToString ();



	}

	void Fail () {

		loginScreen.SetActive (false);
		failWindow.SetActive (true);

	}

	public void MainMenu () {
		SceneManager.LoadScene ("MainMenu");
	}

}
