/*
 * Configuration view model for PD0 decoding. Its Save copies the heading correction, mounting
 * angle and scale correction from the base view model into both the bottom-track and velocity
 * sub-strategies, then calls the base save, so both sub-strategies always receive the same three
 * values.
 */
using ElleVo.Common.Commands;
using ElleVo.Common.ViewModel;
using ElleVo.IO.Trdi.Models;

namespace ElleVo.IO.Trdi.ViewModels
{
    public class Pd0DecodeStrategyViewModel : TRdiDecodeStrategyViewModel
    {
        Pd0DecodeStrategy pd0DecodeStrategy;
        public Pd0DecodeStrategyViewModel(Pd0DecodeStrategy decodeStrategy)
            : base(decodeStrategy)
        {
            Pd0DecodeStrategy = decodeStrategy;
        }

        public Pd0DecodeStrategy Pd0DecodeStrategy
        {
            get { return pd0DecodeStrategy; }
            // Unlike the ASCII-ensemble view model, this setter raises no change notification.
            protected set
            {
                pd0DecodeStrategy = value;
  
            }
        }
        #region Overridden Members

        public override bool IsValid()
        {
            return true;
        }

        public override void Save()
        {
            // Both sub-strategies receive identical values; there is no separate setting for each
            // one.
            pd0DecodeStrategy.BottomTrackDeodeStrategy.HeadingCorrection = HeadingCorrection;
            pd0DecodeStrategy.BottomTrackDeodeStrategy.MountingAngle = MountingAngle;
            pd0DecodeStrategy.BottomTrackDeodeStrategy.ScaleCorrection = ScaleCorrection;

            pd0DecodeStrategy.VelocityDeodeStrategy.HeadingCorrection = HeadingCorrection;
            pd0DecodeStrategy.VelocityDeodeStrategy.MountingAngle = MountingAngle;
            pd0DecodeStrategy.VelocityDeodeStrategy.ScaleCorrection = ScaleCorrection;

            base.Save();
        }

        public override void Revert()
        {
            // The base revert restores the edited values; reassigning the field keeps the same
            // strategy instance.
            base.Revert();
            Pd0DecodeStrategy = pd0DecodeStrategy;
        }

        #endregion


    }
}
