/*
 * Declares the enumerated fields of the WRN6 binary types: code and encryption kinds, magnetic
 * variation source, tracking state, message flags and revision.
 */
using System;

namespace ElleVo.IO.Gnss.Wrn6
{
    /// <summary>
    /// These enums are public, unlike the internal enums of the other devices, so they are visible
    /// outside the assembly.
    /// </summary>
    public enum CodeType
    {
        PyCode = 0,
        CACode = 1,
    };

    public enum EncryptionType
    {
        PCode = 0,
        YCode = 1,
    };

    public enum MagVarType
    {
        Local = 0,
        Calculate = 1,
    };

    public enum TrackingState
    {
        Idle = 0,
        NormalAcquisition = 1,
        DirectAcquisition = 2,
        CodeLock = 3,
        CarrierLock = 4,
        CarrierTrackDataCollection = 5,
        SequentialResync = 6,
        SignalReqcquisition = 7,
    };

    [Flags]
    public enum Message3Flags
    {
        Spare0 = 0,
        Spare1 = 1,
        Spare2 = 2,
        Spare3 = 3,
        RequestMessage = 4,
        DisconnectMessage = 5,
        ConnectMessage = 6,
        DataInvalid = 7,
        CommandRejected = 8,
        Handshake = 9,
        NegativeAcknowledge = 10,
        Acknowledge = 11,
        AcknowledgeRequest = 12,
        Resync = 13,
        TestMode = 14,
        Ready = 15,
    };

    /// <summary>
    /// Baseline is 0 and the letters A to D map to 1 through 4, so a letter's value is its position
    /// in the alphabet.
    /// </summary>
    public enum Revision
    {
        Baseline = 0,
        A = 1,
        B = 2,
        C = 3,
        D = 4,
    };
}
