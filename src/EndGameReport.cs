/*
 * Shows the final report at the end of a game and fades it in. InitReport must be called first. It
 * creates the wait object, binds the menu and retry buttons, and fills either the badge row or, in
 * endless mode, the room counter. It then starts the EndGameCycle coroutine. Menu loads the main
 * menu scene, and retry reloads the current scene.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class EndGameReport : MonoBehaviour
{
    [SerializeField]
    private float _correct_counter;

    private float _time_counter;

    [SerializeField]
    private MyText score_counter_text;

    private int _score_counter;

    [SerializeField]
    private GameObject badge_panel;

    [SerializeField]
    private Image[] badges = new Image[5];

    [SerializeField]
    private Sprite badge_full;

    [SerializeField]
    private Sprite badge_empty;

    [SerializeField]
    private CanvasGroup background;

    [SerializeField]
    private CanvasGroup report_panel;

    [SerializeField]
    private MyText room_counter;

    [SerializeField]
    private GameObject room_counter_panel;

    [SerializeField]
    private Button menu;

    [SerializeField]
    private Button retry;

    private float _batch_size;

    private int gained_badges;

    [SerializeField]
    private float fade_duration;

    [SerializeField]
    private float wait_time = 0.01f;

    private WaitForSeconds wait;

    public void InitReport(float correct, float batchSize, float time, int score)
    {
        wait = new WaitForSeconds(wait_time);
        GetComponent<Canvas>().worldCamera = Camera.main;
        GetComponent<Canvas>().sortingLayerName = "MostMostFront";
        // Listeners are added without clearing, so each extra InitReport call adds another
        // handler.
        menu.onClick.AddListener(delegate { MainMenu(); });
        retry.onClick.AddListener(delegate { Retry(); });
        _batch_size = batchSize;
        _correct_counter = correct;
        _time_counter = time;
        _score_counter = score;
        if (GameManager.Instance.selected_mode != GameModes.ENDLESS)
        {
            room_counter_panel.SetActive(false);
            // The cast truncates. Example: 7 correct out of a batch of 10 gives 0.7 * 5 = 3.5, so
            // 3 badges. badges must hold at least 5 images.
            gained_badges = (int)(correct / batchSize * 5f);
            Debug.Log("Monete: " + gained_badges);
            for (int i = 0; i < 5; i++)
            {
                if (i < gained_badges)
                {
                    badges[i].sprite = badge_full;
                }
                else
                {
                    badges[i].sprite = badge_empty;
                }
            }
        }
        else
        {
            badge_panel.SetActive(false);
            // In endless mode the correct count is shown as rooms instead of badges.
            room_counter.text = correct.ToString();
        }
        score_counter_text.text = _score_counter.ToString();
        // Both panels start fully transparent, then fade in.
        background.alpha = 0f;
        report_panel.alpha = 0f;
        // Started by name, so the string must match the coroutine's method name.
        StartCoroutine("EndGameCycle");
    }

    /// <summary>
    /// Fades the background and the report panel in together.
    /// </summary>
    private IEnumerator EndGameCycle()
    {
        // Each tick moves alpha by the fraction wait_time / fade_duration of the remaining
        // distance. Example: 0.01 / 0.5 = 0.02 per tick. Lerp clamps t, so a zero fade_duration
        // jumps straight to 1. The loop stops once alpha is within 0.1 of 1, and the lines after
        // it snap both alphas to exactly 1.
        while (Mathf.Abs(report_panel.alpha - 1f) > 0.1f)
        {
            background.alpha = Mathf.Lerp(background.alpha, 1f, wait_time / fade_duration);
            report_panel.alpha = Mathf.Lerp(report_panel.alpha, 1f, wait_time / fade_duration);
            yield return wait;
        }
        background.alpha = 1f;
        report_panel.alpha = 1f;
    }

    private void FillCounterText(Text output, int value, int base_value)
    {
        // Formats as "value/base", for example "3/5".
        output.text = value.ToString() + "/" + base_value.ToString();
    }

    public void MainMenu()
    {
        SceneManager.LoadScene("MainMenu");
    }

    public void Retry()
    {
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
    }
}
