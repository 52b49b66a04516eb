using System;

namespace ElleVo.IO.Sick.Core
{
    /// <summary>
    /// Base of the errors raised while talking to a Sick laser.
    /// </summary>
    class SickErrorException : Exception
    {
        public SickErrorException(string message) : base(message) { }

        public SickErrorException(string format, params object[] args) : base(string.Format(format, args)) { }
    }

    /// <summary>
    /// Raised when there is no transport to send a request through.
    /// </summary>
    class SickIOException : SickErrorException
    {
        public SickIOException(string message) : base(message) { }
    }

    /// <summary>
    /// Raised when the laser does not answer a request in time.
    /// </summary>
    class SickTimeoutException : SickErrorException
    {
        public SickTimeoutException() : base("Timed out waiting for the Sick laser to reply") { }
    }

    /// <summary>
    /// Raised when a binary telegram's XOR checksum does not match its payload.
    /// </summary>
    class SickInvalidChecksumException : SickErrorException
    {
        public SickInvalidChecksumException(string message) : base(message) { }
    }
}
