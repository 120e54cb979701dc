/*
 * Slides three option buttons (music, sfx, vibration) out from the panel origin to configured
 * positions when the panel opens, and collapses them back when it closes. The music and sfx
 * buttons flip the mute flags held by AudioManager and show a barred overlay while muted; the
 * vibration button does the same with VibrationManager but is hidden at start. ToggleOptions flips
 * the open flag and restarts the slide coroutine, which snaps every button onto its final position
 * when it ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public   class InGameOptions : MonoBehaviour {

	public Button music;
	public GameObject musicBarred;

	public Button sfx;
	public GameObject sfxBarred;

	public Button vibration;
	public GameObject vibrationBarred;

	/// <summary>
	/// Open positions for music, sfx and vibration, in that order; at least three entries are read.
	/// </summary>
	[SerializeField] Vector3[] positions;

	bool options_open;
	[SerializeField] float open_time;

	// Use this for initialization
	void Start () {

		options_open = false;
		// The panel starts collapsed, with every button at the local origin.
		SetPositions (options_open);

		musicBarred.SetActive (AudioManager.Instance.isThemeMuted);
		sfxBarred.SetActive (AudioManager.Instance.isSFXMuted);

		vibration.gameObject.SetActive (false);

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

	public void ToggleOptions () {

		options_open = !options_open;
		// Started by name, so a toggle during motion stops the running cycle first.
		StopCoroutine ("OpenCloseCycle");
		StartCoroutine ("OpenCloseCycle");

	}

	void SetPositions (bool state) {

		music.transform.localPosition 		= state ? positions [0] : Vector3.zero;
		sfx.transform.localPosition		= 	state ? positions [1] : Vector3.zero;
		vibration.transform.localPosition	= state ? positions [2] : Vector3.zero;

	}


	IEnumerator OpenCloseCycle () {

		float t = 0f;

		if (!options_open) {

			// The loop ends on the music button's distance alone; sfx and vibration share the same
			// t and are snapped by SetPositions afterwards.
			while (Vector3.Distance (music.transform.localPosition, Vector3.zero) > 0.1f) {

				t += Time.deltaTime / open_time;

				music.transform.localPosition		= Vector3.Lerp (music.transform.localPosition, 	 Vector3.zero, t);
				sfx.transform.localPosition		= 	Vector3.Lerp (sfx.transform.localPosition, 		 Vector3.zero, t);
				vibration.transform.localPosition	= 	Vector3.Lerp (vibration.transform.localPosition, Vector3.zero, t);

				yield return null;

			}


		} else {

			while (Vector3.Distance (music.transform.localPosition, positions[0]) > 0.1f) {

				// t grows each frame while each Lerp starts from the current position, so the
				// motion eases in and speeds up toward the end.
				t += Time.deltaTime / open_time;

				music.transform.localPosition		= Vector3.Lerp (music.transform.localPosition, 		positions[0], t);
				sfx.transform.localPosition		= 	Vector3.Lerp (sfx.transform.localPosition, 		positions[1], t);
				vibration.transform.localPosition	= 	Vector3.Lerp (vibration.transform.localPosition,positions[2], t);

				yield return null;

			}


		}

		// Places every button exactly on its end state, since the loop stops within 0.1 units of
		// it.
		SetPositions (options_open);


	}

}
