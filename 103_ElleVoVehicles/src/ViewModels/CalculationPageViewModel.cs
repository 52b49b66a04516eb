/*
 * Edits a real-time vehicle's calculation settings: the body-state source that gives its position,
 * its maximum update rate and its maximum observation age. The Vehicle setter copies the vehicle's
 * current values into local fields, and the bound properties change only those copies. SaveChanges
 * writes back the ones that differ, and RevertChanges reloads them. Choosing one of three
 * placeholder entries in the source list creates, registers and selects a new calculation instead.
 * The chosen source's configuration view model is kept in SelectedCalculationVM, so saving and
 * change checks reach it too.
 */
using Caliburn.Micro;
using ElleVo.Calculations;
using ElleVo.Calculations.Models;
using ElleVo.Calculations.RigidBody.Models;
using ElleVo.Common;
using ElleVo.Common.Extensions;
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;
using ElleVo.Common.ViewModel;
using ElleVo.Framework;
using ElleVo.NavViewCore.Observations;
using ElleVo.Vehicles.LocalizedResources;
using ElleVo.Vehicles.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace ElleVo.Vehicles.ViewModels
{
    public class CalculationPageViewModel : SaveableScreen
    {
        private RealTimeVehicle vehicle;
        private BodyStateDataSource crpPositionDataSource;
        private object selectedCalculationVM;
        private double _maxUpdateRate;
        private double maxObservationAgeSec;

        /// <summary>
        /// Placeholder entries appended to the source list. CrpPositionDataSource matches them by
        /// reference and treats picking one as a request to create a calculation of that kind, not
        /// as a real position source.
        /// </summary>
        private static BodyStateDataSource AddNewCalcDataSource = DataSourceFactory.CreateBodyStateSource(
            new UniqueName("Add new Rigid Body calculation ...", new Guid("{13DB8B46-F5E5-4B0A-823E-533BA6C25910}")), 30);

        private static DataSource AddNewKalmanCalcDataSource = DataSourceFactory.CreateBodyStateSource(
            new UniqueName("Add new Kalman Filter calculation ...", new Guid("{DAB6A790-C12F-4394-8F81-1B963B26ACAD}")), 30);

        private static DataSource AddNewRigidBodyNewCalcDataSource = DataSourceFactory.CreateBodyStateSource(
            new UniqueName("Add new Advanced Rigid Body calculation ...", new Guid("{DAB6A790-C12F-4394-8F81-1B963B26ACAE}")), 30);

        /// <summary>
        /// The vehicle must not be null, because assigning Vehicle reads its properties at once to
        /// fill the editable copies.
        /// </summary>
        public CalculationPageViewModel(RealTimeVehicle vehicle, DialogButtons dialogButtons = DialogButtons.Ok | DialogButtons.Cancel) : base(dialogButtons)
        {
            DisplayName = Strings.CalculationPageTitle;
            Vehicle = vehicle;
        }

        public bool HasAdminRole => Security.IsAdministrator;

        public bool IsReadOnly => !Security.IsSupervisor;

        /// <summary>
        /// RevertChanges reuses this setter to reload every editable copy from the vehicle.
        /// </summary>
        private RealTimeVehicle Vehicle
        {
            get => vehicle;
            set
            {
                vehicle = value;

                // This goes through the CrpPositionDataSource setter, so it also builds the
                // matching SelectedCalculationVM.
                CrpPositionDataSource = vehicle.CrpPositionDataSource;
                MaxUpdateRate = vehicle.MaxUpdateRate;
                MaxObservationAgeSec = vehicle.MaxObservationAge.TotalSeconds;
            }
        }

        /// <summary>
        /// The list is rebuilt on every read. It holds the body-state sources not rooted at the
        /// vehicle service, followed by the three placeholders.
        /// </summary>
        public IEnumerable<DataSource> PositionSourceItems =>
            new List<DataSource>(RealTimeObservationService.Instance
                                            .Where(d => d is BodyStateDataSource && d.Root.Id != VehicleService.VehicleServiceId)
                                            .ToArray()) { AddNewCalcDataSource, AddNewKalmanCalcDataSource, AddNewRigidBodyNewCalcDataSource };

        public DataSource CrpPositionDataSource
        {
            get => crpPositionDataSource;
            set
            {
                // When the same reference is assigned there is no work and no notification, and
                // the configuration view model is not rebuilt.
                if (value == crpPositionDataSource) return;

                // A value that is not a BodyStateDataSource is stored as null, and then the check
                // below leaves SelectedCalculationVM as it was.
                crpPositionDataSource = value as BodyStateDataSource;

                if (crpPositionDataSource == AddNewCalcDataSource)
                {
                    // If no calculation service is registered, the placeholder itself stays
                    // selected.
                    var calcMgr = IoC.Get<ICalculationService>();
                    if (calcMgr != null)
                    {
                        var calcName = vehicle.Name;
                        // The name gets the first free numeric suffix. For a vehicle named "Truck"
                        // with "Truck" and "Truck-0" taken, i ends at 1 and the name is "Truck-1".
                        if (calcMgr.Calculations.Any(s => s.Name == calcName))
                        {
                            int i = 0;
                            while (calcMgr.Calculations.Any(s => s.Name == (vehicle.Name + "-" + i)))
                                i++;
                            calcName = vehicle.Name + "-" + i;
                        }

                        // The calculation joins the service as soon as it is selected, not in
                        // SaveChanges. It is loaded and notified before it is added.
                        var newCalc = new InterpolatedRigidBodyCalc(Guid.NewGuid()) { Name = calcName };
                        newCalc.Load();
                        newCalc.OnLoaded();
                        calcMgr.Add(newCalc);

                        // The placeholder is swapped for the new calculation's own source, so the
                        // configuration step below and SaveChanges see the real source.
                        crpPositionDataSource = newCalc.BodyStateDataSource;
                    }
                }

                if (crpPositionDataSource == AddNewKalmanCalcDataSource)
                {
                    var calcMgr = IoC.Get<ICalculationService>();
                    if (calcMgr != null)
                    {
                        var calcName = vehicle.Name + "-Kalman";
                        // Uses the same suffix scheme with "-Kalman". If "Truck-Kalman" is taken,
                        // the first try is "Truck-Kalman-0".
                        if (calcMgr.Calculations.Select(s => s.Name).Contains(calcName))
                        {
                            int i = 0;
                            while (calcMgr.Calculations.Select(s => s.Name).Contains(vehicle.Name + "-Kalman" + "-" + i))
                                i++;
                            calcName = vehicle.Name + "-Kalman" + "-" + i;
                        }

                        var newCalc = new HorizontalKalmanFilterCalculationAdapter(Guid.NewGuid()) { Name = calcName };
                        newCalc.Load();
                        newCalc.OnLoaded();
                        calcMgr.Add(newCalc);

                        crpPositionDataSource = newCalc.BodyStateDataSource;
                    }
                }

                if (crpPositionDataSource == AddNewRigidBodyNewCalcDataSource)
                {
                    var calcMgr = IoC.Get<ICalculationService>();
                    // The factory is picked by display name. Both the service and the factory must
                    // exist, or the placeholder stays selected.
                    var calcFactory = IoC.GetAll<ICalculationFactory>().FirstOrDefault(t => t.TypeName == RigidBodyCalculation.CalculationTypeDisplayName);
                    if (calcMgr != null && calcFactory != null)
                    {
                        var calcName = vehicle.Name + "-Rigid Body (new)";
                        if (calcMgr.Calculations.Select(s => s.Name).Contains(calcName))
                        {
                            int i = 0;
                            while (calcMgr.Calculations.Select(s => s.Name).Contains(vehicle.Name + "-Rigid Body (new)" + "-" + i))
                                i++;
                            calcName = vehicle.Name + "-Rigid Body (new)" + "-" + i;
                        }

                        // The cast throws InvalidCastException if the factory returns any other
                        // calculation type.
                        var newCalc = (RigidBodyCalculation)calcFactory.CreateCalculation(Guid.NewGuid(), calcName);

                        newCalc.Load();
                        newCalc.OnLoaded();
                        calcMgr.Add(newCalc);

                        crpPositionDataSource = newCalc.BodyStateDataSource;
                    }
                }

                // A null source keeps the previous SelectedCalculationVM in place.
                if (crpPositionDataSource != null)
                {
                    if (crpPositionDataSource.CreateConfigurationContext != null)
                    {
                        // A fresh context is built on each new selection, so SaveChanges and
                        // HasChanges look only at the latest one.
                        SelectedCalculationVM = crpPositionDataSource.CreateConfigurationContext();
                    }
                    else
                    {
                        SelectedCalculationVM = null;
                    }
                }

                NotifyOfPropertyChange(nameof(CrpPositionDataSource));
            }
        }

        public object SelectedCalculationVM
        {
            get => selectedCalculationVM;
            set
            {
                if (value != selectedCalculationVM)
                {
                    selectedCalculationVM = value;
                    NotifyOfPropertyChange(nameof(SelectedCalculationVM));
                }
            }
        }

        public double MaxUpdateRate
        {
            get => _maxUpdateRate;
            set
            {
                // Changes within 0.01 of the stored value are ignored. The comparison uses the raw
                // input, and clamping happens afterwards.
                if (_maxUpdateRate.EQ(value, (RealExtensions.Epsilon)0.01))
                    return;

                // The value is kept within the vehicle's allowed range, so for example an input
                // above RealTimeVehicle.MaxUpdateRateMax is stored as that maximum.
                _maxUpdateRate = MathHelpers.Clamp(value, RealTimeVehicle.MaxUpdateRateMin, RealTimeVehicle.MaxUpdateRateMax);
                NotifyOfPropertyChange(nameof(MaxUpdateRate));
            }
        }

        public double MaxObservationAgeSec
        {
            get => maxObservationAgeSec;
            set
            {
                // There is no equality check here, so every assignment is clamped and raises a
                // notification.
                maxObservationAgeSec = MathHelpers.Clamp(value, RealTimeVehicle.MaxObservationAgeMin.TotalSeconds, RealTimeVehicle.MaxObservationAgeMax.TotalSeconds);
                NotifyOfPropertyChange(nameof(MaxObservationAgeSec));
            }
        }

        #region PersistentScreen

        public override void SaveChanges()
        {
            // Compares references, so only a different source object is written back.
            if (vehicle.CrpPositionDataSource != crpPositionDataSource)
            {
                vehicle.CrpPositionDataSource = crpPositionDataSource;
            }

            if (vehicle.MaxUpdateRate.NE(MaxUpdateRate, (RealExtensions.Epsilon)0.01))
            {
                vehicle.MaxUpdateRate = MaxUpdateRate;
            }

            // The age uses a looser tolerance of 0.1 s, while the rate uses 0.01.
            if (vehicle.MaxObservationAge.TotalSeconds.NE(MaxObservationAgeSec, (RealExtensions.Epsilon)0.1))
            {
                vehicle.MaxObservationAge = TimeSpan.FromSeconds(MaxObservationAgeSec);
            }

            // Two separate saveable interfaces are supported, and a context that implements both
            // gets both calls.
            if (SelectedCalculationVM is ElleVo.Common.ViewModel.ISaveable saveable)
            {
                saveable.Save();
            }

            if (SelectedCalculationVM is ElleVo.Framework.ISaveable oldSaveable)
            {
                oldSaveable.SaveChanges();
            }

            // This is raised on every save, even when nothing was written back.
            vehicle.NotifyConfigChanged();
        }

        public override void RevertChanges()
        {
            // Assigning the field's own value re-runs the setter. If the vehicle's source is the
            // same object as the current one, the CrpPositionDataSource setter returns early and
            // SelectedCalculationVM keeps its current instance.
            Vehicle = vehicle;
        }

        public override bool HasChanges()
        {
            if (vehicle.CrpPositionDataSource != crpPositionDataSource ||
                vehicle.MaxUpdateRate.NE(MaxUpdateRate, (RealExtensions.Epsilon)0.01) ||
                vehicle.MaxObservationAge.TotalSeconds.NE(MaxObservationAgeSec, (RealExtensions.Epsilon)0.1))
            {
                return true;
            }

            // For this interface, CanSave is treated as the sign of pending edits.
            if (SelectedCalculationVM is ElleVo.Common.ViewModel.ISaveable saveable && saveable.CanSave)
            {
                return true;
            }

            if (SelectedCalculationVM is ElleVo.Framework.ISaveable oldSaveable && oldSaveable.HasChanges())
            {
                return true;
            }

            return false;
        }

        #endregion
    }
}
