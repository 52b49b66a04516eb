/*
 * Pairs a condition string with the AlarmResults it triggers, and takes its Id, name and
 * description from the source passed in. A sequence number orders it among its siblings. It
 * serializes to one element whose Condition and Sequence attributes and Results child sit
 * alongside the name data.
 */
using System;
using System.Xml.Linq;

using ElleVo.Common;
using ElleVo.Common.Extensions;
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;

namespace ElleVo.Alarm.Models
{
   internal class ConditionResult : IXSerializable, ISequencedObject, IUniqueName
   {
      public ConditionResult(IUniqueName source)
      {
         Condition = string.Empty;
         Results = new AlarmResults();

         Id = source.Id;
         Name = source.Name;
         Description = source.Description;
      }

      public ConditionResult(IUniqueName source, XElement element)
         : this(source)
      {
         FromXElement(element);
      }

      public XElement ToXElement(XName name)
      {
         // The identity attributes come from the UniqueName helper; FromXElement does not read
         // them back, because they come from the source in the constructor.
         XElement element = UniqueName.ToXElement(name, this);
         element.Add(
            new XAttribute("Condition", Condition ?? string.Empty),
            new XAttribute("Sequence", SequenceNumber),
            Results.ToXElement("Results"));
         
        return element;
      }

      public void FromXElement(XElement element)
      {
         SequenceNumber = element.GetAttributeValue<int>("Sequence");
         Condition = element.GetAttributeValue<string>("Condition");
         // If there is no Results child, AlarmResults.FromXElement returns at once and the default
         // results stay.
         Results.FromXElement( element.Element("Results"));
      }

      public Guid Id { get; set; }
      public string Name { get; set; }
      public string Description { get; set; }
      public int SequenceNumber { get; set; }

      public string Condition { get; set; }
      public AlarmResults Results { get; set; }
   }
}
