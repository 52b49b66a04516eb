/*
 * Base class for the decoders of one message type. Each decoder supplies the transport that frames
 * the stream, the raw file format, a configuration view model, and a Decode method that turns one
 * frame into data.
 */
using System;
using ElleVo.Common.Interfaces;
using ElleVo.IO.InertialLabs.MruOpvt.ViewModels;
using ElleVo.IODevice.IO;
using ElleVo.NavViewCore.Observations.DataSentences;

namespace ElleVo.IO.InertialLabs
{
    internal abstract class DecodeStrategy : DataSentenceStrategy
    {
        public abstract MessageDataType MessageDataType { get; }

        public abstract RawFileFormat RawFileFormat { get; }

        protected DecodeStrategy(IUniqueName parent, string category, Type dataSentenceType)
            : base(parent, category, dataSentenceType)
        {
        }

        public abstract StreamDataTransport CreateTransport(StreamResource streamResource);

        public abstract ConfigureDecodeStrategyViewModel CreateConfigureViewModel();
        public abstract bool Decode(TimeSpan systemTime, byte[] buffer, int offset, int count);
    }
}
