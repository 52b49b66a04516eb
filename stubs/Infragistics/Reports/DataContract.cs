// Stand-in for Infragistics: argument checks of the reporting engine.
using System;

namespace Infragistics.Reports;

public static class DataContract
{
    /// <summary>Throws <see cref="ArgumentNullException"/> when the value is null.</summary>
    public static void NotNull(object value, string parameterName)
    {
        if (value == null)
        {
            throw new ArgumentNullException(parameterName);
        }
    }
}
