/*
 * Plays a scripted intermission and then loads the Boss scene. Cycle fades the black screen in and
 * closes the door, walks the player to a target, then fades in two screens for 5 seconds each
 * before loading. From the second viewing on, a click during a screen fade shows a skip panel, and
 * Jump sets the flag that Cycle checks to cut the screen fades short.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class Intermission : MonoBehaviour
{
  [SerializeField] private CanvasGroup screen1;
  [SerializeField] private CanvasGroup screen2;
  [SerializeField] private GameObject loading_screen;
  [SerializeField] private Transform target_position;
  [SerializeField] private PlayerMovement player;
  [SerializeField] private Animator door;
  [SerializeField] private Fading black_screen;
  
  [SerializeField] private CanvasGroup jumpPanel;
  private bool jumpToNext;

  void Awake()
  {
     screen2.alpha = 0;
     screen1.alpha = 0;
     jumpPanel.alpha = 0;
     StartCoroutine("Cycle");
  }

  IEnumerator Cycle()
  {
     black_screen.EnterIntermission();
     black_screen.FadingIn();
     door.Play("Closing");

     yield return new WaitUntil(() => {return black_screen.IsNotFading();});

     player.EnterIntermission();
     player.SetDestination(target_position.position, false);
     player.SetDirection(Direction.DOWN);
     
     // Jump can end this wait early, but the 2.5 second pause below still runs.
     yield return new WaitUntil(() => { return !player.moving || jumpToNext; });

     yield return new WaitForSeconds(2.5f);

     if (!jumpToNext)
     {
        black_screen.FadingOut();
        yield return StartCoroutine(FadeCycle(screen1, 5f));
        // FadeCycle does not watch jumpToNext, so a jump during the first screen only skips the
        // second screen once the first has run its full 5 seconds.
        if (!jumpToNext) yield return StartCoroutine(FadeCycle(screen2, 5f));
     }

     SceneManager.LoadSceneAsync("Boss").allowSceneActivation = true;
     loading_screen.SetActive(true);
     Debug.Log("Intermission Ended");
     // This key is what enables the skip panel in FadeCycle on later viewings.
     FileHandler.SetInt("Intermission Seen", 1);
  }

  IEnumerator FadeCycle(CanvasGroup image, float time)
  {
     float t = 0;

     while (t < time)
     {
        t += Time.deltaTime;
        // Easing is per frame, not timed: each frame closes 3.75% of the gap to 1, so from 0 the
        // alpha is about 0.31 after 10 frames. The snap after the loop sets the final value.
        image.alpha = Mathf.Lerp(image.alpha, 1f, .025f * 1.5f);
        // The activeSelf check keeps a second panel cycle from starting while one is already
        // showing.
        if (Input.GetMouseButtonDown(0) && FileHandler.HasKey("Intermission Seen") && !jumpPanel.gameObject.activeSelf)
        {
           StartCoroutine("JumpPanelCycle");
        }
        yield return null;
     }
     image.alpha = 1f;
  }
  
  IEnumerator JumpPanelCycle()
  {
     float t = 0f;
     jumpPanel.gameObject.SetActive(true);
     // Fades in until 0.9, holds at full for 4 seconds, then fades out below 0.1 and hides the
     // panel, which lets a later click show it again.
     while (jumpPanel.alpha < .9)
     {
        t += Time.deltaTime;
        jumpPanel.alpha = Mathf.Lerp(jumpPanel.alpha, 1f, .15f);
        yield return null;
     }
     jumpPanel.alpha = 1f;
     yield return new WaitForSeconds(4f);
     while (jumpPanel.alpha > .1f)
     {
        t += Time.deltaTime;
        jumpPanel.alpha = Mathf.Lerp(jumpPanel.alpha, 0f, .15f);
        yield return null;
     }
     jumpPanel.alpha = 0;
     jumpPanel.gameObject.SetActive(false);
  }
  
  public void Jump()
  {
     jumpToNext = true;
  }
}
