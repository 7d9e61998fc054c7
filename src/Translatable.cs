using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Localised text. GetTranslation looks a key up in the translation table (the asset
/// Configs/translations, a list of key and text rows); without that asset, or for a key it lacks,
/// the key itself is the text. As a component it sets the text of the label it sits on.
/// </summary>
public class Translatable : MonoBehaviour
{
    /// <summary>
    /// The translation table asset.
    /// </summary>
    public class Table : ScriptableObject
    {
        public Row[] rows;
    }

    [Serializable]
    public class Row
    {
        public string key;
        public string text;
    }

    private static Dictionary<string, string> translations;

    private static Dictionary<string, string> Translations
    {
        get
        {
            if (translations == null)
            {
                translations = new Dictionary<string, string>();
                Table table = ConfigurationLoader.Load<Table>("translations");
                if (table != null && table.rows != null)
                {
                    foreach (Row row in table.rows)
                    {
                        if (!string.IsNullOrEmpty(row.key))
                        {
                            translations[row.key] = row.text;
                        }
                    }
                }
            }
            return translations;
        }
    }

    /// <summary>
    /// A key missing from a loaded table is logged as a warning unless logMissing is false.
    /// </summary>
    public static string GetTranslation(string key, bool logMissing = true)
    {
        if (key == null)
        {
            return string.Empty;
        }
        string text;
        if (Translations.TryGetValue(key, out text))
        {
            return text;
        }
        if (logMissing && Translations.Count > 0)
        {
            Logger.Warning("no translation for key: " + key);
        }
        return key;
    }

    /// <summary>
    /// The translation with the parameter put in its place ({0}).
    /// </summary>
    public static string GetTranslationWithParameter(string key, object parameter)
    {
        return string.Format(GetTranslation(key), parameter);
    }

    /// <summary>
    /// The translation with the parameters put in their places ({0}, {1}, ...).
    /// </summary>
    public static string GetTranslationWithParameters(string key, params object[] parameters)
    {
        return string.Format(GetTranslation(key), parameters ?? new object[0]);
    }

    /// <summary>
    /// Shows the translation of key on this object's label.
    /// </summary>
    public void SetTranslate(string key)
    {
        SetText(GetTranslation(key));
    }

    /// <summary>
    /// Shows text (already translated) on this object's label.
    /// </summary>
    public void SetText(string text)
    {
        Text label = GetComponent<Text>();
        if (label != null)
        {
            label.text = text;
        }
    }
}
