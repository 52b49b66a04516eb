/*
 * Holds a confidence level as an option plus its scale factor and percentage, with display
 * strings, XML round-tripping and value equality. The XML form keeps only the option, and loading
 * rebuilds the other two values through ConfidenceLevels.Create.
 */
using System;
using System.ComponentModel;

using System.Xml.Linq;
using ElleVo.Common.Extensions;
using ElleVo.Common;

namespace ElleVo.Common {
   public class ConfidenceLevel {

      public ConfidenceLevel() {
         // Same TwoD39 option that the XML constructor falls back to when the attribute is absent.
         Confidence = ConfidenceLevelOptions.TwoD39;
         ScaleFactor = ConfidenceLevels.K_2D_39;
         Percentage = 39.34;
      }

      public ConfidenceLevel( ConfidenceLevelOptions confidence, double scaleFactor, double percentage ) {
         Confidence = confidence;
         ScaleFactor = scaleFactor;
         Percentage = percentage;
      }

      /// <summary>
      /// This constructor does not chain to the default one, so a null element or a null Create
      /// result leaves the enum at zero and both numbers at 0.
      /// </summary>
      public ConfidenceLevel( XElement element ) {
         if ( element != null ) {
            var cl = ConfidenceLevels.Create( element.GetAttributeValue<ConfidenceLevelOptions>( "Confidence", ConfidenceLevelOptions.TwoD39 ) );
            if ( cl != null ) {
               Confidence = cl.Confidence;
               ScaleFactor = cl.ScaleFactor;
               Percentage = cl.Percentage;
            }
         }
      }

      public ConfidenceLevelOptions Confidence { get; private set; }
      public double ScaleFactor { get; private set; }
      public double Percentage { get; private set; }
      /// <summary>
      /// A Percentage of 39.34 gives "39.34%", and Description then reads "39.34% / " followed by
      /// SigmaString.
      /// </summary>
      public string ConfidenceString { get { return string.Format( "{0}%", Percentage ); } }
      public string SigmaString { get { return string.Format( "{0}σ", ScaleFactor ); } }
      public string Description { get { return string.Format( "{0} / {1}", ConfidenceString, SigmaString ); } }

      public XElement ToXElement( XName name ) {
         return new XElement( name, new XAttribute( "Confidence", this.Confidence ) );
      }

      public static bool operator ==( ConfidenceLevel left, ConfidenceLevel right ) {
         // Two nulls are the same reference, so they compare equal here.
         if ( Object.ReferenceEquals( left, right ) ) {
            return true;
         }
         if ( (object)left == null || (object)right == null ) {
            return false;
         }
         return left.Equals( right );
      }

      public static bool operator !=( ConfidenceLevel left, ConfidenceLevel right ) {
         return !( left == right );
      }

      public bool Equals( ConfidenceLevel other ) {
         return ( this.ScaleFactor == other.ScaleFactor
            && this.Percentage == other.Percentage
            && this.Confidence == other.Confidence );
      }

      public override bool Equals( object obj ) {
         if ( obj is ConfidenceLevel ) {
            return Equals( (ConfidenceLevel)obj );
         } else {
            // Object's Equals is reference equality, so this returns false for other types.
            return base.Equals( obj );
         }
      }

      /// <summary>
      /// Hashing only Confidence agrees with Equals, because equal instances always share
      /// Confidence.
      /// </summary>
      public override int GetHashCode() {
         return Confidence.GetHashCode();
      }

   }
}
