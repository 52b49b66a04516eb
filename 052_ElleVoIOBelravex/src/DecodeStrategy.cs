/*
 * Base for the per-format decoders that BelravexDevice swaps between. Each subclass gives its
 * format and raw recording format, builds the stream transport that frames incoming bytes, decodes
 * each framed message and supplies its configuration view model. The device calls the optional
 * Load and OnLoaded hooks from its own Load and OnLoaded.
 */
using System;
using ElleVo.Common.Interfaces;
using ElleVo.IO.Belravex.ViewModels;
using ElleVo.IODevice.IO;
using ElleVo.NavViewCore.Observations.DataSentences;

namespace ElleVo.IO.Belravex
{
    internal abstract class DecodeStrategy : DataSentenceStrategy
    {
        public abstract MessageDataType MessageDataType { get; }
        public abstract RawFileFormat RawFileFormat { get; }

        public abstract StreamDataTransport CreateTransport(StreamResource streamResource);

        public abstract ConfigureDecodeStrategyViewModel CreateConfigureViewModel();

        public abstract void Decode(TimeSpan systemTime, byte[] buffer, int offset, int count);

        protected DecodeStrategy(IUniqueName parent, string category, Type dataSentenceType)
            : base(parent, category, dataSentenceType)
        {
        }

        public virtual void Load()
        {
        }

        public virtual void OnLoaded()
        {
        }
    }
}
