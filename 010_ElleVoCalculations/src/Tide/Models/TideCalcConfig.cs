/*
 * Settings for the tide calculation: a name, the COG height above the keel, and the configs of the
 * two elevation providers for draft and COG elevation. The settings can be copied, written to and
 * read from XML, and compared by value.
 */
using System;
using System.Xml.Linq;
using ElleVo.Common.Units;

namespace ElleVo.Calculations.Tide.Models
{
    #region TideCalcConfig

    internal class TideCalcConfig : IEquatable<TideCalcConfig>
    {
        /// <summary>
        /// Defaults: both providers fall back to an Invalid constant with an Empty C-O correction,
        /// and CogAboveKeel is Empty.
        /// </summary>
        public TideCalcConfig()
        {
            Name = "Tide";
            CogAboveKeel = Length.Empty;
            
            // Each observation is turned into its value by a cast to Length?.
            CogElevationProviderConfig = new NavViewCore.Observations.ObservationDataProviderExConfig<NavViewCore.Observations.ElevationObservation, Length>(e => (Length?)e)
            {
                ConstantValue = Length.Invalid,
                CMinusO = Length.Empty
            };

            DraftProviderConfig = new NavViewCore.Observations.ObservationDataProviderExConfig<NavViewCore.Observations.ElevationObservation, Length>(e => (Length?)e)
            {
                ConstantValue = Length.Invalid,
                CMinusO = Length.Empty
            };
        }

        /// <summary>
        /// Builds new provider config objects from the other's, so the copy does not share those
        /// instances with the original.
        /// </summary>
        public TideCalcConfig(TideCalcConfig other)
        {
            Name = other.Name;
            CogAboveKeel = other.CogAboveKeel;
            DraftProviderConfig = new NavViewCore.Observations.ObservationDataProviderExConfig<NavViewCore.Observations.ElevationObservation, Length>(other.DraftProviderConfig);
            CogElevationProviderConfig = new NavViewCore.Observations.ObservationDataProviderExConfig<NavViewCore.Observations.ElevationObservation, Length>(other.CogElevationProviderConfig);
        }
        public XElement ToXElement(XName name)
        {
            return new XElement(name,
                new XElement("Name", Name),
                CogAboveKeel.ToXElement("CogAboveKeel"),
                DraftProviderConfig.ToXElement("DraftProviderConfig"),
                CogElevationProviderConfig.ToXElement("CogElevationProviderConfig"));
        }

        /// <summary>
        /// A null element leaves everything unchanged. A missing Name element yields a null name,
        /// and CogAboveKeel is built with the current value passed as the second argument.
        /// </summary>
        public void FromXElement(XElement element)
        {
            if (element == null)
                return;

            Name = (string)element.Element("Name");
            CogAboveKeel = new Length(element.Element("CogAboveKeel"), CogAboveKeel);
            DraftProviderConfig.FromXElement(element.Element("DraftProviderConfig"));
            CogElevationProviderConfig.FromXElement(element.Element("CogElevationProviderConfig"));
        }

        public string Name { get; set; }
        public Length CogAboveKeel { get; set; }
        public NavViewCore.Observations.ObservationDataProviderExConfig<NavViewCore.Observations.ElevationObservation, Length> DraftProviderConfig { get; set; }
        public NavViewCore.Observations.ObservationDataProviderExConfig<NavViewCore.Observations.ElevationObservation, Length> CogElevationProviderConfig { get; set; }
        /// <summary>
        /// Null is never equal; otherwise all four settings must match, with the provider configs
        /// compared by their own Equals.
        /// </summary>
        public bool Equals(TideCalcConfig other)
        {
            if (other == null) return false;

            return Name == other.Name && CogAboveKeel == other.CogAboveKeel && DraftProviderConfig.Equals(other.DraftProviderConfig) && CogElevationProviderConfig.Equals(other.CogElevationProviderConfig);
        }
    }

    #endregion
}
