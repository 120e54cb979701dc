/*
 * Picks one of two cameras at start from the screen aspect: 16:9, 16:10 and 2:1 use camera169, 4:3
 * uses camera43, each within 0.01. Any other aspect leaves both cameras as the scene set them.
 */
using UnityEngine;

public class CameraDetector : MonoBehaviour {

    public Camera camera169;
    public Camera camera43;

	void Start () {
		float current_ratio = ((float)Screen.width)/((float)Screen.height);
        // For example 1920×1080 gives 1.778, which matches 16/9.
        if (Mathf.Abs(current_ratio-(16f/9f))<0.01f)
        {
            camera169.gameObject.SetActive(true);
            camera43.gameObject.SetActive(false);
        }
        else if (Mathf.Abs(current_ratio-(16f/10f))<0.01f)
        {
            camera169.gameObject.SetActive(true);
            camera43.gameObject.SetActive(false);
        }
        else if (Mathf.Abs(current_ratio-(4f/3f))<0.01f)
        {
            camera169.gameObject.SetActive(false);
            camera43.gameObject.SetActive(true);
        }
        else if (Mathf.Abs(current_ratio-2f)<0.01f)
        {
            camera169.gameObject.SetActive(true);
            camera43.gameObject.SetActive(false);
        }
	}
}
