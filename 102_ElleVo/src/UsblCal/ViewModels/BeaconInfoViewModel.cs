/*
 * Edits one beacon reference for a USBL calibration through a local working state. Config fields
 * go to a separate BeaconReferenceConfig, and the computed position, sigmas and covariances go to
 * private fields; none of it reaches the model until SaveChanges. RevertChanges pulls the model's
 * values back into that working state, and the constructor runs it, so a new instance starts out
 * matching its model. HasChanges compares the working state with the model to tell the dialog
 * whether there is anything to apply. Estimate asks the calibration for a starting position and
 * puts it into the working config, where it stays pending like any other edit.
 */
using System;
using ElleVo.Common.Coordinates;
using ElleVo.Framework;
using ElleVo.UsblCal.Models;
using ElleVo.Common.Units;
using ElleVo.Geodetics.Extensions;

namespace ElleVo.UsblCal.ViewModels
{
    public sealed class BeaconInfoViewModel : SaveableScreen
    {
        /// <summary>
        /// Both arguments must be non-null: the constructor reads beaconReference.Config at once,
        /// and Estimate later calls into cal.
        /// </summary>
        public BeaconInfoViewModel(BeaconReference beaconReference, UsblCalibration cal) : base(DialogButtons.OkCancelApply)
        {
            DisplayName = "Beacon Info";
            // The working config starts as a new object built from the model's config. Every
            // editable property below reads and writes this object, not beaconRef.Config.
            localConfig = new BeaconReferenceConfig(beaconReference.Config);
            beaconRef = beaconReference;
            this.cal = cal;
            // Loads the computed fields from the model. Without this they would keep their type
            // defaults, and HasChanges could report a change for every computed value the model
            // holds as valid.
            RevertChanges();
        }

        /// <summary>
        /// Exposes the wrapped reference so the list screens can compare it with cal.SelectedBeacon
        /// and collect the models when syncing the calibration's beacon list.
        /// </summary>
        public BeaconReference Model => beaconRef;

        private UsblCalibration cal;
        private BeaconReferenceConfig localConfig;

        private readonly BeaconReference beaconRef;

        /// <summary>
        /// Name and every property after it up to the computed region change only localConfig and
        /// raise a change notification. The model's config is updated only when SaveChanges calls
        /// UpdateFrom.
        /// </summary>
        public string Name
        {
            get => localConfig.Name;
            set
            {
                localConfig.Name = value;
                NotifyOfPropertyChange();
            }
        }

        public string Description
        {
            get => localConfig.Description;
            set
            {
                localConfig.Description = value;
                NotifyOfPropertyChange();
            }
        }

        public string Address
        {
            get => localConfig.Address;
            set
            {
                localConfig.Address = value;
                NotifyOfPropertyChange();
            }
        }

        public Geographic2D StartingBeaconGeo2D
        {
            get => localConfig.StartingBeaconGeo2D;
            set
            {
                localConfig.StartingBeaconGeo2D = value;
                NotifyOfPropertyChange();
            }
        }

        public Length StartingBeaconElevation
        {
            get => localConfig.StartingBeaconElevation;
            set
            {
                localConfig.StartingBeaconElevation = value;
                NotifyOfPropertyChange();
            }
        }

        public bool IsBeaconPositionFixed
        {
            get => localConfig.IsBeaconPositionFixed;
            set
            {
                localConfig.IsBeaconPositionFixed = value;
                NotifyOfPropertyChange();
            }
        }
        public bool IsBeaconDepthFixed
        {
            get => localConfig.IsBeaconDepthFixed;
            set
            {
                localConfig.IsBeaconDepthFixed = value;
                NotifyOfPropertyChange();
            }
        }

        public Length StartingBeaconSigmaEast
        {
            get => localConfig.StartingBeaconSigmaEast;
            set
            {
                localConfig.StartingBeaconSigmaEast = value;
                NotifyOfPropertyChange();
            }
        }

        public Length StartingBeaconSigmaNorth
        {
            get => localConfig.StartingBeaconSigmaNorth;
            set
            {
                localConfig.StartingBeaconSigmaNorth = value;
                NotifyOfPropertyChange();
            }
        }

        public Length StartingBeaconSigmaElevation
        {
            get => localConfig.StartingBeaconSigmaElevation;
            set
            {
                localConfig.StartingBeaconSigmaElevation = value;
                NotifyOfPropertyChange();
            }
        }

        #region Computed Settings

