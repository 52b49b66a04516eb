/*
 * Abstract base for screens that edit one decode strategy's settings. It holds the strategy it was
 * built with and exposes that strategy's message type, while subclasses report, save or revert
 * pending edits, which ConfigureViewModel's Ok and Apply call.
 */
using Caliburn.Micro;

namespace ElleVo.IO.Rov.Lanbedex.ViewModels
{
    abstract class ConfigureDecodeStrategyViewModel : Screen
    {
        #region Constructor

        protected ConfigureDecodeStrategyViewModel(DecodeStrategy decodeStrategy)
        {
            DecodeStrategy = decodeStrategy;
        }

        #endregion

        #region Properties

        public DecodeStrategy DecodeStrategy { get; }

        public MessageDataType MessageDataType => DecodeStrategy.MessageDataType;

        #endregion

        #region Methods

        public abstract bool HasChanges();

        public abstract void SaveChanges();

        public abstract void RevertChanges();
        #endregion
    }
}
