/*
 * Holds the settings used to process acoustic profile data: pressure-to-depth conversion, density
 * source, gravity model, latitude, the geopotential CTD method and binning intervals. The
 * constructor fills in defaults, ToXElement writes the settings to XML and FromXElement reads them
 * back, keeping current values for most absent elements. The geopotential method is stored as a
 * code and resolved lazily against a shared method list. Equality and hashing cover every setting,
 * so two specs with the same values compare equal.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using ElleVo.Common.Extensions;
using ElleVo.Common.SeaWaterCalcs;
using ElleVo.Common.Units;

namespace ElleVo.Acoustics.Models
{
    public class ProcessingSpec : IEquatable<ProcessingSpec>
    {
        /// <summary>
        /// Backing field for the method code; the property setter keeps it in step with
        /// _lazyGeopotentialCtdMethod.
        /// </summary>
        private string geopotentialCtdMethodCode;
        private Lazy<IGeopotentialCtdMethod> _lazyGeopotentialCtdMethod;

        /// <summary>
        /// ConvertPressureToDepth is not set here, so it starts false. Setting
        /// GeopotentialCtdMethodCode here also creates the lazy resolver, so GeopotentialCtdMethod
        /// can be read right after construction.
        /// </summary>
        public ProcessingSpec()
        {
            PressureToDepthMethod = PressureToDepthMethod.Unesco;
            ManualDensity = Density.FromKilogramsPerCubicMetre(1030);
            CalculateDensity = true;
            GravityGradient = Common.SeaWaterCalcs.GravityGradient.FofonoffMillard;
            GravityEquation = GravityEquation.UNESCO83;
            Lat = Latitude.FromDegrees(45);
            GeopotentialCtdMethodCode = "B7";
            ApplyBinningOnImport = false;
            PressureBinInterval = Pressure.FromDecibars(1);
            BinningOption = BinningOption.Pressure;
            DepthBinInterval = Length.FromMetres(1);
        }

        #region Serialization
        /// <summary>
        /// Enum values are written by name and unit quantities through their own ToXElement, under
        /// the element names FromXElement looks up.
        /// </summary>
        public XElement ToXElement(XName name)
        {
            return new XElement(name, new XElement("ConvertPressureToDepth", ConvertPressureToDepth),
                                      new XElement("PressureToDepthMethod", PressureToDepthMethod),
                                      ManualDensity.ToXElement("ManualDensity"),
                                      new XElement("CalculateDensity", CalculateDensity),
                                      new XElement("GravityGradient", GravityGradient),
                                      new XElement("GravityEquation", GravityEquation),
                                      new XElement("Lat", Lat.DecimalDegrees),
                                      new XElement("GeopotentialCtdMethodCode", GeopotentialCtdMethodCode),
                                      new XElement("Lat", Lat.DecimalDegrees),
                                      new XElement("BinningOption", BinningOption),
                                      new XElement("ApplyBinningOnImport", ApplyBinningOnImport), PressureBinInterval.ToXElement("PressureBinInterval"), DepthBinInterval.ToXElement("DepthBinInterval"));
        }

        /// <summary>
        /// Overwrites this instance in place rather than building a new one; call it on a
        /// constructed spec so its defaults act as fallbacks.
        /// </summary>
        public void FromXElement(XElement element)
        {
            // The explicit XElement-to-nullable cast yields null when the element is missing, so
            // ?? keeps the current value.
            ConvertPressureToDepth = (bool?)element.Element("ConvertPressureToDepth") ?? ConvertPressureToDepth;
            PressureToDepthMethod = element.GetElementValue("PressureToDepthMethod", PressureToDepthMethod);
            // Unlike the other values, ManualDensity is rebuilt from its element with no fallback
            // to the current value passed in.
            ManualDensity = new Density(element.Element("ManualDensity"));
            CalculateDensity = (bool?)element.Element("CalculateDensity") ?? CalculateDensity;
            GravityGradient = (double?)element.Element("GravityGradient") ?? GravityGradient;
            GravityEquation = element.GetElementValue("GravityEquation" , GravityEquation);
            // Latitude is stored in XML as decimal degrees and rebuilt through FromDegrees.
            Lat = Latitude.FromDegrees((double?)element.Element("Lat") ?? Lat.DecimalDegrees);
            GeopotentialCtdMethodCode = (string)element.Element("GeopotentialCtdMethodCode") ?? GeopotentialCtdMethodCode;
            BinningOption = element.GetElementValue("BinningOption", BinningOption); 
            PressureBinInterval = new Pressure(element.Element("PressureBinInterval"), PressureBinInterval);
            DepthBinInterval = new Length(element.Element("DepthBinInterval"), DepthBinInterval);
            ApplyBinningOnImport = (bool?)element.Element("ApplyBinningOnImport") ?? ApplyBinningOnImport;
        }
        #endregion

        public bool ConvertPressureToDepth { get; set; }
        public PressureToDepthMethod PressureToDepthMethod { get; set; }
        public Density ManualDensity { get; set; }
        public bool CalculateDensity { get; set; }
        public double GravityGradient { get; set; }
        public GravityEquation GravityEquation { get; set; }
        public string GeopotentialCtdMethodCode
        {
            get { return geopotentialCtdMethodCode; }
            set
            {
                // Setting the same code again returns early, so an already resolved method
                // instance stays cached.
                if (geopotentialCtdMethodCode == value) return;
                geopotentialCtdMethodCode = value;
                // A new Lazy is created on each change, so the next GeopotentialCtdMethod read
                // resolves the new code. The lambda reads the field, not the setter argument, when
                // first evaluated.
                _lazyGeopotentialCtdMethod = new Lazy<IGeopotentialCtdMethod>(() => CreateGeopotentialCtdMethod(geopotentialCtdMethodCode));
            }
        }
        private static IGeopotentialCtdMethod CreateGeopotentialCtdMethod(string code)
        {
            // Returns the first method whose Code matches exactly, or null if none does.
            return GeopotentialMethodBase.GeopotentialCtdMethods.FirstOrDefault(i => i.Code == code);
        }
        /// <summary>
        /// The first access runs CreateGeopotentialCtdMethod; later reads return the cached result
        /// until the code changes.
        /// </summary>
        public IGeopotentialCtdMethod GeopotentialCtdMethod => _lazyGeopotentialCtdMethod.Value;
        public Latitude Lat { get; set; }

        public bool ApplyBinningOnImport { get; set; }
        public BinningOption BinningOption { get; set; }
        public Pressure PressureBinInterval { get; set; }
        public Length DepthBinInterval { get; set; }

        #region Equality
        public bool Equals(ProcessingSpec other)
        {
            if (other == null) return false;
            if (ReferenceEquals(this, other)) return true;

            // The method code is compared as a string, so two specs are equal whenever their codes
            // match, whatever instance each lazily resolved.
            return string.Equals(geopotentialCtdMethodCode, other.geopotentialCtdMethodCode)
                   && ConvertPressureToDepth == other.ConvertPressureToDepth 
                   && PressureToDepthMethod == other.PressureToDepthMethod
                   && ManualDensity.Equals(other.ManualDensity) && CalculateDensity == other.CalculateDensity
                   && GravityGradient.Equals(other.GravityGradient) && GravityEquation == other.GravityEquation 
                   && Lat.Equals(other.Lat) && ApplyBinningOnImport == other.ApplyBinningOnImport && BinningOption == other.BinningOption 
                   && PressureBinInterval.Equals(other.PressureBinInterval) && DepthBinInterval.Equals(other.DepthBinInterval);
        }

        public override bool Equals(object obj)
        {
            if (obj is null) return false;
            if (ReferenceEquals(this, obj)) return true;
            // An exact runtime type match is required, so a subclass instance never equals a base
            // ProcessingSpec here.
            if (obj.GetType() != GetType()) return false;

            return Equals((ProcessingSpec)obj);
        }

        public override int GetHashCode()
        {
            // Overflow from the repeated multiply is allowed to wrap instead of throwing.
            unchecked
            {
                // Each step multiplies the running hash by the prime 397 and XORs in the next
                // field, hashing the same fields Equals compares. A null code contributes 0.
                var hashCode = (geopotentialCtdMethodCode != null ? geopotentialCtdMethodCode.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ ConvertPressureToDepth.GetHashCode();
                // Enums are cast to int and mixed in by their numeric value.
                hashCode = (hashCode * 397) ^ (int)PressureToDepthMethod;
                hashCode = (hashCode * 397) ^ ManualDensity.GetHashCode();
                hashCode = (hashCode * 397) ^ CalculateDensity.GetHashCode();
                hashCode = (hashCode * 397) ^ GravityGradient.GetHashCode();
                hashCode = (hashCode * 397) ^ (int)GravityEquation;
                hashCode = (hashCode * 397) ^ Lat.GetHashCode();
                hashCode = (hashCode * 397) ^ ApplyBinningOnImport.GetHashCode();
                hashCode = (hashCode * 397) ^ (int)BinningOption;
                hashCode = (hashCode * 397) ^ PressureBinInterval.GetHashCode();
                hashCode = (hashCode * 397) ^ DepthBinInterval.GetHashCode();
                return hashCode;
            }
        }
        #endregion
    }
}
