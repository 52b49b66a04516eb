/*
 * Edits the settings of a single UsblCalculation: the observer data source, the sensor offset and
 * its sigma, and the in-use flag. Assigning the calculation copies these values into new
 * Engineering3D instances held by the view model, so the user edits those instances. Save writes
 * them back into the calculation, CanSave compares the two sets of values, and Revert reloads them
 * from the calculation. The view model also reads read-only USBL device settings, the head system
 * offset and the calibration terms, from the observer's parent configuration context for display.
 */
using ElleVo.Acoustics.IO.Usbl;
using ElleVo.Calculations.Models;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Helpers;
using ElleVo.Common.Units;
using ElleVo.Common.ViewModel;
using ElleVo.NavViewCore.Observations;
using System;

namespace ElleVo.Calculations.ViewModels
{
    public class EditUsblCalculationViewModel : ViewModelBase
    {
        #region Fields

        private UsblCalculation usblCalculation;
        private DataSource<UsblObservation> observerDataSource;
        private bool isReadOnly;
        private bool isUsed;
        private Engineering3D sensorOffset;
        private Engineering3D sigmaSensorOffset;
        private Engineering3D usblHeadSystemOffset;
        private string usblCalibration;

        #endregion

        #region Construction

        /// <summary>
        /// Assigning through the property loads all editable values and the device settings at
        /// once.
        /// </summary>
        public EditUsblCalculationViewModel(UsblCalculation calculation)
        {
            UsblCalculation = calculation;
        }

        #endregion

        #region Public Methods

        public string Name => usblCalculation.Name;

        public bool IsReadOnly
        {
            get => isReadOnly;
            set
            {
                if (value != isReadOnly)
                {
                    isReadOnly = value;
                    OnPropertyChanged(nameof(IsReadOnly));
                    OnPropertyChanged(nameof(IsEnabled));
                }
            }
        }

        public bool IsEnabled => !isReadOnly;

        public bool IsUsed
        {
            get => isUsed;
            set
            {
                if (value != isUsed)
                {
                    isUsed = value;
                    OnPropertyChanged(nameof(IsUsed));
                }
            }
        }

        public UsblCalculation UsblCalculation
        {
            get => usblCalculation;
            set
            {
                // The order matters: ObserverDataSource must be set before GetDeviceSettings,
                // because that method reads the device from this source's parent.
                usblCalculation = value;
                SensorOffset = new Engineering3D(usblCalculation.Offset);
                SigmaSensorOffset = new Engineering3D(usblCalculation.SigmaOffset);
                ObserverDataSource = usblCalculation.UsblDataSource;
                IsUsed = usblCalculation.IsUsed;
                GetDeviceSettings();
            }
        }

        public string SourceType => "USBL";

        /// <summary>
        /// The value is stored with an as-cast, so any DataSource that is not a
        /// DataSource&lt;UsblObservation&gt; is stored as null.
        /// </summary>
        public DataSource ObserverDataSource
        {
            get => observerDataSource;
            set
            {
                if (value != observerDataSource)
                {
                    observerDataSource = value as DataSource<UsblObservation>;
                    OnPropertyChanged(nameof(ObserverDataSource));
                }
            }
        }

        public Engineering3D SensorOffset
        {
            get
            {
                return sensorOffset;
            }
            // Unlike the other setters, this one raises a change notification even when the same
            // value is assigned.
            set
            {
                if (sensorOffset != value)
                {
                    sensorOffset = value;
                }

                RaisePropertyChanged(nameof(SensorOffset));
            }
        }

        public Engineering3D SigmaSensorOffset
        {
            get
            {
                return sigmaSensorOffset;
            }
            set
            {
                if (value != sigmaSensorOffset)
                {
                    sigmaSensorOffset = value;
                    OnPropertyChanged(nameof(SigmaSensorOffset));
                }
            }
        }

        /// <summary>
        /// Builds a one-line summary of the offset with its per-axis sigma.
        /// </summary>
        public string SensorOffsetWithSigma
        {
            get
            {
                // If the sigma is missing, invalid or empty, only the plain offset is shown, or
                // "--" when there is no offset either.
                if (SigmaSensorOffset == null || !SigmaSensorOffset.IsValid || SigmaSensorOffset.IsEmpty)
                {
                    if (SensorOffset != null)
                    {
                        return SensorOffset.ToString();
                    }
                    else
                    {
                        return "--";
                    }
                }

                // Each axis is shown as value±sigma, where only the sigma carries a distance unit.
                return $"X:{SensorOffset.X.ToDistanceValueString()}±{SigmaSensorOffset.X.ToDistanceString()}, " +
                       $"Y:{SensorOffset.Y.ToDistanceValueString()}±{SigmaSensorOffset.Y.ToDistanceString()}, " +
                       $"Z:{SensorOffset.Z.ToDistanceValueString()}±{SigmaSensorOffset.Z.ToDistanceString()}";
            }
        }

        /// <summary>
        /// This is the upper bound that the three sigma setters clamp to.
        /// </summary>
        private Length MaximumAllowedSigma
        {
            get
            {
                return Length.FromMetres(1.5);
            }
        }

