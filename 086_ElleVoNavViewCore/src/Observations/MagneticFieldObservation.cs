/*
 * Holds a three-component magnetic field reading under one system time and derives its total
 * magnitude. It supplies a view model for display, and its display name is a fixed string that is
 * not localized.
 */
using System;
using System.ComponentModel;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations.ViewModels;
using ObservationViewModel = ElleVo.NavViewCore.Observations.ViewModels.ObservationViewModel;

namespace ElleVo.NavViewCore.Observations
{
    [DisplayName("Magnetic Field")]
    public class MagneticFieldObservation : Observation
    {
        public MagneticFieldObservation(TimeSpan systemTime, MagneticField x, MagneticField y, MagneticField z)
            : base(systemTime)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public override string DisplayName => "Magnetic Field";
        public MagneticField X { get; }
        public MagneticField Y { get; }
        public MagneticField Z { get; }

        /// <summary>
        /// Y and Z are converted to X's units so that the magnitude is computed and returned in a
        /// single unit. Example: components of 3, 4 and 0 give a total of 5 in X's units.
        /// </summary>
        public MagneticField Total
        {
            get
            {
                MagneticFieldUnit units = X.Units;
                double x = X.ToUnitType(units).Value;
                double y = Y.ToUnitType(units).Value;
                double z = Z.ToUnitType(units).Value;
                return MagneticField.FromUoM(Math.Sqrt(x * x + y * y + z * z), units);
            }
        }

        public override ObservationViewModel GetViewModel()
        {
            return new MagneticFieldObservationViewModel(this);
        }
    }
}
