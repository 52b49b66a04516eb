/*
 * A display item that carries a plain string Value next to the shared label and style. Value is
 * read from a Value attribute, written back only when it is set, and the evaluate and render
 * passes do nothing.
 */
using System.Xml.Linq;

namespace ElleVo.BigTextView.ViewModels
{
	internal class FixedData : TextDisplayItem
	{
		/// <summary>
		/// The XML constructor is the only path that reads Value; after this constructor Value
		/// stays null.
		/// </summary>
		public FixedData(string label)
		{
			this.label = label;
		}

		internal FixedData(XElement element) : base(element)
		{
			if (element != null)
			{
				Value = (string)element.Attribute("Value");
			}
		}

		public override XElement ToXElement(XName name)
		{
			var element = base.ToXElement(name);
			// XAttribute throws on a null value, so the attribute is only written when Value is set.
			if (Value != null)
			{
				element.Add(new XAttribute("Value", Value));
			}

			return element;
		}

		public override void EvaluateDisplay(System.TimeSpan systemTime, System.TimeSpan? windowLevelTimeoutOverride)
		{
		}

		public override void RenderDisplay(System.TimeSpan systemTime, System.TimeSpan? windowLevelTimeoutOverride)
		{
		}

		public string Value { get; set; }
	}
}
