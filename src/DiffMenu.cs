/*
 * Wires the three difficulty buttons according to the game mode stored under "Mode". In story mode
 * each button opens the story menu for its difficulty, and medium and hard are enabled only when
 * LevelManager reports them unlocked. In every other mode each button starts a game directly
 * through MainMenu, and all three are enabled. CallStoryMenu records the difficulty and fills and
 * shows the story menu. It then hands this object to that menu's ScreenBack and hides this menu.
 */
using UnityEngine;
using UnityEngine.UI;

public class DiffMenu : MonoBehaviour
{
    public Button easyButton;

    public Button mediumButton;

    public Button hardButton;

    public MainMenu mainMenu;

    private void Start()
    {
        Init();
    }

    public void Init()
    {
        Debug.Log((GameModes)FileHandler.GetInt("Mode"));
        switch ((GameModes)FileHandler.GetInt("Mode"))
        {
            case GameModes.STORY:
                // Listeners are cleared before adding, so calling Init again does not stack
                // duplicate handlers.
                easyButton.onClick.RemoveAllListeners();
                easyButton.onClick.AddListener(delegate { CallStoryMenu(Difficulty.EASY); });
                mediumButton.onClick.RemoveAllListeners();
                mediumButton.interactable = Singleton<LevelManager>.Instance.isLevelUnlocked(Difficulty.MEDIUM, 0);
                Debug.Log("MediumButton: " + mediumButton.interactable);
                mediumButton.onClick.AddListener(delegate { CallStoryMenu(Difficulty.MEDIUM); });
                hardButton.onClick.RemoveAllListeners();
                hardButton.interactable = Singleton<LevelManager>.Instance.isLevelUnlocked(Difficulty.HARD, 0);
                Debug.Log("HardButton: " + hardButton.interactable);
                hardButton.onClick.AddListener(delegate { CallStoryMenu(Difficulty.HARD); });
                break;
            default:
                easyButton.onClick.RemoveAllListeners();
                easyButton.onClick.AddListener(delegate { mainMenu.StartGame(Difficulty.EASY); });
                easyButton.interactable = true;
                mediumButton.onClick.RemoveAllListeners();
                mediumButton.onClick.AddListener(delegate { mainMenu.StartGame(Difficulty.MEDIUM); });
                mediumButton.interactable = true;
                hardButton.onClick.RemoveAllListeners();
                hardButton.onClick.AddListener(delegate { mainMenu.StartGame(Difficulty.HARD); });
                hardButton.interactable = true;
                break;
        }
    }

    public void CallStoryMenu(Difficulty diff)
    {
        mainMenu.selected_mode = GameModes.STORY;
        // The chosen difficulty is persisted under "Diff" before the story menu is filled.
        FileHandler.SetInt("Diff", (int)diff);
        mainMenu.storyMenu.SetActive(true);
        mainMenu.storyMenu.GetComponent<StoryMenu>().Fill(diff);
        // Must be set before this object deactivates itself on the next line.
        mainMenu.storyMenu.GetComponent<ScreenBack>().caller = gameObject;
        gameObject.SetActive(false);
    }
}
