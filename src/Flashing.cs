/*
 * Makes the sibling Image flash. Start hides it. Flash restarts a coroutine that raises alpha to 1
 * over roughly up_time seconds, then lowers it to 0 over roughly down_time. Each phase ends with a
 * snap to exact 1 or 0.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class Flashing : MonoBehaviour
{
    private float up_time;

    private float down_time;

    private Image image;

    private void Start()
    {
        image = GetComponent<Image>();
        Color color = image.color;
        color.a = 0f;
        image.color = color;
    }

    public void Flash(float up_time, float down_time)
    {
        // Stopping by name halts a flash in progress, so each call restarts from transparent.
        StopCoroutine("FlashingCycle");
        this.up_time = up_time;
        this.down_time = down_time;
        Color color = image.color;
        color.a = 0f;
        image.color = color;
        StartCoroutine("FlashingCycle");
    }

    private IEnumerator FlashingCycle()
    {
        float t = 0f;
        while (1f - image.color.a > 0.1f)
        {
            // t grows with elapsed time, and Lerp from the current alpha then speeds up toward the
            // target. Once t reaches 1 after about up_time seconds, Lerp lands on 1.
            t += Time.deltaTime / up_time;
            Color color = image.color;
            color.a = Mathf.Lerp(color.a, 1f, t);
            image.color = color;
            yield return null;
        }
        Color opaque = image.color;
        opaque.a = 1f;
        image.color = opaque;
        t = 0f;
        // The fade-out stops once alpha is at most 0.1; the following lines set it to exactly 0.
        while (image.color.a > 0.1f)
        {
            t += Time.deltaTime / down_time;
            Color color = image.color;
            color.a = Mathf.Lerp(color.a, 0f, t);
            image.color = color;
            yield return null;
        }
        Color clear = image.color;
        clear.a = 0f;
        image.color = clear;
    }
}
