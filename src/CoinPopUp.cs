/*
 * Points the pop-up canvas at the main camera, puts it on the MostMostFront sorting layer, and
 * reports isFading as true for two seconds after Awake.
 */
using UnityEngine;
using System.Collections;

public class CoinPopUp : MonoBehaviour {

	private bool _fading;

	public bool isFading
	{
		get
		{
			return _fading;
		}
	}

	public float fade_time = 0.5f;
	public float fade_step = 0.01f;

	void Awake ()
	{
		_fading = false;
		GetComponent<Canvas>().worldCamera = Camera.main;
		GetComponent<Canvas>().sortingLayerName = "MostMostFront";
		StartCoroutine("Fade");
			
	}
	

	IEnumerator Fade ()
	{
		_fading = true;
		yield return new WaitForSeconds(2f);
		_fading = false;
	}
}
