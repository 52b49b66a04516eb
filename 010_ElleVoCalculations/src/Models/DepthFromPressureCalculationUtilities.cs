/*
 * Copies, saves and restores depth-from-pressure settings. UpdateFromConfig copies one config onto
 * another, and ToXml writes the settings under Parameters and the three inputs under Inputs.
 * FromXml reads them into a new DepthFromPressureCalculationConfig, rebuilding the inputs only as
 * persistence records, not as live data sources. DepthFromPressureCalculationConfig holds the
 * properties and routes its own XML load through FromXml and then UpdateFromConfig.
 */
using ElleVo.Acoustics.Models;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Extensions;
using ElleVo.Common.SeaWaterCalcs;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations;
using System;
using System.Xml.Linq;

namespace ElleVo.Calculations.Models
{
    public static class DepthFromPressureConfigUtils
    {
        private const string PositionDataSourceSerializationName = "PositionDataSource";
        private const string PressureDataSourceSerializationName = "PressureDataSource";
        private const string AtmosphericPressureDataSourceSerializationName = "AtmosphericPressureDataSource";
        private const string InputSerializationName = "Inputs";
        private const string PressureToDepthMethodName = "PressureToDepthMethod";

        /// <summary>
        /// For each input, the live data source is copied when the other config has one; otherwise
        /// only its persistence is copied and the local data source is left as it was.
        /// </summary>
        public static void UpdateFromConfig(this IDepthFromPressureCalculationConfig local, IDepthFromPressureCalculationConfig other)
        {
            local.PressureToDepthMethod = other.PressureToDepthMethod;

            local.HasRealTimePosition = other.HasRealTimePosition;
            local.HasRealTimeAtmosphericPressure = other.HasRealTimeAtmosphericPressure;
            local.Location = other.Location;
            local.AtmosphericPressure = other.AtmosphericPressure;
            local.Density = other.Density;
            local.ApplyGravityGradient = other.ApplyGravityGradient;
            local.GravityGradient = other.GravityGradient;
            local.GravityEquation = other.GravityEquation;
            local.GeopotentialCtdMethodCode = other.GeopotentialCtdMethodCode;
            local.SelectedCtd = other.SelectedCtd;
            local.SelectedCtdId = other.SelectedCtdId;
            local.PressureCMinusO = other.PressureCMinusO;

            if (other.LocationDataSource != null)
            {
                local.LocationDataSource = other.LocationDataSource;
            }
            else
            {
                local.LocationPersistence = other.LocationPersistence;
            }

            if (other.PressureDataSource != null)
            {
                local.PressureDataSource = other.PressureDataSource;
            }
            else
            {
                local.PressurePersistence = other.PressurePersistence;
            }

            if (other.AtmosphericPressureDataSource != null)
            {
                local.AtmosphericPressureDataSource = other.AtmosphericPressureDataSource;
            }
            else
            {
                local.AtmosphericPersistence = other.AtmosphericPersistence;
            }
        }

        public static XElement ToXml(XName name, IDepthFromPressureCalculationConfig config)
        {
            // Booleans are written in XML form (true or false) and enums by their names.
            XElement result = new XElement(name,
                new XElement(PressureToDepthMethodName, config.PressureToDepthMethod),
                new XElement("HasRealTimeAtmosphericPressure", config.HasRealTimeAtmosphericPressure),
                new XElement("HasRealTimePosition", config.HasRealTimePosition));

            XElement parameters = new XElement("Parameters");
            parameters.Add(config.Density.ToXElement("Density"));
            parameters.Add(config.AtmosphericPressure.ToXElement("AtmosphericPressure"));
            parameters.Add(config.Location.ToXElement("Location"));
            parameters.Add(new XElement("ApplyGravityGradient", config.ApplyGravityGradient));
            parameters.Add(new XElement("GravityGradient", config.GravityGradient));
            parameters.Add(new XElement("GravityEquation", config.GravityEquation));
            // The CTD is saved only by its id; SelectedCtd itself is not written, and FromXml
            // leaves it unset.
            parameters.Add(new XElement("SelectedCtdId", config.SelectedCtdId));
            parameters.Add(new XElement("GeopotentialCtdMethodCode", config.GeopotentialCtdMethodCode));
            parameters.Add(config.PressureCMinusO.ToXElement("PressureSourceCMinusO")); // C-O
            result.Add(parameters);

            XElement inputs = new XElement(InputSerializationName);
            // Inputs with no data source write their stored persistence, or an empty element when
            // there is none, which FromXml turns into persistence with no source information.
            inputs.Add(config.LocationDataSource == null && config.LocationPersistence != null ? config.LocationPersistence.ToXElement(PositionDataSourceSerializationName) : DataSourceElement(config.LocationDataSource, PositionDataSourceSerializationName));
            inputs.Add(config.PressureDataSource == null && config.PressurePersistence != null ? config.PressurePersistence.ToXElement(PressureDataSourceSerializationName) : DataSourceElement(config.PressureDataSource, PressureDataSourceSerializationName));
            inputs.Add(config.AtmosphericPressureDataSource == null && config.AtmosphericPersistence != null ? config.AtmosphericPersistence.ToXElement(AtmosphericPressureDataSourceSerializationName) : DataSourceElement(config.AtmosphericPressureDataSource, AtmosphericPressureDataSourceSerializationName));
            result.Add(inputs);

            return result;
        }

