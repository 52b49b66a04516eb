using System;
using System.Xml.Linq;
using ElleVo.Common.Helpers;

namespace ElleVo.QcWidgets.Models
{
	internal abstract class QcObservationMonitor<T> : QcObservationMonitor where T : NavViewCore.Observations.Observation
	{
		protected QcObservationMonitor()
		{
		}
	}

	internal abstract class QcObservationMonitor
	{
		public abstract void Initialize();
		public abstract void Cleanup();

		#region ShowLegend Property

		/// <summary>
		/// gets or sets a value indicating whether a legend should be displayed
		/// </summary>
		public bool ShowLegend { get; set; }

		#endregion

		#region BufferDuration Property

		/// <summary>
		/// This constant is not read in the code shown.
		/// </summary>
		private const int DefaultCapacity = 60;

		public static TimeSpan MinBufferDuration = TimeSpan.FromSeconds(1);
		public static TimeSpan MaxBufferDuration = TimeSpan.FromMinutes(60);

		private TimeSpan bufferDuration;

		/// <summary>
		/// Gets or sets the <see cref="TimeSpan"/> that determines how much data is kept for the monitor
		/// </summary>
		public TimeSpan BufferDuration
		{
			get => bufferDuration;
			// Out-of-range values are clamped, not rejected, to between one second and sixty
			// minutes; for example two hours becomes sixty minutes.
			set => bufferDuration = MathHelpers.Clamp(value, MinBufferDuration, MaxBufferDuration);
		}

		#endregion

		#region ShowTable Property

		/// <summary>
		/// gets or sets a value indicating whether a table should be displayed
		/// </summary>
		public bool ShowTable { get; set; }

		#endregion

		protected QcObservationMonitor()
		{
			ShowLegend = true;
			ShowTable = true;
			// Goes through the setter, so the default is clamped too.
			BufferDuration = TimeSpan.FromSeconds(30);
		}

		#region Serialization

		public virtual XElement ToXElement(XName name)
		{
			return new XElement(name,
				new XElement("ShowLegend", ShowLegend),
				new XElement("ShowTable", ShowTable),
				new XElement("BufferDuration", BufferDuration));
		}

		/// <summary>
		/// A missing or unparsable-as-null element keeps the current value.
		/// </summary>
		public virtual void FromXElement(XElement element)
		{
			if (element == null) { return; }
			{
				BufferDuration = (TimeSpan?)element.Element("BufferDuration") ?? BufferDuration;
				ShowLegend = (bool?)element.Element("ShowLegend") ?? ShowLegend;
				ShowTable = (bool?)element.Element("ShowTable") ?? ShowTable;
			}
		}

		#endregion
	}
}
