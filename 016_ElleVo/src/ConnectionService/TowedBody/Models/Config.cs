using System;
using System.Collections.Generic;
using System.Xml.Linq;
using ElleVo.Common.Extensions;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.ConnectionService.TowedBody.Models
{
    /// <summary>
    /// The towed body configuration class.
    /// </summary>
    internal class Config : IEquatable<Config>
    {
        /// <summary>
        /// Gets the algorithm options.
        /// </summary>
        /// <value>The algorithm options.</value>
        public static IEnumerable<Tuple<Algorithm, string, string>> AlgorithmOptions
        {
            // Each tuple holds the enum value, the display name and the description text, in the
            // order shown to the user.
            get
            {
                yield return Tuple.Create(Algorithm.Direction, "Direction", "The direction from the reference point to the towed body is based on an input reference angle");
                yield return Tuple.Create(Algorithm.Follow, "Follow", "The direction from the reference point to the towed body is based on an initial reference angle. Subsequent updates follow the reference position.");
                yield return Tuple.Create(Algorithm.Chase, "Chase", "The direction from the reference point to the towed body is based on an initial reference angle. Subsequent updates follow the direction from the reference point to the previous towed body position.");
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Config"/> class.
        /// </summary>
        public Config()
        {
            // A new config gets a fresh identity, so two default instances never compare equal
            // through Equals.
            Id = Guid.NewGuid();
            Name = "Towed body";
            Description = string.Empty;
            IsEnabled = true;
            Algorithm = Algorithm.Direction;
            ReferenceBodyDataSourceId = Guid.Empty;
            // Offsets, direction, cable length and depth default to Length.Empty or Angle.Empty
            // rather than zero, so an unconfigured value stays invalid and the calculation stops
            // early instead of using zero.
            ZOffsetConfig = new ObservationDataProviderExConfig<DistanceObservation, Length>(
                element => (Length?)element)
            {
                ConstantValue = Length.Empty, CMinusO = Length.Empty
            };
            DirectionConfig = new ObservationDataProviderExConfig<HeadingObservation, Angle>(
                element => (Angle?)element)
            {
                ConstantValue = Angle.Empty, CMinusO = Angle.Empty
            };
            CableLengthConfig = new ObservationDataProviderExConfig<DistanceObservation, Length>(
                element => (Length?)element)
            {
                ConstantValue = Length.Empty, CMinusO = Length.Empty
            };
            // The catenary factor defaults to one with no correction, so the cable length is used
            // unchanged until a factor is configured.
            CatenaryFactorConfig = new ObservationDataProviderExConfig<DoubleObservation, Scale>(
                element => (Scale?)element)
            {
                ConstantValue = Scale.One, CMinusO = Scale.Zero
            };
            DepthConfig = new ObservationDataProviderExConfig<DistanceObservation, Length>(
                element => (Length?)element)
            {
                ConstantValue = Length.Empty, CMinusO = Length.Empty
            };
            // GraphicsConfig picks a random colour, so two default configs usually differ in
            // appearance and in equality.
            GraphicsConfig = new GraphicsConfig();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Config"/> class.
        /// </summary>
        /// <param name="other">The other.</param>
        public Config(Config other)
        {
            // The copy constructor duplicates each nested config, so editing the copy in a dialog
            // never changes the live config.
            Id = other.Id;
            Name = other.Name;
            Description = other.Description;
            // RowVersion is copied so the copy keeps the same updated state as the source.
            RowVersion = other.RowVersion;
            IsEnabled = other.IsEnabled;
            Algorithm = other.Algorithm;
            ReferenceBodyDataSourceId = other.ReferenceBodyDataSourceId;
            ZOffsetConfig =
                new ObservationDataProviderExConfig<DistanceObservation, Length>(other.ZOffsetConfig);
            DirectionConfig =
                new ObservationDataProviderExConfig<HeadingObservation, Angle>(other.DirectionConfig);
            CableLengthConfig =
                new ObservationDataProviderExConfig<DistanceObservation, Length>(other.CableLengthConfig);
            CatenaryFactorConfig =
                new ObservationDataProviderExConfig<DoubleObservation, Scale>(other.CatenaryFactorConfig);
            DepthConfig =
                new ObservationDataProviderExConfig<DistanceObservation, Length>(other.DepthConfig);
            GraphicsConfig = new GraphicsConfig(other.GraphicsConfig);
        }


        /// <summary>
        /// Gets or sets the identifier.
        /// </summary>
        /// <value>The identifier.</value>
        public Guid Id { get; set; }

        /// <summary>
        /// Gets or sets the Name.
        /// </summary>
        /// <value>The Name.</value>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the description.
        /// </summary>
        /// <value>The description.</value>
        public string Description { get; set; }

        /// <summary>
        /// Gets or sets the row version.
        /// </summary>
        /// <value>The row version.</value>
        public string RowVersion { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is updated.
        /// </summary>
        /// <value><c>true</c> if this instance is updated; otherwise, <c>false</c>.</value>
        public bool IsUpdated
        {
            // The config counts as updated whenever it has no row version; a null or empty value
            // both mean it has not been stored.
            get => string.IsNullOrEmpty(RowVersion);
            set
            {
                // Setting false does nothing, because a row version cannot be restored from a
                // flag.
                if (value)
                    RowVersion = string.Empty;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is enabled.
        /// </summary>
        /// <value><c>true</c> if this instance is enabled; otherwise, <c>false</c>.</value>
        public bool IsEnabled { get; set; }

        /// <summary>
        /// Gets or sets the algorithm.
        /// </summary>
        /// <value>The algorithm.</value>
        public Algorithm Algorithm { get; set; }

        /// <summary>
        /// Gets or sets the reference device identifier.
        /// </summary>
        /// <value>The reference device identifier.</value>
        public Guid ReferenceBodyDataSourceId { get; set; }

        /// <summary>
        /// Gets or sets the z offset 0.
        /// </summary>
        /// <value>The z offset 0.</value>
        public ObservationDataProviderExConfig<DistanceObservation, Length> ZOffsetConfig { get; set; }

        /// <summary>
        /// Gets or sets the direction configuration.
        /// </summary>
        /// <value>The direction configuration.</value>
        public ObservationDataProviderExConfig<HeadingObservation, Angle> DirectionConfig { get; set; }

        /// <summary>
        /// Gets or sets the length of the cable.
        /// </summary>
        /// <value>The length of the cable.</value>
        public ObservationDataProviderExConfig<DistanceObservation, Length> CableLengthConfig { get; set; }

        /// <summary>
        /// Gets or sets the catenary factor.
        /// </summary>
        /// <value>The catenary factor.</value>
        public ObservationDataProviderExConfig<DoubleObservation, Scale> CatenaryFactorConfig { get; set; }

        /// <summary>
        /// Gets or sets the depth configuration.
        /// </summary>
        /// <value>The depth configuration.</value>
        public ObservationDataProviderExConfig<DistanceObservation, Length> DepthConfig { get; set; }

        /// <summary>
        /// Gets or sets the graphics configuration.
        /// </summary>
        /// <value>The graphics configuration.</value>
        public GraphicsConfig GraphicsConfig { get; set; }


        /// <summary>
        /// Converts to xelement.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <returns>System.Xml.Linq.XElement.</returns>
        public XElement ToXElement(XName name)
        {
            // Element order matches FromXElement, which reads by name, so the order matters only
            // for readability of the saved file.
            var element = new XElement(name,
                new XElement("Id", Id),
                new XElement("Name", Name),
                new XElement("Description", Description),
                new XElement("IsEnabled", IsEnabled),
                new XElement("Algorithm", Algorithm),
                new XElement("ReferenceBodyDataSourceId", ReferenceBodyDataSourceId),
                ZOffsetConfig.ToXElement("ZOffsetConfig"),
                DirectionConfig.ToXElement("DirectionConfig"),
                CableLengthConfig.ToXElement("CableLengthConfig"),
                CatenaryFactorConfig.ToXElement("CatenaryFactorConfig"),
                DepthConfig.ToXElement("DepthConfig"),
                GraphicsConfig.ToXElement("GraphicsConfig")
            );
            // RowVersion is written only when present; on load a missing attribute turns back into
            // an empty string, so the updated state survives a save and reload.
            if (!string.IsNullOrEmpty(RowVersion))
                element.Add(new XAttribute("RowVersion", RowVersion));

            return element;
        }

        /// <summary>
        /// Froms the xelement.
        /// </summary>
        /// <param name="element">The element.</param>
        public void FromXElement(XElement element)
        {
            if (element == null)
                return;

            // Each missing element keeps the current value, so partial or older XML only overrides
            // what it holds.
            Id = (Guid?)element.Element("Id") ?? Id;
            Name = (string)element.Element("Name") ?? Name;
            Description = (string)element.Element("Description") ?? Description;
            // Unlike the other fields, a missing RowVersion resets to empty instead of keeping the
            // current value, which marks the config as updated.
            RowVersion = (string)element.Attribute("RowVersion") ?? string.Empty;
            IsEnabled = (bool?)element.Element("IsEnabled") ?? IsEnabled;
            Algorithm = element.GetElementValue<Algorithm>("Algorithm", Algorithm);
            ReferenceBodyDataSourceId = (Guid?)element.Element("ReferenceBodyDataSourceId") ?? ReferenceBodyDataSourceId;

            // Nested configs are loaded in place, so they must already exist; the constructors
            // always create them.
            ZOffsetConfig.FromXElement(element.Element("ZOffsetConfig"));
            DirectionConfig.FromXElement(element.Element("DirectionConfig"));
            CableLengthConfig.FromXElement(element.Element("CableLengthConfig"));
            CatenaryFactorConfig.FromXElement(element.Element("CatenaryFactorConfig"));
            DepthConfig.FromXElement(element.Element("DepthConfig"));
            GraphicsConfig.FromXElement(element.Element("GraphicsConfig"));
        }

        /// <summary>
        /// Returns a value indicating whether this instance is equal to a specified object.
        /// </summary>
        /// <param name="other">An object to compare with this instance.</param>
        /// <returns>true if obj is an instance of Config and equals the value of this instance; otherwise, false.</returns>
        public bool Equals(Config other)
        {
            if (other == null)
                return false;
            if (ReferenceEquals(this, other))
                return true;
            // RowVersion is left out, so a config that differs only in its stored version still
            // counts as equal.
            return Id.Equals(other.Id)
                && Name == other.Name
                && Description == other.Description
                && IsEnabled == other.IsEnabled
                && Algorithm == other.Algorithm
                && ReferenceBodyDataSourceId == other.ReferenceBodyDataSourceId
                && ZOffsetConfig.Equals(other.ZOffsetConfig)
                && DirectionConfig.Equals(other.DirectionConfig)
                && CableLengthConfig.Equals(other.CableLengthConfig)
                && CatenaryFactorConfig.Equals(other.CatenaryFactorConfig)
                && DepthConfig.Equals(other.DepthConfig)
                && GraphicsConfig.Equals(other.GraphicsConfig);
        }
    }
}
