/*
 * A process-wide string key/value store. Typed setters turn values into text, and getters parse
 * them back, giving 0, false or an empty string for missing keys. Lists and dictionaries are
 * flattened into a count key plus numbered keys. The whole store moves to and from PlayerPrefs as
 * JSON encoded in UTF-8 and then Base64. InitializeFromPlayerPrefs replaces the store, and
 * SaveLocal writes it out with a save date.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Globalization;

public class SaveManager
{
    #region data

    /// <summary>
    /// A single shared dictionary for all callers; InitializeFromString swaps in a new one.
    /// </summary>
    private static Dictionary<string, string> data = new Dictionary<string, string>();

    #endregion

    private SaveManager() { }

    public static void Clear()
    {
        data.Clear();
    }

    public static bool HasKey(string key)
    {
        return data.ContainsKey(key);
    }

    #region add
    public static void SetFloat(string key, float value)
    {
        // Values are written in the invariant culture's format and parsed back the same way.
        SetString(key, value.ToString(CultureInfo.InvariantCulture));
    }

    /// <summary>
    /// A zero is not written, so any earlier value under the key stays. A missing key still reads
    /// back as 0.
    /// </summary>
    public static void SetIntDifferentFromZero(string key, int value)
    {
        if (value != 0)
            SetString(key, value.ToString());
    }

    public static void SetInt(string key, int value)
    {
        SetString(key, value.ToString());
    }

    public static void SetLong (string key, long value)
    {
        SetString (key, value.ToString ());
    }

    public static void SetString(string key, string value)
    {
        // Remove followed by Add acts as an overwrite, avoiding the duplicate-key exception of
        // Add.
        if(HasKey(key))
        {
            data.Remove(key);
        }

        data.Add(key, value);
    }

    public static void SetBool(string key, bool value)
    {
        if(HasKey(key))
        {
            data.Remove(key);
        }

        // GetBool reads this through GetInt, so only "1" counts as true.
        data.Add(key, (value ? "1" : "0"));
    }
    #endregion

    #region get
    public static float GetFloat(string key)
    {
        try
        {
            return float.Parse(data[key], CultureInfo.InvariantCulture);
        }catch(FormatException)
        {
            return 0;
        }catch(KeyNotFoundException)
        {
            return 0;
        }
    }

    public static int GetInt(string key)
    {
        try
        {
            // A missing key or non-numeric text gives 0 instead of an exception.
            return Int32.Parse(data[key]);
        }catch(FormatException)
        {
            return 0;
        }catch(KeyNotFoundException)
        {
            return 0;
        }
    }

    public static long GetLong (string key)
    {
        try 
        {
            return long.Parse (data [key]);
        }catch(FormatException)
        {
            return 0;
        }catch(KeyNotFoundException)
        {
            return 0;
        }
    }

    /// <summary>
    /// A missing key, "0" or any other text is false.
    /// </summary>
    public static bool GetBool(string key)
    {
        return GetInt(key) == 1;
    }

    public static string GetString(string key)
    {
        try
        {
            // A missing key gives an empty string.
            return data[key];
        }catch(FormatException)
        {
            return string.Empty;
        }catch(KeyNotFoundException)
        {
            return string.Empty;
        }
    }
    #endregion

    #region util
    public static void SaveItensOfAList(List<string> list, string prefix)
    {
        // Layout: the prefix holds the count, and prefix_0 up to prefix_(n-1) hold the items. For
        // example, "inv" with ["a","b"] gives inv=2, inv_0=a and inv_1=b.
        SetInt(prefix, list.Count);
        for(int i = 0; i < list.Count; i++)
        {
            var elem = list[i];
            SetString(prefix + "_" + i, elem);
        }
    }

    public static List<string> LoadItensOfAList(string prefix)
    {
        // When the count key is missing, the count is 0 and an empty list comes back.
        int count = GetInt(prefix);

        var list = new List<string>(count);

        for(int i = 0; i < count; i++)
        {
            var elem = GetString(prefix + "_" +i);
            list.Add(elem);
        }

        return list;
    }

    /// <summary>
    /// Stores under prefix+"data"; the timestamp is sortable ISO form, written before
    /// PlayerPrefs.Save.
    /// </summary>
    public static void SaveLocal(string prefix)
    {
        // Save data as serialized JSON string.
        PlayerPrefs.SetString(prefix + "data", GetBase64String());
        // Save date, separated for convenience.
        var saveDate = DateTime.Now.ToString("s", CultureInfo.InvariantCulture);
        // The same timestamp goes to a shared key and to a prefix-specific one, so the latest save
        // date can be read either way.
        PlayerPrefs.SetString(GlobalConfiguration.LocalSaveDateKey, saveDate);
        PlayerPrefs.SetString(prefix + "_SAVEDATE", saveDate);
        // Flushes PlayerPrefs to disk now rather than at application exit.
        PlayerPrefs.Save();
    }

    private static byte[] GetBinaryData()
    {
        var stream = new MemoryStream();
        var separator = new byte[]{1};
        // Each key and value is written as ASCII bytes followed by a byte 1 separator. For
        // example, {"a":"b"} becomes a,1,b,1.
        foreach(var kv in data)
        {
            stream.Append(Encoding.ASCII.GetBytes(kv.Key));
            stream.Append(separator);
            stream.Append(Encoding.ASCII.GetBytes(kv.Value));
            stream.Append(separator);
        }

        return stream.ToArray();
    }

    public static string GetBase64String()
    {
        // InitializeFromBase64String reverses these steps: Base64, then UTF-8, then JSON.
        var jsonString = GetJSONFromDictionary();
        var jsonBytes = Encoding.UTF8.GetBytes(jsonString);

        return Convert.ToBase64String(jsonBytes);
    }

    public static void SaveADictionary<K,V>(Dictionary<K, V> dictionary, string prefix, string divChar = ":")
    {
        // Only string, int, float and bool keys and values are stored; any other type returns
        // without writing anything.
        if (!TestType (typeof(K))) {
            return;
        }
        if (!TestType (typeof(V))) {
            return;
        }
        if (dictionary != null) {
            // Layout: prefix_Count holds the count, and prefix_i holds "key:value". For example,
            // {"hp":3} under "st" gives st_Count=1 and st_0="hp:3". A null dictionary stores a
            // count of 0.
            SaveManager.SetInt (prefix + "_Count", dictionary.Count);
            int pos = 0;
            foreach (var entry in dictionary) {
                // The invariant culture keeps the float decimal point as a dot. A bool is written
                // as "True" or "False".
                SaveManager.SetString (prefix + "_" + pos, Convert.ToString (entry.Key, CultureInfo.InvariantCulture) + divChar + Convert.ToString (entry.Value, CultureInfo.InvariantCulture));
                pos++;
            }
        } else {
            SaveManager.SetInt (prefix + "_Count", 0);
        }
    }

    private static bool TestType(Type t)
    {
        // string/System.String and int/System.Int32 name the same types, so four types are
        // accepted.
        return (t == typeof(string) || t == typeof(System.String) || t == typeof(int) || t == typeof(System.Int32) || t == typeof(float) || t == typeof(bool));
    }

    public static Dictionary<K, V> LoadADictionary<K,V>(string prefix, string divChar = ":")
    {
        // A missing count gives 0, which yields an empty dictionary.
        int dictionaryCount = SaveManager.GetInt(prefix + "_Count");
        var dictionary = new Dictionary<K, V>(dictionaryCount);
        if (!TestType (typeof(K))) {
            return dictionary;
        }
        if (!TestType (typeof(V))) {
            return dictionary;
        }
        for (int pos = 0; pos < dictionaryCount; pos++) {
            var line = SaveManager.GetString (prefix + "_" + pos); 
            // Splits on every character of divChar, and only the first two parts are used. A key
            // or value that contains the divider is cut short.
            var sepLine = line.Split (divChar.ToCharArray());
            // Duplicate keys throw here, and bool is true only for the text "true" in any casing.
            dictionary.Add (GetValue<K>(sepLine [0]), GetValue<V>(sepLine[1]));
        }
        return dictionary;
    }

    private static T GetValue <T>(string val)
    {
        var type = typeof(T);
        if (type == typeof(string) || type == typeof(System.String)) {
            return (T)(object)val;
        } else if (type == typeof(int) || type == typeof(System.Int32)) {
            // int text is parsed with the current culture, while float uses the invariant culture,
            // matching how each was written.
            return (T)(object)Int32.Parse (val);
        } else if (type == typeof(float)) {
            return (T)(object)float.Parse (val, CultureInfo.InvariantCulture);
        } else if (type == typeof(bool)) {
            // bool.ToString gives "True"; any casing of "true" reads as true.
            return (T)(object)val.Equals("true", StringComparison.OrdinalIgnoreCase);
        }

        // Reached only for types that TestType has already rejected.
        throw new FormatException ("Value: " + val + "cannot be casted to " + type.ToString ());
    }

    public static string GetJSONFromDictionary()
    {
        var json = new JSONObject (data);
        return json.ToString ();
    }

    public static bool InitializeFromBase64String(string base64String)
    {
        // PlayerPrefs returns an empty string for a missing key, so a missing save clears the
        // store and returns false.
        if (base64String != string.Empty)
        {
            // Text that is not valid Base64 makes Convert.FromBase64String throw FormatException,
            // and the store is left unchanged.
            var bytes = Convert.FromBase64String(base64String);
            var str = Encoding.UTF8.GetString(bytes);
            InitializeFromString(str);
            return true;
        }
        else
        {
            Clear();
            return false;
        }
    }

    

    public static void InitializeFromString(string str)
    {
        var json = new JSONObject (str);
        data = json.ToDictionary ();
    }


    public static bool InitializeFromPlayerPrefs(string prefix)
    {
        var str = PlayerPrefs.GetString(prefix + "data");
        return InitializeFromBase64String(str);
    }

    public static bool HasSavedData()
    {
        // True only when the store holds at least one entry.
        return data != null && data.Count > 0;
    }

    public static void SelfPrint()
    {
        // Logs the store in JSON form.
        Debug.Log(GetJSONFromDictionary());
        var binary = GetBinaryData();
    }
    #endregion
}
