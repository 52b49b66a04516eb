/*
 * A named item at an X/Y position with two angles, a Vintage number and a target flag. Vintage
 * starts at 100 and is the only property that raises a change notification. IsValid lets callers
 * skip items whose coordinates are not usable.
 */
using ElleVo.Common.Units;
using ElleVo.Common.ViewModel;

namespace ElleVo.Common.Charts.ViewModels
{
    public class PemsChartData : BindableObject, IPemsChartData
    {
        public PemsChartData()
        {
            Vintage = 100.0;
            IsTarget = false;
        }

        public string Name { get; set; }

        public Length X { get; set; }

        public Length Y { get; set; }

        public Angle Angle1 { get; set; }

        public Angle Angle2 { get; set; }

        public double XValue => X.ToDistance().Value;

        public double YValue => Y.ToDistance().Value;

        private double vintage;

        public double Vintage
        {
            get { return vintage; }
            set
            {
                vintage = value;
                NotifyOfPropertyChange(nameof(Vintage));
            }
        }

        public bool IsTarget { get; set; }

        public bool IsValid()
        {
            // X passes only when it differs from Length.PositiveInfinity and reports IsValid. Y
            // passes only when it differs from Length.Invalid and reports IsValid.
            return X != Length.PositiveInfinity && X.IsValid && Y != Length.Invalid && Y.IsValid;
        }
    }
}
