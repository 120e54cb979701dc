/*
 * Fills one story level slot with its earned coins, and either a locked placeholder or the title
 * with a play button that calls StoryMenu.PlayLevel with the slot's index.
 */
using UnityEngine; 
using UnityEngine.UI;

public class StoryElement : MonoBehaviour 
{ 
   [SerializeField] private GameObject playImage;
   [SerializeField] private GameObject lockedImage;
   [SerializeField] private Button playButton;
   [SerializeField] private MyText text;
   [SerializeField] private Image[] coins = new Image[5];
   [SerializeField] private Sprite fullCoin;
   private StoryMenu menu;
   
   public void Init(LevelData data, int n, StoryMenu menu) 
   { 
       this.menu = menu; 
        // Marks the first coinsGained coin images as full, so more coins than images throws
        // IndexOutOfRangeException.
        for (int c = 0; c < data.coinsGained; c++) coins[c].sprite = fullCoin;
        if (data.locked)
        {
            playImage.SetActive(false);
            lockedImage.SetActive(true);
            text.text = "???";
        }
        else
        {
            text.text = data.title;
            playImage.SetActive(true);
            lockedImage.SetActive(false);
            playButton.onClick.AddListener(() => {menu.PlayLevel(n);});
        } 
   } 
} 
