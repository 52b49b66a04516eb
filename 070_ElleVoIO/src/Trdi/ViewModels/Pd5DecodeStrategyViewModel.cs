/*
 * Edits a Pd5 decode strategy through the shared settings of its base class; it adds no settings
 * or validation of its own and keeps a typed reference to the strategy alongside the base one.
 */
using ElleVo.IO.Trdi.Models;

namespace ElleVo.IO.Trdi.ViewModels
{
    public class Pd5DecodeStrategyViewModel : TRdiDecodeStrategyViewModel
    {
        #region Fields
        private Pd5DecodeStrategy pd5DecodeStrategy;
        #endregion

        #region Constructors
        public Pd5DecodeStrategyViewModel(Pd5DecodeStrategy decodeStrategy) : base(decodeStrategy)
        {
            Pd5DecodeStrategy = decodeStrategy;
        }
        #endregion

        #region Properties

        public Pd5DecodeStrategy Pd5DecodeStrategy
        {
            get => pd5DecodeStrategy;
            protected set => pd5DecodeStrategy = value;
        }
        #endregion

        #region Methods

        /// <summary>
        /// No Pd5-specific checks exist, so validity never blocks saving here.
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
            this.Pd5DecodeStrategy = pd5DecodeStrategy;
        }
        #endregion
    }
}
