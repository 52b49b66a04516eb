/*
 * Describes one dongle back end by its Platform and Location and exposes its operations as
 * delegates, so callers invoke them without binding to a concrete type.
 */
using System;

namespace ElleVo.AppCore.License.KeyLok.Models
{
    internal interface IDongleImpl
    {
        Platform Platform { get; }
        Location Location { get; }

        Func<int, int, int, int, uint> Func { get; }
        Func<int, uint> LaunchAntiDebugger { get; }
        Func<uint, uint, uint, ushort[], uint> Block { get; }
        Action<IntPtr> GetGuid { get; }
        Func<IntPtr, uint, uint> GetDongles { get; }
        Func<uint> GetLastError { get; }
    }
}
