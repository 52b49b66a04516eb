/*
 * Holds the identity of one receive report, its Id and Descriptor, together with its
 * auxiliary-data settings. Instances are built from XML, created for an auto-detected descriptor,
 * or deep-copied, and they can be written back to XML. Equality compares all three properties.
 */
using System;
using System.Xml.Linq;
using ElleVo.Common.Helpers;
using ElleVo.NavViewCore.DataToObs.Models;

namespace ElleVo.IO.ImcaTelemetry.Models
{
   internal class ReceiveReportConfig :IEquatable<ReceiveReportConfig>
   {
      public static ReceiveReportConfig Create(XElement element)
      {
         // A child element takes precedence over an attribute of the same name; if both are
         // missing, a fresh Guid is used, so the resulting Id is never empty.
         var id = (Guid?)element.Element("Id")   ?? (Guid?)element.Attribute("Id")   ?? Guid.NewGuid();
         // The XML fallback name is "Vessel", while the constructor default is "Vehicle".
         var descriptor = (string)element.Element("Name") ?? (string)element.Attribute("Name") ?? "Vessel";
         var genericStrategyConfig = new GenericStrategyConfig(element.Element("GenericStrategyConfig"));

         return new ReceiveReportConfig(id)
         {
            Descriptor = descriptor,
            GenericStrategyConfig = genericStrategyConfig
         };
      }

      /// <summary>
      /// Every call gets a new random Id, so two configs made for the same descriptor are not
      /// equal.
      /// </summary>
      public static ReceiveReportConfig CreateForDescriptor(string descriptor)
      {
         return new ReceiveReportConfig(Guid.NewGuid())
         {
            Descriptor = descriptor
         };
      }

      public ReceiveReportConfig() :this(Guid.NewGuid())
      {
      }

      public ReceiveReportConfig(Guid id)
      {
         Id = id;
         Descriptor = "Vehicle";
         GenericStrategyConfig = new GenericStrategyConfig();
      }

      /// <summary>
      /// The Id and Descriptor are copied and GenericStrategyConfig is copied through its copy
      /// constructor.
      /// </summary>
      public ReceiveReportConfig(ReceiveReportConfig other)
         :this(other.Id)
      {
         Id = other.Id;
         Descriptor = other.Descriptor;
         GenericStrategyConfig = new GenericStrategyConfig(other.GenericStrategyConfig);
      }

      public XElement ToXElement(XName name)
      {
         // Id and Name are written as attributes, which Create reads as its second choice.
         var element = new XElement(name,
                                    new XAttribute("Id", Id),
                                    new XAttribute("Name", Descriptor),
                                    GenericStrategyConfig.ToXElement("GenericStrategyConfig"));
         return element;
      }

      public Guid Id { get; set; }
      public string Descriptor { get; set; }
      public GenericStrategyConfig GenericStrategyConfig { get; set; }

      public bool Equals(ReceiveReportConfig other)
      {
         // A null argument returns false, and the same instance returns true without comparing
         // fields.
         if (other == null) return false;
         if(ReferenceEquals(this, other)) return true;

         return Id.Equals(other.Id) &&
                Descriptor == other.Descriptor &&
                GenericStrategyConfig.Equals(other.GenericStrategyConfig);
      }
   }
}
