/*
 * Edits the sensor offset and its per-axis sigma for one Geographic2DSource, working on new
 * instances built from the source's configuration. The constructor and OnObservationSourceChanged
 * both load these working values. The sigma axis setters clamp each axis into 0–1.5 m, and
 * SensorOffsetWithSigma formats offset and sigma together for display. CanSave compares the
 * working values with the configuration, Save calls the base save and then writes new instances
 * back, and Revert reloads only the values that differ.
 */
using ElleVo.Calculations.Models;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Helpers;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations;
using ElleVo.Common.ViewModel;

namespace ElleVo.Calculations.ViewModels
{
    public class EditGeographic2DSourceViewModel : EditObservationSourceViewModel<Geographic2DObservation>
    {
        private Engineering3D sensorOffset;
        private Engineering3D sigmaSensorOffset;
        public EditGeographic2DSourceViewModel(Geographic2DSource geographic2DSource)
            : base(geographic2DSource)
        {
            // The working values are loaded directly from the source passed in, as new instances
            // rather than the configuration objects themselves.
            SensorOffset = new Engineering3D(geographic2DSource.Configuration.Offset);
            SigmaSensorOffset = new Engineering3D(geographic2DSource.Configuration.SigmaOffsets);
        }
        public Geographic2DSource Geographic2DSource => ObservationSource as Geographic2DSource;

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
                    // Replacing the whole sigma object also announces the per-axis properties and
                    // the combined display string, since all of them read from it.
                    sigmaSensorOffset = value;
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
                // When the sigma is null, invalid or empty, this falls back to the offset's own
                // text, or "--" when there is no offset. Otherwise X, Y and Z are each shown as
                // value±sigma.
                if (SigmaSensorOffset == null || !SigmaSensorOffset.IsValid || SigmaSensorOffset.IsEmpty)
                    return SensorOffset != null ? SensorOffset.ToString() : "--";

                return $"X:{SensorOffset.X.ToDistanceValueString()}±{SigmaSensorOffset.X.ToDistanceString()}, " +
                    $"Y:{SensorOffset.Y.ToDistanceValueString()}±{SigmaSensorOffset.Y.ToDistanceString()}, " +
                    $"Z:{SensorOffset.Z.ToDistanceValueString()}±{SigmaSensorOffset.Z.ToDistanceString()}";
            }
        }

        private Length MaximumAllowedSigma => Length.FromMetres(1.5);

        public Length SigmaOffsetX
        {
            get => SigmaSensorOffset.X;
            set
            {
                // The unclamped input is compared, then clamped into 0–1.5 m and stored on the
                // existing sigma object, so 1.8 m is stored as 1.5 m and −0.2 m as 0.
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
            SensorOffset = new Engineering3D(Geographic2DSource.Configuration.Offset);
            SigmaSensorOffset = new Engineering3D(Geographic2DSource.Configuration.SigmaOffsets);
        }

        public override void Save()
        {
            // Unlike the elevation editor, the base save runs before the offsets are written. The
            // configuration receives new instances, not the working objects.
            base.Save();
            Geographic2DSource.Configuration.Offset = new Engineering3D(SensorOffset);
            Geographic2DSource.Configuration.SigmaOffsets = new Engineering3D(SigmaSensorOffset);
        }

        public override bool CanSave
        {
            get
            {
                // Save is offered when the base has changes or when either offset differs from the
                // configured one by the type's != operator.
                return base.CanSave 
                    || this.sensorOffset != Geographic2DSource.Configuration.Offset 
                    || this.SigmaSensorOffset != Geographic2DSource.Configuration.SigmaOffsets;
            }
        }

        public override void Revert()
        {
            // After the base revert, each offset is reloaded only if it differs, so unchanged
            // values raise no notifications.
            base.Revert();

            if (this.sensorOffset != Geographic2DSource.Configuration.Offset)
                SensorOffset = new Engineering3D(Geographic2DSource.Configuration.Offset);

            if (this.sigmaSensorOffset != Geographic2DSource.Configuration.SigmaOffsets)
                SigmaSensorOffset = new Engineering3D(Geographic2DSource.Configuration.SigmaOffsets);
        }
    }
}