        public static IDepthFromPressureCalculationConfig FromXml(XElement element)
        {
            // Starts from the constructor defaults, Geographic2D.Default for Location and "B7" for
            // the CTD method code, which remain when Parameters is absent.
            IDepthFromPressureCalculationConfig result = new DepthFromPressureCalculationConfig();

            result.PressureToDepthMethod = element.GetElementValue<PressureToDepthMethod>(PressureToDepthMethodName);

            // Missing flags read as false.
            result.HasRealTimeAtmosphericPressure = element.GetElementValue("HasRealTimeAtmosphericPressure", false);
            result.HasRealTimePosition = element.GetElementValue("HasRealTimePosition", false);

            XElement parameters = element.Element("Parameters");
            if (parameters != null)
            {
                result.Density = new Density(parameters.Element("Density"));
                result.AtmosphericPressure = new Pressure(parameters.Element("AtmosphericPressure"));
                result.Location = new Geographic2D(parameters.Element("Location"), Geographic2D.Default);
                // A missing gradient flag reads as true, and a missing gradient value reads as the
                // Unesco83GravityGradient constant.
                result.ApplyGravityGradient = (bool?)parameters.Element("ApplyGravityGradient") ?? true;
                result.GravityGradient = (double?)parameters.Element("GravityGradient") ?? DepthFromPressureCalculation.Unesco83GravityGradient;
                result.GravityEquation = parameters.GetElementValue<GravityEquation>("GravityEquation");
                // A missing CTD id becomes Guid.Empty.
                result.SelectedCtdId = (Guid?)parameters.Element("SelectedCtdId") ?? Guid.Empty;
                result.PressureCMinusO = new Pressure(parameters.Element("PressureSourceCMinusO"), Pressure.Zero); // C-O
                // Keeps the constructor default when the element is missing.
                result.GeopotentialCtdMethodCode = (string)parameters.Element("GeopotentialCtdMethodCode") ?? result.GeopotentialCtdMethodCode;
            }

            // Only persistence records are rebuilt here; the data source properties stay null, so
            // passing this result to UpdateFromConfig copies persistence rather than sources. An
            // input element that is missing leaves its persistence null.
            XElement inputs = element.Element(InputSerializationName);
            if (inputs != null)
            {
                XElement positionElement = inputs.Element(PositionDataSourceSerializationName);
                if (positionElement != null)
                {
                    result.LocationPersistence = new DataSourcePersistence(positionElement);
                }

                XElement pressureElement = inputs.Element(PressureDataSourceSerializationName);
                if (pressureElement != null)
                {
                    result.PressurePersistence = new DataSourcePersistence(pressureElement);
                }

                XElement atmosphericPressureElement = inputs.Element(AtmosphericPressureDataSourceSerializationName);
                if (atmosphericPressureElement != null)
                {
                    result.AtmosphericPersistence = new DataSourcePersistence(atmosphericPressureElement);
                }
            }

            return result;
        }

        /// <summary>
        /// Returns an empty element rather than null when there is no source, so ToXml still adds
        /// an element for that input.
        /// </summary>
        public static XElement DataSourceElement(DataSource dataSource, XName name)
        {
            if (dataSource != null)
            {
                DataSourcePersistence persistence = new DataSourcePersistence(dataSource);
                return persistence.ToXElement(name);
            }
            return new XElement(name);
        }
    }

    /// <summary>
    /// FromConfig and FromXElement both copy through UpdateFromConfig and so follow its rule of
    /// using a data source if present, otherwise persistence.
    /// </summary>
    public class DepthFromPressureCalculationConfig : IDepthFromPressureCalculationConfig
    {
        public DepthFromPressureCalculationConfig()
        {
            Location = Geographic2D.Default;
        }

        public void FromConfig(IDepthFromPressureCalculationConfig config)
        {
            this.UpdateFromConfig(config);
        }

        public string Name { get; set; }

        public PressureToDepthMethod PressureToDepthMethod { get; set; }

        public bool HasRealTimePosition { get; set; }

        public bool HasRealTimeAtmosphericPressure { get; set; }

        public Geographic2D Location { get; set; }

        public Pressure AtmosphericPressure { get; set; }

        public Density Density { get; set; }

        public bool ApplyGravityGradient { get; set; }

        public double GravityGradient { get; set; }

        public GravityEquation GravityEquation { get; set; }

        public Guid SelectedCtdId { get; set; }

        public SoundVelocityProfile SelectedCtd { get; set; }

        public Pressure PressureCMinusO { get; set; }

        public string GeopotentialCtdMethodCode { get; set; } = "B7";

        public DataSource<Geographic2DObservation> LocationDataSource { get; set; }

        public DataSource<PressureObservation> PressureDataSource { get; set; }

        public DataSource<PressureObservation> AtmosphericPressureDataSource { get; set; }

        public DataSourcePersistence LocationPersistence { get; set; }

        public DataSourcePersistence PressurePersistence { get; set; }

        public DataSourcePersistence AtmosphericPersistence { get; set; }

        public XElement ToXElement(XName name)
        {
            return DepthFromPressureConfigUtils.ToXml(name, this);
        }

        public void FromXElement(XElement element)
        {
            // Every setting is overwritten, with values missing from the XML reset to FromXml's
            // defaults. Because the parsed config has no data sources, any live source already set
            // here is kept, while its persistence is replaced.
            this.UpdateFromConfig(DepthFromPressureConfigUtils.FromXml(element));
        }
    }
}
