/*
 * Popup for unlocked levels: Link binds its canvas to the main camera on a front sorting layer and
 * labels MEDIUM or HARD difficulty, leaving other label text unchanged; Close destroys it.
 */
using UnityEngine;

public   class LevelsUnlockedPopup : MonoBehaviour {

    public MyText diff_text;
	// Use this for initialization
	public void Link (Difficulty diff) {

		GetComponent <Canvas> ().worldCamera = Camera.main;
		GetComponent <Canvas> ().sortingLayerName = "MostMostFront";

        switch (diff)
        {
            case Difficulty.MEDIUM:
                diff_text.text = "storia media";
                break;
            case Difficulty.HARD:
                diff_text.text = "storia difficile";
                break;
        }
	}

	public void Close () {

		Destroy (gameObject);

		}

}
