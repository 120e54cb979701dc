/*
 * On Awake, compares the screen aspect with the configured ratio. When the screen is at least that
 * wide, it rescales the RectTransform; otherwise the scale is left unchanged.
 */
using UnityEngine;

public class AutoResize : MonoBehaviour
{
    private RectTransform rect;

    [SerializeField]
    private Vector2 ratio;

    [SerializeField]
    private bool screen_scale;

    [SerializeField]
    private float multiplier = 1f;

    [SerializeField]
    private Vector2 compare_ratio = new Vector2(16f, 9f);

    void Awake()
    {
        Debug.Log("About to resize");
        Adapt();
    }

    private void Adapt()
    {
        rect = GetComponent<RectTransform>();
        float screen_ratio = (float)Screen.width / Screen.height;
        Debug.Log(screen_ratio);
        if (screen_ratio >= ratio.x / ratio.y)
        {
            if (screen_scale)
            {
                // Example: a 2400x1080 screen with a 16:9 compare ratio gives x scale
                // 1080*16/9/2400 = 0.8.
                rect.localScale = new Vector3(Screen.height * compare_ratio.x / compare_ratio.y / Screen.width, 1f, 1f);
            }
            else
            {
                rect.localScale = new Vector3(multiplier, multiplier, 1f);
            }
        }
    }
}
