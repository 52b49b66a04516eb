/*
 * A display item with no label that holds unit, format-list and format choices but does nothing on
 * the evaluate and render passes.
 */
using System.Xml.Linq;
using Caliburn.Micro;
using ElleVo.Common.Units;

namespace ElleVo.BigTextView.ViewModels
{
	public class TextDisplayHeader : TextDisplayItem
	{
		public TextDisplayHeader(string label)
		{
			this.label = label;
			Units = new BindableCollection<Unit>();
			AvailableFormats = new BindableCollection<string>();
		}

		/// <summary>
		/// Only the label constructor creates Units and AvailableFormats. After loading from XML
		/// both are null, and UseDefault, SelectedUnit and Format keep their type defaults.
		/// </summary>
		internal TextDisplayHeader(XElement element) : base(element)
		{
		}

		public override void EvaluateDisplay(System.TimeSpan systemTime, System.TimeSpan? windowLevelTimeoutOverride)
		{
		}

		public override void RenderDisplay(System.TimeSpan systemTime, System.TimeSpan? windowLevelTimeoutOverride)
		{
		}

		public override bool HasLabel { get { return false; } }
		
		public bool UseDefault { get; set; }
		
		public BindableCollection<Unit> Units { get; set; }
		public Unit SelectedUnit { get; set; }
		public BindableCollection<string> AvailableFormats { get; set; }
		public string Format { get; set; }
	}
}
