/*
 * Converts between text and game data objects with Unity's JsonUtility. Map and level text is
 * split on line-prefixed markers into nested lists of stages, each holding JSON records. Saved
 * users, operators and story levels are kept in FileHandler as JSON records joined by a marker,
 * and the Write methods produce the format the matching Get methods split. Dates are stored as
 * day, month and year joined by "|".
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class JSONHandler
{

    public static List<List<RoomData>> LoadMap(string source)
    {
        List<List<RoomData>> world = new List<List<RoomData>>();
        // There are three marker levels, each a newline plus a tag: "\n[1]" separates stages,
        // "\n[0]" separates rooms within a stage, and "\n[a]" separates a room's answers. For
        // "R1\n[a]A1\n[a]A2\n[0]R2\n[1]R3" the result is two stages: the first holds R1 with
        // answers A1 and A2 plus R2, and the second holds R3 alone.
        string[] stairs = source.Split(new string[] {"\n[1]"}, StringSplitOptions.None);
        foreach (string stair in stairs)
        {
            List<RoomData> stage = new List<RoomData>();
            string[] mapRooms = stair.Split(new string[] {"\n[0]"}, StringSplitOptions.None);
            foreach (string mapRoom in mapRooms)
            {
                string[] tokens = mapRoom.Split(new string[] {"\n[a]"}, StringSplitOptions.None);
                int c = 0;
                // The first token is the room's own JSON. The counter below makes the loop add
                // only the tokens after it, as Answer records.
                RoomData data = (RoomData)JsonUtility.FromJson(tokens[0], typeof(RoomData));
                foreach (string token in tokens)
                {
                   if (c > 0)
                   {
                       Answer ans = (Answer) JsonUtility.FromJson(token, typeof(Answer));
                       data.AddAnswer(ans);
                   } 
                   c++;
                }
                stage.Add(data);
            }
            world.Add(stage);
        }

        return world;
    }
    
    public static List<List<ProblemInput>> LoadMapDiff()
    {
        List<List<ProblemInput>> result = new List<List<ProblemInput>>();

        // Uses the same stage and room markers as LoadMap but has no answer level, so each room
        // chunk is a whole ProblemInput JSON. If the resource is not found, Resources.Load returns
        // null and reading text throws.
        TextAsset asset = (TextAsset) Resources.Load("LevelsDiff");
        string source = asset.text;
        
        string[] stairs = source.Split(new string[] {"\n[1]"}, StringSplitOptions.None);
        foreach (string stair in stairs)
        {
            List<ProblemInput> stage = new List<ProblemInput>();
            string[] mapRooms = stair.Split(new string[] {"\n[0]"}, StringSplitOptions.None);
            foreach (string mapRoom in mapRooms)
            {
                ProblemInput data = (ProblemInput)JsonUtility.FromJson(mapRoom, typeof(ProblemInput));
                stage.Add(data);
            }
            result.Add(stage);
        }
        
        return result;
    }
    
    public static List<List<ProblemInput>> LoadLevel(int n)
    {
        List<List<ProblemInput>> result = new List<List<ProblemInput>>();

        // The resource name is built from the number, so n = 3 loads "Level_3".
        TextAsset asset = (TextAsset) Resources.Load("Level_" + n.ToString());
        string source = asset.text;
        
        string[] stairs = source.Split(new string[] {"\n[1]"}, StringSplitOptions.None);
        foreach (string stair in stairs)
        {
            List<ProblemInput> stage = new List<ProblemInput>();
            string[] mapRooms = stair.Split(new string[] {"\n[0]"}, StringSplitOptions.None);
            foreach (string mapRoom in mapRooms)
            {
                ProblemInput data = (ProblemInput)JsonUtility.FromJson(mapRoom, typeof(ProblemInput));
                stage.Add(data);
            }
            result.Add(stage);
        }
        
        return result;
    }

    /// <summary>
    /// Saves the strings under key, each with a trailing newline.
    /// </summary>
    public static void CompressKeys(string key, Array keys)
    {
        string res = String.Empty;
        
        // Iterating a plain Array as string casts each element, so a non-string element throws
        // InvalidCastException. An empty array stores an empty string.
        foreach(string s in keys)
        {
            // With keys {a, b, c} the stored text is "a\nb\nc\n".
            res += s + "\n";
        }
        
        FileHandler.SetString(key, res);
    }

    /// <summary>
    /// Splits the stored text on newlines, leaving out the empty entry after the trailing newline.
    /// </summary>
    public static Queue DecompressKeys(string key)
    {
        string source = FileHandler.GetString(key);
        Queue q = new Queue();
        string[] tokens = source.Split(new string[] {"\n"}, StringSplitOptions.None);
        // Stopping one short drops the last token. A stored empty string splits into one empty
        // token, so it yields an empty queue. A key saved with a newline inside it comes back as
        // two entries.
        for (int i = 0; i < tokens.Length - 1; i++)
        {
            q.Enqueue(tokens[i]);
        }
        return q;
    }

    public static void WriteUsers(List<User> users)
    {
        string source = String.Empty;
        int count = 0;
        foreach (User user in users)
        {
            count++;
            source += JsonUtility.ToJson(user);
            // The separator goes only between records, so three users give "U1[u]\nU2[u]\nU3" and
            // an empty list stores an empty string.
            if (count < users.Count) source += "[u]\n";
        }
        FileHandler.SetString("Users", source);
    }

    public static List<User> GetUsers()
    {
        string source = FileHandler.GetString("Users");
        
        // Yields one token per separator plus one, so even an empty stored string gives one token
        // to parse.
        string[] tokens = source.Split(new string[] {"[u]\n"}, StringSplitOptions.None);
        List<User> results = new List<User>();
        
        foreach (string token in tokens)
        {
            User usr = (User) JsonUtility.FromJson(token, typeof(User));
            results.Add(usr);
        }
        
        return results;
    }

    public static Operators[] GetOperators()
    {
        string source = FileHandler.GetString("Exercise Ops");    
        // The array size is the token count, which matches WriteOperators placing one separator
        // between each pair of records.
        string[] tokens = source.Split(new string[] {"[op]\n"}, StringSplitOptions.None);
        
        Operators[] res = new Operators[tokens.Length];
        for (int c = 0; c < tokens.Length; c++) res[c] = (Operators)JsonUtility.FromJson(tokens[c], typeof(Operators));
        return res;
    }

    public static void WriteOperators(Operators[] ops)
    {
        string source = String.Empty;
        int count = 0;
        foreach (Operators op in ops)
        {
            count++;
            source += JsonUtility.ToJson(op);
            if (count < ops.Length) source += "[op]\n";
        }
        Debug.Log(source);
        FileHandler.SetString("Exercise Ops", source);
    }

    public static LevelData[] GetLevels()
    {
        // Reads the key without a difficulty suffix. WriteLevels writes only the suffixed keys,
        // which the overload below reads.
        string source = FileHandler.GetString("StoryLevels");
        string[] tokens = source.Split(new string[] {"[lvl]\n"}, StringSplitOptions.None);
        LevelData[] res = new LevelData[tokens.Length];
        for (int c = 0; c < tokens.Length; c++) res[c] = (LevelData)JsonUtility.FromJson(tokens[c], typeof(LevelData));
        return res;
    }
    
    public static LevelData[] GetLevels(Difficulty diff)
    {
        // The key ends with the enum member's name from ToString, the same key WriteLevels uses
        // for that difficulty.
        string source = FileHandler.GetString("StoryLevels " + diff.ToString());
        string[] tokens = source.Split(new string[] {"[lvl]\n"}, StringSplitOptions.None);
        
        LevelData[] res = new LevelData[tokens.Length];
        for (int c = 0; c < tokens.Length; c++) res[c] = (LevelData)JsonUtility.FromJson(tokens[c], typeof(LevelData));
        return res;
    }

    public static void WriteLevels(LevelData[] levels, Difficulty diff)
    {
        string res = string.Empty;
        int count = 0;
        foreach(LevelData level in levels)
        {
            count++; 
            res += JsonUtility.ToJson(level);
            if (count < levels.Length) res += "[lvl]\n";
        }
        Debug.Log(diff.ToString() + "\n" + res);
        FileHandler.SetString("StoryLevels " + diff.ToString(), res);
    }

    public static string DateToString(DateTime date)
    {
        // Day comes first and there is no zero padding, so day 5 of month 3 gives "5|3|" followed
        // by the year.
        return date.Day.ToString() + "|" + date.Month.ToString() + "|" + date.Year.ToString();
    }

    public static DateTime StringToDate(string date)
    {
        string[] tokens = date.Split(new string[] {"|"}, StringSplitOptions.None);
        // Any other token count returns a fixed fallback date instead of throwing. Non-numeric
        // parts still make int.Parse throw FormatException.
        if (tokens.Length != 3) return new DateTime(2000, 1, 1);
        // The tokens are in day, month, year order, so they are passed reversed to the year,
        // month, day constructor.
        return new DateTime(int.Parse(tokens[2]), int.Parse(tokens[1]), int.Parse(tokens[0]));
    }
}
