/*
 * Shows the end-of-level report. InitReport binds the buttons, fills the badges from the score
 * ratio and hides all layers. It then returns the badge count and starts a staged fade: screen,
 * then text, then report. If LevelManager reports a newly unlocked difficulty, an unlock popup is
 * shown and the report appears at once after the popup is destroyed. Otherwise the report
 * cross-fades in while the text fades out.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class EndLevelReport : MonoBehaviour
{
    public delegate void VoidVoidAction();

    [SerializeField]
    private MyText score_counter_text;

    private float _score_counter;

    [SerializeField]
    private Image[] badges = new Image[5];

    [SerializeField]
    private Button main_menu;

    [SerializeField]
    private Button next_level;

    [SerializeField]
    private CanvasGroup end_level_screen;

    [SerializeField]
    private CanvasGroup end_level_text;

    [SerializeField]
    private CanvasGroup report_panel;

    [SerializeField]
    private float fade_duration;

    [SerializeField]
    private float wait_time = 0.01f;

    private WaitForSeconds wait;

    [SerializeField]
    private Sprite badge_full;

    [SerializeField]
    private Sprite badge_empty;

    [SerializeField]
    private Sprite monster_near_sprite;

    [SerializeField]
    private GameObject UnlockPopUp;

    //Variabile che descrive a quanti sciedly viene assegnato al termine del livello
    private int gained_badges;

    /// <summary>
    /// Returns the badge count so the caller can use the level result.
    /// </summary>
    public int InitReport(float correct, float batchSize, float time, int score, bool monster_near, VoidVoidAction next_level_action)
    {
        wait = new WaitForSeconds(wait_time);
        GetComponent<Canvas>().worldCamera = Camera.main;
        main_menu.onClick.AddListener(() => { MainMenu(); });
        // The caller's action is captured and run on each click of the next-level button.
        next_level.onClick.AddListener(() => { next_level_action(); });

        _score_counter = score;

        score_counter_text.text = _score_counter.ToString();

        // Same truncating formula as the game report: 4 of 5 correct gives 4 badges, and 9 of 10
        // gives 4.5, so also 4.
        gained_badges = (int)(correct / batchSize * 5f);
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
        // All layers start hidden and are faded in by EndLevelCycle in order: screen, then text,
        // then report.
        end_level_screen.alpha = 0f;
        end_level_text.alpha = 0f;
        report_panel.alpha = 0f;
        if (monster_near)
        {
            // Swaps the end screen sprite when the monster_near flag is set.
            end_level_screen.GetComponent<Image>().sprite = monster_near_sprite;
        }
        StartCoroutine("EndLevelCycle");
        return gained_badges;
    }

    private IEnumerator EndLevelCycle()
    {
        while (Mathf.Abs(end_level_screen.alpha - 1f) > 0.1f)
        {
            end_level_screen.alpha = Mathf.Lerp(end_level_screen.alpha, 1f, wait_time / fade_duration);
            yield return wait;
        }
        end_level_screen.alpha = 1f;
        while (Mathf.Abs(end_level_text.alpha - 1f) > 0.1f)
        {
            // The half step makes the text fade take about twice as many ticks as the screen fade.
            end_level_text.alpha = Mathf.Lerp(end_level_text.alpha, 1f, 0.5f * wait_time / fade_duration);
            yield return wait;
        }
        end_level_text.alpha = 1f;
        Difficulty diff = Difficulty.EASY;
        // diff is filled only through the out parameter; the popup is told which difficulty was
        // unlocked.
        if (Singleton<LevelManager>.Instance.GetNextDiffUnlock(out diff))
        {
            GameObject popup = Instantiate(UnlockPopUp);
            popup.transform.localScale = Vector3.one;
            popup.GetComponent<LevelsUnlockedPopup>().Link(diff);
            // Waits until the popup object has been destroyed, since Unity's null check is true
            // for destroyed objects.
            yield return new WaitUntil(() => popup == null);
            // After the popup closes, the report is shown instantly rather than faded.
            report_panel.alpha = 1f;
            end_level_text.alpha = 0f;
        }
        else
        {
            while (Mathf.Abs(report_panel.alpha - 1f) > 0.1f)
            {
                report_panel.alpha = Mathf.Lerp(report_panel.alpha, 1f, wait_time / fade_duration);
                // Cross-fade: the report fades in while the text fades out at the same rate,
                // stopping on the report's alpha.
                end_level_text.alpha = Mathf.Lerp(end_level_text.alpha, 0f, wait_time / fade_duration);
                yield return wait;
            }
            report_panel.alpha = 1f;
            end_level_text.alpha = 0f;
        }
    }

    public void MainMenu()
    {
        SceneManager.LoadScene("MainMenu");
    }
}
