/*
 * Stretches the x scale by screen aspect over ratio.x/ratio.y (a 16:9 screen with ratio 4:3 gives
 * 1.333); y and z stay 1.
 */
using UnityEngine;

public class AdaptiveMeshScaler : MonoBehaviour {
	[SerializeField] private Vector2 ratio;

	private void Awake() {
		Adapt();
	}

	private void Start() {
		Adapt();
	}

	private void Adapt() {
		float current_ratio = ((float)Screen.width)/((float)Screen.height);
		transform.localScale = new Vector3(current_ratio/(ratio.x/ratio.y), 1f, 1f);
	}
}