        public Length SigmaOffsetX
        {
            get
            {
                return SigmaSensorOffset.X;
            }
            set
            {
                // The value is clamped to the range from 0 to 1.5 m and written into the shared
                // SigmaSensorOffset instance. For example, 2 m is stored as 1.5 m, and −0.1 m is
                // stored as 0.
                if (value != SigmaSensorOffset.X)
                {
                    SigmaSensorOffset.X = MathHelpers.Clamp(value, Length.FromMetres(0), MaximumAllowedSigma);
                    RaisePropertyChanged(nameof(SigmaOffsetX));
                }
            }
        }

        public Length SigmaOffsetY
        {
            get
            {
                return SigmaSensorOffset.Y;
            }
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
            get
            {
                return SigmaSensorOffset.Z;
            }
            set
            {
                if (value != SigmaSensorOffset.Z)
                {
                    SigmaSensorOffset.Z = MathHelpers.Clamp(value, Length.FromMetres(0), MaximumAllowedSigma);
                    RaisePropertyChanged(nameof(SigmaOffsetZ));
                }
            }
        }
        public IUsbl UsblDevice { get; private set; }

        /// <summary>
        /// Reads the device from the observer parent's ViewConfigurationContext delegate. If any
        /// check fails, UsblDevice and both display properties keep their previous values.
        /// </summary>
        public void GetDeviceSettings()
        {
            if (ObserverDataSource != null && ObserverDataSource.Parent != null && ObserverDataSource.Parent.ViewConfigurationContext != null)
            {
                // The delegate is invoked for the type test and again for the cast.
                if (ObserverDataSource.Parent.ViewConfigurationContext() is IUsbl)
                {
                    UsblDevice = ObserverDataSource.Parent.ViewConfigurationContext() as IUsbl;
                    if (UsblDevice.UsblOffsets != null)
                    {
                        IUsblDeviceOffsets usblDeviceOffsets = UsblDevice.UsblOffsets;

                        UsblHeadSystemOffset = new Engineering3D(usblDeviceOffsets.UsblHeadSystemOffset);
                        // The three angle corrections use display angle formatting, and the scalar
                        // correction is shown to five decimal places.
                        UsblCalibrationString = string.Format(
                            "Cal terms: P:{0}, R:{1}, H:{2}, S:{3}",
                            usblDeviceOffsets.UsblCalPitchCorrection.ToDisplayAngleString(),
                            usblDeviceOffsets.UsblCalRollCorrection.ToDisplayAngleString(),
                            usblDeviceOffsets.UsblCalHeadingCorrection.ToDisplayAngleString(),
                            usblDeviceOffsets.UsblCalScalarCorrection.ToString("0.00000")
                            ); ;
                    }
                }
            }
        }

        /// <summary>
        /// The string form is notified here as well, because it is computed from this value.
        /// </summary>
        public Engineering3D UsblHeadSystemOffset
        {
            get => usblHeadSystemOffset;
            private set
            {
                usblHeadSystemOffset = value;
                RaisePropertyChanged(nameof(UsblHeadSystemOffset));
                RaisePropertyChanged(nameof(UsblHeadSystemOffsetString));
            }
        }

        public string UsblHeadSystemOffsetString
        {
            get
            {
                if (UsblHeadSystemOffset != null)
                {
                    return "Ref o/s: " + UsblHeadSystemOffset.ToString();
                }
                return "Ref o/s: not found";
            }
        }

        /// <summary>
        /// A null or empty stored string is shown as the not-found message.
        /// </summary>
        public string UsblCalibrationString
        {
            get
            {
                return string.IsNullOrEmpty(usblCalibration) ? "USBL Cal Values not found" : usblCalibration;
            }
            private set
            {
                usblCalibration = value;
                RaisePropertyChanged(nameof(UsblCalibrationString));
            }
        }

        #endregion
        #region Protected Methods
        protected void OnObservationObserverChanged()
        {
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Writes back the same four values that CanSave compares, again as new Engineering3D
        /// instances, so later edits in the view model do not change the saved objects.
        /// </summary>
        public void Save()
        {
            UsblCalculation.UsblDataSource = observerDataSource;
            UsblCalculation.Offset = new Engineering3D(SensorOffset);
            UsblCalculation.SigmaOffset = new Engineering3D(SigmaSensorOffset);
            UsblCalculation.IsUsed = IsUsed;
        }

        /// <summary>
        /// Returns true when any of the four values differs. The data source is compared with !=,
        /// and the offsets with Equals.
        /// </summary>
        public bool CanSave
        {
            get
            {
                return UsblCalculation.UsblDataSource != ObserverDataSource ||
                    UsblCalculation.IsUsed != IsUsed ||
                    !UsblCalculation.Offset.Equals(SensorOffset) ||
                    !UsblCalculation.SigmaOffset.Equals(SigmaSensorOffset);
            }
        }

        /// <summary>
        /// Reassigning the current calculation reruns the setter, which reloads the offsets, data
        /// source, flag and device settings and discards unsaved edits.
        /// </summary>
        public void Revert()
        {
            UsblCalculation = usblCalculation;
        }

        #endregion
    }
}
