/*
 * Gathers the numeric codes the KeyLok dongle code compares results against, as constants in one
 * static class. Small values from 0 to 5 are plain status or error results. Values from 0xfffa to
 * 0xffff are lease states that fit a 16-bit register. Values of the form 0x2000xxxx are extended
 * errors, grouped by their third-lowest hex digit. The last group uses Windows system error names.
 * Several names share one value, so a number cannot always be mapped back to a single name.
 */
namespace ElleVo.AppCore.License.KeyLok.Models
{
    internal static class ErrorCodes
    {
        /// <summary>
        /// LEASSET and LEASEOVER are int while the rest of this group is ushort; a ushort result is
        /// promoted to int in a comparison, so 0xffff equals 65535 either way.
        /// </summary>
        public const int KEY_STATUS_LEASSET = 0xffff;     // time license, stick in ...
        public const int KEY_STATUS_LEASEOVER = 0xfffe;   // is working or is over
        /// <summary>
        /// The lease states count down from 0xfffe, while the matching KEY_ERROR lease codes below
        /// count up from 0x20000010 in the same name order, e.g. SYSDATESETBK is 0xfffd here and
        /// 0x20000011 there.
        /// </summary>
        public const ushort KEY_STATUS_SYSDATESETBK = 0xfffd; // Time license invalide
        public const ushort KEY_STATUS_NOLEASEDATE = 0xfffc;  // no time license set
        public const ushort KEY_STATUS_LEASEDATEBAD = 0xfffb; // time license corrupt
        public const ushort KEY_STATUS_FSDATEBAD = 0xfffa;    // file system corrupt



        /// <summary>
        /// These three status values reuse names of extended errors: INVALIDADDRESS is 2 here but
        /// 0x20000007 as a KEY_ERROR, so decide which set a result belongs to before comparing.
        /// </summary>
        public const int KEY_STATUS_NOERROR = 0;          // Status Codes
        public const int KEY_STATUS_NOCOUNTSLEFT = 1;
        public const int KEY_STATUS_INVALIDADDRESS = 2;
        public const int KEY_STATUS_NOWRITEAUTH = 3;

        /// <summary>
        /// KEY_ERROR_NOERROR and KEY_STATUS_NOERROR are both 0, so either name tests the same
        /// success value.
        /// </summary>
        public const int KEY_ERROR_NOERROR = 0;  // Error Codes
        /// <summary>
        /// The value 2 is also KEY_STATUS_INVALIDADDRESS, and 5 below is also ERROR_ACCESS_DENIED;
        /// a bare number alone cannot tell which meaning applies.
        /// </summary>
        public const int KEY_ERROR_NOKEYLOK_ALSO = 2; //also for port address unreachable or socket_error messsage
        public const int KEY_ERROR_NO_SESSIONS = 5; // no free sessions
        /// <summary>
        /// Every 0x2000xxxx value is below int.MaxValue, so the unchecked cast keeps it positive
        /// and unchanged; 0x20000001 is 536870913.
        /// </summary>
        public const int KEY_ERROR_NOKEYLOK = unchecked((int)0x20000001);
        public const int KEY_ERROR_BADVERSION = unchecked((int)0x20000002);
        public const int KEY_ERROR_BADFUNC = unchecked((int)0x20000003);
        public const int KEY_ERROR_WRONGKEYLOK = unchecked((int)0x20000004);
        public const int KEY_ERROR_NOREADAUTH = unchecked((int)0x20000005);
        public const int KEY_ERROR_NOWRITEAUTH = unchecked((int)0x20000006);
        public const int KEY_ERROR_INVALIDADDRESS = unchecked((int)0x20000007);
        public const int KEY_ERROR_NOCOUNTSLEFT = unchecked((int)0x20000008);
        public const int KEY_ERROR_WRITETIMEOUT = unchecked((int)0x20000009);// was timeout waiting periodic writing

        /// <summary>
        /// The digit-0 block skips 0x2000000A to 0x2000000F, so the lease codes start at
        /// 0x20000010.
        /// </summary>
        public const int KEY_ERROR_LEASEOVER = unchecked((int)0x20000010);
        public const int KEY_ERROR_SYSDATESETBK = unchecked((int)0x20000011);
        public const int KEY_ERROR_NOLEASEDATE = unchecked((int)0x20000012);
        public const int KEY_ERROR_LEASEDATEBAD = unchecked((int)0x20000013);
        public const int KEY_ERROR_FSDATEBAD = unchecked((int)0x20000014);

