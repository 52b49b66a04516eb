/*
 * Edits one ElevationSource's elevation correction (C−O), the sigma of that correction, its sensor
 * offset and the sensor-offset sigma. When the source is set, OnObservationSourceChanged wraps
 * each configuration value in a new working instance held in the fields. The properties edit only
 * those working values, and the display strings combine each value with its sigma. CanSave
 * compares the working values with the configuration, Save writes new instances back before
 * calling the base save, and Revert reloads only the values that differ.
 */
using ElleVo.Calculations.Models;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Helpers;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.Calculations.ViewModels
{
    public class EditElevationSourceViewModel : EditObservationSourceViewModel<ElevationObservation>
    {
        /// <summary>
        /// Working values bound to the UI; they reach ElevationSource.Configuration only through
        /// Save.
        /// </summary>
        private Length cMinusO;
        private Length sigmaCMinusO;
        private Engineering3D sensorOffset;
        private Engineering3D sigmaSensorOffset;

        public EditElevationSourceViewModel(ElevationSource elevationSource)
            : base(elevationSource)
        { }

        public ElevationSource ElevationSource => ObservationSource as ElevationSource;

        public Length CMinusO
        {
            get => cMinusO;
            set
            {
                if (value != cMinusO)
                {
                    cMinusO = value;
                    OnPropertyChanged(nameof(CMinusO));
                }
            }
        }

        public Length SigmaCMinusO
        {
            get => sigmaCMinusO;
            set
            {
                if (value != sigmaCMinusO)
                {
                    sigmaCMinusO = value;
                    RaisePropertyChanged(nameof(SigmaCMinusO));
                }
            }
        }

        public string CMinusOWithSigma
        {
            get
            {
                // When the sigma equals Length.Empty only the correction is shown; otherwise the
                // text is the bare value, a ± sign, then the formatted sigma.
                if (SigmaCMinusO == Length.Empty)
                    return CMinusO.ToDisplayElevationString();

                return $"{CMinusO.ToDisplayElevationValueString()}±{SigmaCMinusO.ToDisplayElevationString()}";
            }
        }

        public Engineering3D SensorOffset
        {
            get => sensorOffset;
            set
            {
                if (value != sensorOffset)
                {
                    sensorOffset = value;
                    OnPropertyChanged(nameof(SensorOffset));
                }
            }
        }

        public Engineering3D SigmaSensorOffset
        {
            get => sigmaSensorOffset;
            set
            {
                if (value != sigmaSensorOffset)
                {
                    sigmaSensorOffset = value;
                    // Replacing the whole sigma object also announces the three axis properties
                    // and the combined display string, since all of them read from it.
                    OnPropertyChanged(nameof(SigmaSensorOffset));
                    OnPropertyChanged(nameof(SigmaOffsetX));
                    OnPropertyChanged(nameof(SigmaOffsetY));
                    OnPropertyChanged(nameof(SigmaOffsetZ));
                    OnPropertyChanged(nameof(SensorOffsetWithSigma));
                }
            }
        }

        public string SensorOffsetWithSigma
        {
            get
            {
                // A null, invalid or empty sigma falls back to the offset's own ToString, or "--"
                // when there is no offset; otherwise X, Y and Z are each shown as value±sigma.
                if (SigmaSensorOffset == null || !SigmaSensorOffset.IsValid || SigmaSensorOffset.IsEmpty)
                    return SensorOffset != null ? SensorOffset.ToString() : "--";

                return $"X:{SensorOffset.X.ToDistanceValueString()}±{SigmaSensorOffset.X.ToDistanceString()}, " +
                    $"Y:{SensorOffset.Y.ToDistanceValueString()}±{SigmaSensorOffset.Y.ToDistanceString()}, " +
                    $"Z:{SensorOffset.Z.ToDistanceValueString()}±{SigmaSensorOffset.Z.ToDistanceString()}";
            }
        }

        /// <summary>
        /// Upper bound of 1.5 m, applied to every axis of the sensor-offset sigma by the
        /// SigmaOffset setters.
        /// </summary>
        private Length MaximumAllowedSigma => Length.FromMetres(1.5);

        public Length SigmaOffsetX
        {
            get => SigmaSensorOffset.X;
            set
            {
                // The unclamped input is compared, but the stored value is clamped into 0–1.5 m,
                // so 2 m is stored as 1.5 m and −0.3 m as 0. The axis is changed on the existing
                // SigmaSensorOffset object, so the SigmaSensorOffset setter does not run.
                if (value != SigmaSensorOffset.X)
                {
                    SigmaSensorOffset.X = MathHelpers.Clamp(value, Length.FromMetres(0), MaximumAllowedSigma);
                    RaisePropertyChanged(nameof(SigmaOffsetX));
                }
            }
        }

        public Length SigmaOffsetY
        {
            get => SigmaSensorOffset.Y;
            set
            {
                if (value != SigmaSensorOffset.Y)
                {
                    SigmaSensorOffset.Y = MathHelpers.Clamp(value, Length.FromMetres(0), MaximumAllowedSigma);
                    RaisePropertyChanged(nameof(SigmaOffsetY));
                }
            }
        }

        public Length SigmaOffsetZ
        {
            get => SigmaSensorOffset.Z;
            set
            {
                if (value != SigmaSensorOffset.Z)
                {
                    SigmaSensorOffset.Z = MathHelpers.Clamp(value, Length.FromMetres(0), MaximumAllowedSigma);
                    RaisePropertyChanged(nameof(SigmaOffsetZ));
                }
            }
        }

        protected override void OnObservationSourceChanged()
        {
            // Each value is wrapped in a new instance rather than holding the configuration
            // object, so in-place axis edits change the working value, not the configuration,
            // until Save.
            CMinusO = new Length(ElevationSource.Configuration.ElevationCorrection);
            SigmaCMinusO = new Length(ElevationSource.Configuration.SigmaElevationCorrection);
            SensorOffset = new Engineering3D(ElevationSource.Configuration.SensorOffset);
            SigmaSensorOffset = new Engineering3D(ElevationSource.Configuration.SensorOffsetSigma);
        }

        public override void Save()
        {
            // The configuration receives fresh instances built from the working values before
            // base.Save runs, so later in-place edits do not alter what was saved.
            ElevationSource.Configuration.ElevationCorrection = new Length(cMinusO);
            ElevationSource.Configuration.SigmaElevationCorrection = new Length(sigmaCMinusO);
            ElevationSource.Configuration.SensorOffset = new Engineering3D(SensorOffset);
            ElevationSource.Configuration.SensorOffsetSigma = new Engineering3D(SigmaSensorOffset);
            base.Save();
        }

        public override bool CanSave
        {
            get
            {
                // Save is offered when the base reports changes or when any of the four working
                // values is unequal, by the types' != operator, to its configured value.
                return base.CanSave || cMinusO != ElevationSource.Configuration.ElevationCorrection
                    || sigmaCMinusO != ElevationSource.Configuration.SigmaElevationCorrection 
                    || sensorOffset != ElevationSource.Configuration.SensorOffset
                    || SigmaSensorOffset != ElevationSource.Configuration.SensorOffsetSigma;
            }
        }

        public override void Revert()
        {
            // The base state is restored first. Each working value is then replaced only if it
            // differs, so unchanged properties fire no notifications.
            base.Revert();

            if (cMinusO != ElevationSource.Configuration.ElevationCorrection)
                CMinusO = new Length(ElevationSource.Configuration.ElevationCorrection);

            if (sigmaCMinusO != ElevationSource.Configuration.SigmaElevationCorrection)
                SigmaCMinusO = new Length(ElevationSource.Configuration.SigmaElevationCorrection);

            if (sensorOffset != ElevationSource.Configuration.SensorOffset)
                SensorOffset = new Engineering3D(ElevationSource.Configuration.SensorOffset);

            if (sigmaSensorOffset != ElevationSource.Configuration.SensorOffsetSigma)
                SigmaSensorOffset = new Engineering3D(ElevationSource.Configuration.SensorOffsetSigma);
        }
    }
}
