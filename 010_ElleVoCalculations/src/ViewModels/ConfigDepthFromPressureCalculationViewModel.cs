/*
 * Provides the settings dialog for a depth-from-pressure calculation, along with the factory that
 * creates it. The view model loads every setting from an IDepthFromPressureCalculationConfig into
 * its own bindable properties through RevertChanges and lets the user edit them. SaveChanges
 * writes back only the values that differ, and HasChanges uses the same comparisons. The pressure
 * and position source lists are rebuilt from RealTimeObservationService on every read, with a None
 * entry first. Changing the conversion method, gravity equation, gravity gradient or geopotential
 * CTD method recomputes ConformanceMessage, which names an IOGP conversion code only when the
 * method is Dynamic.
 */
using Caliburn.Micro;
using ElleVo.Acoustics.Models;
using ElleVo.Calculations.Models;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Extensions;
using ElleVo.Common.SeaWaterCalcs;
using ElleVo.Common.Units;
using ElleVo.Common.ViewModel;
using ElleVo.Framework;
using ElleVo.NavViewCore.Observations;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ElleVo.Calculations.ViewModels
{
    /// <summary>
    /// Stores the config and the SVP provider, and passes both with the requested buttons to a new
    /// view model on each CreateConfigurationViewModel call.
    /// </summary>
    internal class ConfigDepthFromPressureCalculationViewModelFactory : ICalculationViewModelFactory
    {
        private readonly IDepthFromPressureCalculationConfig calculation;
        private readonly ISoundVelocityProfileProvider svpProvider;

        public ConfigDepthFromPressureCalculationViewModelFactory(IDepthFromPressureCalculationConfig calculation, ISoundVelocityProfileProvider svpProvider)
        {
            // Only the calculation is checked for null. svpProvider is stored as given and is
            // first used when CtdItems is enumerated.
            if (calculation == null)
            {
                throw new ArgumentNullException();
            }

            this.calculation = calculation;
            this.svpProvider = svpProvider;
        }

        public SaveableScreen CreateConfigurationViewModel(DialogButtons dialogButtons)
        {
            return new ConfigDepthFromPressureCalculationViewModel(calculation, svpProvider, dialogButtons);
        }

        /// <summary>
        /// Returns null, as does CreateExplorerItem, so this calculation supplies neither a status
        /// view nor an explorer item.
        /// </summary>
        public RealTimeUIViewModelBase CreateStatusViewModel()
        {
            return null;
        }

        public ElleVo.Modules.Explorer.Models.ExplorerItem CreateExplorerItem()
        {
            return null;
        }
    }

    /// <summary>
    /// Edits a working copy of the settings; nothing reaches calc until SaveChanges runs.
    /// </summary>
    public sealed class ConfigDepthFromPressureCalculationViewModel : SaveableScreen
    {
        private readonly IDepthFromPressureCalculationConfig calc;
        private readonly ISoundVelocityProfileProvider soundVelocityProfileProvider;

        public ConfigDepthFromPressureCalculationViewModel(IDepthFromPressureCalculationConfig calc, ISoundVelocityProfileProvider soundVelocityProfileProvider, DialogButtons buttons = DialogButtons.Ok | DialogButtons.Cancel)
            : base(buttons)
        {
            DisplayName = "Depth from Pressure";
            this.soundVelocityProfileProvider = soundVelocityProfileProvider;
            // The option lists are filled before RevertChanges, because RevertChanges looks up the
            // geopotential method in GeopotentialCtdMethods by its Code.
            GravityGradients = new BindableCollection<Tuple<double, string>>(ElleVo.Common.SeaWaterCalcs.GravityGradient.GravityGradientOptions);
            GravityModels = new BindableCollection<Tuple<GravityEquation, string>>(SurfaceGravityEquationBase.EquationOptions);
            GeopotentialCtdMethods = new BindableCollection<IGeopotentialCtdMethod>(GeopotentialMethodBase.GeopotentialCtdMethods);

            this.calc = calc;
            ShowName = true;
            ShowPressureSource = true;
            ShowRealTimePositionOption = true;
            ShowRealTimeAtmosphericPressureOption = true;
            ShowAtmosphericPressure = true;

            // Runs once while every field still holds its default. RevertChanges calls a setter
            // only when the value differs from calc, so a setting that already equals the default
            // never triggers UpdateConformanceMethod, and this call keeps the message in step for
            // those settings.
            UpdateConformanceMethod();

            // calc is assigned above because RevertChanges reads it to load every setting.
            RevertChanges();
        }

        /// <summary>
        /// The Show flags are set only in the constructor and raise no change notification, so a
        /// change made after the view has bound would not be seen.
        /// </summary>
        public bool ShowName { get; set; }

        public bool ShowPressureSource { get; set; }

        public bool ShowRealTimePositionOption { get; set; }

        public bool ShowRealTimeAtmosphericPressureOption { get; set; }

        public bool ShowAtmosphericPressure { get; set; }

        private string name;
        public string Name
        {
            get
            {
                return name;
            }

            set
            {
                name = value;

                NotifyOfPropertyChange("Name");
            }
        }

        public IEnumerable<DataSource> AvailablePressureSources
        {
            get
            {
                // Built anew on each read from all real-time sources whose ObservationType is
                // PressureObservation. The None entry is inserted at index 0, so it is always the
                // first choice.
                var sources = RealTimeObservationService.Instance.Where(d => d.ObservationType == typeof(PressureObservation)).ToList();
                sources.Insert(0, DataSource<PressureObservation>.None);
                return sources.ToArray();
            }
        }

        DataSource<PressureObservation> pressureDataSource;
        public DataSource<PressureObservation> PressureDataSource
        {
            get
            {
                return pressureDataSource;
            }

            set
            {
                // Null and unchanged values are ignored. "No source" is represented by the None
                // entry rather than by null, and a null coming from calc during RevertChanges
                // leaves the current source in place.
                if (value != pressureDataSource && value != null)
                {
                    pressureDataSource = value;

                    NotifyOfPropertyChange("PressureDataSource");
                }
            }
        }

        Pressure pressureSourceCMinusO;
        /// <summary>
        /// Loaded from and saved to calc.PressureCMinusO; the name differs on the two sides.
        /// </summary>
        public Pressure PressureSourceCMinusO
        {
            get
            {
                return pressureSourceCMinusO;
            }

            set
            {
                pressureSourceCMinusO = value;
                NotifyOfPropertyChange("PressureSourceCMinusO");
            }
        }

        DataSource<PressureObservation> atmosphericPressureDataSource;
        public DataSource<PressureObservation> AtmosphericPressureDataSource
        {
            get
            {
                return atmosphericPressureDataSource;
            }

            set
            {
                // Uses the same guard as PressureDataSource: null and unchanged values are dropped
                // without a notification.
                if (value != atmosphericPressureDataSource && value != null)
                {
                    atmosphericPressureDataSource = value;

                    NotifyOfPropertyChange("AtmosphericPressureDataSource");
                }
            }
        }

        public IEnumerable<DataSource> AvailableGeographic2DSources
        {
            get
            {
                // Same pattern as AvailablePressureSources, filtered to Geographic2DObservation,
                // with its own None entry first.
                var sources = RealTimeObservationService.Instance.Where(d => d.ObservationType == typeof(Geographic2DObservation)).ToList();
                sources.Insert(0, DataSource<Geographic2DObservation>.None);
                return sources.ToArray();
            }
        }

        DataSource<Geographic2DObservation> locationDataSource;
        public DataSource<Geographic2DObservation> LocationDataSource
        {
            get
            {
                return locationDataSource;
            }

            set
            {
                // Uses the same null and unchanged guard as the pressure sources.
                if (value != locationDataSource && value != null)
                {
                    locationDataSource = value;

                    NotifyOfPropertyChange("LocationDataSource");
                }
            }
        }

        private bool hasRealTimePosition;
        public bool HasRealTimePosition
        {
            get
            {
                return hasRealTimePosition;
            }

            set
            {
                hasRealTimePosition = value;

                NotifyOfPropertyChange("HasRealTimePosition");
            }
        }

        private Geographic2D location;
        public Geographic2D Location
        {
            get
            {
                return location;
            }

            set
            {
                location = value;

                NotifyOfPropertyChange("Location");
            }
        }

        private bool hasRealTimeAtmosphericPressure;
        public bool HasRealTimeAtmosphericPressure
        {
            get
            {
                return hasRealTimeAtmosphericPressure;
            }

            set
            {
                hasRealTimeAtmosphericPressure = value;

                NotifyOfPropertyChange("HasRealTimeAtmosphericPressure");
            }
        }

        private Pressure atmosphericPressure;
        public Pressure AtmosphericPressure
        {
            get
            {
                return atmosphericPressure;
            }

            set
            {
                atmosphericPressure = value;

                NotifyOfPropertyChange("AtmosphericPressure");
            }
        }

        private Density density;
        public Density Density
        {
            get
            {
                return density;
            }

            set
            {
                density = value;

                NotifyOfPropertyChange("Density");
            }
        }

        /// <summary>
        /// Evaluated lazily, so each read yields a fresh sequence of three method and label pairs.
        /// </summary>
        public IEnumerable<Tuple<PressureToDepthMethod, string>> PressureToDepthOptions
        {
            get
            {
                yield return Tuple.Create(PressureToDepthMethod.UNESCO, "UNESCO");
                yield return Tuple.Create(PressureToDepthMethod.Density, "Density");
                yield return Tuple.Create(PressureToDepthMethod.Dynamic, "Dynamic");
            }
        }

        private PressureToDepthMethod pressureToDepthMethod;
        public PressureToDepthMethod PressureToDepthMethod
        {
            get
            {
                return pressureToDepthMethod;
            }

            set
            {
                // Also raises ShowDensity and ShowCtd, because both are computed from this value
                // and would otherwise stay stale in the view.
                pressureToDepthMethod = value;
                UpdateConformanceMethod();

                NotifyOfPropertyChange("PressureToDepthMethod");
                NotifyOfPropertyChange(() => ShowDensity);
                NotifyOfPropertyChange(() => ShowCtd);
            }
        }

        public bool ShowDensity
        {
            // True only for the Density method. ShowCtd is true only for Dynamic, so UNESCO shows
            // neither.
            get { return PressureToDepthMethod == PressureToDepthMethod.Density; }
        }

        public bool ShowCtd
        {
            get { return PressureToDepthMethod == PressureToDepthMethod.Dynamic; }
        }

        public IObservableCollection<Tuple<double, string>> GravityGradients
        {
            get;
        }

        double gravityGradient;
        public double GravityGradient
        {
            get
            {
                return gravityGradient;
            }

            set
            {
                gravityGradient = value;
                // The gravity digit of the conformance code depends on the gradient, so the
                // message is recomputed here.
                UpdateConformanceMethod();

                NotifyOfPropertyChange("GravityGradient");
            }
        }

        public IObservableCollection<Tuple<GravityEquation, string>> GravityModels
        {
            get;
        }

        GravityEquation gravityEquation;
        public GravityEquation GravityEquation
        {
            get
            {
                return gravityEquation;
            }

            set
            {
                // The gravity digit also depends on the equation, so the message is recomputed on
                // each assignment.
                gravityEquation = value;
                UpdateConformanceMethod();

                NotifyOfPropertyChange("GravityEquation");
            }
        }

        public IObservableCollection<IGeopotentialCtdMethod> GeopotentialCtdMethods
        {
            get;
        }

        IGeopotentialCtdMethod geopotentialCtdMethod;
        public IGeopotentialCtdMethod GeopotentialCtdMethod
        {
            get
            {
                return geopotentialCtdMethod;
            }

            set
            {
                // An equal value returns before UpdateConformanceMethod and the notification, so
                // reassigning the same method, or null over null, changes nothing.
                if (geopotentialCtdMethod == value)
                {
                    return;
                }

                geopotentialCtdMethod = value;
                UpdateConformanceMethod();

                NotifyOfPropertyChange("GeopotentialCtdMethod");
            }
        }

        public IEnumerable<Tuple<SoundVelocityProfile, string>> CtdItems
        {
            get
            {
                // The first item pairs a null profile with "None", so a SelectedCtd of null means
                // no CTD. The provider's profiles follow in its order and are read again on every
                // enumeration.
                yield return Tuple.Create((SoundVelocityProfile)null, "None");

                foreach(var profile in soundVelocityProfileProvider.SoundVelocityProfiles)
                {
                    yield return Tuple.Create(profile, profile.Name);
                }
            }
        }

        SoundVelocityProfile selectedCtd;
        public SoundVelocityProfile SelectedCtd
        {
            get
            {
                return selectedCtd;
            }
            set
            {
                if (selectedCtd == value)
                {
                    return;
                }

                selectedCtd = value;

                NotifyOfPropertyChange("SelectedCtd");
            }
        }

        private string _conformanceMessage;

        public string ConformanceMessage
        {
            get { return _conformanceMessage; }
            // Raises PropertyChanged only when the text actually changes.
            set
            {
                if (value == _conformanceMessage)
                {
                    return;
                }
                _conformanceMessage = value;
                NotifyOfPropertyChange("ConformanceMessage");
            }
        }

        /// <summary>
        /// Builds the message as "1", followed by the digits of the selected method's Code,
        /// followed by one gravity digit. For example, with Dynamic, the Average equation, a
        /// gradient of 0 and method digits "2", the message ends in "conversion code 124".
        /// </summary>
        private void UpdateConformanceMethod()
        {
            string opogCode = "1";
            // The null-conditional chain gives null when there is no selected method or no Code,
            // and null or blank digits leave the message empty.
            string geopotentialMethodCode = this.GeopotentialCtdMethod?.Code?.GetDigits();
            string gravityPart = string.Empty;

            // These are exact double comparisons, so a gradient counts as Saunders or
            // FofonoffMillard only if it equals that constant exactly. Any equation and gradient
            // pair not listed falls through to "_".
            if (gravityEquation == GravityEquation.None && GravityGradient == 0)
            {
                gravityPart = "3";
            }
            else if (gravityEquation == GravityEquation.Average && GravityGradient == 0)
            {
                gravityPart = "4";
            }
            else if (gravityEquation == GravityEquation.Average && GravityGradient == ElleVo.Common.SeaWaterCalcs.GravityGradient.Saunders)
            {
                gravityPart = "5";
            }
            else if (gravityEquation == GravityEquation.Average && GravityGradient == ElleVo.Common.SeaWaterCalcs.GravityGradient.FofonoffMillard)
            {
                gravityPart = "6";
            }
            else
            {
                gravityPart = "_";
            }


            // All three conditions must hold. For UNESCO or Density, or for a gravity part of "_",
            // the message is cleared.
            if (pressureToDepthMethod == PressureToDepthMethod.Dynamic && gravityPart != "_" && !string.IsNullOrWhiteSpace(geopotentialMethodCode))
            {
                ConformanceMessage = $"Selection conforms to IOGP conversion code {opogCode}{geopotentialMethodCode}{gravityPart}";
            }
            else
            {
                ConformanceMessage = String.Empty;
            }
        }

        public override bool HasChanges()
        {
            // Compares each edited property with its counterpart on calc and returns at the first
            // difference. The conditions are the same as in SaveChanges, so a true result means
            // SaveChanges will write at least one value.
            if (PressureToDepthMethod != calc.PressureToDepthMethod)
                return true;

            if (Density != calc.Density)
                return true;

            if (AtmosphericPressure != calc.AtmosphericPressure)
                return true;

            if (Location != calc.Location)
                return true;

            if (HasRealTimeAtmosphericPressure != calc.HasRealTimeAtmosphericPressure)
                return true;

            if (HasRealTimePosition != calc.HasRealTimePosition)
                return true;

            if (LocationDataSource != calc.LocationDataSource)
                return true;

            if (PressureDataSource != calc.PressureDataSource)
                return true;

            if (AtmosphericPressureDataSource != calc.AtmosphericPressureDataSource)
                return true;

            if (Name != calc.Name)
                return true;

            if (GravityGradient != calc.GravityGradient)
                return true;

            if (GravityEquation != calc.GravityEquation)
                return true;

            if (SelectedCtd != calc.SelectedCtd)
                return true;

            if (PressureSourceCMinusO != calc.PressureCMinusO)
                return true;

            // Reads the Code of the selected CTD method; with no method selected there is
            // nothing to compare.
            if (GeopotentialCtdMethod != null && GeopotentialCtdMethod.Code != calc.GeopotentialCtdMethodCode)
                return true;

            return false;
        }

        public override void SaveChanges()
        {
            // Writes back only the properties that differ, with one calc setter call per changed
            // value.
            if (PressureToDepthMethod != calc.PressureToDepthMethod)
                calc.PressureToDepthMethod = PressureToDepthMethod;

            if (Density != calc.Density)
                calc.Density = Density;

            if (AtmosphericPressure != calc.AtmosphericPressure)
                calc.AtmosphericPressure = AtmosphericPressure;

            if (Location != calc.Location)
                calc.Location = Location;

            if (HasRealTimeAtmosphericPressure != calc.HasRealTimeAtmosphericPressure)
                calc.HasRealTimeAtmosphericPressure = HasRealTimeAtmosphericPressure;

            if (HasRealTimePosition != calc.HasRealTimePosition)
                calc.HasRealTimePosition = HasRealTimePosition;

            if (LocationDataSource != calc.LocationDataSource)
                calc.LocationDataSource = LocationDataSource;

            if (PressureDataSource != calc.PressureDataSource)
                calc.PressureDataSource = PressureDataSource;

            if (AtmosphericPressureDataSource != calc.AtmosphericPressureDataSource)
                calc.AtmosphericPressureDataSource = AtmosphericPressureDataSource;

            if (Name != calc.Name)
                calc.Name = Name;

            if (GravityGradient != calc.GravityGradient)
                calc.GravityGradient = GravityGradient;

            if (GravityEquation != calc.GravityEquation)
                calc.GravityEquation = GravityEquation;

            if (SelectedCtd != calc.SelectedCtd)
                calc.SelectedCtd = SelectedCtd;

            if (PressureSourceCMinusO != calc.PressureCMinusO)
                calc.PressureCMinusO = PressureSourceCMinusO;

            // A null GeopotentialCtdMethod leaves calc's stored code untouched, matching the skip
            // in HasChanges.
            if (GeopotentialCtdMethod != null && GeopotentialCtdMethod.Code != calc.GeopotentialCtdMethodCode)
                calc.GeopotentialCtdMethodCode = GeopotentialCtdMethod.Code;
        }

        /// <summary>
        /// Copies calc into the view model through the public setters. Each change therefore
        /// notifies the view, and for the conversion settings it also recomputes
        /// ConformanceMessage.
        /// </summary>
        public override void RevertChanges()
        {
            if (PressureToDepthMethod != calc.PressureToDepthMethod)
                PressureToDepthMethod = calc.PressureToDepthMethod;

            if (Density != calc.Density)
                Density = calc.Density;

            if (AtmosphericPressure != calc.AtmosphericPressure)
                AtmosphericPressure = calc.AtmosphericPressure;

            if (Location != calc.Location)
                Location = calc.Location;

            if (HasRealTimeAtmosphericPressure != calc.HasRealTimeAtmosphericPressure)
                HasRealTimeAtmosphericPressure = calc.HasRealTimeAtmosphericPressure;

            if (HasRealTimePosition != calc.HasRealTimePosition)
                HasRealTimePosition = calc.HasRealTimePosition;

            if (LocationDataSource != calc.LocationDataSource)
                LocationDataSource = calc.LocationDataSource;

            if (PressureDataSource != calc.PressureDataSource)
                PressureDataSource = calc.PressureDataSource;

            if (AtmosphericPressureDataSource != calc.AtmosphericPressureDataSource)
                AtmosphericPressureDataSource = calc.AtmosphericPressureDataSource;

            if (Name != calc.Name)
                Name = calc.Name;

            // SelectedCtd is restored before the gravity settings here, unlike in SaveChanges. The
            // order does not matter, since the SelectedCtd setter does not touch
            // ConformanceMessage.
            if (SelectedCtd != calc.SelectedCtd)
                SelectedCtd = calc.SelectedCtd;

            if (GravityGradient != calc.GravityGradient)
                GravityGradient = calc.GravityGradient;

            if (GravityEquation != calc.GravityEquation)
                GravityEquation = calc.GravityEquation;

            if (PressureSourceCMinusO != calc.PressureCMinusO)
                PressureSourceCMinusO = calc.PressureCMinusO;

            // Always runs and looks the method up by Code. With no match, FirstOrDefault gives
            // null: this clears the selection, leaves the conformance message empty, and makes
            // HasChanges and SaveChanges skip the method.
            GeopotentialCtdMethod = GeopotentialCtdMethods.FirstOrDefault(i => i.Code == calc.GeopotentialCtdMethodCode);
        }
    }
}
