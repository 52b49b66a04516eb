/*
 * Base screen for a decode strategy's settings editor; subclasses implement the change check, save
 * and revert that the Zupt configure dialog calls from Ok and Apply.
 */
using Caliburn.Micro;

namespace ElleVo.IO.Zupt.ViewModels;

abstract class ConfigureDecodeStrategyViewModel : Screen
{
    public DecodeStrategy DecodeStrategy { get; }
    
    public MessageDataType MessageDataType => DecodeStrategy.MessageDataType;
    
    protected ConfigureDecodeStrategyViewModel(DecodeStrategy decodeStrategy)
    {
        DecodeStrategy = decodeStrategy;
    }

    public abstract bool HasChanges();
    public abstract void SaveChanges();
    public abstract void RevertChanges();
}
