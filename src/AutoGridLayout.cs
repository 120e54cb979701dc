using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Runs in edit mode too, so cells resize live in the editor as children are added.
/// </summary>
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

	/// <summary>
	/// Cell size is recomputed on every horizontal layout pass, filling the rect exactly after
	/// spacing and padding.
	/// </summary>
	public override void CalculateLayoutInputHorizontal()
	{
		base.CalculateLayoutInputHorizontal();
		float num = -1f;
		float num2 = -1f;
		// Only one dimension is fixed; the other is derived from child count, at least 1. Example:
		// 7 children with 3 columns gives ceil(7/3) = 3 rows.
		if (m_IsColumn)
		{
			num = m_Column;
			// A zero or negative count from the inspector is clamped to 1 to avoid dividing by
			// zero.
			if (num <= 0f)
			{
				num = 1f;
			}
			num2 = Mathf.Max(1, Mathf.CeilToInt((float)base.transform.childCount / num));
		}
		else
		{
			num2 = m_Row;
			if (num2 <= 0f)
			{
				num2 = 1f;
			}
			num = Mathf.Max(1, Mathf.CeilToInt((float)base.transform.childCount / num2));
		}
		float y = base.rectTransform.rect.height - (num2 - 1f) * base.spacing.y - (float)(base.padding.top + base.padding.bottom);
		float x = base.rectTransform.rect.width - (num - 1f) * base.spacing.x - (float)(base.padding.right + base.padding.left);
		Vector2 cellSize = new Vector2(x / num, y / num2);
		base.cellSize = cellSize;
	}
}
