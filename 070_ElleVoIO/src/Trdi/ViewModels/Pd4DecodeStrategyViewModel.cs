/*
 * Edits a Pd4 decode strategy through the shared settings of its base class; it adds no settings
 * or validation of its own and keeps a typed reference to the strategy alongside the base one.
 */
using ElleVo.IO.Trdi.Models;

namespace ElleVo.IO.Trdi.ViewModels
{
    public class Pd4DecodeStrategyViewModel : TRdiDecodeStrategyViewModel
    {
        #region Fields
        private Pd4DecodeStrategy pd4DecodeStrategy;
        #endregion

        #region Constructors
        public Pd4DecodeStrategyViewModel(Pd4DecodeStrategy decodeStrategy) : base(decodeStrategy)
        {
            Pd4DecodeStrategy = decodeStrategy;
        }
        #endregion

        #region Properties

        public Pd4DecodeStrategy Pd4DecodeStrategy
        {
            get => pd4DecodeStrategy;
            protected set => pd4DecodeStrategy = value;
        }
        #endregion

        #region Methods

        /// <summary>
        /// No Pd4-specific checks exist, so validity never blocks saving here.
        /// </summary>
        public override bool IsValid()
        {
            return true;
        }

        public override void Save()
        {
            base.Save();
        }

        public override void Revert()
        {
            // The base call reloads the shared settings from the wrapped strategy, discarding
            // unsaved edits.
            base.Revert();
            this.Pd4DecodeStrategy = pd4DecodeStrategy;
        }
        #endregion
    }
}
