/*
 * Fades a UI Image's alpha toward 1 (FadingOut) or 0 (FadingIn) in waitTime steps, closing
 * waitTime/duration of the remaining gap each step. Calls made during a fade are ignored; paused
 * halts progress unless intermission mode is on.
 */
using UnityEngine;
using System.Collections;

public class Fading : MonoBehaviour {

	public float duration = 10;
	public float waitTime = 0.1f;
	private UnityEngine.UI.Image renderer2D;
	private bool fading;
    private int destination_alpha;
	private WaitForSeconds wait;
	private bool _intermission_mode;
	public bool paused;

	// Use this for initialization
	void Start () {
		wait = new WaitForSeconds(waitTime);
		renderer2D = GetComponent<UnityEngine.UI.Image>();
	}

	public void FadingOut()
	{
		if (!fading)
		{
			// Fetched again because this can be called before Start has run.
			renderer2D = GetComponent<UnityEngine.UI.Image>();
            destination_alpha = 1;
            StartCoroutine("Fade");
		}
	}

    public void FadingIn()
	{
		if (!fading)
		{
			renderer2D = GetComponent<UnityEngine.UI.Image>();
            destination_alpha = 0;
            StartCoroutine("Fade");
		}
	}

	public bool IsNotFading()
	{
		return !fading;
	}

	public void EnterIntermission()
	{
		_intermission_mode = true;
	}

	private IEnumerator Fade() 
	{
		fading = true;
		// Ends within 0.05 of the target without snapping; with defaults, 1% per step, fading 0 to
		// 1 takes about 299 steps, near 30 s.
		while (GetDistance()>0.05f) 
		{
			if (_intermission_mode)
			{
				var color = renderer2D.color;
				color.a = Mathf.Lerp(color.a, destination_alpha, waitTime / duration);
				renderer2D.color = color;
			}
			else
			{
				if(!paused)
				{
					var color = renderer2D.color;
					color.a = Mathf.Lerp(color.a, destination_alpha, waitTime / duration);
					renderer2D.color = color;
				}
			}

			yield return wait;
		}

        fading = false;
	}

    private float GetDistance()
    {
        return Mathf.Abs(renderer2D.color.a-destination_alpha);
    }
}
