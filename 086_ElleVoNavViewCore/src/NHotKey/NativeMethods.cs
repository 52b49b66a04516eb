using System;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Permissions;
using Windows = System.Windows;

namespace ElleVo.NavViewCore.NHotKey {
    /// <summary>
    /// Modifier bits for RegisterHotKey, which can be OR-combined; for example, Control | Shift
    /// gives 0x6.
    /// </summary>
    [Flags()]
    internal enum HotkeyFlags : uint {
        None = 0x0,
        Alt = 0x00000001,
        Control = 0x00000002,
        Shift = 0x00000004,
        Windows = 0x00000008,

        /// <summary>
        /// Prevents the hotkey from stopping its activation reposting while you hold the key down.
        /// Win 7 and up only.
        /// </summary>
        NoRepeat = 0x00004000
    }

    internal static class NativeMethods {

        /// <summary>
        /// Returns false on failure; because of SetLastError, Marshal.GetLastWin32Error then gives
        /// the reason.
        /// </summary>
        [StrongNameIdentityPermission(SecurityAction.LinkDemand)]
        [DllImport("user32.dll", SetLastError = true)]
        internal static extern bool RegisterHotKey(IntPtr hWnd, int id, HotkeyFlags fsModifiers, uint vk);

        [StrongNameIdentityPermission(SecurityAction.LinkDemand)]
        [DllImport("user32.dll", SetLastError = true)]
        internal static extern bool UnregisterHotKey(IntPtr hWnd, int id);
    }
}
