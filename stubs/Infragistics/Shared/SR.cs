// Stand-in for Infragistics: the resource strings of the Infragistics libraries.
using System.Collections.Generic;

namespace Infragistics.Shared;

public static class SR
{
    private static readonly Dictionary<string, string> Strings = new Dictionary<string, string>
    {
        { "LE_InvalidOperation_Sealed", "The object is sealed and cannot be modified." },
    };

    /// <summary>Gets the text of the resource; an unknown name gives the name itself.</summary>
    public static string GetString(string name)
    {
        string value;
        return name != null && Strings.TryGetValue(name, out value) ? value : name;
    }
}
