/*
 * Keeps a time-series monitor's value limits, 0 and NaN by default, and carries them through XML
 * and through the config object, on top of what the base monitor already handles.
 */
using System.Xml.Linq;
using ElleVo.Common.Events;
using ElleVo.Common.ViewModel;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.QcWidgets.Models
{
	internal class BarChartMonitor : TimeSeriesMonitor
	{
		public double MinimumValue { get; set; }
		public double MaximumValue { get; set; }

		public BarChartMonitor()
		{
			Title = "Bar Chart";
			MinimumValue = 0;
			MaximumValue = double.NaN;
			ShowLegend = false;
		}

		public override XElement ToXElement(XName name)
		{
			var element = base.ToXElement(name);
			element.Add(new XElement("MinimumValue", MinimumValue));
			element.Add(new XElement("MaximumValue", MaximumValue));
			return element;
		}

		public override void FromXElement(XElement element)
		{
			base.FromXElement(element);

			// A missing element casts to null and keeps the current value. NaN survives the round
			// trip because XElement writes and reads doubles with XmlConvert.
			MinimumValue = (double?)element.Element("MinimumValue") ?? MinimumValue;
			MaximumValue = (double?)element.Element("MaximumValue") ?? MaximumValue;
		}

		public override TimeSeriesMonitorConfig GetConfig()
		{
			return new BarChartMonitorConfig(base.GetConfig())
			{
				MinimumValue = MinimumValue,
				MaximumValue = MaximumValue
			};
		}

		public void SetConfig(BarChartMonitorConfig config)
		{
			MinimumValue = config.MinimumValue;
			MaximumValue = config.MaximumValue;

			base.SetConfig(config);
		}
	}
}
