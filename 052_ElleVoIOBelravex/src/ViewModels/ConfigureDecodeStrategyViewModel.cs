/*
 * Base for a decoder's settings page inside the configure dialog. The dialog calls HasChanges and
 * then SaveChanges on Ok or Apply. The decoder is fixed at construction.
 */
using Caliburn.Micro;

namespace ElleVo.IO.Belravex.ViewModels
{
    internal abstract class ConfigureDecodeStrategyViewModel : Screen
    {
        public DecodeStrategy DecodeStrategy { get; }

        public MessageDataType MessageDataType => DecodeStrategy.MessageDataType;

        public abstract bool HasChanges();

        public abstract void SaveChanges();

        public abstract void RevertChanges();

        protected ConfigureDecodeStrategyViewModel(DecodeStrategy decodeStrategy)
        {
            DecodeStrategy = decodeStrategy;
        }
    }
}
