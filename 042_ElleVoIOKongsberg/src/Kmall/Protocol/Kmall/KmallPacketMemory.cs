namespace ElleVo.IO.Kongsberg.Kmall.Protocol.Kmall {
    /// <summary>
    /// One received KMALL datagram, as KmallStrategyBase.Decode takes it; no KMALL strategy or
    /// device reads it yet.
    /// </summary>
    public sealed class KmallPacketMemory {
    }
}