        /// <summary>
        /// The computed values live in fields here rather than in localConfig. RevertChanges loads
        /// them from the model, and SaveChanges writes back any that differ.
        /// </summary>
        private Geographic2D computedBeaconGeo2D;
        public Geographic2D ComputedBeaconGeo2D
        {
            get => computedBeaconGeo2D;
            set
            {
                computedBeaconGeo2D = value;
                NotifyOfPropertyChange();
            }
        }

        private Length computedBeaconElevation;
        public Length ComputedBeaconElevation
        {
            get => computedBeaconElevation;
            set
            {
                computedBeaconElevation = value;
                NotifyOfPropertyChange();
            }
        }

        private Length computedBeaconSigmaEast;
        public Length ComputedBeaconSigmaEast
        {
            get => computedBeaconSigmaEast;
            set
            {
                computedBeaconSigmaEast = value;
                NotifyOfPropertyChange();
            }
        }

        private Length computedBeaconSigmaNorth;
        public Length ComputedBeaconSigmaNorth
        {
            get => computedBeaconSigmaNorth;
            set
            {
                computedBeaconSigmaNorth = value;
                NotifyOfPropertyChange();
            }
        }

        private Length computedBeaconSigmaElevation;
        public Length ComputedBeaconSigmaElevation
        {
            get => computedBeaconSigmaElevation;
            set
            {
                computedBeaconSigmaElevation = value;
                NotifyOfPropertyChange();
            }
        }

        private Area computedBeaconCovarianceXY;
        public Area ComputedBeaconCovarianceXY
        {
            get => computedBeaconCovarianceXY;
            set
            {
                computedBeaconCovarianceXY = value;
                NotifyOfPropertyChange();
            }
        }

        private Area computedBeaconCovarianceXZ;
        public Area ComputedBeaconCovarianceXZ
        {
            get => computedBeaconCovarianceXZ;
            set
            {
                computedBeaconCovarianceXZ = value;
                NotifyOfPropertyChange();
            }
        }

        private Area computedBeaconCovarianceYZ;
        public Area ComputedBeaconCovarianceYZ
        {
            get => computedBeaconCovarianceYZ;
            set
            {
                computedBeaconCovarianceYZ = value;
                NotifyOfPropertyChange();
            }
        }

        /// <summary>
        /// These three read straight from the model rather than from the working state, so they
        /// show the model's stored results even while edits are pending.
        /// </summary>
        public bool IsBoxinCalculated => beaconRef.IsBoxinCalculated;

        /// <summary>
        /// Formats with three decimals; for example, a variance of 1.23456 displays as "1.235".
        /// </summary>
        public string UnitVariance => beaconRef.UnitVariance.ToString("0.000");

        public bool PassedTest => beaconRef.PassedChiSquaredTest;

        #endregion

        /// <summary>
        /// Asks the calibration for an estimate of this beacon's position and writes it through the
        /// StartingBeaconGeo2D and StartingBeaconElevation setters. Only localConfig changes and
        /// the view is notified. HasChanges then depends on whether the new values make localConfig
        /// unequal to the model's config, and nothing reaches the model until SaveChanges.
        /// </summary>
        public void Estimate()
        {
            var ss = cal.Estimate(beaconRef);
            StartingBeaconGeo2D = ss.ToGeographic2D();
            StartingBeaconElevation = ss.Elevation;
        }


        #region Implementation of IScreen

