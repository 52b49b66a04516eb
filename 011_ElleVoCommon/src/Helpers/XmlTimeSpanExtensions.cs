using System;
using System.Globalization;
using System.Xml;
using System.Xml.Linq;

namespace ElleVo.Common.Helpers;

public static class XmlTimeSpanExtensions
{
    /// <summary>
    /// The duration in the element's text, as new XElement(name, timeSpan) writes it
    /// (xs:duration, e.g. "PT5S") or as TimeSpan text ("00:00:05"); null when the element is missing
    /// or holds neither.
    /// </summary>
    public static TimeSpan? TryXmlToTimeSpan(this XElement element)
    {
        if (element == null || string.IsNullOrWhiteSpace(element.Value))
            return null;

        var text = element.Value.Trim();
        try
        {
            return XmlConvert.ToTimeSpan(text);
        }
        catch (FormatException)
        {
            return TimeSpan.TryParse(text, CultureInfo.InvariantCulture, out var value) ? value : null;
        }
    }
}
