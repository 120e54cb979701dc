/*
 * Scrolls a credits panel up from a fixed start until it nears the top bound, then returns to the
 * main menu a second later. A click during the scroll shows a jump panel that fades in, holds four
 * seconds and fades out; GoBack leaves early.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;

public class Credits : MonoBehaviour {

    [SerializeField] private RectTransform scroll_panel;
    [SerializeField] private RectTransform referenceCanvas;
    [SerializeField] private float scroll_speed;

    public CanvasGroup jumpPanel;

	// Use this for initialization
	void Awake () 
	{
		StartCoroutine("ScrollDown");
	}
	
	IEnumerator ScrollDown ()
	{
        scroll_panel.localPosition = new Vector3(0f, -1625f, 0f);

        // Stops once y reaches half the reference canvas height below zero plus 50, e.g. -490 for
        // a 1080-high canvas; scroll_speed is per frame.
        while (scroll_panel.localPosition.y<-0.5f*referenceCanvas.rect.height+50f)
        {
            Vector3 pos = scroll_panel.localPosition;
            pos += new Vector3(0f, scroll_speed, 0f);
            scroll_panel.localPosition = pos;

            if (Input.GetMouseButtonDown(0) && !jumpPanel.gameObject.activeSelf)
            {
                StartCoroutine("JumpPanelCycle");
            }

            yield return null;
        }

        yield return new WaitForSeconds(1f);
        GoBack();
	}

    IEnumerator JumpPanelCycle()
    {
        float t = 0;
        jumpPanel.gameObject.SetActive(true);

        while(jumpPanel.alpha < 0.9)
        {
            t += Time.deltaTime;
            // Alpha moves 15% of the way to 1 each frame, so from 0 it passes 0.9 after 15 frames.
            jumpPanel.alpha = Mathf.Lerp(jumpPanel.alpha, 1, 0.15f);
            yield return null;
        }

        jumpPanel.alpha = 1f;
        yield return new WaitForSeconds(4f);

        while(jumpPanel.alpha > 0.1f)
        {
            t += Time.deltaTime;
            jumpPanel.alpha = Mathf.Lerp(jumpPanel.alpha, 0, 0.15f);
            yield return null;
        }

        jumpPanel.alpha = 0f;
        jumpPanel.gameObject.SetActive(false);
    }

    public void GoBack()
    {
        // Stopping ScrollDown first keeps it from calling GoBack again after an early exit.
        StopCoroutine("ScrollDown");
        SceneManager.LoadScene("MainMenu");
    }
}
