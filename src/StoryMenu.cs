/*
 * Builds the story level list for a difficulty from LevelManager and starts a chosen level. Fill
 * replaces any earlier elements, and each element calls PlayLevel with its zero-based index.
 */
using System.Collections.Generic; 
using UnityEngine; 
using UnityEngine.UI; 

public class StoryMenu : MonoBehaviour 
{ 
   public MyText coinCounter;
   public Transform storyBoard;
   public GameObject storyElementBase;
   public MainMenu mainMenu;
   private Difficulty diff;
   private List<GameObject> levelElements = new List<GameObject>();

   void Start()
   {

   }

   public void Fill(Difficulty diff)
   {
        for (int c = 0; c < levelElements.Count; c++) Destroy(levelElements[c]);        
        levelElements.Clear();
        
        // Shows coins gained over a maximum of 5 per level, so 4 levels give a denominator of 20.
        coinCounter.text = LevelManager.Instance.GetLevelTotalCoins(diff).ToString() + "/" + (LevelManager.Instance.totalLevels * 5).ToString();
        for (int n = 0; n < LevelManager.Instance.totalLevels; n++)
        {
            GameObject element = Instantiate(storyElementBase);
            element.transform.SetParent(storyBoard);
            element.transform.localScale = Vector3.one;
            levelElements.Add(element);
            element.GetComponent<StoryElement>().Init(LevelManager.Instance.GetLevel(n, diff), n, this);
        }
   }

   public void PlayLevel(int n)
   {
       // The stored level number is one-based, so the first element stores 1.
       n++;
       FileHandler.SetInt("CurrentLevel", n);
       mainMenu.SelectMode(GameModes.STORY);
   }
} 
