namespace ElleVo.IO.Lodestar.Models
{
    /// <summary>
    /// Message ids of the Lodestar's multiplexed link (the extended id of a frame), as the driver
    /// sends them (commands 0, ZDA 61, SUSBL 152, XDEPTH 41) and as LodestarSystem reads the
    /// unit's replies and statuses (SUSBL status 0xAE, pressure status 0xB0, time system 0xD0,
    /// DVL status 0xEB).
    /// </summary>
    internal static class LodestarProtocol
    {
        public enum CommandOrResponses : byte
        {
            CommandsAndResponses = 0x00
        }

        public enum Commands : byte
        {
            Port = 0x00
        }

        public enum Sensor : byte
        {
            Zda = 0x3D,
            SUsblLbl = 0x98,
            PressureData = 0xB0,
            DvlObservations = 0xEB
        }

        public enum SubSystem : byte
        {
            SensorUsbl = 0xAE,
            SubSystemTime = 0xD0
        }
    }

    /// <summary>
    /// The stream id (sid) of a multiplexed frame: every message the driver sends goes on stream 0.
    /// </summary>
    internal enum MultiplexStreamDescriptor : byte
    {
        BundledStreams = 0
    }

    /// <summary>
    /// Message ids of the sentences the driver sends as aiding input.
    /// </summary>
    internal enum MultiplexMessageCode : ushort
    {
        XDEPTH_SENTENCE = 0x29
    }
}
