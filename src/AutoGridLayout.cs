/*
 * Recomputes the grid cell size so the cells fill this rect exactly. One of columns or rows is
 * fixed by the serialized settings, and the other is derived from the child count. The remaining
 * width and height are then split evenly among the cells. This runs inside the horizontal
 * layout-input pass, after the base pass.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
[AddComponentMenu("Layout/Auto Grid Layout Group", 152)]
public class AutoGridLayout : GridLayoutGroup
{
	[SerializeField]
	private bool m_IsColumn;

	[SerializeField]
	private int m_Column = 1;

	[SerializeField]
	private int m_Row = 1;

	public override void CalculateLayoutInputHorizontal()
	{
		base.CalculateLayoutInputHorizontal();
		float columns = -1f;
		float rows = -1f;
		// Only one dimension is fixed; the other is derived from child count, at least 1. Example:
		// 7 children with 3 columns gives ceil(7/3) = 3 rows.
		if (m_IsColumn)
		{
			columns = m_Column;
			if (columns <= 0f)
			{
				columns = 1f;
			}
			// transform.childCount counts inactive children too, and zero children still gives one
			// row or column.
			rows = Mathf.Max(1, Mathf.CeilToInt(transform.childCount / columns));
		}
		else
		{
			rows = m_Row;
			if (rows <= 0f)
			{
				rows = 1f;
			}
			columns = Mathf.Max(1, Mathf.CeilToInt(transform.childCount / rows));
		}
		// Example: width 300, 3 columns, spacing.x 10, padding 10 and 10 gives 300 - 20 - 20 =
		// 260, so each cell is about 86.7 wide.
		float y = rectTransform.rect.height - (rows - 1f) * spacing.y - (padding.top + padding.bottom);
		float x = rectTransform.rect.width - (columns - 1f) * spacing.x - (padding.right + padding.left);
		cellSize = new Vector2(x / columns, y / rows);
	}
}
