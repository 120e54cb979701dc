/*
 * Keeps per-difficulty progress for the story levels in a 3-row jagged array of LevelData, indexed
 * by (int)Difficulty, with five levels per row. Each level holds a lock flag, a title and the best
 * coin count. Awake first builds default rows. It then moves the old single-key save into the easy
 * row, loads each difficulty's saved row over the defaults, writes it back and forces easy level 0
 * open. Every mutator writes the changed row straight back through JSONHandler. Unlocking a late
 * level queues the next difficulty so the menu can read it once through GetNextDiffUnlock.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

[Serializable]
public class LevelData
{
    public bool locked;
    public string title;
    public int coinsGained;

    public LevelData() { }
    public LevelData(bool locked, string title, int coinsGained)
    {
        this.locked = locked;
        this.title = title;
        this.coinsGained = coinsGained;
    }
    public LevelData(LevelData other)
    {
        this.locked = other.locked;
        this.title = other.title;
        this.coinsGained = other.coinsGained;
    }
}

public class LevelManager : Singleton<LevelManager> {
    /// <summary>
    /// Rows are indexed by (int)Difficulty (0..2) and columns by level index 0..totalLevels-1.
    /// </summary>
    public LevelData[][] levels;

    //Queue of difficulties to perform the unlocked alert in the MainMenu
    private Queue<Difficulty> diff_unlocks = new Queue<Difficulty>();    
    /// <summary>
    /// Fixed at 5, matching the length of def_data, and caps how many saved entries are read.
    /// </summary>
    public int totalLevels
    {
        get
        {
            return 5;
        }
    }
    /// <summary>
    /// Builds a new array of new objects on each read, so rows assigned from it never share
    /// LevelData instances; all five start locked with zero coins.
    /// </summary>
    private LevelData[] def_data
    {
        get
        {
            return new LevelData[] { new LevelData(true, "+", 0), new LevelData(true, "-", 0), new LevelData(true, "x", 0), new LevelData(true, ":", 0), new LevelData(true, "Finale", 0) };
        }
    }
    void Awake()
    {
        DontDestroyOnLoad(gameObject);

        // Defaults first, so every row exists before any loading.
        levels = new LevelData[3][];
        for (int i = 0; i < 3; i++)
        {
            levels[i] = def_data;            
        }
        //LEGACY: Remove old format for levels and get old data when updating
        int n = 0;
        // Runs only when the old key exists and GlobalFlags reports a compatible version; the easy
        // row is filled from it and saved under the new easy key, and the old key is deleted so
        // this happens once.
        if (FileHandler.HasKey("StoryLevels") && Singleton<GlobalFlags>.Instance.CheckVersionCompatible())
        {
            LevelData[] pastLevels = JSONHandler.GetLevels();
            levels[0] = def_data;
            // Saved entries past five are ignored, and missing ones keep their locked defaults: 3
            // saved entries fill indices 0..2 and leave 3 and 4 locked.
            for (int i = 0; i < Mathf.Min(pastLevels.Length, totalLevels); i++)
            {
                levels[0][i] = new LevelData(pastLevels[i]);
            }
            JSONHandler.WriteLevels(levels[0], Difficulty.EASY);
            FileHandler.DeleteKey("StoryLevels");
            n++;
        }
        // Starts at 1 when the old save already filled easy, so easy is not read again.
        for (; n < 3; n++)
        {
            if (!FileHandler.HasKey("StoryLevels " + ((Difficulty)n).ToString()))
            {
                Debug.Log("No data for " + ((Difficulty)n).ToString());
                levels[n] = def_data;
            }
            else
            {
                LevelData[] pastLevels = JSONHandler.GetLevels((Difficulty)n);
                levels[n] = def_data;
                for (int i = 0; i < Mathf.Min(pastLevels.Length, totalLevels); i++)
                {
                    levels[n][i] = new LevelData(pastLevels[i]);
                }
            }
            // Written back even when nothing was saved, so each difficulty has its own key after
            // the first run.
            JSONHandler.WriteLevels(levels[n], (Difficulty)n);
        }
        //For safety, the first level is always unlocked for the easy mode
        levels[0][0].locked = false;

        //Checking if unlocks for easy difficulty are called
        if (isLevelUnlocked(Difficulty.EASY, 2) && !isLevelUnlocked(Difficulty.MEDIUM, 0))
        {
            UnlockLevel(0, Difficulty.MEDIUM);
            GetNextDiffUnlock(out _);
        }
    }
    /// <summary>
    /// An out-of-range n returns a fresh LevelData with default fields (unlocked, null title, zero
    /// coins) instead of throwing.
    /// </summary>
    public LevelData GetLevel(int n, Difficulty diff)
    {
        if (n >= 0 && n < totalLevels)
        {
            return levels[(int)diff][n];
        }
        else
            return new LevelData();        
    }
    //Unlocks the given level
    public void UnlockLevel(int n, Difficulty diff)
    {
        Debug.Log("Level " + n + " " + diff + " unlocked");
        if (n < levels[(int)diff].Length)
        {
            levels[(int)diff][n].locked = false;
            //Unlocks the first level of the next difficultly
            if ((int)diff < 2 && n > 1)
            {
                bool wasLocked = levels[(int)diff + 1][0].locked;
                levels[(int)diff + 1][0].locked = false;
                JSONHandler.WriteLevels(levels[(int)diff + 1], (Difficulty)((int)diff + 1));
                Debug.Log("Level " + 0 + " " + (Difficulty)((int)diff + 1) + " unlocked");
                if (wasLocked)
                    diff_unlocks.Enqueue((Difficulty)((int)diff + 1));
            }                
        }
        JSONHandler.WriteLevels(levels[(int)diff], diff);
    }
   /// <summary>
   /// Keeps the maximum: with 30 stored, passing 20 leaves 30 and passing 40 stores 40. The row is
   /// saved either way, and n must be within the row or the indexing throws.
   /// </summary>
   public void SetLevelCoins(int n, int coins, Difficulty diff)
    {        
        Debug.Log("Level " + n + " updated: " + coins + " coins");
        //If a level has already been completed, it only update in case of a better score
        if(levels[(int)diff][n].coinsGained < coins)
        {
            levels[(int)diff][n].coinsGained = coins;
        }
        JSONHandler.WriteLevels(levels[(int)diff], diff);
    }
    public int GetLevelTotalCoins(Difficulty diff)
    {
        int res = 0;
        for(int i = 0; i < levels[(int)diff].Length; i++)
        {
            res += levels[(int)diff][i].coinsGained;
        }
        return res;
    }
    /// <summary>
    /// Unlike GetLevel, n is not bounds-checked, so it must be 0..4.
    /// </summary>
    public bool isLevelUnlocked(Difficulty diff, int n)
    {
        return !levels[(int)diff][n].locked;
    }

    /// <summary>
    /// Returns queued difficulties one per call, in unlock order; on an empty queue it returns
    /// false and the EASY in diff carries no meaning.
    /// </summary>
    public bool GetNextDiffUnlock(out Difficulty diff)
    {
        diff = Difficulty.EASY;
        if (diff_unlocks.Count > 0){
            diff = diff_unlocks.Dequeue();
            return true;
        }            
        return false;
    }
}
