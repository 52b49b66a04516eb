/*
 * Edits a Pd3 decode strategy through the shared settings of its base class; it adds no settings
 * or validation of its own and keeps a typed reference to the strategy alongside the base one.
 */
using ElleVo.IO.Trdi.Models;

namespace ElleVo.IO.Trdi.ViewModels
{
    public class Pd3DecodeStrategyViewModel : TRdiDecodeStrategyViewModel
    {
        #region Fields
        private Pd3DecodeStrategy pd3DecodeStrategy;
        #endregion

        #region Constructors
        public Pd3DecodeStrategyViewModel(Pd3DecodeStrategy decodeStrategy) : base(decodeStrategy)
        {
            Pd3DecodeStrategy = decodeStrategy;
        }
        #endregion

        #region Properties

        public Pd3DecodeStrategy Pd3DecodeStrategy
        {
            get => pd3DecodeStrategy;
            protected set => pd3DecodeStrategy = value;
        }
        #endregion

        #region Methods

        /// <summary>
        /// No Pd3-specific checks exist, so validity never blocks saving here.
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
            this.Pd3DecodeStrategy = pd3DecodeStrategy;
        }
        #endregion
    }
}
