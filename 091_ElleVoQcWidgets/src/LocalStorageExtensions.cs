/*
 * Keeps this module's values under a "QcWidgets:" key prefix in LocalStorage and reads or stores
 * them as typed values. Any exception is swallowed, so a failed read gives the default and a
 * failed write does nothing.
 */
using ElleVo.Framework.LocalStorage;

namespace ElleVo.QcWidgets
{
  internal static class LocalStorageExtensions
  {
    public static string FormatStorageKey(this string variableName)
    {
      return $"QcWidgets:{variableName}";
    }

    /// <summary>
    /// A missing key and a Get that throws both return defaultReturn. For example, "MinBuffer" is
    /// looked up as "QcWidgets:MinBuffer".
    /// </summary>
    public static T ReadValue<T>(this LocalStorage localStorage, string variableName, T defaultReturn = default(T))
    {
      var key = FormatStorageKey(variableName);

      if (localStorage.Exists(key))
        try
        {
          return localStorage.Get<T>(key);
        }
        catch
        {
          // Empty Catch OK
        }

      return defaultReturn;
    }

    public static void StoreValue<T>(this LocalStorage localStorage, string variableName, T value)
    {
      var key = FormatStorageKey(variableName);

      try
      {
        localStorage.Store(key, value);
      }
      catch
      {
        // Empty Catch OK
      }
    }
  }
}
