/*
 * Tracks hit points clamped between zero and a maximum, and animates a UI bar toward the matching
 * share of its container. Init sets both counts and fills the bar to the container size. Each
 * ChangeHealth clamps the value, then starts a coroutine that eases one axis of the bar toward its
 * target, holding still while gamePaused is set.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public   class HealthBar : MonoBehaviour {

	[SerializeField] RectTransform bar;
	[SerializeField] RectTransform container;

	[SerializeField] int current_hp;
	[SerializeField] int max_hp;
    public int currentHP { get { return current_hp; } }
    public int maxHP { get { return max_hp; } }

    [SerializeField] bool horizontal = true;

    [SerializeField] float movement_time = 1.0f;

	public bool gamePaused;

	public void Init (int max_hp) {

		this.max_hp = max_hp;
		current_hp = max_hp;

		bar.sizeDelta = container.rect.size;
	}

	public void ChangeHealth (int change = -1) {

		current_hp += change;
		if (current_hp < 0) {
			current_hp = 0;
		} else if (current_hp > max_hp) {
			current_hp = max_hp;
		}

		ResizeBar ();
	}

	private void ResizeBar () {

		float target = 0;
		if (horizontal) {
			// Size per hit point: with a 200-wide container and a max of 10, 7 hp gives a target
			// of 20 * 7 = 140.
			target = container.rect.width / max_hp;
		} else {
			target = container.rect.height / max_hp;
		}

		// Earlier coroutines are not stopped, so several may ease the bar at once.
		StartCoroutine (BarMovement (target * currentHP) );
	}

	IEnumerator BarMovement (float target) {

		float t = 0f;

		Vector2 vTarget;
		if (horizontal) {
			vTarget = new Vector2 (target, container.rect.height);
		} else {
			vTarget = new Vector2 (container.rect.width, target);
		}

        while (Vector2.Distance (bar.sizeDelta, vTarget) > 0.2f) {

			if (!gamePaused) {
				// t keeps growing while each Lerp starts from the current size, so the bar eases
				// in; the loop ends within 0.2 units of the target.
				t += Time.deltaTime / movement_time;
				bar.sizeDelta = Vector2.Lerp (bar.sizeDelta, vTarget, t);
			}

			yield return null;
		}


	}


}
