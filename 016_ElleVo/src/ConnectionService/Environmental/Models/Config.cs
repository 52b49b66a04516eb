using System;
using System.Xml.Linq;
using ElleVo.Common.Units;

namespace ElleVo.ConnectionService.Environmental.Models
{
    /// <summary>
    /// Configuration data for an environmental model.
    /// </summary>
    class Config : IEquatable<Config>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Config"/> class.
        /// </summary>
        public Config()
        {
            // Each new config gets a fresh random Id. Loading from XML keeps that Id when the file
            // has no Id element.
            Id = Guid.NewGuid();
            Name = "True Wind";
            Description = string.Empty;
            IsEnabled = true;
            ReferenceBodyDataSourceId = Guid.Empty;
            WindLinearVelocityDataSourceId = Guid.Empty;

            // C minus O defaults to Angle.Empty rather than Angle.Zero.
            WindAngleCMinusO = Angle.Empty;

            GraphicsConfig = new GraphicsConfig();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Config"/> class.
        /// deep copy.
        /// </summary>
        /// <param name="other">The other.</param>
        public Config(Config other)
        {
            Id = other.Id;
            Name = other.Name;
            Description = other.Description;
            // RowVersion is copied here, so a copy keeps the loaded row version.
            RowVersion = other.RowVersion;
            IsEnabled = other.IsEnabled;
            ReferenceBodyDataSourceId = other.ReferenceBodyDataSourceId;
            WindLinearVelocityDataSourceId = other.WindLinearVelocityDataSourceId;

            WindAngleCMinusO = other.WindAngleCMinusO;

            // GraphicsConfig is copied deeply, so edits on a copy do not reach the original's
            // graphics.
            GraphicsConfig = new GraphicsConfig(other.GraphicsConfig);
        }

        /// <summary>
        /// Gets or sets the unique ID of this object.
        /// </summary>
        /// <value>
        /// The unique id.
        /// </value>
        public Guid Id { get; set; }

        /// <summary>
        /// Gets or sets the external name of this object.
        /// </summary>
        /// <value>
        /// The external name.
        /// </value>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the external description of this object.
        /// </summary>
        /// <value>
        /// The external description.
        /// </value>
        public string Description { get; set; }

        /// <summary>
        /// An implementation specific property used help with loading and persistance.
        /// </summary>
        public string RowVersion { get; set; }

        /// <summary>
        /// A convenience property to indicate when the row data has been updated.
        /// </summary>
        public bool IsUpdated
        {
            // This reads true when there is no row version, and setting it true clears the row
            // version. Setting it false does nothing.
            get => string.IsNullOrEmpty(RowVersion);
            set
            {
                if (value) RowVersion = string.Empty;
            }
        }

        /// <summary>
        /// Gets or sets the is enabled flag.
        /// </summary>
        public bool IsEnabled { get; set; }

        /// <summary>
        /// Gets or sets the data source ID of the reference body data source.
        /// </summary>
        public Guid ReferenceBodyDataSourceId { get; set; }

        /// <summary>
        /// Gets or sets the data source ID of the wind linear velocity data source.
        /// </summary>
        public Guid WindLinearVelocityDataSourceId { get; set; }

        /// <summary>
        /// Gets or sets the wind angle C minus O.
        /// </summary>
        /// <value>
        /// The wind angle C minus O.
        /// </value>
        public Angle WindAngleCMinusO { get; set; }

        /// <summary>
        /// Gets or sets the graphics configuration.
        /// </summary>
        /// <value>
        /// The graphics configuration.
        /// </value>
        public GraphicsConfig GraphicsConfig { get; set; }

        /// <summary>
        /// Represent the current configuration in XML.
        /// </summary>
        /// <param name="name">The element name.</param>
        /// <returns>An XElement instance of the configuration object.</returns>
        public XElement ToXElement(XName name)
        {
            var element = new XElement(name,
                new XElement("Id", Id),
                new XElement("Name", Name),
                new XElement("Description", Description),
                new XElement("IsEnabled", IsEnabled),
                new XElement("ReferenceBodyDataSourceId", ReferenceBodyDataSourceId),
                new XElement("WindLinearVelocityDataSourceId", WindLinearVelocityDataSourceId),
                WindAngleCMinusO.ToXElement("WindAngleCMinusO"),
                GraphicsConfig.ToXElement("GraphicsConfig")
            );

            // The RowVersion attribute is left out when it is empty. On reload, line 468 then
            // turns it back into an empty string, not null.
            if (!string.IsNullOrEmpty(RowVersion))
                element.Add(new XAttribute("RowVersion", RowVersion));
            return element;
        }

        /// <summary>
        /// Update the configuration values from the specified XML.
        /// </summary>
        /// <param name="element">The XML element.</param>
        public void FromXElement(XElement element)
        {
            if (element == null) return;

            // Each missing element keeps the current value, so a partial XML only overrides what
            // it contains.
            Id = (Guid?)element.Element("Id") ?? Id;
            Name = (string)element.Element("Name") ?? Name;
            Description = (string)element.Element("Description") ?? Description;
            // Unlike the other fields, a missing RowVersion resets to empty rather than keeping
            // the old value, which marks the config as updated.
            RowVersion = (string)element.Attribute("RowVersion") ?? string.Empty;
            IsEnabled = (bool?)element.Element("IsEnabled") ?? IsEnabled;
            ReferenceBodyDataSourceId = (Guid?)element.Element("ReferenceBodyDataSourceId") ?? ReferenceBodyDataSourceId;
            WindLinearVelocityDataSourceId = (Guid?)element.Element("WindLinearVelocityDataSourceId") ?? WindLinearVelocityDataSourceId;
            // This relies on Angle providing an explicit conversion from XElement.
            WindAngleCMinusO = (Angle?)element.Element("WindAngleCMinusO") ?? WindAngleCMinusO;

            GraphicsConfig.FromXElement(element.Element("GraphicsConfig"));
        }

        /// <summary>
        /// Compares the specified object to this and determines if they are equal.
        /// </summary>
        /// <param name="other">The other instance to compare against.</param>
        /// <returns>True if the two objects are equal, false otherwise.</returns>
        public bool Equals(Config other)
        {
            // Two configs that differ only in RowVersion compare equal.
            if (other == null) return false;

            // ReSharper disable once PossibleUnintendedReferenceComparison
            if (this == other) return true;

            return Id.Equals(other.Id) &&
                   Name == other.Name &&
                   Description == other.Description &&
                   IsEnabled == other.IsEnabled &&
                   ReferenceBodyDataSourceId == other.ReferenceBodyDataSourceId &&
                   WindLinearVelocityDataSourceId == other.WindLinearVelocityDataSourceId &&
                   WindAngleCMinusO == other.WindAngleCMinusO &&
                   GraphicsConfig.Equals(other.GraphicsConfig);
        }
    }
}
