namespace ElleVo.IODevice.IO
{
    /// <summary>
    ///     Interface for IOChannel types that allow incoming data to be mirrored to multiple listeners.
    ///     This interface allows another service to register for the mirroring.
    ///     This is primarily used to allow one service to act as a data decoding middle-man by accepting
    ///     incoming data from another service and re-serving it to the final GNSS View.  This goal is primarily to allow
    ///     RTKLIB GNSS Converter to convert RTK data from a device and have GNSS View monitor the data from RTKLIB GNSS Converter.
    /// </summary>
    public interface IRemoteableIoChannel
    {
        /// <summary>
        /// Only true while remote mirroring is on.
        /// </summary>
        bool IsRemoteDataEnabled { get; }

        void ConnectRemote();

        void DisconnectRemote();
    }
}
