/*
 * Holds two on/off actions for an alarm result, showing a message box and logging, and round-trips
 * them as boolean attributes on one XML element. Both default to false, and FromXElement ignores a
 * null element, so building from a missing element keeps those defaults.
 */
using System.Xml.Linq;
using ElleVo.Common.Extensions;
using ElleVo.Common.Interfaces;

namespace ElleVo.Alarm.Models
{
	class ResultActions : IResultActions
	{
		public ResultActions()
		{
			LogAlarm = false;
			DisplayMessageBox = false;
		}

		public ResultActions(XElement element): this()
		{
			FromXElement(element);
		}

		public XElement ToXElement(XName name)
		{
			return new XElement(
				name,
				new XAttribute("DisplayMessageBox", DisplayMessageBox),
				new XAttribute("LogAlarm", LogAlarm)
			);
		}

		public void FromXElement(XElement element)
		{
			if (element == null)
				return;

			DisplayMessageBox = element.GetAttributeValue<bool>("DisplayMessageBox");
			LogAlarm = element.GetAttributeValue<bool>("LogAlarm");
		}
		
		public bool DisplayMessageBox { get; set; }
		public bool LogAlarm { get; set; }
	}
}
