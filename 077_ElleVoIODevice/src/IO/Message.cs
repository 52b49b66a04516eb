/*
 * Data holder pairing a frame's bytes with a local and a remote UTC time.
 */
using System;
using System.Collections.Generic;

namespace ElleVo.IODevice.IO
{
    public class Message
    {
        public DateTime LocalUtc { get; set; }
        public DateTime remoteUtc { get; set; }
        public List<Byte> frame { get; set; }

        public Message()
        {
        }
    }
}
