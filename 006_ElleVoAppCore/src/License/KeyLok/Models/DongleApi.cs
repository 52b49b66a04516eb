/*
 * Wraps a native dongle library, reached only through the delegates of an injected IDongleImpl,
 * behind typed methods for presence checks, register and block reads, user counts, lease and
 * expiry data, LED control and error text. Most methods send a command code plus three arguments
 * to Func, filling slots they don't set with Rand() values, and cast the 32-bit result to the
 * width they need. Commands whose answer comes as two 16-bit halves go through KTASK, which stores
 * them in returnValue1 and returnValue2 for the calling method to read straight after. Native
 * error codes are turned into text by GetLastError, which IsPresentAndValid throws as an
 * exception, or into message boxes by ShowLastError.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;

namespace ElleVo.AppCore.License.KeyLok.Models
{
    internal class DongleApi : IDongleApi, IDisposable
    {
        public const long KEY_ERROR_NOERROR = 0L;
        public const long KEY_ERROR_FORTRESS_NOAUTHENTICATION = 536871681L;
        public const long KEY_ERROR_FORTRESS_NOFOLDER = 536871682L;
        public const long KEY_ERROR_FORTRESS_WRONGPIN = 536871683L;
        public const long KEY_ERROR_EXE_ERROR = 536871684L;
        public const long KEY_ERROR_NO_REALCLOCK = 536870936L;
        public const long KEY_ERROR_RTC_NO_POWER = 536870937L;

        public static ushort LaunchAntiDebugger = 0;
        /// <summary>
        /// Caps the entries GetFortressDongles asks the library for, and sizes its transfer buffer:
        /// 12 entries of 12 bytes give 144 bytes.
        /// </summary>
        public static uint MaxSNSupported = 12;

        /// <summary>
        /// Fixed 16-bit codes: the ValidateCode values go out with KLCHECK, ClientIDCode1 and
        /// ClientIDCode2 are the halves IsPresent expects back, and the ReadCode values feed
        /// READAUTH, with ReadCode3 also mixed into the second IsPresent call.
        /// </summary>
        private static ushort ValidateCode1 = 0x100D;
        private static ushort ValidateCode2 = 0xAC49;
        private static ushort ValidateCode3 = 0xD493;
        private static ushort ClientIDCode1 = 0x73D0;
        private static ushort ClientIDCode2 = 0xD859;
        private static ushort ReadCode1 = 0x912A;
        private static ushort ReadCode2 = 0x6FB4;
        private static ushort ReadCode3 = 0xBFC3;

        /// <summary>
        /// Command codes sent as the first argument to Func, KTASK or Block; READBLOCK is a uint
        /// because Block takes a uint task, and SELECTTARGETSN widens from short to int when passed
        /// to Func.
        /// </summary>
        private static int TERMINATE = -1;
        private static int KLCHECK = 1;
        private static int READAUTH = 2;
        private static int GETSN = 3;
        private static int GETVARWORD = 4;
        private static int GETEXPDATE = 8;
        private static int CKLEASEDATE = 9;
        private static int GETMAXUSERS = 12;
        private static int GETNWCOUNTS = 20;
        private static int DOREMOTEUPDATE = 21;
        private static int GETABSOLUTEMAXUSERS = 32; // Returns Absolute Maximum Users
        private static int GETDONGLETYPE = 33; // Returns KEYLOK Dongle Type
        private static int GETTIMEOUT = 71;
        private static int SETTIMEOUT = 81;
        private static uint READBLOCK = 84; // Bulk Memory Read
        private static short SELECTTARGETSN = 88; // Selects the Target SN#
        private static int LEDON = 90;
        private static int LEDOFF = 91;

        private readonly IDongleImpl dongleImpl;
        /// <summary>
        /// Low and high 16-bit halves of the most recent KTASK result; each KTASK call overwrites
        /// both, so a caller must read them before issuing another KTASK.
        /// </summary>
        private ushort returnValue1;
        private ushort returnValue2;

        public DongleApi(IDongleImpl dongleImpl)
        {
            this.dongleImpl = dongleImpl;
        }

        public IDongleImpl DongleImpl
        {
            get { return dongleImpl; }
        }

        private static readonly Random random = new Random();

        private static int RandomNumber(int min, int max)
        {
            return random.Next(min, max);
        }

        /// <summary>
        /// Supplies values for argument slots the calling method doesn't set itself; the exclusive
        /// upper bound keeps them within 16 bits.
        /// </summary>
        internal static int Rand()
        {
            return random.Next(0, 65535); //range 0 - 65534
        }

        // Execute CheckStatus Task
        public bool IsPresent()
        {
            // Call KFUNC to Issue command 1
            var task = dongleImpl.Func(
                KLCHECK,
                ValidateCode1,
                ValidateCode2,
                ValidateCode3
            );

            // convert to 2 UShorts
            var x = (ushort)(task & 0xFFFF);
            // The right shift on the uint result keeps the high 16 bits, so a result of 0x12345678
            // gives x = 0x5678 and y = 0x1234; the next call sends values built from x and y with
            // RotateLeft, ReadCode3 and XOR, with 0 as the last argument.
            var y = (ushort)(task >> 16);

            // Perform Calculation to Convert XY to AB
            var AB = dongleImpl.Func(
                    RotateLeft(x, (y & 7)) ^ ReadCode3 ^ y,
                    RotateLeft(y, (x & 15)),
                    (ushort)(x ^ y),
                    0);

            // Check Returned Validated Client Id Code
            x = (ushort)(AB & 0xFFFF);
            // The second result must split into exactly ClientIDCode1 as the low half and
            // ClientIDCode2 as the high half; any other value, including one from a failed call,
            // makes IsPresent return false.
            y = (ushort)(AB >> 16);

            if (x == ClientIDCode1 && y == ClientIDCode2)
                return true;

            return false;
        }

        /// <summary>
        /// Returns true when IsPresent succeeds; otherwise reads the native error and throws it as
        /// an InvalidOperationException if GetLastError gives nonempty text, so false comes back
        /// only for NoError or the five Fortress LPT codes, which map to an empty string.
        /// </summary>
        public bool IsPresentAndValid()
        {
            var isPresent = IsPresent();

            if (isPresent)
                return true;

            var lastError = GetLastError();
            if (!string.IsNullOrEmpty(lastError))
                throw new InvalidOperationException(lastError);

            return false;
        }

        // Execute Any Command that Returns the Results in DX and AX
        //	ReturnValue2 = DX and ReturnValue1 = AX
        internal void KTASK(int commandCode, int argument2, int argument3, int argument4)
        {
            var returnValue = dongleImpl.Func(
                commandCode,
                argument2,
                argument3,
                argument4
            );

            // GetCurrentNumberOfUsers, DoRemoteUpdate, GetExpirationDate and GetLeaseStatus read
            // these halves right after their KTASK call.
            returnValue1 = (ushort)(returnValue & 0xFFFF);
            returnValue2 = (ushort)(returnValue >> 16);
        }

        public void Terminate()
        {
            KTASK(TERMINATE, Rand(), Rand(), Rand());
        }

        public int GetDongleType()
        {
            // Returns the whole 32-bit result reinterpreted as int, whereas most other getters
            // here keep only the low 16 bits.
            return (int)dongleImpl.Func(
                GETDONGLETYPE,
                Rand(),
                Rand(),
                Rand()
            );
        }

        public void AuthorizeRead()
        {
            dongleImpl.Func(
                READAUTH,
                ReadCode1,
                ReadCode2,
                ReadCode3
            );
        }

        public UInt16 ReadSerialNo()
        {
            return (ushort)dongleImpl.Func(
                GETSN,
                Rand(),
                Rand(),
                Rand()
            );
        }

        public UInt16 ReadRegister(int reg)
        {
            // Register numbers outside 0 to 2559 never reach the device; the method returns 0, the
            // same value a register holding 0 would give.
            if (reg < 0 || reg > 2559)
                return 0;

            return (ushort)dongleImpl.Func(
                GETVARWORD,
                reg,
                Rand(),
                Rand()
            );
        }

        public UInt16 GetMaxUsers()
        {
            return (ushort)dongleImpl.Func(
                GETMAXUSERS,
                Rand(),
                Rand(),
                Rand()
            );
        }

        public UInt16 GetCurrentNumberOfUsers(out ushort maxAuthorizedUserCount)
        {
            // A single call yields both counts: the low half is returned as the current number of
            // users and the high half goes to the out parameter.
            KTASK(GETNWCOUNTS, Rand(), Rand(), Rand());
            maxAuthorizedUserCount = returnValue2;
            return returnValue1;
        }

        public UInt16 GetAbsMaxUsers()
        {
            return (ushort)dongleImpl.Func(
                GETABSOLUTEMAXUSERS,
                Rand(),
                Rand(),
                Rand()
            );
        }

        public void SetSessionTimeout(int numMinutes)
        {
            // The minute count travels as the second argument and the result is discarded;
            // DongleApiFactory calls this with 15 only for network dongles.
            dongleImpl.Func(
                SETTIMEOUT,
                numMinutes,
                Rand(),
                Rand()
            );
        }

        public int GetSessionTimeout()
        {
            // The cast to ushort keeps only the low 16 bits, so the int returned always lies
            // between 0 and 65535.
            return (ushort)dongleImpl.Func(
                GETTIMEOUT,
                Rand(),
                Rand(),
                Rand()
            );
        }

        public UInt16[] ReadBlock(UInt32 startAddress, UInt32 length)
        {
            // Reserve the proper number of memory slots
            var block = new UInt16[length];
            // The array of length elements is handed to the native block call, which writes the
            // words into it; Block's own return value is discarded, so the caller only sees the
            // filled, or still zeroed, array. A length of 0 yields an empty array.
            dongleImpl.Block(
                READBLOCK,
                startAddress,
                length,
                block
            );

            return block;
        }

        // Execute Remote Update Task
        public UInt16 DoRemoteUpdate(String authorizeFilePath)
        {
            // With no usable path the command is sent with random arguments; otherwise the path is
            // copied to an unmanaged ANSI string whose address is passed to the library, together
            // with 1357 as the second argument.
            if (string.IsNullOrWhiteSpace(authorizeFilePath))
            {
                KTASK(DOREMOTEUPDATE, Rand(), Rand(), Rand());
            }
            else
            {
                var pinPtr = Marshal.StringToHGlobalAnsi(authorizeFilePath);
                if (Environment.Is64BitProcess)
                {
                    var toInt64 = pinPtr.ToInt64();
                    // A 64-bit address is split across two int arguments, high half in arg3 and
                    // low half in arg4; for example 0x0000000123456780 gives arg3 = 1 and arg4 =
                    // 0x23456780.
                    var arg4 = (int)(toInt64 & 0xFFFFFFFF);
                    var arg3 = (int)(toInt64 >> 32);
                    KTASK(
                        DOREMOTEUPDATE, 1357,
                        arg3, arg4
                    );
                }
                else
                {
                    // A 32-bit address fits in arg4 alone, so arg3 is sent as 0.
                    var toInt32 = pinPtr.ToInt32();
                    KTASK(
                        DOREMOTEUPDATE, 1357,
                        0, toInt32
                    );
                }

                // The unmanaged string is released only after KTASK returns, since the library
                // reads the path during the call.
                if (pinPtr != IntPtr.Zero)
                    Marshal.FreeHGlobal(pinPtr);
            }
            // Both branches end in KTASK, so this is the low half of the update command's result.
            return returnValue1;
        }

        // Execute Read Guid Task
        public Guid ReadGlobalUniqueId()
        {
            // The library writes eight bytes into a caller-allocated unmanaged buffer, which is
            // copied to a managed array and freed before the Guid is built.
            const int N = 8;
            var guidBytes = new byte[N];

            var transferBlockPtr = Marshal.AllocHGlobal(N);
            dongleImpl.GetGuid(transferBlockPtr);

            Marshal.Copy(transferBlockPtr, guidBytes, 0, N);

            Marshal.FreeHGlobal(transferBlockPtr);

            // The first three Guid fields are zero and the eight bytes fill the last eight
            // positions with each four-byte group reversed, so bytes b0 to b7 appear as b3 b2 b1
            // b0 b7 b6 b5 b4.
            return new Guid
            (0, 0, 0,
                guidBytes[3],
                guidBytes[2],
                guidBytes[1],
                guidBytes[0],
                guidBytes[7],
                guidBytes[6],
                guidBytes[5],
                guidBytes[4]);
        }
        
        // Execute Read Dongles Task
        public IList<DongleDescriptor> GetFortressDongles()
        {
            const int N = 6;
            // Each entry takes 12 bytes (N * 2): 8 serial-number bytes, a 2-byte year, a month
            // byte and a day byte, matching the reads in the loop.
            var serialNumberSize = (int)MaxSNSupported * N * 2;

            var snInfoBytes = new byte[serialNumberSize];

            var transferBlockPtr = Marshal.AllocHGlobal(serialNumberSize);

            // The library returns how many entries it wrote; only that many are parsed from the
            // copied buffer, and the rest of the buffer is ignored.
            var numDongles = dongleImpl.GetDongles(transferBlockPtr, MaxSNSupported);

            Marshal.Copy(transferBlockPtr, snInfoBytes, 0, serialNumberSize);

            Marshal.FreeHGlobal(transferBlockPtr);

            var list = new List<DongleDescriptor>();
            using (var ms = new MemoryStream(snInfoBytes))
            using (var reader = new BinaryReader(ms))
            {
                for (var i = 0; i < numDongles; i++)
                {
                    // Unlike ReadGlobalUniqueId, the eight serial bytes go into the Guid in stored
                    // order, after three zero fields, and BinaryReader reads the year
                    // little-endian.
                    var serialNoBytes = reader.ReadBytes(8);
                    var year = reader.ReadInt16();
                    var month = reader.ReadByte();
                    var day = reader.ReadByte();
                    list.Add(new DongleDescriptor
                    {
                        GlobalId = new Guid(0, 0, 0, serialNoBytes),
                        ManufacturedDate = new DateTime(year, month, day)
                    });
                }
            }

            return list;
        }

        // Execute Select Active Dongle Task
        // 	iSNIndex = the index into the dongle GUID identifiers 
        //             returned by GetFortressDongles() (zero based array index).
        public void SelectTargetDongle(int iSNIndex)
        {
            // The index is passed as the second argument with no range check; its meaning comes
            // from the order of the list GetFortressDongles returned.
            dongleImpl.Func(
                SELECTTARGETSN,
                iSNIndex,
                Rand(),
                Rand()
            );
        }

        // Get the expiration date from a Read-Only Key
        // Calls KTASK that will execute GETEXPDATE
        public DateTime? GetExpirationDate()
        {
            // Only the low half is used; its conversion to a nullable date is done by
            // RegisterValueToDate.
            KTASK(GETEXPDATE, Rand(), Rand(), Rand());
            return returnValue1.RegisterValueToDate();
        }

        // Retrieve the expiration lease status from a Read-Only Key.
        // Calls KTASK that will execute CKLEASEDATE
        public LeaseStatus GetLeaseStatus()
        {
            KTASK(CKLEASEDATE, Rand(), Rand(), Rand());

            // The lease result sits in the high half; the five listed codes map to specific
            // statuses and any other value, including the low half, is ignored in favour of
            // NoLeaseDate.
            switch (returnValue2)
            {
                case 0xFFFF:
                    return LeaseStatus.LeaseDateSet;
                case 0xFFFE:
                    return LeaseStatus.LeaseExpired;
                case 0xFFFD:
                    return LeaseStatus.SystemDateSetBack;
                case 0xFFFB:
                    return LeaseStatus.LeaseDateBad;
                case 0xFFFA:
                    return LeaseStatus.LeaseDateCorrupt;
                default:
                    return LeaseStatus.NoLeaseDate;
            }
        }

        public void LedOn()
        {
            dongleImpl.Func(
                LEDON,
                Rand(),
                Rand(),
                Rand()
            );
        }

        public void LedOff()
        {
            dongleImpl.Func(
                LEDOFF,
                Rand(),
                Rand(),
                Rand()
            );
        }

        /// <summary>
        /// Shows a modal MessageBox for the native error code; NoError and the five Fortress LPT
        /// codes show nothing. Unlike GetLastError, NetworkNotFound has no case here and so reaches
        /// the default branch.
        /// </summary>
        public void ShowLastError()
        {
            var d = dongleImpl.GetLastError();
            switch (d)
            {
                case (int)ErrorCode.NoError:
                    return;

                case (int)ErrorCode.KeylokNotFound:
                    MessageBox.Show("The KEYLOK device was NOT found.",
                        "KEYLOK COMMAND ERROR",
                        MessageBoxButton.OK,
                        MessageBoxImage.Exclamation);
                    return;

                case (int)ErrorCode.NoAuth:
                    MessageBox.Show("The KEYLOK device failed to Authenticate.",
                        "KEYLOK COMMAND ERROR",
                        MessageBoxButton.OK,
                        MessageBoxImage.Exclamation);
                    return;

                case (int)ErrorCode.KeylokOldDriver:
                    MessageBox.Show("This KEYLOK KFUNC call found old version of Driver.",
                        "KEYLOK COMMAND ERROR",
                        MessageBoxButton.OK,
                        MessageBoxImage.Exclamation);
                    return;

                case (int)ErrorCode.CmdNotRec:
                    MessageBox.Show("This KEYLOK KFUNC Command was not recognized by the driver.",
                        "KEYLOK COMMAND ERROR",
                        MessageBoxButton.OK,
                        MessageBoxImage.Exclamation);
                    return;

                case (int)ErrorCode.ReadAuthFailure:
                    MessageBox.Show("The KEYLOK failed the Read Authorization call.",
                        "KEYLOK COMMAND ERROR",
                        MessageBoxButton.OK,
                        MessageBoxImage.Exclamation);
                    return;

                case (int)ErrorCode.NoWriteAuth:
                    MessageBox.Show("The KEYLOK Memory  Write has not been authorized.",
                        "KEYLOK COMMAND ERROR",
                        MessageBoxButton.OK,
                        MessageBoxImage.Exclamation);
                    return;

                case (int)ErrorCode.BadAddress:
                    MessageBox.Show("The KEYLOK Device Address is out of range.",
                        "KEYLOK COMMAND ERROR",
                        MessageBoxButton.OK,
                        MessageBoxImage.Exclamation);
                    return;

                case (int)ErrorCode.KeylokAlreadyDec:
                    MessageBox.Show("The counter was already fully counted down to zero.",
                        "KEYLOK COMMAND ERROR",
                        MessageBoxButton.OK,
                        MessageBoxImage.Exclamation);
                    return;

                case (int)ErrorCode.KeylokBadWriteTest:
                    MessageBox.Show("This KEYLOK failed the internal Write Timeout Test.",
                        "KEYLOK COMMAND ERROR",
                        MessageBoxButton.OK,
                        MessageBoxImage.Exclamation);
                    return;

                case (int)ErrorCode.NetworkNotFoundOrAuth:
                    MessageBox.Show("The KEYLOK dongle has been removed.  Reattach and perform a new Authentication.",
                        "KEYLOK COMMAND ERROR",
                        MessageBoxButton.OK,
                        MessageBoxImage.Exclamation);
                    return;

                case (int)ErrorCode.KeylokNeedsAuth:
                    MessageBox.Show("The KEYLOK dongle must be Authenticated prior to executing this command.",
                        "KEYLOK COMMAND ERROR",
                        MessageBoxButton.OK,
                        MessageBoxImage.Exclamation);
                    return;

                case (int)ErrorCode.KeylokNotSupported:
                    MessageBox.Show("This KEYLOK Internal DIOC Command not supported.",
                        "KEYLOK COMMAND ERROR",
                        MessageBoxButton.OK,
                        MessageBoxImage.Exclamation);
                    return;

                case (int)ErrorCode.KeylokCausedIoError:
                    MessageBox.Show("This KEYLOK command caused an internal DeviceIoControl Error.",
                        "KEYLOK COMMAND ERROR",
                        MessageBoxButton.OK,
                        MessageBoxImage.Exclamation);
                    return;

                case (int)ErrorCode.KeylokBadArgs:
                    MessageBox.Show("This KEYLOK command internal Arguments Bad.",
                        "KEYLOK COMMAND ERROR",
                        MessageBoxButton.OK,
                        MessageBoxImage.Exclamation);
                    return;

                case (int)ErrorCode.KeylokDriverError:
                    MessageBox.Show("Could not find or load KEYLOK device driver.",
                        "KEYLOK COMMAND ERROR",
                        MessageBoxButton.OK,
                        MessageBoxImage.Exclamation);
                    return;

                case (int)ErrorCode.KLockManager:
                    MessageBox.Show("The KEYLOK LPT port cannot be accessed at this time.",
                        "KEYLOK COMMAND ERROR",
                        MessageBoxButton.OK,
                        MessageBoxImage.Exclamation);
                    return;

                case (int)ErrorCode.NetworkNoSessions:
                    MessageBox.Show("The KEYLOK session limit has been reached. Try again later.",
                        "KEYLOK COMMAND ERROR",
                        MessageBoxButton.OK,
                        MessageBoxImage.Exclamation);
                    return;

                case (int)ErrorCode.RupCannotFindAuthFile:
                    MessageBox.Show("A file named AUTHORIZE.DAT must be present \r in the same folder as this program.",
                        "ERROR - FILE NOT FOUND",
                        MessageBoxButton.OK,
                        MessageBoxImage.Hand);
                    return;

                case (int)ErrorCode.RupCorruptAuthFile:
                    MessageBox.Show("The file named AUTHORIZE.DAT is corrupt.\r Aborting modification to dongle programming.",
                        "ERROR - CORRUPT AUTHORIZE.DAT FILE",
                        MessageBoxButton.OK,
                        MessageBoxImage.Hand);
                    return;

                case (int)ErrorCode.RupWrongDongleAuthFile:
                    MessageBox.Show("The file named AUTHORIZE.DAT is intended\r for use with a different dongle.",
                        "ERROR - WRONG DONGLE",
                        MessageBoxButton.OK,
                        MessageBoxImage.Hand);
                    return;
                case (int)ErrorCode.RupAuthFileNotInSequence:
                    MessageBox.Show("The last remote update file version stored within the dongle is not\r " +
                        "within 3 versions of the version stored within the AUTHORIZE.DAT file.\r " +
                        "This error may indicate an attempt to REUSE the AUTHORIZE.DAT file.\r",
                        "ERROR - POSSIBLE SYNCHRONIZATION PROBLEM",
                        MessageBoxButton.OK,
                        MessageBoxImage.Hand);
                    return;
                case (int)ErrorCode.FortressLptInstallError:
                case (int)ErrorCode.FortressLptPullupError:
                case (int)ErrorCode.FortressLptDirectionError:
                case (int)ErrorCode.FortressLptPortError:
                case (int)ErrorCode.FortressLptUnknownError:
                    break;
                default:
                    {
                        // The code is printed as uppercase hexadecimal, so a code of 255 appears
                        // as FF.
                        MessageBox.Show(string.Format("Unrecognized KEYLOK error has occured (Error: {0:X}).", d),
                            "KEYLOK COMMAND ERROR",
                            MessageBoxButton.OK,
                            MessageBoxImage.Exclamation);
                    }
                    break;
            }
        }

        /// <summary>
        /// Returns the same messages as ShowLastError without any UI, which is what lets
        /// IsPresentAndValid turn them into exceptions; an empty string means NoError or one of the
        /// Fortress LPT codes.
        /// </summary>
        public string GetLastError()
        {
            var d = dongleImpl.GetLastError();
            switch (d)
            {
                case (int)ErrorCode.NoError:
                    return string.Empty;

                case (int)ErrorCode.KeylokNotFound:
                case (int)ErrorCode.NetworkNotFound:
                    return "The KEYLOK device was NOT found.";

                case (int)ErrorCode.NoAuth:
                    return "The KEYLOK device failed to Authenticate.";

                case (int)ErrorCode.KeylokOldDriver:
                    return "This KEYLOK KFUNC call found old version of Driver.";

                case (int)ErrorCode.CmdNotRec:
                    return "This KEYLOK KFUNC Command was not recognized by the driver.";

                case (int)ErrorCode.ReadAuthFailure:
                    return "The KEYLOK failed the Read Authorization call.";

                case (int)ErrorCode.NoWriteAuth:
                    return "The KEYLOK Memory Write has not been authorized.";

                case (int)ErrorCode.BadAddress:
                    return "The KEYLOK Device Address is out of range.";

                case (int)ErrorCode.KeylokAlreadyDec:
                    return "The counter was already fully counted down to zero.";

                case (int)ErrorCode.KeylokBadWriteTest:
                    return "This KEYLOK failed the internal Write Timeout Test.";

                case (int)ErrorCode.NetworkNotFoundOrAuth:
                    return "The KEYLOK dongle has been removed.  Reattach and perform a new Authentication.";

                case (int)ErrorCode.KeylokNeedsAuth:
                    return "The KEYLOK dongle must be Authenticated prior to executing this command.";

                case (int)ErrorCode.KeylokNotSupported:
                    return "This KEYLOK Internal DIOC Command not supported.";

                case (int)ErrorCode.KeylokCausedIoError:
                    return "This KEYLOK command caused an internal DeviceIoControl Error.";

                case (int)ErrorCode.KeylokBadArgs:
                    return "This KEYLOK command internal Arguments Bad.";

                case (int)ErrorCode.KeylokDriverError:
                    return "Could not find or load KEYLOK device driver.";

                case (int)ErrorCode.KLockManager:
                    return "The KEYLOK LPT port cannot be accessed at this time.";

                case (int)ErrorCode.NetworkNoSessions:
                    return "The KEYLOK session limit has been reached. Try again later.";

                case (int)ErrorCode.RupCannotFindAuthFile:
                    return "A file named AUTHORIZE.DAT must be present in the same folder as this program.";

                case (int)ErrorCode.RupCorruptAuthFile:
                    return "The file named AUTHORIZE.DAT is corrupt.";

                case (int)ErrorCode.RupWrongDongleAuthFile:
                    return "The file named AUTHORIZE.DAT is intended for use with a different dongle.";

                case (int)ErrorCode.RupAuthFileNotInSequence:
                    return "The last remote update file version stored within the dongle is not within 3 versions of the version stored within the AUTHORIZE.DAT file.";

                case (int)ErrorCode.FortressLptInstallError:
                case (int)ErrorCode.FortressLptPullupError:
                case (int)ErrorCode.FortressLptDirectionError:
                case (int)ErrorCode.FortressLptPortError:
                case (int)ErrorCode.FortressLptUnknownError:
                    return string.Empty;

                default:
                    // Here the code is printed as lowercase hexadecimal, so 255 appears as ff.
                    return string.Format("Unrecognized KEYLOK error has occured: {0:x}).", d);
            }
        }

        /// <summary>
        /// Shifts in int width so the bits pushed past bit 15 survive in b and are ORed back into
        /// the low end; for example 0x8001 rotated by 1 gives b = 0x10002 and a result of 0x0003.
        /// IsPresent passes n between 0 and 15, and n = 0 returns val unchanged.
        /// </summary>
        private static ushort RotateLeft(ushort val, int n)
        {
            var b = val << n;
            return (ushort)((b & 0xFFFF) | (b >> 16));
        }

        public void Dispose()
        {
            
        }
    }
}
