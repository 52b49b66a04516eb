/*
 * Abstract base for Seapath decoders. Each subclass serializes its settings as XML, creates the
 * data transport for an IO channel, and decodes one framed message from a buffer slice.
 * ConfigChanged tells listeners whenever NotifyConfigChanged is called. Raw files default to
 * ASCII.
 */
using System;
using System.Xml.Linq;
using ElleVo.Common.Interfaces;
using ElleVo.IODevice.IO;

namespace ElleVo.IO.Kongsberg.Seapath.Models
{
    internal abstract class SeapathDecodeStrategy : IXSerializable, IDisposable
    {

        public virtual RawFileFormat RawFileFormat => RawFileFormat.ASCII;

        public event EventHandler<EventArgs> ConfigChanged;

        public void NotifyConfigChanged()
        {
            ConfigChanged?.Invoke(this, EventArgs.Empty);
        }

        public abstract XElement ToXElement(XName name);

        public abstract void FromXElement(XElement element);

        public abstract StreamDataTransport CreateDataTransport(IOChannel ioChannel);

        public abstract bool Decode(TimeSpan sysTime, byte[] buffer, int offset, int count);

        public abstract void Dispose();

    }
}
