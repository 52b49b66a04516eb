using System;
using System.Globalization;
using System.Xml.Linq;

namespace ElleVo.Common;

/// <summary>
/// One value taken from raw input, either text (SetString) or bytes (SetData), together with
/// what is needed to read it: culture, scale and unit name.
/// </summary>
public interface IField
{
    Guid Id { get; set; }

    string Name { get; set; }

    string Description { get; set; }

    CultureInfo CultureInfo { get; set; }

    double ScaleFactor { get; set; }

    string UnitName { get; set; }

    bool IsValid { get; }

    object GetObjectValue();

    string GetStringValue();

    void SetString(string dataString);

    void SetData(byte[] data);

    XElement ToXElement(XName xName);
}
