using System;
using System.Xml.Linq;

using ElleVo.Common.Interfaces;

namespace ElleVo.Common.Helpers;

/// <summary>
/// A plain IUniqueName: an id with a display name and description. Ids of items that belong to a
/// parent are derived from the parent's id and a fixed (static) name with CreateForNamespace, so
/// they come out the same every time the program runs, whatever the display name.
/// </summary>
public class UniqueName : IUniqueName
{
    public UniqueName(string name, Guid id)
        : this(id, name, null)
    {
    }

    public UniqueName(Guid id, string name)
        : this(id, name, null)
    {
    }

    public UniqueName(Guid id, string name, string description)
    {
        Id = id;
        Name = name ?? string.Empty;
        Description = description ?? string.Empty;
    }

    public Guid Id { get; }

    public string Name { get; }

    public string Description { get; }

    /// <summary>
    /// An item of the parent (namespace) with the id: its id is the name-based GUID of staticName
    /// within namespaceId (GuidUtility.Create); its name is displayName, or staticName when none
    /// is given.
    /// </summary>
    public static UniqueName CreateForNamespace(Guid namespaceId, string staticName, string displayName = null, string description = null)
    {
        return new UniqueName(GuidUtility.Create(namespaceId, staticName), displayName ?? staticName, description);
    }

    /// <summary>
    /// An element of the given name holding the item's Id, Name and Description as attributes.
    /// </summary>
    public static XElement ToXElement(XName elementName, IUniqueName item)
    {
        return new XElement(elementName,
            new XAttribute("Id", item.Id),
            new XAttribute("Name", item.Name ?? string.Empty),
            new XAttribute("Description", item.Description ?? string.Empty));
    }

    /// <summary>
    /// Reads what ToXElement wrote; missing attributes give an empty id or empty texts.
    /// </summary>
    public static UniqueName FromXElement(XElement element)
    {
        var idAttribute = element.Attribute("Id");
        var id = idAttribute != null && Guid.TryParse(idAttribute.Value, out var parsed) ? parsed : Guid.Empty;
        return new UniqueName(id, (string)element.Attribute("Name"), (string)element.Attribute("Description"));
    }

    public override string ToString()
    {
        return Name;
    }
}
