/*
 * Keeps a settings JSON document in a file under Application.persistentDataPath, along with a
 * cached settings version whose floor is 5. CurrentVersion reads the file lazily through
 * GetConfigVersion the first time it is read. GetSettingsJson and SaveNewSetting also write the
 * cached value, so whichever of them runs first decides it. LoadFileJson does all file reading and
 * returns a sentinel string instead of failing when the file is absent.
 */
using System;
using Monsu.JSON;
using System.IO;
using UnityEngine;

public static class ConfigSetting
{
    /// <summary>
    /// Sentinel returned by LoadFileJson for a missing file; callers compare against it rather than
    /// checking for null.
    /// </summary>
    private const string jsonNotExist = "EmptyFile";
    /// <summary>
    /// -1 means not yet known; any of CurrentVersion, GetSettingsJson or SaveNewSetting can replace
    /// it.
    /// </summary>
    private static int _currentVersion = -1;
    public static int CurrentVersion
    {
        get
        {
            // Only reads the file while the sentinel is still set; after that the cached value is
            // returned even if the file changes.
            if (_currentVersion == -1)
            {
                _currentVersion = GetConfigVersion();
            }
            return _currentVersion;
        }
    }

    public static string filePath { get { return Application.persistentDataPath + "/setting.json"; } }


    public static int GetConfigVersion()
    {
        string json = LoadFileJson();
        // A missing file skips parsing and falls through to the default of 5.
        if (!jsonNotExist.Equals(json))
        {
            JSONObject settingJson = JSONObject.Parse(json);
            if (!UtilityFunctions.IsNull(settingJson) &&
                settingJson.ContainsKey("versionCode"))
            {
                int version = (int) settingJson.GetNumber("versionCode");
                // Values of 5 or less collapse to the default: versionCode 4 gives 5, 7 gives 7,
                // and the int cast truncates, so 6.9 gives 6.
                if (version > 5)
                {                 
                    return version;
                }
                
            }
        }

        return 5;
    }

    public static JSONObject GetSettingsJson()
    {
        string json = LoadFileJson();
        if (!jsonNotExist.Equals(json))
        {
            JSONObject savedFileJSONObj = JSONObject.Parse(json);
            if (savedFileJSONObj != null &&
                savedFileJSONObj.ContainsKey("settings"))
            {
                var settingsJson = savedFileJSONObj.GetObject("settings");
                // Reads "version" inside the nested "settings" object, not the top-level
                // "versionCode" that GetConfigVersion uses.
                var version = (int) settingsJson.GetNumber("version");
                if (version > 5)
                {
                    // Caching here means a later CurrentVersion read does not touch the file.
                    _currentVersion = version;
                    return settingsJson;
                }
            }
        }
        // Every failing path (no file, no "settings" key, version 5 or less) sets the cache to 5
        // and returns null.
        _currentVersion = 5;
        return null;
    }

    private static string LoadFileJson()
    {

        FileInfo mFileInfo = new FileInfo(filePath);
        if (!mFileInfo.Exists)
        {
            return jsonNotExist; //返回一个特定的值，在其他地方进行判断
        }

        StreamReader mStreamReader = null;
        //依然的使用这种方法确保代码的稳健性
        mStreamReader = File.OpenText(filePath);
        string data = mStreamReader.ReadToEnd();

        mStreamReader.Close();
        mStreamReader.Dispose();

        return data;
    }

    public static void SaveNewSetting(JSONObject newSettingJson)
    {
        if (!UtilityFunctions.IsNull(newSettingJson) && newSettingJson.ContainsKey("versionCode"))
        {
            int version = (int)newSettingJson.GetNumber("versionCode");
            // Keeps the larger value; because the cache starts at -1, a save before any read
            // adopts the new versionCode whatever it is.
            _currentVersion = version > _currentVersion ? version : _currentVersion;//内存中保存新的版本号
        }
        // No settings leave the saved file as it is.
        if (UtilityFunctions.IsNull(newSettingJson))
            return;
        FileInfo mFileInfo = new FileInfo(filePath);
        // CreateText replaces any existing file, so the whole previous document is lost and the
        // argument must be the complete document.
        using (StreamWriter dataWriter = mFileInfo.CreateText())
        {
            string data = newSettingJson.ToString();

            dataWriter.Write(data);

            dataWriter.Close();
            dataWriter.Dispose();
        }
    }
}
