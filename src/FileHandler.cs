/*
 * Wraps PlayerPrefs so each key name is stored encrypted with Cypher.local_key; string values are
 * encrypted too, ints and floats stored as is. Lookups work because encryption is deterministic,
 * so a name always maps to the same stored key.
 */
using UnityEngine;

public class FileHandler  {

	public static void SetInt(string key,int value)
	{
		PlayerPrefs.SetInt(Cypher.Encrypt(key, Cypher.local_key), value);
		// Each setter writes the preferences to disk immediately.
		PlayerPrefs.Save();
	}

	public static void SetFloat(string key,float value)
	{
		PlayerPrefs.SetFloat(Cypher.Encrypt(key, Cypher.local_key), value);
		PlayerPrefs.Save();
	}
	
	public static void SetString(string key,string value)
	{
		PlayerPrefs.SetString(Cypher.Encrypt(key, Cypher.local_key), Cypher.Encrypt(value, Cypher.local_key));
		PlayerPrefs.Save();
	}

	public static int GetInt(string key)
	{
		// A missing key returns 0, PlayerPrefs' default.
		return PlayerPrefs.GetInt(Cypher.Encrypt(key, Cypher.local_key));
	}

	public static float GetFloat(string key)
	{
		return PlayerPrefs.GetFloat(Cypher.Encrypt(key, Cypher.local_key));
	}

	public static string GetString(string key)
	{
		return Cypher.Decrypt(PlayerPrefs.GetString(Cypher.Encrypt(key, Cypher.local_key)), Cypher.local_key);
	}

	public static bool HasKey(string key)
	{
		return PlayerPrefs.HasKey(Cypher.Encrypt(key, Cypher.local_key));
	}

	public static void DeleteKey(string key)
	{
		PlayerPrefs.DeleteKey(Cypher.Encrypt(key, Cypher.local_key));
	}
}
