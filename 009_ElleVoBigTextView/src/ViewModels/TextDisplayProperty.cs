/*
 * A display property bound to one TextItem that lets the user override the item's unit and format
 * and saves those choices and a timeout through XML. Create picks the typed subclass that matches
 * the item's generic arguments. Setting SelectedUnit refills AvailableFormats and resets Format.
 * Setting Format calls the virtual UpdateUnitFormat so the typed subclass rebuilds its formatter.
 * UseDefault switches between that path and SetDefault. The non-generic form simply copies the
 * item's DisplayValue on render.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using Caliburn.Micro;
using ElleVo.BigTextView.Models;
using ElleVo.Common;
using ElleVo.Common.Commands;
using System.Collections.Generic;
using System.Windows.Input;
using ElleVo.Common.Extensions;
using ElleVo.Common.Units;
using System.Globalization;

namespace ElleVo.BigTextView.ViewModels
{
	public class TextDisplayProperty : TextDisplayItem
	{
		/// <summary>
		/// For an item whose runtime type is TextItem&lt;double&gt;, reflection builds
		/// TextDisplayProperty&lt;double&gt;. Only runtime types that are generic themselves take
		/// this path; any other item type gets the plain class.
		/// </summary>
		public static TextDisplayProperty Create(string label, TextItem item)
		{
			var type = item.GetType();
			if (type.IsGenericType)
			{
				var args = type.GetGenericArguments();
				return Activator.CreateInstance(typeof(TextDisplayProperty<>).MakeGenericType(args), label, item) as TextDisplayProperty;
			}
			else
			{
				return new TextDisplayProperty(label, item);
			}
		}

		public static TextDisplayProperty Create(XElement element, ILookup<Guid, TextItem> availableItems)
		{
			// A missing Id attribute makes the Guid cast throw. An Id with no matching item
			// returns null, and the caller receives no property.
			var textItem = availableItems[(Guid) element.Attribute("Id")].FirstOrDefault();
			if (textItem == null)
			{
				return null;
			}
			
			var type = textItem.GetType();
			if (type.IsGenericType)
			{
				var args = type.GetGenericArguments();
				return Activator.CreateInstance(typeof(TextDisplayProperty<>).MakeGenericType(args),
				                                element, textItem) as TextDisplayProperty;
			}
			else
			{
				return new TextDisplayProperty(element, textItem);
			}
		}

		private bool useDefault;
		private Unit selectedUnit;
		private string format;
		private bool useTimeout;
		private TimeSpan timeout;
		protected string displayValue;
		private RelayCommand configureItemCommand;

		/// <summary>
		/// AvailableFormats and Units must exist before SelectedUnit and Format are assigned,
		/// because their setters fill and use them.
		/// </summary>
		protected TextDisplayProperty(string label, TextItem item)
		{
			if (item == null)
			{
				throw new ArgumentNullException();
			}
			this.label = label;
			TextItem = item;
			AvailableFormats = new BindableCollection<string>();
			Units = new BindableCollection<Unit>();
			SelectedUnit = item.Unit;
			Format = item.Format;
			InitializeUnits();
			// With true assigned, useDefault is always true, so this runs SetDefault.
			UseDefault = true;
			UseTimeout = false;
			Timeout = TimeSpan.FromSeconds(30);
		}

		/// <summary>
		/// Label and style are restored by the base constructor first. Any exception while reading
		/// the unit, format or timeout settings falls back to default formatting.
		/// </summary>
		protected TextDisplayProperty(XElement element, TextItem textItem) : base(element)
		{
			TextItem = textItem;

			try
			{
				AvailableFormats = new BindableCollection<string>();
				Units = new BindableCollection<Unit>();
				InitializeUnits();
				// An unknown or missing unit falls back to the first unit offered. Format is read
				// after SelectedUnit because the unit setter overwrites Format.
				SelectedUnit = TryParseUnit(element.Element("Unit"), Units) ?? Units.FirstOrDefault();
				Format = (string) element.Element("Format") ?? textItem.Format;
				// Writes the field, not the property, so neither SetDefault nor InitializeUnits
				// runs until the check below.
				useDefault = (bool?) element.Element("UseDefault") ?? useDefault;
				UseTimeout = (bool?) element.Element("UseTimeout") ?? UseTimeout;
				// XElement's TimeSpan conversion expects XML duration text such as PT30S, the same
				// form ToXElement writes.
				Timeout = (TimeSpan?) element.Element("Timeout") ?? Timeout;
			}
			catch
			{
				useDefault = true;
			}

			if (useDefault)
			{
				SetDefault();
			}
		}

		/// <summary>
		/// Accepts a numeric unit code or a unit name. For example, 3 matches the unit whose Code
		/// is 3, and a code or name with no match gives the first unit. A null element or an
		/// exception gives null.
		/// </summary>
		private static Unit TryParseUnit(XElement element, ICollection<Unit> units)
		{
			if (element == null)
			{
				return null;
			}

			try
			{
				int unitCode;
				if (int.TryParse(element.Value, NumberStyles.Integer, NumberFormatInfo.InvariantInfo, out unitCode))
				{
					return units.FirstOrDefault(s => s.Code == unitCode) ?? units.FirstOrDefault();
				}
				else
				{
					return units.FirstOrDefault(s => s.Name == element.Value) ?? units.FirstOrDefault();
				}
			}
			catch
			{
				return null;
			}
		}

		/// <summary>
		/// The unit is saved by its code, which TryParseUnit tries first. UseDefault, UseTimeout
		/// and Timeout are always written.
		/// </summary>
		public override XElement ToXElement(XName name)
		{
			var element =  base.ToXElement(name);
			
			element.Add(new XAttribute("Id", TextItem.Id),
			            new XAttribute("Path", TextItem.Path));
			if (SelectedUnit != null)
			{
				element.Add(new XElement("Unit", SelectedUnit.Code));
			}
			if (Format != null)
			{
				element.Add(new XElement("Format", Format));
			}
			element.Add(new XElement("UseDefault", UseDefault));
			element.Add(new XElement("UseTimeout", UseTimeout));
			element.Add(new XElement("Timeout", Timeout));

			return element;
		}

		public TextItem TextItem { get; }

		public String Path { get { return TextItem.Path; } }

		/// <summary>
		/// Has an effect only when the item has a Type. Format is set after SelectedUnit because
		/// the unit setter resets it, and the item's own Format wins over the unit's default
		/// format.
		/// </summary>
		public void InitializeUnits()
		{
			if (TextItem.Type != null)
			{
				var overrideFormat = TextItem.Format;
				Units.Clear();
				Units.AddRange(UnitConverter.GetUnits(TextItem.Type));
				SelectedUnit = TextItem.Unit ?? UnitConverter.GetDisplayUnit(TextItem.Type);
				Format = overrideFormat ?? UnitConverter.GetUnitStringFormat(TextItem.Type, selectedUnit);
			}
		}

		public override bool HasUnits
		{
			// Units are offered only while the defaults are overridden and the item supports
			// units.
			get { return !UseDefault && TextItem.HasUnits; }
		}

		public BindableCollection<Unit> Units { get; set; }

		public BindableCollection<string> AvailableFormats { get; protected set; }

		public bool UseDefault
		{
			get { return useDefault; }
			set
			{
				// An item that disallows format overrides forces useDefault to true: assigning
				// false still leads to SetDefault.
				useDefault = !TextItem.AllowFormatOverride || value;
				if (!useDefault)
				{
					InitializeUnits();
				}
				else
				{
					SetDefault();
				}
				NotifyOfPropertyChange("UseDefault");
				// HasUnits is derived from UseDefault, so it needs its own notification.
				NotifyOfPropertyChange(() => HasUnits);
			}
		}

		public Unit SelectedUnit
		{
			get { return selectedUnit; }
			set
			{
				// The formats list holds the unit converter's formats followed by any custom
				// formats from the item, and Format resets to the unit's default. A null unit
				// leaves the earlier formats and Format in place.
				if (SelectedUnit != value)
				{
					selectedUnit = value;
					if (selectedUnit != null)
					{
						AvailableFormats.Clear();
						AvailableFormats.AddRange(UnitConverter.GetUnitStringFormats(TextItem.Type, selectedUnit));
						if (TextItem.CustomFormats != null)
						{
							AvailableFormats.AddRange(TextItem.CustomFormats);
						}
						Format = UnitConverter.GetUnitStringFormat(TextItem.Type, selectedUnit);
					}
					NotifyOfPropertyChange(() => SelectedUnit);
				}
			}
		}

		public string Format
		{
			get { return format; }
			set
			{
				format = value;
				// A null Format skips UpdateUnitFormat, so the typed formatter stays as it was.
				if (format != null)
				{
					UpdateUnitFormat(SelectedUnit, format);
				}
				NotifyOfPropertyChange(() => Format);
			}
		}

		public bool UseTimeout
		{
			get { return useTimeout; }
			set
			{
				if (value == useTimeout)
				{
					return;
				}
				useTimeout = value;
				NotifyOfPropertyChange("UseTimeout");
			}
		}

		public TimeSpan Timeout
		{
			get { return timeout; }
			set
			{
				if (value.Equals(timeout))
				{
					return;
				}
				timeout = value;
				NotifyOfPropertyChange("Timeout");
			}
		}

		/// <summary>
		/// TextDisplayProperty&lt;T&gt; overrides this to restore the item's default formatter. It
		/// can run during construction.
		/// </summary>
		protected virtual void SetDefault()
		{
			
		}

		/// <summary>
		/// TextDisplayProperty&lt;T&gt; overrides this to rebuild its formatter. It is called from
		/// the Format setter, including inside the constructors.
		/// </summary>
		protected virtual void UpdateUnitFormat(Unit unit, string format)
		{
		}

		public virtual string DisplayValue
		{
			get { return displayValue; }
			set
			{
				displayValue = value;
				NotifyOfPropertyChange(() => DisplayValue);
			}
		}

		public override void EvaluateDisplay(TimeSpan systemTime, TimeSpan? windowLevelTimeoutOverride)
		{
			// The non-generic form lets the item compute its own text; the timeout arguments are
			// not used.
			TextItem.UpdateDisplay(systemTime);
		}

		public override void RenderDisplay(TimeSpan systemTime, TimeSpan? windowLevelTimeoutOverride)
		{
			DisplayValue = TextItem.DisplayValue;
		}

		public ICommand ConfigureItemCommand
		{
			get
			{
				// Enabled only while the item reports that it can be configured.
				return configureItemCommand ?? (configureItemCommand = new RelayCommand(param => ConfigureItem(), param => TextItem.CanConfigure()));
			}
		}

		public void ConfigureItem()
		{
			TextItem.Configure();
		}

		public string ConfigureItemLabel { get { return TextItem.ConfigureItemLabel; } }
	}
}
