using System;
using System.Security.Cryptography;
using System.Text;

namespace ElleVo.Common.Helpers;

/// <summary>
/// Name-based GUIDs (RFC 4122, section 4.3): the same namespace and name always give the same
/// GUID, so an item's id can be derived from its parent's id and its own name.
/// </summary>
public static class GuidUtility
{
    /// <summary>
    /// The RFC 4122 namespace for names that are URLs.
    /// </summary>
    public static readonly Guid UrlNamespace = new Guid("6ba7b811-9dad-11d1-80b4-00c04fd430c8");

    /// <summary>
    /// Version 5 (SHA-1) GUID of the UTF-8 name within the namespace.
    /// </summary>
    public static Guid Create(this Guid namespaceId, string name)
    {
        if (name == null)
            throw new ArgumentNullException(nameof(name));

        byte[] nameBytes = Encoding.UTF8.GetBytes(name);

        // The hash is taken over the namespace in network byte order followed by the name.
        byte[] namespaceBytes = namespaceId.ToByteArray();
        SwapByteOrder(namespaceBytes);

        byte[] hash;
        using (var algorithm = SHA1.Create())
        {
            var input = new byte[namespaceBytes.Length + nameBytes.Length];
            Buffer.BlockCopy(namespaceBytes, 0, input, 0, namespaceBytes.Length);
            Buffer.BlockCopy(nameBytes, 0, input, namespaceBytes.Length, nameBytes.Length);
            hash = algorithm.ComputeHash(input);
        }

        var newGuid = new byte[16];
        Array.Copy(hash, 0, newGuid, 0, 16);

        // Version 5 in the high nibble of time_hi_and_version, and the RFC 4122 variant.
        newGuid[6] = (byte)((newGuid[6] & 0x0F) | (5 << 4));
        newGuid[8] = (byte)((newGuid[8] & 0x3F) | 0x80);

        SwapByteOrder(newGuid);
        return new Guid(newGuid);
    }

    /// <summary>
    /// Converts between Guid.ToByteArray's order (first three fields little-endian) and network
    /// order; the conversion is its own inverse.
    /// </summary>
    private static void SwapByteOrder(byte[] guid)
    {
        Swap(guid, 0, 3);
        Swap(guid, 1, 2);
        Swap(guid, 4, 5);
        Swap(guid, 6, 7);
    }

    private static void Swap(byte[] bytes, int left, int right)
    {
        byte temp = bytes[left];
        bytes[left] = bytes[right];
        bytes[right] = temp;
    }
}
