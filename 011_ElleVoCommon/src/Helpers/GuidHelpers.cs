using System;

namespace ElleVo.Common.Helpers;

/// <summary>
/// GUIDs derived from other values, the same on every run and on every station.
/// </summary>
public static class GuidHelpers
{
    /// <summary>
    /// The namespace in which GenerateDeterministicGuid makes name-based GUIDs.
    /// </summary>
    private static readonly Guid DeterministicNamespace = new Guid("8a1f3b2e-5c4d-4e6f-9a7b-0c1d2e3f4a5b");

    /// <summary>
    /// The name-based GUID of a text: the same text always gives the same GUID.
    /// </summary>
    public static Guid GenerateDeterministicGuid(string text)
    {
        return GuidUtility.Create(DeterministicNamespace, text ?? string.Empty);
    }

    /// <summary>
    /// The GUID of the second id within the first: the same pair always gives the same GUID, and
    /// it differs from both ids and from the pair taken the other way round.
    /// </summary>
    public static Guid Combine(Guid first, Guid second)
    {
        return GuidUtility.Create(first, second.ToString("D"));
    }

    /// <summary>
    /// The id of the item called name within the parent id (GuidUtility.Create).
    /// </summary>
    public static Guid CreateGuid(this Guid namespaceId, string name)
    {
        return GuidUtility.Create(namespaceId, name);
    }
}
