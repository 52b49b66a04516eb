using System;
using System.Xml;
using System.Xml.Linq;

namespace ElleVo.Common.Units;

/// <summary>
/// Values read back from the elements they were written to, keeping the current value when the
/// element is missing or does not hold one (so that the defaults of a newer version survive an
/// older configuration).
/// </summary>
public static class XElementValueExtensions
{
    /// <summary>
    /// A duration written by new XElement(name, timeSpan) (xs:duration, e.g. "PT0.5S") or as
    /// TimeSpan text ("00:00:00.5000000").
    /// </summary>
    public static TimeSpan GetValueOrDefault(this XElement element, TimeSpan defaultValue)
    {
        if (element == null || string.IsNullOrWhiteSpace(element.Value))
            return defaultValue;

        var text = element.Value.Trim();
        try
        {
            return XmlConvert.ToTimeSpan(text);
        }
        catch (FormatException)
        {
            return TimeSpan.TryParse(text, System.Globalization.CultureInfo.InvariantCulture, out var value) ? value : defaultValue;
        }
    }

    public static bool GetValueOrDefault(this XElement element, bool defaultValue)
    {
        if (element == null)
            return defaultValue;

        try
        {
            return (bool)element;
        }
        catch (FormatException)
        {
            return defaultValue;
        }
    }

    public static double GetValueOrDefault(this XElement element, double defaultValue)
    {
        if (element == null)
            return defaultValue;

        try
        {
            return (double)element;
        }
        catch (FormatException)
        {
            return defaultValue;
        }
    }

    public static int GetValueOrDefault(this XElement element, int defaultValue)
    {
        if (element == null)
            return defaultValue;

        try
        {
            return (int)element;
        }
        catch (FormatException)
        {
            return defaultValue;
        }
    }

    /// <summary>
    /// A length written by Length.ToXElement.
    /// </summary>
    public static Length GetValueOrDefault(this XElement element, Length defaultValue)
    {
        return element == null ? defaultValue : ((Length?)element) ?? defaultValue;
    }

    /// <summary>
    /// An area written by Area.ToXElement.
    /// </summary>
    public static Area GetValueOrDefault(this XElement element, Area defaultValue)
    {
        return element == null ? defaultValue : ((Area?)element) ?? defaultValue;
    }
}
