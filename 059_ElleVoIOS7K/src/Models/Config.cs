/*
 * Holds the two stream switches for the S7K device, copies and compares them by value, and
 * round-trips them through XML. The device saves them with ToXElement and restores them with
 * FromXElement.
 */
using System;
using System.Xml.Linq;

namespace ElleVo.IO.S7K.Models;

internal class Config : IEquatable<Config>
{
    public Config()
    {
        WaterColumnEnabled = false;
        SnippetsEnabled = false;
    }

    /// <summary>
    /// Copies both flags, so later edits to either object do not affect the other; other must not
    /// be null.
    /// </summary>
    public Config(Config other)
    {
        WaterColumnEnabled = other.WaterColumnEnabled;
        SnippetsEnabled = other.SnippetsEnabled;
    }

    public XElement ToXElement(XName name)
    {
        return new XElement(name,
            new XElement("WaterColumnEnabled", WaterColumnEnabled),
            new XElement("SnippetsEnabled", SnippetsEnabled));
    }

    public void FromXElement(XElement? element)
    {
        if (element == null)
        {
            return;
        }

        // A missing child element casts to null and keeps the current value; text that is not a
        // boolean throws FormatException, and any flag read before that is already applied.
        WaterColumnEnabled = (bool?)element.Element("WaterColumnEnabled") ?? WaterColumnEnabled;
        SnippetsEnabled = (bool?)element.Element("SnippetsEnabled") ?? SnippetsEnabled;
    }

    public bool WaterColumnEnabled { get; set; }
    public bool SnippetsEnabled { get; set; }

    /// <summary>
    /// Compares the two flags. Config does not override object.Equals or GetHashCode, so == and !=
    /// still compare references.
    /// </summary>
    public bool Equals(Config? other)
    {
        if (other == null)
        {
            return false;
        }

        if (ReferenceEquals(this, other))
        {
            return true;
        }

        return WaterColumnEnabled == other.WaterColumnEnabled && SnippetsEnabled == other.SnippetsEnabled;
    }
}