        public const int KEY_ERROR_LANRETURNSJUNK = unchecked((int)0x20000015);
        public const int KEY_ERROR_DONGLEREMOVED = unchecked((int)0x20000016);
        public const int KEY_ERROR_NOAUTHENTICATE = unchecked((int)0x20000017);

        /// <summary>
        /// 0x20000018 to 0x2000001C continue the digit-0 block after the lease and LAN-named codes.
        /// </summary>
        public const int KEY_ERROR_NO_REALCLOCK = unchecked((int)0x20000018);
        public const int KEY_ERROR_RTC_NO_POWER = unchecked((int)0x20000019);
        public const int KEY_ERROR_SEMAPHOREACCESSTIMEOUT = unchecked((int)0x2000001A);
        public const int KEY_ERROR_UNSUPPORTED_OS = unchecked((int)0x2000001B);
        public const int KEY_ERROR_WINSOCK2_REQUIRED = unchecked((int)0x2000001C);

        /// <summary>
        /// Third-lowest hex digit 1 groups the errors named for authorize and request files.
        /// </summary>
        public const int KEY_ERROR_NOAUTHORIZEFILE = unchecked((int)0x20000101);
        public const int KEY_ERROR_CORRUPTAUTHORIZEFILE = unchecked((int)0x20000102);
        public const int KEY_ERROR_WRONGDONGLE = unchecked((int)0x20000103);
        public const int KEY_ERROR_WRONGRANDOMVALUE = unchecked((int)0x20000104);
        public const int KEY_ERROR_WRONGFILEVERSION = unchecked((int)0x20000105);
        public const int KEY_ERROR_NOUPDATEACTIONS = unchecked((int)0x20000106);
        public const int KEY_ERROR_CORRUPTREQUESTFILE = unchecked((int)0x20000107);

        /// <summary>
        /// Digit 2 holds the file, session, hex/bin and crypto-named errors, from 0x20000201 to
        /// 0x2000023D.
        /// </summary>
        public const int KEY_ERROR_NOFILE = unchecked((int)0x20000201); // was KEY_ERROR_NOHEXFILE
        public const int KEY_ERROR_BADFILE = unchecked((int)0x20000202);
        public const int KEY_ERROR_CANTCLOSEFILE = unchecked((int)0x20000203);
        public const int KEY_ERROR_BADWRITE = unchecked((int)0x20000204);
        public const int KEY_ERROR_BADREAD = unchecked((int)0x20000205);
        public const int KEY_ERROR_BADSESSIONS = unchecked((int)0x20000206);
        public const int KEY_ERROR_SESSIONEXPIRED = unchecked((int)0x20000207);
        /// <summary>
        /// Shares 0x20000207 with KEY_ERROR_SESSIONEXPIRED; C# rejects two case labels with the
        /// same constant value, so a switch can name only one of them.
        /// </summary>
        public const int KEY_ERROR_WRONGSESSIONID = unchecked((int)0x20000207);

        /// <summary>
        /// INACTIVESESSION takes 0x20000208, directly after the shared 0x20000207.
        /// </summary>
        public const int KEY_ERROR_INACTIVESESSION = unchecked((int)0x20000208);
        public const int KEY_ERROR_NOHEXFILE = unchecked((int)0x20000209);
        public const int KEY_ERROR_NOHEXBINFILE = unchecked((int)0x2000020A);
        public const int KEY_ERROR_NOBINFILE = unchecked((int)0x2000020B);
        public const int KEY_ERROR_INSUFFICIENTSPACE = unchecked((int)0x2000020C);

        public const int KEY_ERROR_FAILDOWNLOAD = unchecked((int)0x2000020D);
        public const int KEY_ERROR_NONETWORKCOUNT = unchecked((int)0x2000020E);
        public const int KEY_ERROR_SECURITYSTATUS = unchecked((int)0x2000020F);

