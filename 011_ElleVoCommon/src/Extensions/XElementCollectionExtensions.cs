using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Xml.Linq;

namespace ElleVo.Common.Extensions;

/// <summary>
/// Lists and other values written to and read from XML elements.
/// </summary>
public static class XElementCollectionExtensions
{
    /// <summary>
    /// Whether the element has an attribute of that name; false for no element.
    /// </summary>
    public static bool HasAttribute(this XElement element, XName name)
    {
        return element?.Attribute(name) != null;
    }

    /// <summary>
    /// An element of the given name holding one child element for each item, made by toXElement.
    /// </summary>
    public static XElement ToArrayXElement<T>(this IEnumerable<T> items, Func<T, XElement> toXElement, XName name)
    {
        return new XElement(name, (items ?? Enumerable.Empty<T>()).Select(toXElement));
    }

    /// <summary>
    /// The items that ToArrayXElement wrote: each child element of the given name made into an item
    /// by create. No element gives no items.
    /// </summary>
    public static IEnumerable<T> FromArrayXElement<T>(this XElement element, Func<XElement, T> create, XName itemName)
    {
        if (element == null)
            return Enumerable.Empty<T>();

        return element.Elements(itemName).Select(create).ToList();
    }

    /// <summary>
    /// An element of the given name with one "Item" child element for each text.
    /// </summary>
    public static XElement ToXElement(this IEnumerable<string> items, XName name)
    {
        return new XElement(name, (items ?? Enumerable.Empty<string>()).Select(i => new XElement("Item", i)));
    }

    /// <summary>
    /// The texts that ToXElement(IEnumerable&lt;string&gt;) wrote; no element gives an empty array.
    /// </summary>
    public static string[] StringArrayFromXElement(this XElement element)
    {
        return element == null ? new string[0] : element.Elements("Item").Select(e => e.Value).ToArray();
    }

    /// <summary>
    /// An element of the given name holding the address as text ("192.168.1.10").
    /// </summary>
    public static XElement ToXElement(this IPAddress address, XName name)
    {
        return new XElement(name, address?.ToString() ?? string.Empty);
    }

    /// <summary>
    /// The address in the element's text, or defaultAddress when the element is missing or holds
    /// no address.
    /// </summary>
    public static IPAddress ToIpAddress(this XElement element, IPAddress defaultAddress)
    {
        if (element == null || string.IsNullOrWhiteSpace(element.Value))
            return defaultAddress;

        return IPAddress.TryParse(element.Value.Trim(), out var address) ? address : defaultAddress;
    }
}
