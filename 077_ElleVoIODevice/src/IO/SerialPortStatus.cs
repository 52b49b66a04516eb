/*
 * Declares the Win32 pieces needed to read a serial device's configuration directly from Kernel32.
 * CreateFile opens a handle to the device using the access, share, disposition and attribute
 * enums. GetCommState fills a DCB with the current baud rate, framing and flow-control settings.
 * CloseHandle releases the handle afterwards. The handle returned by CreateFile is an IntPtr, and
 * it must be compared against INVALID_HANDLE_VALUE before it is used.
 */
using System;
using System.Runtime.InteropServices;

namespace ElleVo.IODevice.IO
{
    internal class SerialPortStatus
    {
        #region Enums

        /// <summary>
        /// Bit values packed into DCB.Flags. DTR control uses two bits from 0x10 and RTS control
        /// uses two bits from 0x1000, so a mode is read by masking rather than by testing a single
        /// flag. For example, flags 0x2011 masked with RTS_CONTROL_TOGGLE (0x3000) give 0x2000,
        /// which is RTS_CONTROL_HANDSHAKE.
        /// </summary>
        public enum SeeFlags
        {
            Binary = 0x00000001,
            Parity = 0x00000002,
            OutxCtsFlow = 0x00000004,
            OutxDsrFlow = 0x00000008,
            DtrControl = 0x00000010,
            DsrSensitivity = 0x00000040,
            TXContinueOnXoff = 0x00000080,
            OutX = 0x00000100,
            InX = 0x00000200,
            ErrorChar = 0x00000400,
            Null = 0x00000800,
            RtsControl = 0x00001000,
            AbortOnError = 0x00004000,
            Dummy2 = 0x00008000,
            /// <summary>
            /// The DISABLE modes are zero, so HasFlag is always true for them. Compare the masked
            /// value instead.
            /// </summary>
            DTR_CONTROL_DISABLE = 0x00000000,
            /// <summary>
            /// Same value as DtrControl, so enum formatting may print either name.
            /// </summary>
            DTR_CONTROL_ENABLE = 0x00000010,
            DTR_CONTROL_HANDSHAKE = 0x00000020,
            RTS_CONTROL_DISABLE = 0x00000000,
            RTS_CONTROL_ENABLE = 0x00001000,
            RTS_CONTROL_HANDSHAKE = 0x00002000,
            RTS_CONTROL_TOGGLE = 0x00003000
        }

        // https://docs.microsoft.com/en-gb/windows/desktop/FileIO/file-share-mode-constants
        public enum ShareMode
        {
            /// <summary>
            /// Zero requests exclusive access. Windows comm devices are opened without sharing, so
            /// CreateFile fails if the port is already open elsewhere.
            /// </summary>
            NotShared = 0x0,
            FILE_SHARE_READ = 0x1,
            FILE_SHARE_WRITE = 0x2,
            FILE_SHARE_DELETE = 0x4
        }

        public enum DesiredAccess : uint
        {
            /// <summary>
            /// Zero access lets the handle query device settings without reading or writing data.
            /// </summary>
            QueryDeviceOnly = 0x0,

            // Generic rights, as defined by
            // https://docs.microsoft.com/en-gb/windows/desktop/FileIO/generic-access-rights
            GENERIC_READ = 0x80000000,
            GENERIC_WRITE = 0x40000000,
            GENERIC_EXECUTE = 0x20000000,
            GENERIC_ALL = 0x10000000,

            // Standard rights (a subset of the more complete set defined at
            // https://docs.microsoft.com/en-gb/windows/desktop/SecAuthZ/standard-access-rights
            // that is applicable to files.
            DELETE = 0x00010000,
            READ_CONTROL = 0x00020000,
            WRITE_DAC = 0x00040000,
            WRITE_OWNER = 0x00080000,
            SYNCHRONIZE = 0x00100000,

            // Used as defined by the list of synthesized rights at
            // https://docs.microsoft.com/en-gb/windows/desktop/FileIO/file-security-and-access-rights
            STANDARD_RIGHTS_REQUIRED = 0x000F0000,
            /// <summary>
            /// READ, WRITE and EXECUTE share the value of READ_CONTROL, so converting one of them
            /// back to a name is ambiguous.
            /// </summary>
            STANDARD_RIGHTS_READ = 0x00020000,
            STANDARD_RIGHTS_WRITE = 0x00020000,
            STANDARD_RIGHTS_EXECUTE = 0x00020000,
            STANDARD_RIGHTS_ALL = 0x001F0000,

            // SPECIFIC_RIGHTS_ALL is an alias normally used for Directories and named Pipes.
            // For configuring the device, we should only need STANDARD_RIGHTS_ALL.
            SPECIFIC_RIGHTS_ALL = 0x0000FFFF,

            // Other access rights.
            ACCESS_SYSTEM_SECURITY = 0x01000000,
            MAXIMUM_ALLOWED = 0x02000000,
            // Other values may be used to indicate group or user defined access rights.
            // Ignoring these for our purposes right now.
        }