        /// <summary>
        /// Equal to KEY_ERROR_NOHEXFILE at 0x20000209, so a result with that value matches both
        /// names.
        /// </summary>
        public const int KEY_ERROR_FILE_OPEN = unchecked((int)0x20000209);
        /// <summary>
        /// From 0x20000220 the crypto-named codes run without gaps up to 0x2000023D.
        /// </summary>
        public const int KEY_ERROR_CONTENT_ENCODING = unchecked((int)0x20000220);
        public const int KEY_ERROR_DATA = unchecked((int)0x20000221);
        public const int KEY_ERROR_DIGEST_ALGORITHM = unchecked((int)0x20000222);
        public const int KEY_ERROR_ENCODING = unchecked((int)0x20000223);
        public const int KEY_ERROR_KEY = unchecked((int)0x20000224);
        public const int KEY_ERROR_KEY_ENCODING = unchecked((int)0x20000225);
        public const int KEY_ERROR_LEN = unchecked((int)0x20000226);
        public const int KEY_ERROR_MODULUS_LEN = unchecked((int)0x20000227);
        public const int KEY_ERROR_NEED_RANDOM = unchecked((int)0x20000228);
        public const int KEY_ERROR_PRIVATE_KEY = unchecked((int)0x20000229);
        public const int KEY_ERROR_PUBLIC_KEY = unchecked((int)0x2000022A);
        public const int KEY_ERROR_SIGNATURE = unchecked((int)0x2000022B);
        public const int KEY_ERROR_SIGNATURE_ENCODING = unchecked((int)0x2000022C);
        public const int KEY_ERROR_ENCRYPTION_ALGORITHM = unchecked((int)0x2000022D);
        public const int KEY_ERROR_FAILEDFILECREATE = unchecked((int)0x2000022E);
        public const int KEY_ERROR_FAILEDFILEWRITE = unchecked((int)0x2000022F);
        public const int KEY_ERROR_PLAINTEXTLENGTH = unchecked((int)0x20000230);
        public const int KEY_ERROR_OUTBUFFERSIZE = unchecked((int)0x20000231);
        public const int KEY_ERROR_EXECUTEERROR = unchecked((int)0x20000232);
        public const int KEY_ERROR_BADDATAPKGRETURNED = unchecked((int)0x20000233);
        public const int KEY_ERROR_CRYPTOPROCESSOR = unchecked((int)0x20000234);
        public const int KEY_ERROR_INVALIDPARAMETERS = unchecked((int)0x20000235);
        public const int KEY_ERROR_UNKNOWN = unchecked((int)0x20000236);
        public const int KEY_ERROR_CYPHERTEXTLENGTH = unchecked((int)0x20000237);
        public const int KEY_ERROR_DATABLOCKLENGTH = unchecked((int)0x20000238);
        public const int KEY_ERROR_INVALIDDIGESTLENGTH = unchecked((int)0x20000239);
        public const int KEY_ERROR_SIGNATUREBLOCKLENGTH = unchecked((int)0x2000023A);
        public const int KEY_ERROR_FILENOTFOUND = unchecked((int)0x2000023B);
        public const int KEY_ERROR_FILEEXISTS = unchecked((int)0x2000023C);
        public const int KEY_ERROR_KEYLENGTH = unchecked((int)0x2000023D);

        /// <summary>
        /// Digit 3 holds the FORTRESS-named errors and EXE_ERROR.
        /// </summary>
        public const int KEY_ERROR_FORTRESS_NOAUTHENTICATION = unchecked((int)0x20000301);
        public const int KEY_ERROR_FORTRESS_NOFOLDER = unchecked((int)0x20000302);
        public const int KEY_ERROR_FORTRESS_WRONGPIN = unchecked((int)0x20000303);
        public const int KEY_ERROR_EXE_ERROR = unchecked((int)0x20000304);

        /// <summary>
        /// KEY_ERROR_SUCCESS is nonzero, unlike KEY_ERROR_NOERROR, so a test against 0 alone does
        /// not accept it.
        /// </summary>
        public const int KEY_ERROR_SUCCESS = unchecked((int)0x20000401);
        public const int KEY_ERROR_DONGLE_NOT_DETECTED = unchecked((int)0x20000402);
        public const int KEY_ERROR_FAILED_OPENING_HANDLE = unchecked((int)0x20000403);
        public const int KEY_ERROR_FAILED_SET_CONFIGURATION = unchecked((int)0x20000404);
        public const int KEY_ERROR_FAILED_CLAIM_INTERFACE = unchecked((int)0x20000405);
        public const int KEY_ERROR_FAILED_CONTROL_MESSAGE = unchecked((int)0x20000406);

