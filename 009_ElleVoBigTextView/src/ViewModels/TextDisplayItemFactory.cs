/*
 * Builds a TextDisplayItem from an XElement according to its Type attribute. Any type starting
 * with "TextDisplayProperty" resolves against the Guid lookup of available items. Other types
 * throw, and a missing attribute makes StartsWith throw.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using ElleVo.BigTextView.Models;

namespace ElleVo.BigTextView.ViewModels
{
    public static class TextDisplayItemFactory
    {
		public static TextDisplayItem Create(XElement element, ILookup<Guid, TextItem> availableItems)
		{
			string type = (string)element.Attribute("Type");
			switch (type)
			{
				case "TextDisplayHeader": 
					return new TextDisplayHeader(element);

				case "FixedData":
					return new FixedData(element);

				default:
					if(type == "TextDisplayProperty" || type.StartsWith("TextDisplayProperty"))
						return TextDisplayProperty.Create(element, availableItems);

					else throw new ArgumentOutOfRangeException(type);
			}
		}
	}
}
