/*
 * Editor view model for a Pd0DecodeStrategy that keeps a typed reference to it alongside the base
 * class's reference. It adds nothing of its own to validate, so validation always passes, and
 * saving defers to the base class, which handles latency.
 */
using ElleVo.IO.TrdiPd0.Models;

namespace ElleVo.IO.TrdiPd0.ViewModels
{
    public class Pd0DecodeStrategyViewModel : TRdiPd0DecodeStrategyViewModel
    {
        private Pd0DecodeStrategy pd0DecodeStrategy;

        public Pd0DecodeStrategyViewModel(Pd0DecodeStrategy decodeStrategy) : base(decodeStrategy)
        {
            Pd0DecodeStrategy = decodeStrategy;
        }

        public Pd0DecodeStrategy Pd0DecodeStrategy
        {
            get { return pd0DecodeStrategy; }
            protected set { pd0DecodeStrategy = value; }
        }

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
            base.Revert();
            Pd0DecodeStrategy = pd0DecodeStrategy;
        }
    }
}
