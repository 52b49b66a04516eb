/*
 * Edits mean density, latitude and atmospheric pressure on working values taken from an
 * EnvironmentalParameters object. Edits stay in these working properties until Save writes them
 * back, notifies listeners and persists the object. CanSave compares the working values with the
 * object. Revert reloads the working values from it.
 */
using Caliburn.Micro;
using System.ComponentModel.Composition;
using ElleVo.Common;
using ElleVo.Common.Units;

namespace ElleVo.Configuration.ViewModels
{
    [Export]
    public class EnvironmentalParametersViewModel : Screen
    {
                /// <summary>
                /// MEF supplies the parameters object, and the property setter fills the three
                /// working values from it.
                /// </summary>
                [ImportingConstructor]
        public EnvironmentalParametersViewModel(EnvironmentalParameters envParameters)
        {
            this.EnvironmentalParameters = envParameters;
        }


        protected EnvironmentalParameters environmentalParameters;

        private Density meanDensity;
        public Density MeanDensity
        {
            get { return this.meanDensity; }
            set
            {
                this.meanDensity = value;
                this.NotifyOfPropertyChange("MeanDensity");
            }
        }


        private Latitude latitude;
        public Latitude Latitude
        {
            get { return this.latitude; }
            set
            {
                this.latitude = value;
                this.NotifyOfPropertyChange("Latitude");
            }
        }



        private Pressure atmosphericPressure;
        public Pressure AtmosphericPressure
        {
            get { return this.atmosphericPressure; }
            set
            {
                this.atmosphericPressure = value;
                this.NotifyOfPropertyChange("AtmosphericPressure");
            }
        }

        public EnvironmentalParameters EnvironmentalParameters
        {
            get
            {
                return this.environmentalParameters;
            }
            // Density and Pressure are rebuilt from the source values, while Latitude is assigned
            // as it is. Every assignment raises its own change notification.
            protected set
            {
                this.environmentalParameters = value;
                this.MeanDensity = new Density(value.MeanDensity);
                this.Latitude = value.Latitude;
                this.AtmosphericPressure = new Pressure(value.AtmosphericPressure);
            }
        }


        public void Save()
        {
            // Copies the working values into the shared object. The empty-name notification tells
            // bindings that all properties may have changed. The object's own change event fires
            // next, and only then is it saved.
            this.environmentalParameters.Latitude = this.latitude;
            this.environmentalParameters.MeanDensity = this.meanDensity;
            this.environmentalParameters.AtmosphericPressure = this.atmosphericPressure;
            this.NotifyOfPropertyChange(string.Empty);
            this.environmentalParameters.NotifyChanged();
            CurrentConfiguration.SaveEnvironmentalParameters(this.environmentalParameters);
        }

        public bool CanSave
        {
            get
            {
                // Latitude is compared by DecimalDegrees and pressure by Value; density uses the
                // type's own inequality operator.
                return this.environmentalParameters.Latitude.DecimalDegrees != this.latitude.DecimalDegrees ||
                        this.environmentalParameters.MeanDensity != this.MeanDensity ||
                        this.environmentalParameters.AtmosphericPressure.Value != this.AtmosphericPressure.Value; 
            }
        }


        public void Revert()
        {
            // Reassigning the same object runs the setter again, so the working values return to
            // what the object currently holds.
            this.EnvironmentalParameters = this.environmentalParameters;
        }
    }
}
