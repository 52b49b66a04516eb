using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Xml.Linq;
using ElleVo.Common.Extensions;
using Newtonsoft.Json;

namespace ElleVo.Ais.Models
{
    /// <summary>
    /// Represents global configuration that applies to all AIS targets (in asingle service entry)
    /// </summary>
    internal class AisServiceConfig : IEquatable<AisServiceConfig>
    {
        /// <summary>
        /// "--" is the row version of an unmodified default, so a fresh config does not count as
        /// updated.
        /// </summary>
        public const string DefaultState = "--";
        /// <summary>
        /// An empty row version is what IsUpdated reads as having local changes.
        /// </summary>
        public const string HasLocalChanges = "";

        #region CONSTRUCTORS

        /// <summary>
        /// Default configuration
        /// </summary>
        public AisServiceConfig()
        {
            RowVersion = DefaultState;
            DefaultAisLayerConfig = new AisLayerConfig();
            TargetGraphics = new List<AisTargetGraphicConfig>();
        }

        /// <summary>
        /// Copy configuration
        /// </summary>
        /// <param name="other"></param>
        public AisServiceConfig(AisServiceConfig other)
        {
            // The nested layer and target graphic configs are copied one by one, so editing the
            // copy leaves the source unchanged.
            RowVersion = other.RowVersion;
            DefaultAisLayerConfig = new AisLayerConfig(other.DefaultAisLayerConfig);
            TargetGraphics = new List<AisTargetGraphicConfig>(other.TargetGraphics.Select(i => new AisTargetGraphicConfig(i)));
        }

        #endregion //CONSTRUCTORS

        #region PUBLIC METHODS

        /// <summary>
        /// Serialize the data to an XML element
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public XElement ToXElement(XName name)
        {
            return new XElement(name,
                new XElement("RowVersion", RowVersion),
                DefaultAisLayerConfig.ToXElement("DefaultGraphics"),
                new XElement("TargetGraphics", TargetGraphics.Select(i => i.ToXElement("TargetGraphic"))));
        }

        /// <summary>
        /// Deserialize from an XML element
        /// </summary>
        /// <param name="element"></param>
        public void FromXElement(XElement element)
        {
            if (element == null) return;

            // A missing RowVersion element keeps the current value instead of clearing it, which
            // would flag local changes.
            RowVersion = (string)element.Element("RowVersion") ?? RowVersion;
            DefaultAisLayerConfig.FromXElement(element.Element("DefaultGraphics"));

            // Targets are replaced, not merged; with no TargetGraphics element the list ends up
            // empty.
            TargetGraphics.Clear();
            var targets = element.Element("TargetGraphics");
            if (targets != null)
                foreach (var i in targets.Elements("TargetGraphic"))
                    try
                    {
                        var target = new AisTargetGraphicConfig();
                        target.FromXElement(i);
                        TargetGraphics.Add(target);
                    }
                    catch (Exception ex)
                    {
                        Trace.WriteLine("Failed to AIS target graphic configuration: " + ex.Message);
                    }
        }

        #endregion //PUBLIC METHODS

        #region PUBLIC PROPERTIES

        /// <summary>
        /// The row version of the configuration
        /// </summary>
        public string RowVersion { get; set; }

        /// <summary>
        /// The uploaded state
        /// </summary>
        [JsonIgnore]
        public bool IsUpdated
        {
            // Null or empty both count as updated, so a row version read back as empty also
            // reports local changes.
            get { return string.IsNullOrEmpty(RowVersion); }
            set
            {
                // Setting false does nothing; only a new row version clears the updated state.
                if (value)
                    RowVersion = HasLocalChanges;
            }
        }

        /// <summary>
        /// Default AIS graphics
        /// </summary>
        public AisLayerConfig DefaultAisLayerConfig { get; set; }

        /// <summary>
        /// Special configuration is related to specific vessels
        /// </summary>
        public List<AisTargetGraphicConfig> TargetGraphics { get; set; }

        #endregion //PUBLIC PROPERTIES

        #region IEquatable

        public bool Equals(AisServiceConfig other)
        {
            if (other == null) return false;
            if (ReferenceEquals(this, other)) return true;

            // RowVersion is left out, so two configs that differ only in upload state compare
            // equal.
            return DefaultAisLayerConfig.Equals(other.DefaultAisLayerConfig)
                && TargetGraphics.EqualsAll(other.TargetGraphics);
        }

        #endregion //IEquatable

    } //end of class AisServiceConfig

} //end of namespace ElleVo.Ais.Models