        /// <summary>
        /// Digit 5 starts with UNDEFINED at 0x20000500, followed by INIT steps 1 to 9 and then A
        /// and B, which continue in hex.
        /// </summary>
        public const int KEY_ERROR_UNDEFINED = unchecked((int)0x20000500);
        public const int KEY_ERROR_INIT1 = unchecked((int)0x20000501);
        public const int KEY_ERROR_INIT2 = unchecked((int)0x20000502);
        public const int KEY_ERROR_INIT3 = unchecked((int)0x20000503);
        public const int KEY_ERROR_INIT4 = unchecked((int)0x20000504);
        public const int KEY_ERROR_INIT5 = unchecked((int)0x20000505);
        public const int KEY_ERROR_INIT6 = unchecked((int)0x20000506);
        public const int KEY_ERROR_INIT7 = unchecked((int)0x20000507);
        public const int KEY_ERROR_INIT8 = unchecked((int)0x20000508);
        public const int KEY_ERROR_INIT9 = unchecked((int)0x20000509);
        public const int KEY_ERROR_INITA = unchecked((int)0x2000050A);
        public const int KEY_ERROR_INITB = unchecked((int)0x2000050B);
        /// <summary>
        /// TOO_FEW_BYTES_SENT at 0x2000050C follows directly after INITB; this block ends at
        /// 0x20000511.
        /// </summary>
        public const int KEY_ERROR_TOO_FEW_BYTES_SENT = unchecked((int)0x2000050C);
        public const int KEY_ERROR_INIT_INVALIDHANDLE = unchecked((int)0x2000050D);
        public const int KEY_ERROR_BADCHECKSUM = unchecked((int)0x2000050E);
        public const int KEY_ERROR_CREATE_EVENT = unchecked((int)0x2000050F);
        public const int KEY_ERROR_FAILED_CREATETHREAD = unchecked((int)0x20000510);
        public const int KEY_ERROR_FAILED_SYNC = unchecked((int)0x20000511);
        /// <summary>
        /// NOTASKS is the only code listed under digit 6.
        /// </summary>
        public const int KEY_ERROR_NOTASKS = unchecked((int)0x20000601);

        /// <summary>
        /// Digit 7 holds the KF2 and secure-device errors, starting at KF2UNDEFINED, 0x20000700.
        /// </summary>
        public const int KEY_ERROR_KF2UNDEFINED = unchecked((int)0x20000700);
        public const int KEY_ERROR_TIMEDOUT = unchecked((int)0x20000701);
        public const int KEY_ERROR_BUFFERINIT = unchecked((int)0x20000702);
        public const int KEY_ERROR_BUFFERSIZE = unchecked((int)0x20000703);
        public const int KEY_ERROR_KF2FILENOTFOUND = unchecked((int)0x20000704);
        public const int KEY_ERROR_SECUREDEVICECARD = unchecked((int)0x20000705);
        public const int KEY_ERROR_SECUREDEVICEOPEN = unchecked((int)0x20000706);
        public const int KEY_ERROR_FILECREATION = unchecked((int)0x20000707);
        public const int KEY_ERROR_KF2FILEEXISTS = unchecked((int)0x20000708);
        public const int KEY_ERROR_KF2FILEWRITEFAILURE = unchecked((int)0x20000709);
        public const int KEY_ERROR_KF2FILEREADFAILURE = unchecked((int)0x2000070A);
        public const int KEY_ERROR_KF2VERIFYFAILURE = unchecked((int)0x2000070B);

        /// <summary>
        /// These use Windows system error names; the values mix decimal and hex, e.g. 0xa0 is 160
        /// and 0x6e is 110.
        /// </summary>
        public const int ERROR_ACCESS_DENIED = 5;
        public const int ERROR_NOT_SUPPORTED = 50;
        public const int ERROR_INTERNAL_ERROR = 1359;
        public const int ERROR_BAD_ARGUMENTS = 0xa0;
        public const int ERROR_OPEN_FAILED = 0x6e;
        public const int ERROR_DEVICE_IN_USE = 2404;
    }
}
