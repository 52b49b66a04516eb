using System;

using ElleVo.Common.Interfaces;

namespace ElleVo.Common.Helpers;

/// <summary>
/// An IUniqueName whose display name is worked out each time it is read (for example from the
/// coordinate reference system in use), while its id stays fixed: the id comes from the static
/// name, as with UniqueName.CreateForNamespace. While the display name function gives nothing, the
/// static name is shown.
/// </summary>
public class DynamicUniqueName : IUniqueName
{
    private readonly Func<string> displayNameFunc;
    private readonly string staticName;

    public DynamicUniqueName(Guid id, string staticName, Func<string> displayNameFunc, string description = null)
    {
        Id = id;
        this.staticName = staticName ?? string.Empty;
        this.displayNameFunc = displayNameFunc;
        Description = description ?? string.Empty;
    }

    public Guid Id { get; }

    public string Name
    {
        get
        {
            var name = displayNameFunc?.Invoke();
            return string.IsNullOrEmpty(name) ? staticName : name;
        }
    }

    public string Description { get; }

    public static DynamicUniqueName CreateForNamespace(Guid namespaceId, string staticName, Func<string> displayNameFunc, string description = null)
    {
        return new DynamicUniqueName(GuidUtility.Create(namespaceId, staticName), staticName, displayNameFunc, description);
    }

    public override string ToString()
    {
        return Name;
    }
}
