using ElleVo.IODevice;

namespace ElleVo.IO.Schilling
{
    /// <summary>
    /// What AutoTrack needs of the device: a way to send a line out of its port, and the decode
    /// status that counts the lines sent.
    /// </summary>
    public interface ISchillingWrite
    {
        void Write(string message);

        DecodeStatus DecodeStatus { get; }
    }
}
