using System;
using System.Runtime.InteropServices;

namespace ElleVo.Framework.Services
{
    /// <summary>
    /// The Win32 WINDOWPLACEMENT structure, in its native field order, so it can be passed to
    /// Get/SetWindowPlacement and kept as xml.
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Sequential)]
    public struct WINDOWPLACEMENT
    {
        public int length;
        public int flags;
        public int showCmd;
        public POINT minPosition;
        public POINT maxPosition;
        public RECT normalPosition;
    }
}
