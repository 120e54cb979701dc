/*
 * Shows the game over report. InitReport optionally swaps the screen sprite, binds the menu and
 * retry buttons, writes the score and hides all layers. It then starts GameOverCycle. The cycle
 * fades in the screen, then the text at half speed, then cross-fades the text out while the report
 * fades in. Each stage ends by snapping alpha to its target.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GameOverReport : MonoBehaviour
{
    public delegate void VoidVoidAction();

    [SerializeField]
    private MyText score_counter_text;

    private int _score_counter;

    [SerializeField]
    private Button mainMenu;

    [SerializeField]
    private Button retry;

    [SerializeField]
    private CanvasGroup game_over_screen;

    [SerializeField]
    private CanvasGroup game_over_text;

    [SerializeField]
    private CanvasGroup report_panel;

    [SerializeField]
    private Image black_screen;

    [SerializeField]
    private Sprite altGameOverScreen;

    [SerializeField]
    private float fade_duration;

    [SerializeField]
    private float wait_time = 0.01f;

    private WaitForSeconds wait;

    public void InitReport(int score, VoidVoidAction retry_action, bool altScreen = false)
    {
        wait = new WaitForSeconds(wait_time);
        if (altScreen)
        {
            game_over_screen.GetComponent<Image>().sprite = altGameOverScreen;
        }
        GetComponent<Canvas>().worldCamera = Camera.main;
        mainMenu.onClick.AddListener(delegate { MainMenu(); });
        // The retry behavior comes from the caller's delegate rather than a scene reload.
        retry.onClick.AddListener(delegate { retry_action(); });

        _score_counter = score;
        
        score_counter_text.text = _score_counter.ToString();

        game_over_screen.alpha = 0f;
        game_over_text.alpha = 0f;
        report_panel.alpha = 0f;
        StartCoroutine("GameOverCycle");
    }

    private IEnumerator GameOverCycle()
    {
        while (Mathf.Abs(game_over_screen.alpha - 1f) > 0.1f)
        {
            game_over_screen.alpha = Mathf.Lerp(game_over_screen.alpha, 1f, wait_time / fade_duration);
            yield return wait;
        }
        game_over_screen.alpha = 1f;
        while (Mathf.Abs(game_over_text.alpha - 1f) > 0.1f)
        {
            // The half step makes the text fade roughly twice as slow as the screen.
            game_over_text.alpha = Mathf.Lerp(game_over_text.alpha, 1f, 0.5f*wait_time / fade_duration);
            yield return wait;
        }
        game_over_text.alpha = 1f;
        // The loop ends on the report's alpha reaching within 0.1 of 1; the text alpha is then
        // forced to 0.
        while (Mathf.Abs(report_panel.alpha - 1f) > 0.1f)
        {
            report_panel.alpha = Mathf.Lerp(report_panel.alpha, 1f, wait_time / fade_duration);
            game_over_text.alpha = Mathf.Lerp(game_over_text.alpha, 0f, wait_time / fade_duration);
            yield return wait;
        }
        report_panel.alpha = 1f;
        game_over_text.alpha = 0f;
    }

    public void MainMenu()
    {
        SceneManager.LoadScene("MainMenu");
    }
}
