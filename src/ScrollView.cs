/*
 * Scrolls a content rectangle vertically inside a mask by mouse drag. A press inside the mask
 * starts the drag and a release ends it. While the drag lasts, vertical pointer movement is
 * scaled, accumulated into scrollPosition, clamped, and applied to the content's local position.
 */
using UnityEngine;

public class ScrollView : MonoBehaviour
{
    public RectTransform content, mask;

    private float scrollPosition;
    private Vector2 start, lastPosition;
    private bool touched;

    // Start is called before the first frame update
    private void Start()
    {
        // This places the content where scrollPosition 0 maps in Update, at half the mask height.
        content.localPosition = new Vector3(0, 0.5f*mask.rect.height);
        scrollPosition = 0;
        touched = false;
    }

    // Update is called once per frame
    private void Update()
    {
        Vector3 point = Camera.main.ScreenToWorldPoint(Input.mousePosition);

        // The press is hit-tested in screen space, while drag distances use the world point.
        if (RectTransformUtility.RectangleContainsScreenPoint(mask, Input.mousePosition, Camera.main) && Input.GetMouseButtonDown(0))
        {
            start = point;
            touched = true;
        }

        if (Input.GetMouseButtonUp(0))
            touched = false;

        // Frames where the pointer moved 0.1 world units or less since the previous frame change
        // nothing.
        if (touched && Vector2.Distance(lastPosition, point) > .1f)
        {
            // The offset added each frame is measured from the press point or the last step's.
            if (scrollPosition <= Mathf.Abs(content.rect.height - mask.rect.height)
                && scrollPosition >= 0)
                scrollPosition += 1.3f * (point.y - start.y);
            start = point;

            // This clamps between 0 and the height difference: content 500 and mask 200 give a
            // range of 0 to 300.
            if (scrollPosition >= Mathf.Abs(content.rect.height - mask.rect.height))
                scrollPosition = Mathf.Abs(content.rect.height - mask.rect.height);
            else if (scrollPosition < 0)
                scrollPosition = 0;

            Vector3 newPosition = content.localPosition;
            newPosition.y = scrollPosition + 0.5f*mask.rect.height;
            content.localPosition = newPosition;
        }

        // Stored every frame, so the threshold compares consecutive frames, not the start of the
        // drag.
        lastPosition = point;
    }
}
