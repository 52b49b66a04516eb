/*
 * Byte-backed error codes for device replies, numbered consecutively from 0 to 26 with no gaps.
 */
namespace ElleVo.IO.Sick.LMS1xx
{
    enum ErrorCode : byte
    {
        /// <summary>
        /// NoError is 0, so a default-initialized ErrorCode field or an unset byte reads as
        /// NoError.
        /// </summary>
        NoError = 0,
        MethodAccessDenied = 1,
        MethodUnknownIndex = 2,
        VariableUnknownIndex = 3,
        LocalConditionViolated = 4,
        InvalidData = 5,
        UnknownError = 6,
        BufferOverflow = 7,
        BufferUnderflow = 8,
        UnknownType = 9,
        VariableWriteAccessDenied = 10,
        UnknownCommandForNameServer = 11,
        UnknownColaCommand = 12,
        ServerBusy = 13,
        FlexOutOfBounds = 14,
        UnknownEventIndex = 15,
        ColaValueOverflow = 16,
        InvalidCharacter = 17,
        NoMessage = 18,
        NoAnswerMessage = 19,
        InternalError = 20,
        HubAddressCorrupted = 21,
        HubAddressDecoding = 22,
        HubAddressExceeded = 23,
        HubAddressBlankExpected = 24,
        AsyncMethodsAreSuppressed = 25,
        ComplexArraysNotSupported = 26
    }
}