        /// <summary>
        /// Returns true at the first difference found: first the whole working config against the
        /// model's config, then each computed value in turn.
        /// </summary>
        public override bool HasChanges()
        {
            if (!localConfig.Equals(beaconRef.Config))
            {
                return true;
            }

            // A computed value counts as changed only when the model's value IsValid. While the
            // model holds an invalid value, a differing local value is ignored here, although
            // SaveChanges still writes it.
            if (beaconRef.ComputedBeaconGeo2D.IsValid && ComputedBeaconGeo2D != beaconRef.ComputedBeaconGeo2D)
            {
                return true;
            }

            if (beaconRef.ComputedBeaconElevation.IsValid && computedBeaconElevation != beaconRef.ComputedBeaconElevation)
            {
                return true;
            }

            if (beaconRef.ComputedBeaconSigmaEast.IsValid && computedBeaconSigmaEast != beaconRef.ComputedBeaconSigmaEast)
            {
                return true;
            }

            if (beaconRef.ComputedBeaconSigmaNorth.IsValid && computedBeaconSigmaNorth != beaconRef.ComputedBeaconSigmaNorth)
            {
                return true;
            }

            if (beaconRef.ComputedBeaconSigmaElevation.IsValid && computedBeaconSigmaElevation != beaconRef.ComputedBeaconSigmaElevation)
            {
                return true;
            }

            if (beaconRef.ComputedBeaconCovarianceXy.IsValid && computedBeaconCovarianceXY != beaconRef.ComputedBeaconCovarianceXy)
            {
                return true;
            }

            if (beaconRef.ComputedBeaconCovarianceXz.IsValid && computedBeaconCovarianceXZ != beaconRef.ComputedBeaconCovarianceXz)
            {
                return true;
            }

            if (beaconRef.ComputedBeaconCovarianceYz.IsValid && computedBeaconCovarianceYZ != beaconRef.ComputedBeaconCovarianceYz)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Pushes the working state into the model: the config through UpdateFrom, then each
        /// computed value only where it differs, so the model's setters run just for values that
        /// changed.
        /// </summary>
        public override void SaveChanges()
        {
            beaconRef.Config.UpdateFrom(localConfig);
            if (ComputedBeaconGeo2D != beaconRef.ComputedBeaconGeo2D)
            {
                beaconRef.ComputedBeaconGeo2D = ComputedBeaconGeo2D;
            }
            if (computedBeaconElevation != beaconRef.ComputedBeaconElevation)
            {
                beaconRef.ComputedBeaconElevation = ComputedBeaconElevation;
            }
            if (computedBeaconSigmaEast != beaconRef.ComputedBeaconSigmaEast)
            {
                beaconRef.ComputedBeaconSigmaEast = ComputedBeaconSigmaEast;
            }
            if (computedBeaconSigmaNorth != beaconRef.ComputedBeaconSigmaNorth)
            {
                beaconRef.ComputedBeaconSigmaNorth = ComputedBeaconSigmaNorth;
            }
            if (computedBeaconSigmaElevation != beaconRef.ComputedBeaconSigmaElevation)
            {
                beaconRef.ComputedBeaconSigmaElevation = ComputedBeaconSigmaElevation;
            }
            if (computedBeaconCovarianceXY != beaconRef.ComputedBeaconCovarianceXy)
            {
                beaconRef.ComputedBeaconCovarianceXy = ComputedBeaconCovarianceXY;
            }
            if (computedBeaconCovarianceXZ != beaconRef.ComputedBeaconCovarianceXz)
            {
                beaconRef.ComputedBeaconCovarianceXz = ComputedBeaconCovarianceXZ;
            }
            if (computedBeaconCovarianceYZ != beaconRef.ComputedBeaconCovarianceYz)
            {
                beaconRef.ComputedBeaconCovarianceYz = ComputedBeaconCovarianceYZ;
            }
        }

        /// <summary>
        /// The reverse of SaveChanges: pulls the model's state back into the working state and
        /// drops any pending edits.
        /// </summary>
        public override void RevertChanges()
        {
            localConfig.UpdateFrom(beaconRef.Config);
            // Assigns through the public setters so each differing value raises its change
            // notification; values that already match are skipped and raise none.
            if (ComputedBeaconGeo2D != beaconRef.ComputedBeaconGeo2D)
            {
                ComputedBeaconGeo2D = beaconRef.ComputedBeaconGeo2D;
            }
            if (computedBeaconElevation != beaconRef.ComputedBeaconElevation)
            {
                ComputedBeaconElevation = beaconRef.ComputedBeaconElevation;
            }
            if (computedBeaconSigmaEast != beaconRef.ComputedBeaconSigmaEast)
            {
                ComputedBeaconSigmaEast = beaconRef.ComputedBeaconSigmaEast;
            }
            if (computedBeaconSigmaNorth != beaconRef.ComputedBeaconSigmaNorth)
            {
                ComputedBeaconSigmaNorth = beaconRef.ComputedBeaconSigmaNorth;
            }
            if (computedBeaconSigmaElevation != beaconRef.ComputedBeaconSigmaElevation)
            {
                ComputedBeaconSigmaElevation = beaconRef.ComputedBeaconSigmaElevation;
            }
            if (computedBeaconCovarianceXY != beaconRef.ComputedBeaconCovarianceXy)
            {
                ComputedBeaconCovarianceXY = beaconRef.ComputedBeaconCovarianceXy;
            }
            if (computedBeaconCovarianceXZ != beaconRef.ComputedBeaconCovarianceXz)
            {
                ComputedBeaconCovarianceXZ = beaconRef.ComputedBeaconCovarianceXz;
            }
            if (computedBeaconCovarianceYZ != beaconRef.ComputedBeaconCovarianceYz)
            {
                ComputedBeaconCovarianceYZ = beaconRef.ComputedBeaconCovarianceYz;
            }

            // UpdateFrom above changes localConfig without going through the notifying setters, so
            // the config-backed properties such as Name and the starting values depend on this
            // Refresh call.
            Refresh();
        }

        #endregion
    }
}
