/*
 * Holds the settings for receiving IMCA telemetry: latency, whether sentence time is used, a
 * geographic CRS code, message auto-detection, stale-data rejection and a list of per-report
 * settings. The copy constructor copies the report list item by item, ToXElement and FromXElement
 * round-trip the settings through XML, and Equals compares every setting including the reports.
 * Description is copied and compared but never written to or read from XML, so after FromXElement
 * it keeps whatever value the instance already had.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

using ElleVo.Common.Extensions;
using ElleVo.Geodetics;

namespace ElleVo.IO.ImcaTelemetry.Models
{
    internal class ReceiveConfig : IEquatable<ReceiveConfig>
    {
        /// <summary>
        /// Starts with zero latency, the WGS84 CRS code, UseSentenceTime and AutoDetectMessages off
        /// and an empty report list; Description stays null and ShouldRejectStaleData false.
        /// </summary>
        public ReceiveConfig()
        {
            Latency = TimeSpan.Zero;

            UseSentenceTime = false;
            GeographicCrsCode = Geodesy.Instance.WGS84.CrsCode;
            AutoDetectMessages = false;

            Reports = new List<ReceiveReportConfig>();
        }

        public ReceiveConfig( ReceiveConfig other )
        {
            Latency = other.Latency;

            UseSentenceTime = other.UseSentenceTime;
            GeographicCrsCode = other.GeographicCrsCode;
            AutoDetectMessages = other.AutoDetectMessages;
            Description = other.Description;
            ShouldRejectStaleData = other.ShouldRejectStaleData;

            // Builds a new ReceiveReportConfig from each source item, so the two instances do not
            // share a list.
            Reports = new List<ReceiveReportConfig>( other.Reports.Select( i => new ReceiveReportConfig( i ) ) );
        }

        /// <summary>
        /// Writes a fixed Version attribute and the reports as a "Reports" array of "Report"
        /// elements, the names FromXElement reads back.
        /// </summary>
        public XElement ToXElement( XName name )
        {
            return new XElement( name,
                new XAttribute( "Version", "1.0" ),

                new XElement( "Latency", Latency ),

                new XElement( "UseSentenceTime", UseSentenceTime ),
                new XElement( "GeographicCrsCode", GeographicCrsCode ),
                new XElement( "AutoDetectMessages", AutoDetectMessages ),
                new XElement( "ShouldRejectStaleData", ShouldRejectStaleData ),

                Reports.ToArrayXElement( i => i.ToXElement( "Report" ), "Reports" ) );
        }

        public void FromXElement( XElement element )
        {
            // A null element leaves all settings untouched; below, each missing element casts to
            // null and the ?? keeps the current value.
            if ( element == null ) { return; }

            // Get the config data.
            //
            Latency = (TimeSpan?)element.Element( "Latency" ) ?? Latency;

            UseSentenceTime = (bool?)element.Element( "UseSentenceTime" ) ?? UseSentenceTime;
            GeographicCrsCode = (int?)element.Element( "GeographicCrsCode" ) ?? GeographicCrsCode;
            AutoDetectMessages = (bool?)element.Element( "AutoDetectMessages" ) ?? AutoDetectMessages;
            ShouldRejectStaleData = (bool?)element.Element( "ShouldRejectStaleData" ) ?? ShouldRejectStaleData;

            // Reports are replaced rather than merged, and items that Create returns as null are
            // skipped.
            Reports.Clear();
            foreach ( var item in element.Element( "Reports" ).FromArrayXElement( i => ReceiveReportConfig.Create( i ), "Report" ) )
            {
                if ( item == null ) { continue; }
                Reports.Add( item );
            }
        }

        public TimeSpan Latency { get; set; }

        public bool UseSentenceTime { get; set; }
        public int GeographicCrsCode { get; set; }
        public bool AutoDetectMessages { get; set; }
        public string Description { get; set; }
        public bool ShouldRejectStaleData { get; set; }

        public List<ReceiveReportConfig> Reports { get; set; }

        /// <summary>
        /// Description uses string ==, which compares contents; report equality is delegated to
        /// EqualsAll.
        /// </summary>
        public bool Equals( ReceiveConfig other )
        {
            // If parameter is null, return false. 
            if ( other == null )
            {
                return false;
            }

            // Optimization for a common success case. 
            if ( ReferenceEquals( this, other ) )
            {
                return true;
            }

            return
                this.Latency.Equals( other.Latency ) &&

                this.UseSentenceTime == other.UseSentenceTime &&
                this.GeographicCrsCode == other.GeographicCrsCode &&
                this.AutoDetectMessages == other.AutoDetectMessages &&
                this.Description == other.Description &&
                this.ShouldRejectStaleData == other.ShouldRejectStaleData &&

                Reports.EqualsAll( other.Reports );
        }
    }
}
