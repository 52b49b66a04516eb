/*
 * Four IDongleImpl variants bind the same six native entry points to different libraries: local
 * and network, each built for 32-bit and 64-bit processes. Each class exposes its static extern
 * methods as delegate-typed properties, so DongleApi calls whichever library it was given without
 * knowing which one it holds. Platform and Location label each variant, while DongleApiFactory
 * chooses one by Environment.Is64BitProcess and by which answers IsPresent. A library is loaded by
 * P/Invoke on the first call into it, so a missing or wrong-bitness DLL surfaces at that call, as
 * DllNotFoundException or BadImageFormatException, not when the class is created.
 */
using System;

namespace ElleVo.AppCore.License.KeyLok.Models
{
    /// <summary>
    /// Local 32-bit variant backed by kl2dll32.DLL.
    /// </summary>
    internal class DongleLocal32 : IDongleImpl
    {
        public Platform Platform => Platform.x86;
        public Location Location => Location.Local;

        /// <summary>
        /// Each property read creates a new delegate over the static extern method, so the extern
        /// signature must match the delegate type exactly for the method group to convert.
        /// </summary>
        public Func<Int32, Int32, Int32, Int32, UInt32> Func => NativeMethods.KFUNC;
        public Func<Int32, UInt32> LaunchAntiDebugger => NativeMethods.KEYBD;
        public Func<UInt32, UInt32, UInt32, UInt16[], UInt32> Block => NativeMethods.KBLOCK;
        public Action<IntPtr> GetGuid => NativeMethods.KGETGUSN;
        public Func<IntPtr, UInt32, UInt32> GetDongles => NativeMethods.KGETSNS;
        public Func<UInt32> GetLastError => NativeMethods.GETLASTKEYERROR;

        /// <summary>
        /// Uses default DllImport marshalling: the integers pass by value, the ushort array is
        /// blittable and passes as a pointer into managed memory, so native writes land directly in
        /// it, and IntPtr buffers must be allocated by the caller.
        /// </summary>
        internal static class NativeMethods
        {
            [System.Runtime.InteropServices.DllImport("kl2dll32.DLL")]
            internal static extern UInt32 KFUNC(
                Int32 arg1,
                Int32 arg2,
                Int32 arg3,
                Int32 arg4
            );

            [System.Runtime.InteropServices.DllImport("kl2dll32.DLL")]
            internal static extern UInt32 KEYBD(
                Int32 arg1
            );

            /// <summary>
            /// DongleApi.ReadBlock passes its element count as byteCount, and the array it passes
            /// holds exactly that many ushort elements.
            /// </summary>
            [System.Runtime.InteropServices.DllImport("kl2dll32.DLL")]
            internal static extern UInt32 KBLOCK(
                UInt32 task,
                UInt32 address,
                UInt32 byteCount,
                UInt16[] pArray
            );

            /// <summary>
            /// Writes into a buffer the caller owns; DongleApi allocates 8 bytes for it.
            /// </summary>
            [System.Runtime.InteropServices.DllImport("kl2dll32.DLL")]
            public static extern void KGETGUSN(
                IntPtr pArray
            );

            /// <summary>
            /// Returns the number of entries written into a buffer the caller sized for iMaxSN
            /// entries.
            /// </summary>
            [System.Runtime.InteropServices.DllImport("kl2dll32.DLL")]
            public static extern UInt32 KGETSNS(
                IntPtr pSNArray,
                UInt32 iMaxSN
            );

            /// <summary>
            /// Takes no arguments and returns the library's last error code, which DongleApi
            /// compares against the ErrorCode values.
            /// </summary>
            [System.Runtime.InteropServices.DllImport("kl2dll32.DLL")]
            public static extern UInt32 GETLASTKEYERROR();
        }
    }

    /// <summary>
    /// Network 32-bit variant backed by nwkl2_32.DLL; the factory tries it only after the local
    /// 32-bit library fails IsPresent.
    /// </summary>
    internal class DongleNetwork32 : IDongleImpl
    {
        public Platform Platform => Platform.x86;
        public Location Location => Location.Network;

        public Func<Int32, Int32, Int32, Int32, UInt32> Func => NativeMethods.KFUNC;
        public Func<Int32, UInt32> LaunchAntiDebugger => NativeMethods.KEYBD;
        public Func<UInt32, UInt32, UInt32, UInt16[], UInt32> Block => NativeMethods.KBLOCK;
        public Action<IntPtr> GetGuid => NativeMethods.KGETGUSN;
        public Func<IntPtr, UInt32, UInt32> GetDongles => NativeMethods.KGETSNS;
        public Func<UInt32> GetLastError => NativeMethods.GETLASTKEYERROR;

        internal static class NativeMethods
        {
            /// <summary>
            /// Only the library name differs from DongleLocal32; the signatures are identical, so
            /// DongleApi works the same on either.
            /// </summary>
            [System.Runtime.InteropServices.DllImport("nwkl2_32.DLL")]
            internal static extern UInt32 KFUNC(
                Int32 arg1,
                Int32 arg2,
                Int32 arg3,
                Int32 arg4
            );

            [System.Runtime.InteropServices.DllImport("nwkl2_32.DLL")]
            internal static extern UInt32 KEYBD(
                Int32 arg1
            );

