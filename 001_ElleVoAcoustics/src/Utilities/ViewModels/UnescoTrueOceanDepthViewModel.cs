/*
 * Computes depth from observed pressure by feeding the selected CTD profile's pressure and density
 * points into the dynamic UNESCO depth routine. Every input setter stores its value and calls
 * CalcDepth. The gravity equation, gradient and geopotential method setters first call
 * UpdateConformanceMethod, which rebuilds the IOGP conformance text from those three choices.
 * CalcDepth catches any failure of the calculation and shows its message in place of the depth.
 * The profile list comes from the injected provider once, at construction.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using Caliburn.Micro;
using ElleVo.Acoustics.Models;
using ElleVo.Acoustics.Properties;
using ElleVo.Common.Extensions;
using ElleVo.Common.Units;
using ElleVo.Common.SeaWaterCalcs;
using PressureDensityValue = ElleVo.Common.SeaWaterCalcs.SeaWaterCalcs.PressureDensityValue;

namespace ElleVo.Acoustics.Utilities.ViewModels
{
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    internal class UnescoTrueOceanDepthViewModel : Screen
    {
        /// <summary>
        /// The provider is read only in the constructor, to fill CtdProfiles.
        /// </summary>
        private readonly ISoundVelocityProfileProvider soundVelocityProfileProvider;

        private Latitude latitude;
        private Pressure surfacePressure;
        private Pressure observedPressure;
        /// <summary>
        /// The selected profile is null when the provider supplies no profiles. CalcDepth then
        /// fails on it, and the catch shows the error text as the depth.
        /// </summary>
        private SoundVelocityProfile selectedCtd;
        private GravityEquation gravityEquation;
        private double gravitationalAccelerationGradient;
        private IGeopotentialCtdMethod geopotentialCtdMethod;
        private string _conformanceMessage;

        [ImportingConstructor]
        public UnescoTrueOceanDepthViewModel(ISoundVelocityProfileProvider soundVelocityProfileProvider)
        {
            this.soundVelocityProfileProvider = soundVelocityProfileProvider;
            DisplayName = "UNESCO Dynamic Ocean Depth";

            latitude = ElleVo.Common.Units.Latitude.Equator;
            surfacePressure = Pressure.FromDecibars(0.0);
            observedPressure = Pressure.FromDecibars(100.0);

            CtdProfiles = new BindableCollection<SoundVelocityProfile>(soundVelocityProfileProvider.SoundVelocityProfiles);
            selectedCtd = CtdProfiles.FirstOrDefault();

            GravityModels = new BindableCollection<Tuple<GravityEquation, string>>(
                SurfaceGravityEquationBase.EquationOptions);
            gravityEquation = GravityEquation.IAG1980;

            GravityGradients = new BindableCollection<Tuple<double, string>>(
                GravityGradient.GravityGradientOptions);
            gravitationalAccelerationGradient = GravityGradient.FofonoffMillard;

            GeopotentialCtdMethods = new BindableCollection<IGeopotentialCtdMethod>(GeopotentialMethodBase.GeopotentialCtdMethods);
            // The default method is picked by its Code. If no method has that code, the field
            // stays null, and UpdateConformanceMethod produces an empty message.
            geopotentialCtdMethod = GeopotentialCtdMethods.FirstOrDefault(i => i.Code == "B7");

            // This runs before the first calculation so the conformance text matches the default
            // selections.
            UpdateConformanceMethod();
            CalcDepth();
        }

        public string Latitude
        {
            get { return latitude.ToString(); }
            set
            {
                latitude = ElleVo.Common.Units.Latitude.Parse(value);
                NotifyOfPropertyChange(() => Latitude);
                CalcDepth();
            }
        }

        public string SurfacePressure
        {
            get { return surfacePressure.ToString(); }
            set
            {
                surfacePressure = Pressure.Parse(value);
                NotifyOfPropertyChange(() => SurfacePressure);
                CalcDepth();
            }
        }

        public string ObservedPressure
        {
            get { return observedPressure.ToString(); }
            set
            {
                observedPressure = Pressure.Parse(value);
                NotifyOfPropertyChange(() => ObservedPressure);
                CalcDepth();
            }
        }

        public IObservableCollection<SoundVelocityProfile> CtdProfiles { get; }

        public SoundVelocityProfile SelectedCtd
        {
            get { return selectedCtd; }
            set
            {
                if (selectedCtd == value) return;
                selectedCtd = value;
                NotifyOfPropertyChange(() => SelectedCtd);
                CalcDepth();
            }
        }

        public IObservableCollection<Tuple<GravityEquation, string>> GravityModels { get; }

        public GravityEquation GravityEquation
        {
            get { return gravityEquation; }
            set
            {
                // The field is assigned before UpdateConformanceMethod because that method reads
                // the current selections through the properties.
                if (gravityEquation == value) return;
                gravityEquation = value;

                UpdateConformanceMethod();
                NotifyOfPropertyChange(() => GravityEquation);
                CalcDepth();
            }
        }

        public IObservableCollection<Tuple<double, string>> GravityGradients { get; }

        public double GravitationalAccelerationGradient
        {
            get { return gravitationalAccelerationGradient; }
            set
            {
                // This exact double comparison also governs the conformance check, which matches
                // the gradient against option constants by equality.
                if (gravitationalAccelerationGradient == value) return;
                gravitationalAccelerationGradient = value;
                
                UpdateConformanceMethod();
                NotifyOfPropertyChange(() => GravitationalAccelerationGradient);
                CalcDepth();
            }
        }

        public IObservableCollection<IGeopotentialCtdMethod> GeopotentialCtdMethods { get; }

        public IGeopotentialCtdMethod GeopotentialCtdMethod
        {
            get { return geopotentialCtdMethod; }
            set
            {
                if (geopotentialCtdMethod == value) return;
                geopotentialCtdMethod = value;
               
                UpdateConformanceMethod();
                NotifyOfPropertyChange(() => GeopotentialCtdMethod);
                CalcDepth();
            }
        }

        public string SeaLevelGravity { get; private set; }

        public string WaterColumnGravity { get; private set; }

        public string Depth { get; private set; }

        /// <summary>
        /// The setter skips the notification when the text is unchanged, which happens often
        /// because every selection change rebuilds it.
        /// </summary>
        public string ConformanceMessage
        {
            get { return _conformanceMessage; }
            set
            {
                if (value == _conformanceMessage) return;
                _conformanceMessage = value;
                NotifyOfPropertyChange(() => ConformanceMessage);
            }
        }

        /// <summary>
        /// The code is "1", then the digits from the selected method's code, then one digit for the
        /// gravity setup. IAG1967 with zero gradient gives 3. IAG1980 gives 4 with zero gradient, 5
        /// with the Saunders gradient and 6 with the Fofonoff-Millard gradient. For example, the
        /// defaults (IAG1980 and Fofonoff-Millard) produce a code ending in 6.
        /// </summary>
        private void UpdateConformanceMethod()
        {
            var code1 = "1";
            var code2 = GeopotentialCtdMethod?.Code?.GetDigits();
            var code3 = string.Empty;

            if (gravityEquation == GravityEquation.IAG1967 && GravitationalAccelerationGradient == 0.0)
            {
                code3 = "3";
            }
            else if (gravityEquation == GravityEquation.IAG1980 && GravitationalAccelerationGradient == 0.0)
            {
                code3 = "4";
            }
            else if (gravityEquation == GravityEquation.IAG1980 && GravitationalAccelerationGradient == GravityGradient.Saunders)
            {
                code3 = "5";
            }
            else if (gravityEquation == GravityEquation.IAG1980 && GravitationalAccelerationGradient == GravityGradient.FofonoffMillard)
            {
                code3 = "6";
            }
            else
            {
                // Any other equation and gradient pair, such as IAG1967 with a nonzero gradient,
                // has no code digit, and the message is cleared below.
                code3 = "_";
            }

            // A message is shown only when both the gravity digit and the method digits exist. A
            // null method or a code without digits clears it.
            if (code3 != "_" && !string.IsNullOrWhiteSpace(code2))
            {
                ConformanceMessage = $"Selection conforms to IOGP conversion code {code1}{code2}{code3}";
            }
            else
            {
                ConformanceMessage = string.Empty;
            }
        }

        public IEnumerable<IResult> PressureToDepth()
        {
            CalcDepth();
            yield break;
        }

        private void CalcDepth()
        {
            try
            {
                // Each profile point's pressure and density is copied into the routine's own value
                // type, giving one entry per point in profile order.
                var pressureDensityValues = SelectedCtd.Select(i => new PressureDensityValue
                {
                    Density = i.Density, Pressure = i.Pressure
                }).ToList();

                // As in the mean-density view, the surface pressure is subtracted before
                // converting, so 100 dbar observed with 0 dbar surface converts 100 dbar.
                var depth = SeaWaterCalcs.UnescoTrueDepth(latitude, (observedPressure - surfacePressure), pressureDensityValues,
                    GravityEquation, GravitationalAccelerationGradient, GeopotentialCtdMethod, 
                    out var surfaceGravity, out var gravity);

                SeaLevelGravity = $"{surfaceGravity.MetresPerSecond2:N8} m/s²";
                WaterColumnGravity = $"{gravity.MetresPerSecond2:N8} m/s²";

                Depth = depth.ToDisplayElevationString();

                NotifyOfPropertyChange(() => SeaLevelGravity);
                NotifyOfPropertyChange(() => WaterColumnGravity);
                NotifyOfPropertyChange(() => Depth);
            }
            catch (Exception e)
            {
                SeaLevelGravity = "--";
                WaterColumnGravity = "--";
                Depth = e.Message;

                NotifyOfPropertyChange(() => SeaLevelGravity);
                NotifyOfPropertyChange(() => WaterColumnGravity);
                NotifyOfPropertyChange(() => Depth);
            }
        }

        public void Ok()
        {
            TryClose();
        }
    }
}
