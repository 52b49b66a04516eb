/*
 * Abstract base for message-format decoders: each subclass names its message type and raw file
 * format, builds its stream transport and settings view model, and decodes raw byte ranges stamped
 * with system time.
 */
using System;

using ElleVo.Common.Interfaces;
using ElleVo.IODevice.IO;
using ElleVo.IO.Zupt.ViewModels;
using ElleVo.NavViewCore.Observations.DataSentences;

namespace ElleVo.IO.Zupt;

abstract class DecodeStrategy : DataSentenceStrategy
{
    public abstract MessageDataType MessageDataType { get; }
    public abstract RawFileFormat RawFileFormat { get; }
    public abstract StreamDataTransport CreateTransport(StreamResource streamResource);
    public abstract ConfigureDecodeStrategyViewModel CreateConfigureViewModel();
    public abstract void Decode(TimeSpan systemTime, byte[] buffer, int offset, int count);

    protected DecodeStrategy(IUniqueName parent, string category, Type dataSentenceType) :
        base(parent, category, dataSentenceType)
    {
    }
}
