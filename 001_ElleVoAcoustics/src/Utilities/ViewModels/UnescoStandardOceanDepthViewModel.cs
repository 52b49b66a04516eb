/*
 * Converts between pressure and depth using the standard seawater relations, in both directions.
 * Unlike its sibling views, editing latitude or a pressure does not recompute anything. Depth
 * changes only when PressureToDepth runs, and the observed pressure changes only when
 * DepthToPressure runs. The two actions share the latitude and surface-pressure fields.
 */
using System.Collections.Generic;
using Caliburn.Micro;
using ElleVo.Acoustics.Properties;
using ElleVo.Common.Extensions;
using ElleVo.Common.SeaWaterCalcs;
using ElleVo.Common.Units;

namespace ElleVo.Acoustics.Utilities.ViewModels
{
    internal sealed class UnescoStandardOceanDepthViewModel : Screen
    {
        private Latitude latitude;
        private Pressure surfacePressure;
        private Pressure observedPressure;
        private Length depth;

        public UnescoStandardOceanDepthViewModel()
        {
            DisplayName = "UNESCO Standard";

            latitude = ElleVo.Common.Units.Latitude.Equator;
            surfacePressure = Pressure.FromDecibars(0.0);
            observedPressure = Pressure.FromDecibars(100.0);

            // This fills Depth from the defaults (100 dbar minus 0 dbar at the equator) so it
            // shows a value before any action runs.
            CalcDepth();
        }

        public string Latitude
        {
            get { return latitude.ToString(); }
            // This only stores and notifies. The shown depth stays out of date until one of the
            // conversion actions runs.
            set
            {
                latitude = ElleVo.Common.Units.Latitude.Parse(value);
                NotifyOfPropertyChange(() => Latitude);
            }
        }

        public string SurfacePressure
        {
            get { return surfacePressure.ToString(); }
            set
            {
                surfacePressure = Pressure.Parse(value);
                NotifyOfPropertyChange(() => SurfacePressure);
            }
        }

        public string ObservedPressure
        {
            get { return observedPressure.ToString(); }
            set
            {
                observedPressure = Pressure.Parse(value);
                NotifyOfPropertyChange(() => ObservedPressure);
            }
        }

        public string Depth
        {
            get { return depth.ToDisplayElevationString(); }
            // An edited depth is parsed into the field that DepthToPressure reads, which gives the
            // user the depth-to-pressure direction.
            set
            {
                depth = Length.Parse(value);
                NotifyOfPropertyChange(() => Depth);
            }
        }

        public IEnumerable<IResult> PressureToDepth()
        {
            CalcDepth();
            yield break;
        }

        private void CalcDepth()
        {
            // Surface pressure is removed before converting, so depth is measured from the surface
            // pressure rather than from zero.
            depth = SeaWaterCalcs.PressureToDepthUnesco(observedPressure - surfacePressure, latitude);
            NotifyOfPropertyChange(() => Depth);
        }

        /// <summary>
        /// This is the inverse of CalcDepth. It converts the depth to a pressure and adds the
        /// surface pressure back. For example, a depth converting to 100 dbar with 10 dbar surface
        /// pressure sets ObservedPressure to 110 dbar.
        /// </summary>
        public IEnumerable<IResult> DepthToPressure()
        {
            var pressure = SeaWaterCalcs.DepthToPressure(depth, latitude);
            observedPressure = pressure + surfacePressure;
            NotifyOfPropertyChange(() => ObservedPressure);
            
            yield break;
        }

        public void Ok()
        {
            TryClose();
        }
    }
}
