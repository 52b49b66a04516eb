namespace ElleVo.AppCore.License.KeyLok.Models
{
    /// <summary>
    /// Codes that the KEYLOK driver's GETLASTKEYERROR returns, which DongleApi turns into messages.
    /// NOTE: the numbering here is sequential; the driver's own values were not part of the code
    /// base and must be checked against the KEYLOK driver documentation.
    /// </summary>
    internal enum ErrorCode
    {
        NoError = 0,
        KeylokNotFound,
        NetworkNotFound,
        NoAuth,
        KeylokOldDriver,
        CmdNotRec,
        ReadAuthFailure,
        NoWriteAuth,
        BadAddress,
        KeylokAlreadyDec,
        KeylokBadWriteTest,
        NetworkNotFoundOrAuth,
        KeylokNeedsAuth,
        KeylokNotSupported,
        KeylokCausedIoError,
        KeylokBadArgs,
        KeylokDriverError,
        KLockManager,
        NetworkNoSessions,
        RupCannotFindAuthFile,
        RupCorruptAuthFile,
        RupWrongDongleAuthFile,
        RupAuthFileNotInSequence,
        FortressLptInstallError,
        FortressLptPullupError,
        FortressLptDirectionError,
        FortressLptPortError,
        FortressLptUnknownError,
    }
}
