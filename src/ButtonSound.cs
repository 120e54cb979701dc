/*
 * Hooks the sibling Button's click to play the click sound through the shared AudioManager.
 */
using UnityEngine;
using UnityEngine.UI;

public class ButtonSound : MonoBehaviour
{
    void Awake()
    {
        GetComponent<Button>().onClick.AddListener(() => { ButtonBip(); });
    }

    public void ButtonBip()
    {
        Singleton<AudioManager>.Instance.PlaySound(Sound.CLICK_SOUND, true, true);
    }
}
