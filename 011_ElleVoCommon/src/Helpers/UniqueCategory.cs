using System;

using ElleVo.Common.Interfaces;

namespace ElleVo.Common.Helpers;

/// <summary>
/// The IUniqueName of a top level category (a group of data sources such as "Calculations" or
/// "System"). Without an explicit id the id is derived from the name, so the same category name
/// always gives the same id.
/// </summary>
public class UniqueCategory : IUniqueName
{
    public UniqueCategory(string name)
        : this(name, GuidHelpers.GenerateDeterministicGuid(name ?? string.Empty))
    {
    }

    public UniqueCategory(string name, Guid id)
    {
        Name = name ?? string.Empty;
        Id = id;
    }

    public Guid Id { get; }

    public string Name { get; }

    public string Description => Name;

    public override string ToString()
    {
        return Name;
    }
}
