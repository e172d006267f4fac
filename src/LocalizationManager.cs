/*
 * Loads per-language text and fonts from Unity Resources and serves them through static lookups on
 * one lazily created instance. A language change reads a JSON text asset into a two-level
 * dictionary keyed by category and then key. It also loads every Font in that language's font
 * folder and reads a JSON scale table from a FontDetails asset there. Font lookups take an index
 * parsed from a font's name, so the same index picks the matching font and scale in whichever
 * language is loaded. If Init has not run, the first lookup builds an English instance.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class LocalizationData {
    /// <summary>
    /// Shape read by JsonUtility, so field names must match the property names in the language
    /// JSON.
    /// </summary>
    public LocalizationCategory[] categories;
}

[System.Serializable]
public class LocalizationCategory {
    public string category;
    public LocalizationItem[] items;
}

[System.Serializable]
public class LocalizationItem {
    public string key;
    public string value;
}

[System.Serializable]
public class LocalizationFontData {
    /// <summary>
    /// Scale per font index, read with the same index as the loaded fonts array; an index past its
    /// end throws.
    /// </summary>
    public float[] fontsScale;
}

public class LocalizationManager {

    public delegate void OnLanguageChangedInEditorHandler();
    public static event OnLanguageChangedInEditorHandler OnLanguageChangedInEditor;
    /// <summary>
    /// Listeners run synchronously on the calling thread; the null check skips the call when
    /// nothing is subscribed.
    /// </summary>
    public static void FireOnLanguageChangedInEditor() {
        if(OnLanguageChangedInEditor != null) {
            OnLanguageChangedInEditor();
        }
    }

    static LocalizationManager _instance;
    /// <summary>
    /// Lazily creates an English instance, so lookups work even if Init was never called.
    /// </summary>
    private static LocalizationManager instance {
        get {
            if (_instance == null) {
                _instance = new LocalizationManager(Languages.english);
            }
            return _instance;
        }
    }



    /*
     *          Static methods
     */
    public static void Init(Languages language) {
        // An existing instance is reused and only switches language, so dictionaries are not
        // rebuilt for the same language.
        if (_instance == null) {
            _instance = new LocalizationManager(language);
        } else {
            _instance.LoadLanguage(language);
        }
    }

    /// <summary>
    /// A missing category or a missing key both fall back to missingTextString rather than
    /// throwing.
    /// </summary>
    public static string GetLocalizedValue(string category, string key) {
        string result = instance.missingTextString;
        if (instance.localizedText.ContainsKey(category)) {
            if (instance.localizedText[category].ContainsKey(key)) {
                result = instance.localizedText[category][key];
            }
        }
        return result;
    }

    public static Font GetLocalizedFont(int fontIndex) {
        return instance.fonts[fontIndex];
    }

    public static Font GetLocalizedFont(Font currentFont) {
        int fontIndex = 0;
        // TryParse sets the index to 0 when the name is not a number, so a font named "3" maps to
        // fonts[3] and any other name maps to fonts[0].
        int.TryParse(currentFont.name, out fontIndex);
        return GetLocalizedFont(fontIndex);
    }

    public static float GetLocalizedFontScale(int fontIndex) {
        return instance.fontsData.fontsScale[fontIndex];
    }

    public static float GetLocalizedFontScale(Font currentFont) {
        int fontIndex = 0;
        int.TryParse(currentFont.name, out fontIndex);
        return GetLocalizedFontScale(fontIndex);
    }

    public static Font GetFontForLanguage(Font currentFont, Languages language) {
        int fontIndex = 0;
        int.TryParse(currentFont.name, out fontIndex);

        // Languages other than English and Chinese return null.
        switch (language) {
            case Languages.english:
                return Resources.Load<Font>("Fonts/en/" + fontIndex.ToString());
            case Languages.chinese:
                return Resources.Load<Font>("Fonts/zh/" + fontIndex.ToString());
        }

        return null;
    }


    public static void SetLanguage(Languages language) {
        instance.LoadLanguage(language);
    }

    public static Languages GetLanguage() {
        return instance.currentLanguage;
    }

    public static string GetLanguagesPath() {
        // In the editor Application.dataPath is the project's Assets folder, so this points at the
        // source language files rather than a built asset.
        return Application.dataPath + (@"/Resources/Languages/");
    }



    /*
     *          Object Methods
     */
    public LocalizationManager(Languages language) {
        LoadLanguage(language);
    }

    void LoadLanguage(Languages language) {
        // The field initializer sets currentLanguage to none before the constructor body runs, so
        // the first load always proceeds. Asking for the current language again does nothing. A
        // language outside the switch updates currentLanguage but loads nothing, so earlier text
        // and fonts stay in place.
        if (language != this.currentLanguage) {
            this.currentLanguage = language;
            switch (currentLanguage) {
                case Languages.english:
                    LoadLocalizedDictionary("en");
                    LoadLocalizedFonts("Fonts/en/");
                    break;
                case Languages.chinese:
                    LoadLocalizedDictionary("zh");
                    LoadLocalizedFonts("Fonts/zh/");
                    break;
            }
        }
    }

    void LoadLocalizedDictionary(string fileName) {
        // A fresh dictionary is assigned before loading, so a missing asset leaves it empty and
        // every lookup returns the missing-text string.
        localizedText = new Dictionary<string, Dictionary<string, string>>();

        string filePath = "Languages/" + fileName;

        TextAsset data = Resources.Load<TextAsset>(filePath);

        if (data != null) {
            LocalizationData loadedData = JsonUtility.FromJson<LocalizationData>(data.text);

            int count = 0;
            for (int cat = 0; cat < loadedData.categories.Length; cat++) {
                // Dictionary.Add throws on a repeated category name, or on a repeated key within
                // one category, which stops the rest of the load.
                localizedText.Add(loadedData.categories[cat].category, new Dictionary<string, string>());

                for (int entry = 0; entry < loadedData.categories[cat].items.Length; entry++) {
                    localizedText[loadedData.categories[cat].category].Add(loadedData.categories[cat].items[entry].key, loadedData.categories[cat].items[entry].value);
                    count++;
                }
            }
            Debug.Log("LocalizationManager -> Data loaded, dictionary contains: " + count + " entries");
        } else {
            Debug.LogError("Cannot find file!");
        }
    }

    void LoadLocalizedFonts(string path) {
        // Every Font under the folder is loaded. If FontDetails is missing, fontsData keeps
        // whatever the previous language set, or stays null on first load.
        fonts = Resources.LoadAll<Font>(path);
        //NOTE: This variable is usefull in scripts to support bigger fonts
        TextAsset data = Resources.Load<TextAsset>(path + "FontDetails"); 
        if (data == null) {
            Debug.LogError("FontDetails missing");
        } else {
            fontsData = JsonUtility.FromJson<LocalizationFontData>(data.text);
        }
    }

    string missingTextString = "Localized text not found";
    Languages currentLanguage = Languages.none;
    Dictionary<string, Dictionary<string, string>> localizedText;
    Font[] fonts;
    LocalizationFontData fontsData;
}