            [System.Runtime.InteropServices.DllImport("nwkl2_32.DLL")]
            internal static extern UInt32 KBLOCK(
                UInt32 task,
                UInt32 address,
                UInt32 byteCount,
                UInt16[] pArray
            );

            [System.Runtime.InteropServices.DllImport("nwkl2_32.DLL")]
            public static extern void KGETGUSN(
                IntPtr pArray
            );

            [System.Runtime.InteropServices.DllImport("nwkl2_32.DLL")]
            public static extern UInt32 KGETSNS(
                IntPtr pSNArray,
                UInt32 iMaxSN
            );

            [System.Runtime.InteropServices.DllImport("nwkl2_32.DLL")]
            public static extern UInt32 GETLASTKEYERROR();
        }
    }

    /// <summary>
    /// Local 64-bit variant backed by kl2dll64.DLL, the first one the factory tries in a 64-bit
    /// process.
    /// </summary>
    internal class DongleLocal64 : IDongleImpl
    {
        public Platform Platform => Platform.x64;
        public Location Location => Location.Local;

        public Func<Int32, Int32, Int32, Int32, UInt32> Func => NativeMethods.KFUNC;
        public Func<Int32, UInt32> LaunchAntiDebugger => NativeMethods.KEYBD;
        public Func<UInt32, UInt32, UInt32, UInt16[], UInt32> Block => NativeMethods.KBLOCK;
        public Action<IntPtr> GetGuid => NativeMethods.KGETGUSN;
        public Func<IntPtr, UInt32, UInt32> GetDongles => NativeMethods.KGETSNS;
        public Func<UInt32> GetLastError => NativeMethods.GETLASTKEYERROR;

        internal static class NativeMethods
        {
            /// <summary>
            /// A 64-bit process can only load the 64-bit build, so this library name must stay
            /// paired with Platform.x64.
            /// </summary>
            [System.Runtime.InteropServices.DllImport("kl2dll64.DLL")]
            internal static extern UInt32 KFUNC(
                Int32 arg1,
                Int32 arg2,
                Int32 arg3,
                Int32 arg4
            );

            [System.Runtime.InteropServices.DllImport("kl2dll64.DLL")]
            internal static extern UInt32 KEYBD(
                Int32 arg1
            );

            [System.Runtime.InteropServices.DllImport("kl2dll64.DLL")]
            internal static extern UInt32 KBLOCK(
                UInt32 task,
                UInt32 address,
                UInt32 byteCount,
                UInt16[] pArray
            );

            [System.Runtime.InteropServices.DllImport("kl2dll64.DLL")]
            public static extern void KGETGUSN(
                IntPtr pArray
            );

            [System.Runtime.InteropServices.DllImport("kl2dll64.DLL")]
            public static extern UInt32 KGETSNS(
                IntPtr pSNArray,
                UInt32 iMaxSN
            );

            [System.Runtime.InteropServices.DllImport("kl2dll64.DLL")]
            public static extern UInt32 GETLASTKEYERROR();
        }
    }

    /// <summary>
    /// Network 64-bit variant backed by nwkl2_64.DLL, used when the local 64-bit library fails
    /// IsPresent.
    /// </summary>
    internal class DongleNetwork64 : IDongleImpl
    {
        public Platform Platform => Platform.x64;
        public Location Location => Location.Network;

        public Func<Int32, Int32, Int32, Int32, UInt32> Func => NativeMethods.KFUNC;
        public Func<Int32, UInt32> LaunchAntiDebugger => NativeMethods.KEYBD;
        public Func<UInt32, UInt32, UInt32, UInt16[], UInt32> Block => NativeMethods.KBLOCK;
        public Action<IntPtr> GetGuid => NativeMethods.KGETGUSN;
        public Func<IntPtr, UInt32, UInt32> GetDongles => NativeMethods.KGETSNS;
        public Func<UInt32> GetLastError => NativeMethods.GETLASTKEYERROR;

        internal static class NativeMethods
        {
            /// <summary>
            /// Same signatures as the other three variants; only the library name changes.
            /// </summary>
            [System.Runtime.InteropServices.DllImport("nwkl2_64.DLL")]
            internal static extern UInt32 KFUNC(
                Int32 arg1,
                Int32 arg2,
                Int32 arg3,
                Int32 arg4
            );

            [System.Runtime.InteropServices.DllImport("nwkl2_64.DLL")]
            internal static extern UInt32 KEYBD(
                Int32 arg1
            );

            [System.Runtime.InteropServices.DllImport("nwkl2_64.DLL")]
            internal static extern UInt32 KBLOCK(
                UInt32 task,
                UInt32 address,
                UInt32 byteCount,
                UInt16[] pArray
            );

            [System.Runtime.InteropServices.DllImport("nwkl2_64.DLL")]
            public static extern void KGETGUSN(
                IntPtr pArray
            );

            [System.Runtime.InteropServices.DllImport("nwkl2_64.DLL")]
            public static extern UInt32 KGETSNS(
                IntPtr pSNArray,
                UInt32 iMaxSN
            );

            [System.Runtime.InteropServices.DllImport("nwkl2_64.DLL")]
            public static extern UInt32 GETLASTKEYERROR();
        }
    }
}
