/*
 * Keeps bools as the ints 1 and 0 and arrays as JSON text under one key, wrapping each array in a
 * small object with an Items field because JsonUtility serializes objects, not bare arrays.
 * Reading and writing an array go through the same wrapper type, so a key must be read with the
 * getter matching the setter that wrote it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Bools and arrays over PlayerPrefs; a missing key reads as false or an empty array.
/// </summary>
public static class PlayerPrefsX
{
    [Serializable]
    private class StringArray
    {
        public string[] Items = new string[0];
    }

    [Serializable]
    private class FloatArray
    {
        public float[] Items = new float[0];
    }

    public static bool GetBool(string key)
    {
        // GetInt gives 0 for a missing key, so it reads as false; any stored int other than 1 also
        // reads as false.
        return PlayerPrefs.GetInt(key) == 1;
    }

    public static void SetBool(string key, bool value)
    {
        PlayerPrefs.SetInt(key, value ? 1 : 0);
    }

    public static string[] GetStringArray(string key)
    {
        return PlayerPrefs.HasKey(key) ? JsonUtility.FromJson<StringArray>(PlayerPrefs.GetString(key)).Items : new string[0];
    }

    public static void AddToStringArray(string key, string value, bool unique)
    {
        List<string> items = GetStringArray(key).ToList();
        // With unique set, a value already present leaves the stored array untouched; without it,
        // duplicates are appended again.
        if (unique && items.Contains(value))
        {
            return;
        }
        items.Add(value);
        PlayerPrefs.SetString(key, JsonUtility.ToJson(new StringArray { Items = items.ToArray() }));
    }

    public static float[] GetFloatArray(string key)
    {
        return PlayerPrefs.HasKey(key) ? JsonUtility.FromJson<FloatArray>(PlayerPrefs.GetString(key)).Items : new float[0];
    }

    public static void SetFloatArray(string key, float[] values)
    {
        PlayerPrefs.SetString(key, JsonUtility.ToJson(new FloatArray { Items = values }));
    }
}
