/*
 * Lazily created singleton that turns a language code into a key-to-text dictionary. activate
 * reads the code from PlayerPrefsUtility, or derives it from the system language and saves it.
 * loadLocalisation then reads the matching Resources text asset as "key:value" lines. Awake runs
 * both, so the dictionary is filled as soon as the component exists.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Localisation : MonoBehaviour
{
    private string currentLocal;

    private static Localisation _instance;

    public Dictionary<string, string> localDictionary;

    string fileName = String.Empty;

    public static Localisation instance
    {
        get
        {
            if (_instance == null)
            {
                // Adding the component here runs its Awake at once, so callers get a filled
                // dictionary, and the container survives scene loads.
                _instance = FindObjectOfType<Localisation>();

                if (_instance == null)
                {
                    GameObject container = new GameObject("Locale_Manager");
                    DontDestroyOnLoad(container);

                    _instance = container.AddComponent<Localisation>();
                }
            }

            return _instance;
        }
    }

    private void Awake()
    {
        localDictionary = new Dictionary<string, string>();

        activate();

        loadLocalisation(currentLocal);
    }

    public void loadLocalisation(string local)
    {
        switch (local)
        {
            case "RU":
                // Asking for the language that is already loaded returns early and keeps the
                // dictionary. Unknown codes fall back to the English file and always reload.
                if (fileName == "ZM_ru") return;
                fileName = "ZM_ru";
                break;
            case "EN":
                if (fileName == "ZM_en") return;
                fileName = "ZM_en";
                break;
            default:
                fileName = "ZM_en";
                break;
        }

        TextAsset data = Resources.Load(fileName) as TextAsset;

        localDictionary.Clear();

        // Splitting on both CR and LF leaves empty entries between the two characters, and the
        // next check skips them.
        var lines = data.text.Split('\r', '\n');

        for (int i = 0; i < lines.Length; i++)
        {
            if (lines[i] == String.Empty) continue;
            // A count of 2 splits only at the first colon, so "title:A:B" gives the key "title"
            // and the text "A:B". Each non-empty line needs a colon and a key not seen before,
            // because Add rejects duplicates.
            var segments = lines[i].Split(new char[] { ':' }, 2);

            localDictionary.Add(segments[0], segments[1]);
        }
    }

    public void activate()
    {
        // "-" means no language has been saved yet.
        currentLocal = PlayerPrefsUtility.GetString(RegistryManager.localization, "-");

        if (currentLocal == "-")
        {
            switch (Application.systemLanguage)
            {
                case SystemLanguage.Russian:
                    currentLocal = "RU";
                    break;
                case SystemLanguage.English:
                    currentLocal = "EN";
                    break;
                default:
                    currentLocal = "EN";
                    break;
            }
            PlayerPrefsUtility.SetString(RegistryManager.localization, currentLocal);
        }
    }
}
