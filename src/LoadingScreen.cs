/*
 * Spins the wheel around its forward axis by rotationSpeed degrees each physics step.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public   class LoadingScreen : MonoBehaviour {

	public GameObject wheel;
	public float rotationSpeed;

	void  FixedUpdate () {
		wheel.transform.Rotate (Vector3.forward, -rotationSpeed);
	}

}
