// Stand-in for the cloud-synchronized preferences plugin. The cloud part is not rebuilt: values
// are kept in PlayerPrefs under the same keys.
using UnityEngine;

/// <summary>
/// Key-value store for ints and floats, kept in PlayerPrefs.
/// </summary>
public static class P31Prefs
{
	public static bool HasKey(string key)
	{
		return PlayerPrefs.HasKey(key);
	}

	/// <summary>The stored int, or 0.</summary>
	public static int getInt(string key)
	{
		return PlayerPrefs.GetInt(key, 0);
	}

	public static void setInt(string key, int value)
	{
		PlayerPrefs.SetInt(key, value);
	}

	/// <summary>The stored float, or 0.</summary>
	public static float getFloat(string key)
	{
		return PlayerPrefs.GetFloat(key, 0f);
	}

	public static void setFloat(string key, float value)
	{
		PlayerPrefs.SetFloat(key, value);
	}
}
