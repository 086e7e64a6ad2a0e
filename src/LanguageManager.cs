/*
 * Global text lookup: a lazily created singleton holds key-to-text pairs parsed from a JSON
 * string. Initialize loads them and fixes the culture, and Get returns either the stored text or,
 * for missing keys, the key itself. Get and Format apply the culture when filling placeholders.
 */
using System.Collections.Generic;
using System.Globalization;

public class LanguageManager
{
    private static LanguageManager instance;

    private bool IsInitialized;

    private Dictionary<string, string> content;

    public static List<string> NotFoundedKeys { get; private set; }

    private static LanguageManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new LanguageManager();
            }

            return instance;
        }
    }

    private LanguageManager()
    {
        content = new Dictionary<string, string>();
        IsInitialized = false;
        NotFoundedKeys = new List<string>();
    }

    public static CultureInfo Culture { get; private set; }

    public static void Initialize(string fileContent, CultureInfo culture)
    {
        // Only the first call loads; later calls keep the earlier content and culture.
        if (Instance.IsInitialized)
        {
            return;
        }

        var json = new JSONObject(fileContent);
        Instance.content = json.ToDictionary();
        Instance.IsInitialized = true;
        Culture = culture;
    }

    public static string Get(string key, params object[] args)
    {
        // The looked-up text, or the key itself when it is missing, is the format mask.
        return string.Format(Culture, Get(key), args);
    }

    public static string Format(string mask, params object[] args)
    {

        return string.Format(Culture, mask, args);
    }

    public static string Get(string key)
    {
        // A missing key is added to NotFoundedKeys at most once and returned unchanged, so callers
        // still get a visible string.
        if(!Instance.content.ContainsKey(key))
        {
            if(!NotFoundedKeys.Contains(key))
            {
                NotFoundedKeys.Add(key);
            }
            return key;
        }

        return Instance.content[key];
    }
}
