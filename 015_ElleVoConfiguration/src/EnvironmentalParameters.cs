/*
 * Holds the environmental settings (mean density, latitude, atmospheric pressure and gravitational
 * gradient), each starting from a default. The XElement constructor overlays whatever values a
 * saved element contains, and ToXElement writes them back under the same names. Setters never
 * raise Changed, so listeners hear of edits only when a caller invokes NotifyChanged.
 */
using ElleVo.Common.Units;
using System;
using System.Xml.Linq;

namespace ElleVo.Configuration
{
    public class EnvironmentalParameters
    {
        /// <summary>
        /// Backing fields for the properties below, whose setters store values as given, with no
        /// validation.
        /// </summary>
        private Density meanDensity;
        private Latitude latitude;
        private Pressure atmosphericPressure;
        private double gravitationalGradient;

        /// <summary>
        /// Default mean density in kg/m3
        /// </summary>
        private readonly Density defaultDensity = Density.FromKilogramsPerCubicMetre(1025d);
        
        /// <summary>
        /// Default latitude in degrees
        /// </summary>
        private readonly Latitude defaultLatitude = Latitude.FromDegrees(45);

        /// <summary>
        /// Default atmospheric pressure in psi
        /// </summary>
        private readonly Pressure defaultAtmosphericPressure = Pressure.FromAtmospheres(1).ToPoundsPerSquareInch();
        
        /// <summary>
        /// SAUNDERS (1981)
        /// </summary>
        private readonly double saunders1981GravitationalGradient = Common.SeaWaterCalcs.GravityGradient.Saunders;

        /// <summary>
        /// EOS80 (this is the UNESCO equation of state for brine-free sea water)
        /// </summary>
        private readonly double unesco1983GravitationalGradient = Common.SeaWaterCalcs.GravityGradient.FofonoffMillard;

        /// <summary>
        /// The default-value field initialisers run before this body, so the defaults are already
        /// set when assigned here. The gradient starts at the Saunders value.
        /// </summary>
        public EnvironmentalParameters()
        {
            // Set the defaults
            this.MeanDensity = defaultDensity;
            this.Latitude = defaultLatitude;
            this.AtmosphericPressure = defaultAtmosphericPressure;
            this.GravitationalGradient = this.saunders1981GravitationalGradient;
        }

        /// <summary>
        /// Chains to the default constructor first, so a null element or any absent child leaves
        /// the defaults in place.
        /// </summary>
        internal EnvironmentalParameters(XElement element) : this()
        {
            if (element == null)
            {
                return;
            }

            // Read values
            if (element.Attribute("Latitude") != null)
            {
                // The explicit double conversion throws FormatException when the attribute text is
                // not a number. LoadEnvironment catches that and falls back to a fully default
                // instance.
                this.Latitude = new Latitude((double)element.Attribute("Latitude"));
            }
            else
            {
                this.Latitude = this.defaultLatitude;
            }

            XElement atmosphericPressureElement = element.Element("AtmosphericPressure");
            if (atmosphericPressureElement != null)
            {
                this.AtmosphericPressure = new Pressure(atmosphericPressureElement);
            }
            else
            {
                this.AtmosphericPressure = this.defaultAtmosphericPressure;
            }

            XElement meanDensityElement = element.Element("MeanDensity");
            if (meanDensityElement != null)
            {
                this.MeanDensity = new Density(meanDensityElement);
            }
            else
            {
                this.MeanDensity = this.defaultDensity;
            }

            XElement gravitationalGradientElement = element.Element("GravitationalGradient");
            if (gravitationalGradientElement != null)
            {
                // With no GravitationalGradient element, the Saunders default from the chained
                // constructor remains, since there is no else branch here.
                this.GravitationalGradient = (double)gravitationalGradientElement;
            }
        }

        /// <summary>
        /// Latitude is written as an attribute in decimal degrees and the other values as child
        /// elements. Their names match those the XElement constructor reads, so a saved element can
        /// be loaded back.
        /// </summary>
        public XElement ToXElement(XName name)
        {
            // Write values

            XElement element = new XElement(name,
                new XAttribute("Latitude", this.Latitude.DecimalDegrees));

            element.Add(this.MeanDensity.ToXElement("MeanDensity"));
            element.Add(this.AtmosphericPressure.ToXElement("AtmosphericPressure"));
            element.Add(new XElement("GravitationalGradient", this.GravitationalGradient));

            return element;
        }

        public Density MeanDensity
        {
            get
            {
                return meanDensity;
            }
            set
            {
                meanDensity = value;
            }
        }

        public Latitude Latitude
        {
            get
            {
                return latitude;
            }
            set
            {
                latitude = value;
            }
        }

        public Pressure AtmosphericPressure
        {
            get
            {
                return atmosphericPressure;
            }
            set
            {
                atmosphericPressure = value;
            }
        }

        public double GravitationalGradient
        {
            get
            {
                return gravitationalGradient;
            }
            set
            {
                gravitationalGradient = value;
            }
        }

        public event EventHandler Changed;

        /// <summary>
        /// Copies the handler locally before the null check. A throwing subscriber is ignored,
        /// though subscribers after it in the invocation list are not called.
        /// </summary>
        public void NotifyChanged()
        {
            EventHandler handler = Changed;
            if (handler != null)
            {
                try
                {
                    handler(this, EventArgs.Empty);
                }
                catch { }
            }
        }
    }
}
