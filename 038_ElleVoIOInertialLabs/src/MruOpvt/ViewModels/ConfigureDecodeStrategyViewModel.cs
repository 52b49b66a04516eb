/*
 * Base for decoder configuration screens: it keeps the strategy being configured and exposes its
 * message type. Each subclass supplies change detection, saving and reverting.
 */
using Caliburn.Micro;

namespace ElleVo.IO.InertialLabs.MruOpvt.ViewModels
{
    internal abstract class ConfigureDecodeStrategyViewModel : Screen
    {
        public abstract bool HasChanges();

        public abstract void SaveChanges();

        public abstract void RevertChanges();

        protected ConfigureDecodeStrategyViewModel(DecodeStrategy decodeStrategy)
        {
            this.DecodeStrategy = decodeStrategy;
        }

        public DecodeStrategy DecodeStrategy { get; }

        public MessageDataType MessageDataType => DecodeStrategy.MessageDataType;
    }
}
