/*
 * Holds the transmit settings: an enable flag, an output interval, a geographic CRS code and a
 * list of per-report configs. It provides defaults, a deep copy, XML writing and reading, and
 * value equality. FromXElement updates an existing instance in place, keeping the current value
 * for any element the XML lacks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using ElleVo.Common.Extensions;
using ElleVo.Geodetics;

namespace ElleVo.IO.ImcaTelemetry.Models
{
   internal class TransmitConfig :IEquatable<TransmitConfig>
   {

      /// <summary>
      /// Lower and upper bounds for the output interval: 0.1 second and one day.
      /// </summary>
      public static readonly TimeSpan MinOutputInterval = TimeSpan.FromSeconds(0.1);
      public static readonly TimeSpan MaxOutputInterval = TimeSpan.FromDays(1);

      public TransmitConfig()
      {
         // Defaults are disabled, a 5-second interval, WGS84 and no reports.
         IsEnabled              = false;
         OutputInterval         = TimeSpan.FromSeconds(5);
         GeographicCrsCode      = Geodesy.Instance.WGS84.CrsCode;
         Reports      = new List<TransmitReportConfig>();
      }

      public TransmitConfig(TransmitConfig other)
      {
         IsEnabled              = other.IsEnabled;
         OutputInterval         = other.OutputInterval;
         GeographicCrsCode      = other.GeographicCrsCode;
         // Each report is copied through its copy constructor.
         Reports      = new List<TransmitReportConfig>(other.Reports.Select(i=>new TransmitReportConfig(i)));
      }

      public XElement ToXElement(XName name)
      {
         // Every setting is written as a child element, and the reports are nested under "Reports"
         // as "Report" elements.
         var element =  new XElement(name,
                                    new XElement("IsEnabled", IsEnabled),
                                    new XElement("OutputInterval", OutputInterval),
                                    new XElement("GeographicCrsCode", GeographicCrsCode),
                                    Reports.ToArrayXElement(m=>m.ToXElement("Report"), "Reports"));
         return element;
      }

      public void FromXElement(XElement element)
      {
         // A null element leaves every setting unchanged.
         if (element == null) return;

         // A missing element keeps the current value through the null-coalescing fallback.
         IsEnabled     = (bool?)element.Element("IsEnabled") ?? IsEnabled;
         OutputInterval = (TimeSpan?)element.Element("OutputInterval") ?? OutputInterval;
         GeographicCrsCode = (int?)element.Element("GeographicCrsCode") ?? GeographicCrsCode;
         // Reports are always replaced rather than merged once an element is given.
         Reports.Clear();

         var reports = element.Element("Reports").FromArrayXElement(TransmitReportConfig.Create, "Report");
         foreach (var report in reports)
         {
            // Null results from TransmitReportConfig.Create are dropped.
            if(report != null) Reports.Add(report);
         }
      }

      public bool IsEnabled { get; set; }
      public TimeSpan OutputInterval { get; set; }
      public int GeographicCrsCode { get; set; }
      public List<TransmitReportConfig> Reports { get; set; }

      public bool Equals(TransmitConfig other)
      {
         if (other == null) return false;
         if (ReferenceEquals(this, other)) return true;

         // Compares the scalar settings directly and the report lists with EqualsAll.
         return IsEnabled == other.IsEnabled &&
                OutputInterval == other.OutputInterval &&
                GeographicCrsCode == other.GeographicCrsCode &&
                Reports.EqualsAll(other.Reports);
      }
   }
}
