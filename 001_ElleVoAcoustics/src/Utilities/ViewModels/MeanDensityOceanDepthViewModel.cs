/*
 * Converts an observed pressure to depth using one mean water density, and shows the sea-level and
 * water-column gravity the calculation used. Each input property, whether text or a picked option,
 * stores its value and then calls CalcDepth. CalcDepth subtracts the surface pressure, calls the
 * shared sea-water routine and raises change notifications for all three outputs. Every displayed
 * result is therefore recomputed from the current inputs after each edit.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using Caliburn.Micro;
using ElleVo.Acoustics.Properties;
using ElleVo.Common.Extensions;
using ElleVo.Common.SeaWaterCalcs;
using ElleVo.Common.Units;

namespace ElleVo.Acoustics.Utilities.ViewModels
{
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    internal class MeanDensityOceanDepthViewModel : Screen
    {
        /// <summary>
        /// The fields hold the parsed input values; the public string properties format them for
        /// display and parse edited text back into them.
        /// </summary>
        private Latitude latitude;
        private Pressure surfacePressure;
        private Pressure observedPressure;
        private Density meanDensity;
        private GravityEquation gravityEquation;
        private double gravitationalAccelerationGradient;
        
        public MeanDensityOceanDepthViewModel()
        {
            DisplayName = "Mean Density Ocean Depth";

            // The defaults are equator latitude, 1025 kg/m³ density, 0 dbar surface and 100 dbar
            // observed pressure, so the first result is the depth for a 100 dbar difference.
            latitude = ElleVo.Common.Units.Latitude.Equator;
            meanDensity = Density.FromKilogramsPerCubicMetre(1025.0);
            surfacePressure = Pressure.FromDecibars(0.0);
            observedPressure = Pressure.FromDecibars(100.0);

            // The option lists pair each value with a display label, and the defaults chosen next
            // have to be values from these lists so that the selectors show them.
            GravityModels = new BindableCollection<Tuple<GravityEquation, string>>(
                SurfaceGravityEquationBase.EquationOptions);
            gravityEquation = GravityEquation.IAG1980;

            GravityGradients = new BindableCollection<Tuple<double, string>>(
                GravityGradient.GravityGradientOptions);
            gravitationalAccelerationGradient = GravityGradient.FofonoffMillard;

            // Computing here fills SeaLevelGravity, WaterColumnGravity and Depth before the view
            // first binds, so they are not null on display.
            CalcDepth();
        }

        public string Latitude
        {
            get { return latitude.ToString(); }
            // Text setters do not compare with the old value, so they parse, notify and recompute
            // on every assignment, even when the text is unchanged.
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

        public string MeanDensity
        {
            get { return meanDensity.ToString(); }
            set
            {
                meanDensity = Density.Parse(value);
                NotifyOfPropertyChange(() => MeanDensity);
                CalcDepth();
            }
        }

        public IObservableCollection<Tuple<GravityEquation, string>> GravityModels { get; }

        public GravityEquation GravityEquation
        {
            get { return gravityEquation; }
            set
            {
                // Selecting the same equation again returns early, with no notification or
                // recomputation.
                if (gravityEquation == value) return;
                gravityEquation = value;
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
                // This is an exact double comparison, so only the identical gradient value counts
                // as unchanged.
                if (gravitationalAccelerationGradient == value) return;
                gravitationalAccelerationGradient = value;
                NotifyOfPropertyChange(() => GravitationalAccelerationGradient);
                CalcDepth();
            }
        }

        public string SeaLevelGravity { get; private set; }

        public string WaterColumnGravity { get; private set; }

        public string Depth { get; private set; }

        /// <summary>
        /// As an iterator, this runs CalcDepth only when the result is enumerated, which Caliburn
        /// does when it runs the action. It returns no results.
        /// </summary>
        public IEnumerable<IResult> PressureToDepth()
        {
            CalcDepth();
            yield break;
        }

        /// <summary>
        /// The difference of the two pressures is the pressure that gets converted. For example,
        /// 110 dbar observed minus 10 dbar surface gives 100 dbar. The routine returns the depth
        /// and hands back both gravity values through out parameters.
        /// </summary>
        private void CalcDepth()
        {
            var depth = SeaWaterCalcs.PressureToDepthMeanDensity(latitude, (observedPressure - surfacePressure), meanDensity,
                gravityEquation, gravitationalAccelerationGradient,
                out var surfaceGravity, out var gravity);

            // The gravity values are shown to eight decimal places in m/s².
            SeaLevelGravity = $"{surfaceGravity.MetresPerSecond2:N8} m/s²";
            WaterColumnGravity = $"{gravity.MetresPerSecond2:N8} m/s²";

            Depth = depth.ToDisplayElevationString();

            // The notifications are raised only after all three strings are set, so the view never
            // reads a mix of old and new results.
            NotifyOfPropertyChange(() => SeaLevelGravity);
            NotifyOfPropertyChange(() => WaterColumnGravity);
            NotifyOfPropertyChange(() => Depth);
        }

        public void Ok()
        {
            TryClose();
        }
    }
}
