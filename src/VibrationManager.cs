using UnityEngine;

/// <summary>
/// Kept across scene loads so the vibration setting persists between scenes.
/// </summary>
public class VibrationManager : Singleton<VibrationManager> {

	private bool _vibration_disabled;

	public bool isVibrationDisabled {
		get {
			return _vibration_disabled;
		}
	}

	void Awake() {
		DontDestroyOnLoad (gameObject);
		// Read back the way AudioManager reads its mute settings: only "True" disables.
		_vibration_disabled = FileHandler.HasKey ("VibrationDisabled") && FileHandler.GetString ("VibrationDisabled") == "True";
	}

	public void DisableVibration(bool state){
		_vibration_disabled = state;
		FileHandler.SetString ("VibrationDisabled", state.ToString());
	}

	/// <summary>
	/// Every pattern is one vibration of the device; nothing happens while vibration is disabled.
	/// </summary>
	public void PlayPattern(VibrationPattern pattern){
		if (!_vibration_disabled) {
			Handheld.Vibrate ();
		}
	}
}
