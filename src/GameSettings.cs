/*
 * A key-value settings store kept as a string dictionary in a local file. Values are written as
 * invariant-culture text and parsed back on read. DateTime is stored as its ToBinary number so it
 * survives the round trip exactly. Enum keys use their names, so Get(Setting.ShowTutorials, ...)
 * and Get("ShowTutorials", ...) read the same entry.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

public class GameSettings
{
    public enum Setting
    {
        ShowAdvertProbability,
        ShowTutorials,
        Tutorial1,
        Tutorial2,
        Tutorial3,
        Tutorial4,
        Tutorial5,
        Tutorial6
    }

    #region FIELDS
    private const string SETTINGS_FILE_NAME = "GAMESETTINGS.settings";

    // DATA HANDLERS
    private LocalDataHandler _localHandler;

    // VARIABLES
    private Dictionary<string, string> _settings;
    #endregion

    #region CONSTRUCTOR
    public GameSettings()
    {
        _localHandler = new LocalDataHandler(SETTINGS_FILE_NAME);

        _settings = new Dictionary<string, string>();
    }
    #endregion

    #region LOAD METHODS
    public void Load()
    {
        var data = _localHandler.LoadFile<Dictionary<string, string>>();

        // When no data is loaded, the set is empty and every Get returns its default.
        if (data == null)
        {
            _settings = new Dictionary<string, string>();
            return;
        }

        _settings = data;
    }
    #endregion

    #region SAVE METHODS
    public void Save()
    {
        _localHandler.SaveFile<Dictionary<string, string>>(_settings);
    }
    #endregion

    #region DATA METHODS
    public T Get<T>(string key, T defaultValue)
    {
        string value;
        if (!_settings.TryGetValue(key, out value))
            return defaultValue;

        // Text that does not convert to T makes Convert.ChangeType throw instead of falling back
        // to the default.
        return FromText<T>(value);
    }

    public T Get<T>(Setting key, T defaultValue)
    {
        return Get<T>(key.ToString(), defaultValue);
    }

    public void Set<T>(string key, T value)
    {
        _settings[key] = ToText<T>(value);
    }

    public void Set<T>(Setting key, T value)
    {
        Set<T>(key.ToString(), value);
    }

    private static string ToText<T>(T value)
    {
        if (value is DateTime)
            return ((DateTime)(object)value).ToBinary().ToString(CultureInfo.InvariantCulture);

        // For example, true becomes "True" and 0.5f becomes "0.5" whatever the device's culture
        // is.
        return Convert.ToString(value, CultureInfo.InvariantCulture);
    }

    private static T FromText<T>(string text)
    {
        if (typeof(T) == typeof(DateTime))
            return (T)(object)DateTime.FromBinary(long.Parse(text, CultureInfo.InvariantCulture));

        return (T)Convert.ChangeType(text, typeof(T), CultureInfo.InvariantCulture);
    }
    #endregion
}
