/*
 * Holds the HaloCAM decoder's single setting, a minimum-targets filter defaulting to 4. It
 * supports copy construction, XML round-tripping under a caller-chosen element name, and value
 * equality that the settings editor uses to detect unsaved edits.
 */
using System;
using System.Xml.Linq;

using ElleVo.IO.Zupt.HaloCam.ViewModels;

namespace ElleVo.IO.Zupt.HaloCam.Models;

class HaloCamConfig : IEquatable<HaloCamConfig>
{
    public int MinimumTargetsFilter { get; set; } = 4;

    public HaloCamConfig()
    {
        MinimumTargetsFilter = 4;
    }

    public HaloCamConfig(HaloCamConfig other)
    {
        MinimumTargetsFilter = other.MinimumTargetsFilter;
    }

    public XElement ToXElement(XName name)
    {
        return new XElement(name,
            new XElement("MinimumTargetsFilter", MinimumTargetsFilter));
    }

    public void FromXElement(XElement element)
    {
        if (element is null) return;
        // If the child element is missing, the current value is kept; a present but non-integer
        // value makes the cast throw.
        MinimumTargetsFilter = (int?)element.Element("MinimumTargetsFilter") ?? MinimumTargetsFilter;
    }

    /// <inheritdoc />
    public bool Equals(HaloCamConfig? other)
    {
        if (other is null) return false;
        if (ReferenceEquals(this, other)) return true;
        return MinimumTargetsFilter == other.MinimumTargetsFilter;
    }
}
