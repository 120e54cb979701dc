/*
 * Animates a track of cells along which a monster approaches a player; monster distance 0 to 5
 * maps to a cell index. Awake builds seven cells from cells_x plus an eighth spawn slot, and Start
 * derives the expanded size, scale and positions from the canvas. Each StartCycle spawns a new
 * cell in the spawn slot and runs MovementCycle. On a wrong answer the cycle expands the view,
 * steps the monster one cell closer, scrolls the cells left by one slot and shrinks back; a
 * correct answer only scrolls. Reaching distance 0 signals a loss to GameManager, and isMoving
 * stays true while a cycle runs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using UnityEngine.UI;

public   class MonsterBar : MonoBehaviour {

	[SerializeField] Transform monster;
	public RectTransform canvas;

	public RectTransform rect;
	private Vector3 monsterStartPos;

	public Transform player;

	private Vector3 player_pos;
	private Vector3 player_expanded_pos;

	[SerializeField] Vector2 restSize;
	[SerializeField] Vector2 padding;

	Vector2 restPosition;
	Vector2 expandedPosition;
	Vector2 expandedSize;

	float scaleFactor;
	Vector3 monsterScale;

	[SerializeField] float expansionTime;
	[SerializeField] float movementTime;

	[SerializeField]
	List<Transform> cells = new List<Transform>();
	/// <summary>
	/// Target positions for cells 0 to 6 plus a spawn slot at index 7; ExpandUp scales them in
	/// place and ExpandBack rebuilds them.
	/// </summary>
	Vector3[] cell_positions = new Vector3[8];
	[SerializeField] List<float> cells_x;
    public GameObject cellPrefab;
    [SerializeField]
    Transform cells_container;

	Vector3 cell (int i) {
		// Each configured x is shifted by -65; cells_x needs at least seven entries.
		return new Vector3 (cells_x [i] - 65, 0, 0);
	}

	Vector2 cell_dimensions;

	int monster_distance;
	public int monsterDistance {
		get { return monster_distance; }
	}

	int cell_index {
		get {
			// Distance 5 puts the monster in cell 0 and distance 0 in cell 5, e.g. distance 3
			// gives index 2.
			return 5 - monster_distance;
		}
	}

	public bool gamePaused;

	bool _is_moving = false;
	public bool isMoving {
		get { return _is_moving; }
	}




	// Initialize
	void Awake () {

		// Cells are instantiated only when none are assigned in the inspector; in both cases the
		// loop below recomputes the target positions.
		if (cells.Count == 0) {

			for (int i = 0; i < 7; i++) {

				GameObject cellObject = Instantiate (cellPrefab);
				cellObject.transform.SetParent (cells_container);
                cellObject.transform.localScale = Vector3.one;
				cellObject.transform.localPosition = cell (i);

				cells.Add (cellObject.transform);
				cell_positions [i] = cell (i);

			}

		}

		for (int i = 0; i < 7; i++) {
			cell_positions [i] = cell (i);
		}

		// The cell size is read from the first cell, so at least one cell must exist.
		cell_dimensions = cells [0].GetComponent <RectTransform> ().sizeDelta;

		// The spawn slot sits 19 units right of the last cell, the same step MoveMonster scrolls
		// by.
		cell_positions [7] = cell (6) + new Vector3 (19, 0, 0);

		gamePaused = false;

	}

	void Start () {

		rect.sizeDelta = restSize;

		expandedSize = canvas.sizeDelta - padding;

		// The rest size is fitted into the canvas minus padding while keeping its aspect ratio: a
		// canvas of 800x600, no padding and a rest size of 400x100 give factors 2 and 6, so the
		// scale is 2 and the expanded size is 800x200.
		scaleFactor = 	Mathf.Min (expandedSize.x / restSize.x, expandedSize.y / restSize.y);

		expandedSize = restSize * scaleFactor;

		monsterScale = monster.localScale;

		restPosition = rect.transform.localPosition;

		// The expanded bar keeps its x, and its y is set to minus half its expanded height.
		expandedPosition = new Vector2 (restPosition.x, -0.5f * expandedSize.y);

		player_pos = player.localPosition;

		player_expanded_pos = player_pos * scaleFactor;

		_is_moving = false;

	}



	public void AddDistance (int distance) {
		SetDistance (monsterDistance + distance);
	}

	public void SetDistance (int distance) {

		// Out-of-range distances are ignored without change, so AddDistance beyond 5 or below 0
		// does nothing.
		if (distance < 0 || distance > 5) {
			return;
		}

		monster_distance = distance;
		monster.localPosition = cell (cell_index);

	}

	public void StartCycle (bool correct, bool reset = false) {

		StartCoroutine (MovementCycle (correct, reset));
	}

	IEnumerator MovementCycle (bool correct, bool reset = false) {

		_is_moving = true;

		GameObject newCell = Instantiate (cellPrefab);
		newCell.transform.SetParent (cells_container);
		newCell.transform.localScale = Vector3.one;
		newCell.transform.localPosition = cell_positions [7];

		cells.Add (newCell.transform);

		if (!correct) {
			yield return StartCoroutine (ExpandUp ());
		}

		if (!reset && !correct) {
			// This decrements the distance directly, skipping SetDistance's range check and
			// placement; MoveMonster places the monster afterwards.
			monster_distance--;
		} else if (reset) {
			// Reset adds 3 through SetDistance, so it has no effect if the sum exceeds 5.
			AddDistance (3);
		}

		yield return StartCoroutine (MoveMonster (correct));

		// Checked after the move, so the monster reaches cell 5 before the loss is signalled.
		if (monster_distance == 0) {
			GameManager.Instance.SignalLoss ();
		}

		if (!correct) {
			yield return StartCoroutine (ExpandBack ());
		}

		_is_moving = false;

	}

	IEnumerator ExpandUp () {

		float t = 0f;

		Vector3 monsterExpanded = new Vector3 (monsterScale.x * scaleFactor, monsterScale.y * scaleFactor, monsterScale.z * scaleFactor);


		// Scales the shared target positions so the cells spread out with the enlarged view;
		// ExpandBack restores them.
		for (int i = 0; i < 8; i++) {
			cell_positions [i] = scaleFactor * cell_positions [i];
		}

		Vector3 cell_scale = new Vector3 (scaleFactor, scaleFactor, scaleFactor);

		while (Vector2.Distance (rect.sizeDelta, expandedSize) > 0.2f) {

			if (!gamePaused) {
				t += Time.deltaTime / expansionTime;

                rect.sizeDelta = Vector2.Lerp(rect.sizeDelta, expandedSize, t);
                rect.transform.localPosition = Vector3.Lerp (rect.transform.localPosition, expandedPosition, t);

				monster.localPosition	=	Vector3.Lerp (monster.localPosition, cell_positions [cell_index], t);
				monster.localScale		= 	Vector3.Lerp (monster.localScale, 	 monsterExpanded,	t);

				player.localPosition	=	Vector3.Lerp (player.localPosition,	player_expanded_pos, 	t);
				player.localScale		=	Vector3.Lerp (player.localScale, 	cell_scale, 			t);

				// During a cycle, cells holds eight entries (the seven slots plus the new one),
				// matching the eight target positions.
				for (int i = 0; i < cells.Count; i ++) {
					cells [i].localScale 		= 	Vector3.Lerp (cells [i].localScale, 	cell_scale, 			t);
					cells [i].localPosition 	=	Vector3.Lerp (cells [i].localPosition,	cell_positions [i],		t);
				}

			}

			yield return null;

		}

		rect.sizeDelta = expandedSize;
		monster.localPosition = cell_positions [cell_index];
		monster.localScale = monsterExpanded;


	}

	IEnumerator MoveMonster (bool correct) {

		float t = 0f;

		// One slot step, scaled when the view is expanded so the scroll matches the spread-out
		// cells.
		Vector3 displace = new Vector3 (19, 0, 0);

		if (!correct) {

            AudioManager.Instance.PlaySound(Sound.STEPS, true, true);

			displace *= scaleFactor;

			// Vibration plays only when the already decremented distance is 0, 1 or 2.
			if (monster_distance < 3) {
				VibrationManager.Instance.PlayPattern (VibrationPattern.STEPS);
			}
		}


		// The loop ends when the second cell reaches the first slot, that is, when every cell has
		// scrolled one step left.
		while (Vector2.Distance (cells [1].localPosition, cell_positions [0]) > 0.2f) {

			if (!gamePaused) {
				t += Time.deltaTime / movementTime;


				if (!correct) {
					monster.localPosition = Vector2.Lerp (monster.localPosition, cell_positions [cell_index], t);
				}
				for (int i = 0; i < cells.Count; i ++) {
					cells [i].localPosition = Vector2.Lerp (cells [i].localPosition, cell_positions [i] - displace, t);
				}
			}

			yield return null;
		}

		// Drops the leftmost cell and reindexes, so each remaining cell snaps onto the slot one
		// lower and the count returns to seven.
		Transform c = cells[0];

		cells.Remove (c);

		Destroy (c.gameObject);

		for (int i = 0; i < cells.Count; i ++) {
			cells [i].localPosition = cell_positions [i];
		}

		monster.localPosition = cell_positions [cell_index];


	}

	IEnumerator ExpandBack () {

		float t = 0f;

		// Rebuilds the unscaled targets before shrinking, which undoes ExpandUp's scaling.
		for (int i = 0; i < 7; i++) {
			cell_positions [i] = cell (i);
		}

		cell_positions [7] = cell (6) + new Vector3 (19, 0, 0);


		while (Vector2.Distance (rect.sizeDelta, restSize) > 0.2f) {

			if (!gamePaused) {
				t += Time.deltaTime / expansionTime;

				rect.sizeDelta = 					Vector2.Lerp (rect.sizeDelta, restSize, t);
				rect.transform.localPosition = 		Vector2.Lerp (rect.transform.localPosition, restPosition, t);

				monster.localPosition = 	Vector2.Lerp (monster.localPosition, cell (cell_index), t);
				monster.localScale = 		Vector3.Lerp (monster.localScale, monsterScale, t);

				player.localPosition = 		Vector3.Lerp (player.localPosition,		player_pos, 	t);
				player.localScale = 		Vector3.Lerp (player.localScale,		Vector3.one, 	t);

				for (int i = 0; i < cells.Count; i ++) {
					cells [i].localScale = 		Vector3.Lerp (cells [i].localScale, 	Vector3.one, 		t);
					cells [i].localPosition =	Vector2.Lerp (cells [i].localPosition,	cell_positions [i],		t);
				}
			}

			yield return null;
		}

		rect.sizeDelta = restSize;
		monster.localPosition = cell (cell_index);
		monster.localScale = monsterScale;



	}

}
