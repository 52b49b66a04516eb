/*
 * Holds the settings for a threshold calculation on elevation observations: two output position
 * source ids, an elevation threshold, an elevation data provider config and an optional custom
 * accuracy. The constructors fill in defaults, and UpdateFrom copies every setting except Id from
 * another instance. ToXElement and FromXElement write and read the same child element names.
 * Equality compares Id and every setting.
 */
using System;
using System.Xml.Linq;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.Calculations.Models
{
    public class ThresholdCalculationConfig : IEquatable<ThresholdCalculationConfig>
    {
        /// <summary>
        /// Sets the defaults that a copy or an XML load starts from: a 20 m threshold, empty output
        /// source ids, no accuracy override and a custom accuracy of 1.0.
        /// </summary>
        public ThresholdCalculationConfig( Guid id )
        {
            this.Id = id;
            this.Name = "Treshold Calculation";
            this.Description = string.Empty;

            this.OutputPositionSourceAId = Guid.Empty;
            this.OutputPositionSourceBId = Guid.Empty;

            this.ElevationThreshold = Length.FromMetres( 20.0 );
            // The converter lambda turns each ElevationObservation into a nullable Length through
            // an explicit cast; the constant and C-minus-O values start as Length.Empty.
            this.ElevationConfig = new ObservationDataProviderExConfig< ElevationObservation, Length >
                ( element => ( Length? )element )
                {
                    ConstantValue = Length.Empty, CMinusO = Length.Empty
                };

            this.OverrideAccuracy = false;
            this.CustomAccuracy = Length.FromProjected2D( 1.0 );
        }

        /// <summary>
        /// Chains to the Id constructor so the copy keeps the other's Id, because UpdateFrom never
        /// copies Id.
        /// </summary>
        public ThresholdCalculationConfig( ThresholdCalculationConfig other )
            : this( other.Id )
        {
            this.UpdateFrom( other );
        }

        public void UpdateFrom( ThresholdCalculationConfig config )
        {
            this.Name = config.Name;
            this.Description = config.Description;

            this.OutputPositionSourceAId = config.OutputPositionSourceAId;
            this.OutputPositionSourceBId = config.OutputPositionSourceBId;

            this.ElevationThreshold = config.ElevationThreshold;

            // Builds a new provider config from the other one rather than assigning its reference,
            // so later in-place changes such as FromXElement on one instance do not reach the
            // other.
            this.ElevationConfig = new ObservationDataProviderExConfig< ElevationObservation, Length >( config.ElevationConfig );

            this.OverrideAccuracy = config.OverrideAccuracy;
            this.CustomAccuracy = config.CustomAccuracy;
        }

        public XElement ToXElement( XName name )
        {
            // The Type attribute is written for whoever reads the element; FromXElement here
            // neither reads it nor reads Id.
            var element = new XElement( name,
                new XAttribute( "Type", ThresholdCalculation.CalculationType )
            );

            element.Add( new XElement( "OutputPositionSourceAId", this.OutputPositionSourceAId ) );
            element.Add( new XElement( "OutputPositionSourceBId", this.OutputPositionSourceBId ) );

            element.Add( this.ElevationConfig.ToXElement( "ElevationConfig" ) );

            // ElevationThreshold is stored under the element name "Threshold", which FromXElement
            // reads back.
            element.Add( this.ElevationThreshold.ToXElement( "Threshold" ) );

            element.Add( new XElement( "Id", this.Id ) );
            element.Add( new XElement( "Name", this.Name ) );
            element.Add( new XElement( "Description", this.Description ) );
            element.Add( new XElement( "OverrideAccuracy", this.OverrideAccuracy ) );
            element.Add( this.CustomAccuracy.ToXElement( "CustomAccuracy" ) );

            return element;
        }

        public void FromXElement( XElement element )
        {
            // A missing or empty source id element becomes Guid.Empty through the nullable cast.
            this.OutputPositionSourceAId = (Guid?)element.Element( "OutputPositionSourceAId" ) ?? Guid.Empty;
            this.OutputPositionSourceBId = (Guid?)element.Element( "OutputPositionSourceBId" ) ?? Guid.Empty;

            // Loads into the existing ElevationConfig instance in place instead of replacing it.
            this.ElevationConfig.FromXElement( element.Element( "ElevationConfig" ) );

            // Passes the current threshold as the second argument, next to the parsed element.
            this.ElevationThreshold = new Length(
                element.Element( "Threshold" ), this.ElevationThreshold );

            // The explicit string conversion of a missing element gives null, so Name and
            // Description become null when their elements are absent.
            this.Name = (string)element.Element( "Name" );
            this.Description = (string)element.Element( "Description" );

            // A missing OverrideAccuracy element keeps the value already set, false after
            // construction.
            this.OverrideAccuracy = (bool?)element.Element( "OverrideAccuracy" ) ?? this.OverrideAccuracy;
            this.CustomAccuracy = new Length(
                element.Element( "CustomAccuracy" ), this.CustomAccuracy );
        }


        public Guid Id { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public Guid OutputPositionSourceAId { get; set; }

        public Guid OutputPositionSourceBId { get; set; }

        public ObservationDataProviderExConfig< ElevationObservation, Length > ElevationConfig { get; set; }

        public Length ElevationThreshold { get; set; }

        public bool OverrideAccuracy { get; set; }

        public Length CustomAccuracy { get; set; }


        public bool Equals( ThresholdCalculationConfig other )
        {
            if ( other == null )
            {
                return false;
            }
            if ( ReferenceEquals( this, other ) )
            {
                return true;
            }
            // Id is part of equality, so two configs with the same settings but different ids are
            // not equal.
            return this.Id.Equals( other.Id )
                   && this.Name == other.Name
                   && this.Description == other.Description
                   && this.OutputPositionSourceAId == other.OutputPositionSourceAId
                   && this.OutputPositionSourceBId == other.OutputPositionSourceBId
                   && this.ElevationConfig.Equals( other.ElevationConfig )
                   && this.CustomAccuracy == other.CustomAccuracy
                   && this.OverrideAccuracy == other.OverrideAccuracy
                   && this.ElevationThreshold == other.ElevationThreshold;
        }

        public override bool Equals( object obj )
        {
            if ( obj == null )
            {
                return false;
            }
            if ( ReferenceEquals( this, obj ) )
            {
                return true;
            }
            // Requires the exact runtime type, so an instance of a derived type never equals a
            // base instance here.
            if ( obj.GetType() != this.GetType() )
            {
                return false;
            }
            return this.Equals( ( ThresholdCalculationConfig )obj );
        }
    }
}
