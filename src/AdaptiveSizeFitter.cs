using UnityEngine;

public class AdaptiveSizeFitter : MonoBehaviour
{
    RectTransform rect;
    [SerializeField] Vector2 ratio;
    [SerializeField] bool canvas_space;
    [SerializeField] RectTransform canvas;
    [SerializeField] float multiplier = 1f;

    void Awake() { Adapt(); }
    void Start() { Adapt(); }
    void Adapt()
    {
        rect = GetComponent<RectTransform>();
        float given_ratio = (float)Screen.width / Screen.height;

        // An exact match leaves the anchors and size as set in the editor.
        if(given_ratio == ratio.x / ratio.y) return; //fits perfectly
        else if(given_ratio < ratio.x / ratio.y)
        {
            // Stretch across the parent's width, where a sizeDelta x of 0 keeps the full width.
            // With ratio 16:9 on a 1080-wide canvas, the height is 607.5.
            rect.anchorMin = new Vector2(0, 0.5f);
            rect.anchorMax = new Vector2(1, 0.5f);
            if (canvas_space)
            {
                rect.sizeDelta = new Vector2(0, multiplier * ratio.y * canvas.rect.size.x / ratio.x); // update height of ui element with ratio of x : y
            }
            else
            {
                rect.sizeDelta = new Vector2(0, multiplier * ratio.y * Screen.width / ratio.x);     // update height of ui element with ratio of x : y
            }
        }
        else
        {
            // Stretch over the parent's height, and derive the width from the ratio.
            rect.anchorMin = new Vector2(0.5f, 0);
            rect.anchorMax = new Vector2(0.5f, 1);
            if (canvas_space)
            {
                rect.sizeDelta = new Vector2(Mathf.Abs(multiplier * ratio.x * canvas.rect.size.y) / ratio.y , 0);// update width of ui element with ratio of x : y
            }
            else
            {
                rect.sizeDelta = new Vector2(multiplier * ratio.x * Screen.height / ratio.y, 0);    // update width of ui element with ratio of x : y
            }
        }
    }
}
