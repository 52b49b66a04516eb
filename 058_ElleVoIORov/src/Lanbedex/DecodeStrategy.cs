/*
 * Abstract base for LANBEDEX message decoders, built on DataSentenceStrategy. A subclass names its
 * message type and raw file format, creates the stream transport and its configuration view model,
 * decodes raw bytes and produces outgoing messages. Load and OnLoaded are optional hooks whose
 * defaults do nothing.
 */
using System;
using System.Collections.Generic;
using ElleVo.Common.Interfaces;
using ElleVo.IO.Rov.Lanbedex.ViewModels;
using ElleVo.IODevice.IO;
using ElleVo.NavViewCore.Observations.DataSentences;

namespace ElleVo.IO.Rov.Lanbedex
{
    /// <summary>
    /// Base for LANBEDEX decoders: each message type supplies its own transport, raw file format,
    /// decoding, output and configuration view.
    /// </summary>
    abstract class DecodeStrategy : DataSentenceStrategy
    {
        protected DecodeStrategy(IUniqueName parent, string category, Type dataSentenceType) : base(parent, category,
            dataSentenceType)
        {
        }
        
        public abstract MessageDataType MessageDataType { get; }

        public abstract RawFileFormat RawFileFormat { get; }

        public abstract StreamDataTransport CreateTransport(StreamResource streamResource);

        public abstract ConfigureDecodeStrategyViewModel CreateConfigureViewModel();

        /// <summary>
        /// Only count bytes starting at offset belong to the message; systemTime is passed along
        /// with that slice.
        /// </summary>
        public abstract void Decode(TimeSpan systemTime, byte[] buffer, int offset, int count);

        public abstract IEnumerable<byte[]> GetOutputMessages();

        public virtual void Load()
        {
        }

        public virtual void OnLoaded()
        {
        }
    }
}
