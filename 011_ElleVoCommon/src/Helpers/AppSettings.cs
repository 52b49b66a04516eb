using System.Configuration;

namespace ElleVo.Common.Helpers;

/// <summary>
/// Reads the appSettings section of the application's configuration file.
/// </summary>
public static class AppSettings
{
    /// <summary>
    /// The value stored under key, or defaultValue when the key is missing or empty.
    /// </summary>
    public static string Get(string key, string defaultValue)
    {
        var value = ConfigurationManager.AppSettings[key];
        return string.IsNullOrEmpty(value) ? defaultValue : value;
    }
}