        public enum CreationDisposition
        {
            CREATE_NEW = 1,
            CREATE_ALWAYS = 2,
            /// <summary>
            /// Devices such as COM ports can only be opened with OPEN_EXISTING.
            /// </summary>
            OPEN_EXISTING = 3,
            OPEN_ALWAYS = 4,
            TRUNCATE_EXISTING = 5
        }

        public enum CommParity
        {
            /// <summary>
            /// These values match the byte stored in DCB.Parity.
            /// </summary>
            NOPARITY = 0, ODDPARITY = 1, EVENPARITY = 2, MARKPARITY = 3, SPACEPARITY = 4
        }

        public enum CommStopBits
        {
            /// <summary>
            /// These values match the byte stored in DCB.StopBits. ONE5STOPBITS means 1.5 stop
            /// bits.
            /// </summary>
            ONESTOPBIT = 0, ONE5STOPBITS = 1, TWOSTOPBITS = 2
        }

        public enum FlagsAndAttributes : uint
        {
            None = 0x0,
            FILE_ATTRIBUTE_READONLY = 0x00000001,
            FILE_ATTRIBUTE_HIDDEN = 0x00000002,
            FILE_ATTRIBUTE_SYSTEM = 0x00000004,
            FILE_ATTRIBUTE_ARCHIVE = 0x00000020,
            FILE_ATTRIBUTE_NORMAL = 0x00000080,
            FILE_ATTRIBUTE_TEMPORARY = 0x00000100,
            FILE_ATTRIBUTE_OFFLINE = 0x00001000,
            FILE_ATTRIBUTE_NOT_CONTENT_INDEXED = 0x00002000,
            FILE_ATTRIBUTE_ENCRYPTED = 0x00004000,
            FILE_FLAG_WRITE_THROUGH = 0x80000000,
            FILE_FLAG_OVERLAPPED = 0x40000000,
            FILE_FLAG_NO_BUFFERING = 0x20000000,
            FILE_FLAG_RANDOM_ACCESS = 0x10000000,
            FILE_FLAG_SEQUENTIAL_SCAN = 0x08000000,
            FILE_FLAG_DELETE_ON_CLOSE = 0x04000000,
            FILE_FLAG_BACKUP_SEMANTICS = 0x02000000,
            FILE_FLAG_POSIX_SEMANTICS = 0x01000000,
            FILE_FLAG_OPEN_REPARSE_POINT = 0x00200000,
            FILE_FLAG_OPEN_NO_RECALL = 0x00100000,
            SECURITY_ANONYMOUS = 0x00000000,
            SECURITY_IDENTIFICATION = 0x00010000,
            SECURITY_IMPERSONATION = 0x00020000,
            SECURITY_DELEGATION = 0x00030000,
            SECURITY_CONTEXT_TRACKING = 0x00040000,
            SECURITY_EFFECTIVE_ONLY = 0x00080000,
        }

        #endregion

        #region Structs

        /// <summary>
        /// Sequential layout with Pack = 1 marshals the fields in the declared order with no
        /// padding inserted between them.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct DCB
        {
            /// <summary>
            /// By Win32 convention, set this to the marshaled size of the struct before calling
            /// GetCommState.
            /// </summary>
            public int DCBlength;
            public int BaudRate;
            public uint Flags;
            public short wReserved;
            public short XonLim;
            public short XoffLim;
            public byte ByteSize;
            public byte Parity;
            public byte StopBits;
            public char XonChar;
            public char XoffChar;
            public char ErrorChar;
            public char EofChar;
            public char EvtChar;
            public short wReserved1;
        }

        #endregion

        #region Unmanaged API

        /// <summary>
        /// CreateFile returns this value as an IntPtr on failure, so compare with new
        /// IntPtr(INVALID_HANDLE_VALUE) rather than IntPtr.Zero.
        /// </summary>
        public const int INVALID_HANDLE_VALUE = -1;

        [DllImport("Kernel32.DLL", EntryPoint = "CreateFile")]
        public static extern IntPtr CreateFile(string lpFileName, DesiredAccess dwDesiredAccess,
            ShareMode dwShareMode, IntPtr NoSecurityAttributes, CreationDisposition dwCreationDisposition,
            FlagsAndAttributes dwFlagsAndAttributes, IntPtr NoTemplateFile);

        /// <summary>
        /// Every handle returned successfully by CreateFile must be closed here once GetCommState
        /// is done.
        /// </summary>
        [DllImport("Kernel32.DLL", EntryPoint = "CloseHandle")]
        public static extern bool CloseHandle(IntPtr hObject);

        /// <summary>
        /// Returns false on failure, in which case the contents of dcb should not be relied on.
        /// </summary>
        [DllImport("Kernel32.DLL", EntryPoint = "GetCommState")]
        public static extern bool GetCommState(
			IntPtr hFile,
			ref DCB dcb);
		#endregion
	}
}
