/*
 * A typed display property that turns the item's latest T value into text. The formatter comes
 * from the item's default or from the selected unit and format. EvaluateDisplay reformats only
 * when the data's timestamp changes, and RenderDisplay then publishes the text and updates the
 * item's stale status.
 */
using System;
using System.Xml.Linq;
using ElleVo.BigTextView.Models;
using ElleVo.Common.Units;
using ElleVo.Common.ViewModel;

namespace ElleVo.BigTextView.ViewModels
{
	public class TextDisplayProperty<T> : TextDisplayProperty
	{
		private TextItem<T> TypedTextItem
		{
			get { return (TextItem<T>) TextItem; }
		}

		public TextDisplayProperty(string label, TextItem<T> item) : base(label, item)
		{
			// The base constructor has already set Format, which led to UpdateUnitFormat and a
			// unit-based formatter; this line then replaces it with the item default.
			toString = item.DefaultToString;
		}

		/// <summary>
		/// toString is set only through the virtual UpdateUnitFormat or SetDefault calls made while
		/// the base constructor runs.
		/// </summary>
		public TextDisplayProperty(XElement element, TextItem item) : base(element, item)
		{
		}

		protected override void UpdateUnitFormat(Unit unit, string format)
		{
			base.UpdateUnitFormat(unit, format);
			UpdateToString(UnitStringConverter.GetUnitStringConverter<T>(SelectedUnit, Format));
		}

		public void UpdateToString(Func<T, string> newTtoString)
		{
			toString = newTtoString;
		}

		protected override void SetDefault()
		{
			base.SetDefault();
			toString = TypedTextItem.DefaultToString;
		}

		private Func<T, string> toString;
		private TimeSpan lastSystemTime;
		private string display;

		public override void EvaluateDisplay(TimeSpan systemTime, TimeSpan? windowLevelTimeoutOverride)
		{
			base.EvaluateDisplay(systemTime, windowLevelTimeoutOverride);
			var dataTime = TypedTextItem.GetData();
			if (dataTime == null)
			{
				return;
			}
			// Samples whose timestamp has not changed are skipped, so a formatter changed through
			// UpdateToString takes effect only at the next new sample.
			if (dataTime.SystemTime == lastSystemTime || toString == null)
			{
				return;
			}
			lastSystemTime = dataTime.SystemTime;
			try
			{
				display = toString(dataTime.Data);
			}
			catch (Exception)
			{
				// A formatter that throws produces fixed marker text instead of stopping the
				// refresh.
				display = "INVALID FORMAT";
			}
		}

		public override void RenderDisplay(TimeSpan systemTime, TimeSpan? windowLevelTimeoutOverride)
		{
			DisplayValue = display;
			// The property's own Timeout is used only when UseTimeout is on; otherwise the
			// window-level value, which may be null, is passed on.
			var timeoutToUse = UseTimeout ? Timeout : windowLevelTimeoutOverride;
			TypedTextItem.UpdateStaleStatus(systemTime, timeoutToUse);
		}
	}
}
