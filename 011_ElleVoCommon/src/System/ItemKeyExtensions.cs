using ElleVo.Common.Helpers;

namespace System;

/// <summary>
/// The text keys under which items are stored in shared databases and sent between stations,
/// and back to the ids. In namespace System so that every file that handles ids has them.
/// </summary>
public static class ItemKeyExtensions
{
    /// <summary>
    /// The key of an item id: the GUID in its usual 36 character form ("D"), lower case.
    /// </summary>
    public static string GetItemKey(this Guid id)
    {
        return id.ToString("D");
    }

    /// <summary>
    /// The id of an item key. Reads the usual GUID forms and the 22 character form of
    /// GuidEncoder; an empty or unreadable key gives Guid.Empty.
    /// </summary>
    public static Guid GetItemGuid(this string key)
    {
        if (string.IsNullOrWhiteSpace(key))
        {
            return Guid.Empty;
        }

        if (Guid.TryParse(key, out var id))
        {
            return id;
        }

        try
        {
            return GuidEncoder.Decode(key.Trim());
        }
        catch (FormatException)
        {
            return Guid.Empty;
        }
    }
}
