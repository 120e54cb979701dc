/*
 * Plays game audio through two AudioSources, one for background themes and one for sound effects.
 * Each clip is picked by casting a Sound value to an index into the clips array. Mute flags for
 * both channels are read from FileHandler in Awake, applied to the sources, and written back
 * whenever they change. PlaySound sends each Sound to the right source. Some sounds start a
 * coroutine that plays an effect to its end before a queued theme begins.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections;

public class AudioManager : Singleton<AudioManager> {
	[SerializeField] private AudioSource theme_player, sfx_player;

	/// <summary>
	/// Must be ordered to match the Sound enum, because clips[(int)sound] indexes it directly; an
	/// array shorter than the enum throws IndexOutOfRangeException.
	/// </summary>
	[SerializeField] private AudioClip[] clips;

	private bool _theme_muted, _sfx_muted;

	public bool isThemeMuted {
		get {
			return _theme_muted;
		}
	}
	public bool isSFXMuted {
		get {
			return _sfx_muted;
		}
	}

	private static AudioManager instance;

	private Sound currentSound;

	void Awake() {
		DontDestroyOnLoad (gameObject);
		LoadPreferences ();
	}
	public void LoadPreferences(){
		if (FileHandler.HasKey ("ThemeMuted")) {
			// Only the exact string "True" counts as muted; any other stored value leaves the
			// theme unmuted.
			_theme_muted = FileHandler.GetString ("ThemeMuted") == "True" ? true : false;
		} else {
			_theme_muted = false;
		}
		// MuteTheme also saves the value, so a missing key is stored as "False" after the first
		// load.
		MuteTheme (isThemeMuted);

		if (FileHandler.HasKey ("SFXMuted")) {
			_sfx_muted = FileHandler.GetString ("SFXMuted") == "True" ? true : false;
		} else {
			_sfx_muted = false;
		}
		MuteSFX (isSFXMuted);
	}

	public void PlaySound(Sound sound, bool asSFX = false, bool startOver = true){
		// With startOver false, repeating the current sound does nothing; currentSound is updated
		// even for one-shot effects.
		if (currentSound == sound && !startOver) {
			return;
		}
		currentSound = sound;
		Debug.Log ("Audio Manager: Playing: " + sound);
		switch (sound) {
		case Sound.THEME:
			theme_player.Stop ();
			theme_player.clip = clips [(int)sound];
			theme_player.Play ();
			break;
		case Sound.DOOR_LOCKED:
			sfx_player.Stop ();
			sfx_player.clip = clips [(int)sound];
			sfx_player.Play ();
			break;
		case Sound.MENU_SELECT:
			break;
		case Sound.GAME_OVER:
			if (!asSFX) {
				theme_player.Stop ();
				theme_player.clip = clips [(int)sound];
				theme_player.Play ();
			} else {
				StartCoroutine (WaitForSFX (sound));
			}
			break;
		case Sound.VICTORY:
			if (!asSFX) {
				theme_player.Stop ();
				theme_player.clip = clips [(int)sound];
				theme_player.Play ();
			} else {
				StartCoroutine (WaitForSFX (sound));
			}
			break;
		case Sound.MENU_THEME:
			theme_player.Stop ();
			theme_player.clip = clips [(int)sound];
			theme_player.Play ();
			break;
		case Sound.GEM_CRACKING:
			if (asSFX) {
				StartCoroutine (WaitForSFX (sound, Sound.MENU_THEME));
			}else{
				sfx_player.PlayOneShot(clips [(int)sound]);
			}
			break;
		case Sound.CLICK_SOUND:
			sfx_player.PlayOneShot(clips [(int)sound]);
			break;
		case Sound.STEPS:
			sfx_player.PlayOneShot(clips [(int)sound]);
			break;
		// PlayOneShot leaves theme_player.clip as it was, so the previous theme clip stays
		// assigned.
		case Sound.CITY_NOISE:
			theme_player.Stop ();
			theme_player.PlayOneShot (clips [(int)sound]);
			break;
		case Sound.MONSTER_THEME:
			theme_player.Stop ();
			theme_player.clip = clips [(int)sound];
			theme_player.Play ();
			break;
		case Sound.MONSTER_ROAR:
			sfx_player.Stop ();
			sfx_player.clip = clips [(int)sound];
			sfx_player.Play ();
			break;
		case Sound.PLAYER_ATTACK:
			sfx_player.Stop ();
			sfx_player.clip = clips [(int)sound];
			sfx_player.Play ();
			break;
		case Sound.WALL_BREAK:
			sfx_player.Stop();
			theme_player.Stop ();
			StartCoroutine(WaitForSFX(sound, Sound.MONSTER_THEME));
			break;
		}
	}

	public void MuteTheme(bool state){
		theme_player.mute = state;
		_theme_muted = state;
		// bool.ToString gives "True" or "False", which is what LoadPreferences compares against.
		FileHandler.SetString ("ThemeMuted", state.ToString());
	}

	public void MuteSFX(bool state){
		sfx_player.mute = state;
		_sfx_muted = state;
		FileHandler.SetString ("SFXMuted", state.ToString());
	}

	public void StopAll(){
		StopSFX ();
		StopTheme ();
	}

	public void StopTheme(){
		theme_player.Stop ();
	}

	public void StopSFX(){
		sfx_player.Stop ();
	}

	/// <summary>
	/// NUMBER_OF_SOUNDS stands for "no next theme". When a theme is given, its clip is swapped in
	/// before the effect starts, but it only plays afterwards.
	/// </summary>
	private IEnumerator WaitForSFX(Sound sfx, Sound nextTheme = Sound.NUMBER_OF_SOUNDS){
		if (nextTheme != Sound.NUMBER_OF_SOUNDS) {
			theme_player.Stop ();
			theme_player.clip = clips [(int)nextTheme];
		}
		sfx_player.Stop ();
		sfx_player.clip = clips [(int)sfx];
		sfx_player.Play ();
		// Checked once per frame; any call that stops sfx_player also ends the wait.
		yield return new WaitUntil (() => !sfx_player.isPlaying);
		if (nextTheme != Sound.NUMBER_OF_SOUNDS) {
			theme_player.Play ();
			currentSound = nextTheme;
		}
	}
}
