/*
 * Exposes metadata as a string-to-string Dictionary that callers can modify.
 */
using System.Collections.Generic;

namespace ElleVo.Common.Interfaces
{
    public interface ISupportsMetadata
    {
        Dictionary<string, string> Metadata { get; }
    }
}
