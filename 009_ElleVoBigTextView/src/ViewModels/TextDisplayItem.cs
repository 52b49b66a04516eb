/*
 * Base view model for one entry in a big-text display: a label plus font size, weight and colour
 * settings for both the value and the label. It round-trips them through an XML element with a
 * Style child. Both constructors first apply fixed style defaults, and the XML constructor then
 * overrides only the values the element contains. Colour setters keep a matching brush in step, so
 * bindings can use either one. Subclasses supply EvaluateDisplay and RenderDisplay and may extend
 * ToXElement and the Has* flags. A command lets a view raise RequestConfigureDisplay.
 */
using System.Windows;
using System.Windows.Media;
using System.Xml.Linq;
using ElleVo.Common;
using ElleVo.Common.Commands;
using ElleVo.Common.Extensions;
using ElleVo.Common.ViewModel;
using System;
using System.Windows.Input;
using System.Collections.Generic;

namespace ElleVo.BigTextView.ViewModels
{
	public abstract class TextDisplayItem : BindableObject
	{
		
		/// <summary>
		/// Created on first read of ConfigureDisplayCommand and reused after that.
		/// </summary>
		private RelayCommand configureDisplayCommand;
		
		private bool customStyle;

		private Color foregroundColor;
		/// <summary>
		/// Only replaced by the ForegroundColor setter when the colour actually changes, so it
		/// always matches foregroundColor.
		/// </summary>
		private SolidColorBrush foregroundBrush;
		private double fontSize;
		private FontWeight fontWeight;
		private Color labelColor;
		private SolidColorBrush labelBrush;
		private double labelFontSize;
		private FontWeight labelFontWeight;

		/// <summary>
		/// The subclasses shown overwrite label right after this, so DefaultLabel remains only when
		/// one of them passes it in.
		/// </summary>
		protected TextDisplayItem()
		{
			label = DefaultLabel;
			SetStyleDefaults();
		}

		/// <summary>
		/// Defaults are 12-point bold text and label and a lawn-green label. The foreground is
		/// taken from the application's LightColorBrush resource when one exists, otherwise white.
		/// It reads Application.Current.Resources, so an application object must exist before any
		/// item is built.
		/// </summary>
		private void SetStyleDefaults()
		{
			CustomStyle = false;
			FontSize = 12d;
			FontWeight = FontWeights.Bold;
			LabelFontWeight = FontWeights.Bold;
			LabelFontSize = 12d;
			LabelColor = Colors.LawnGreen;
			var lightBrush = Application.Current.Resources.Contains("LightColorBrush")
				? (SolidColorBrush) Application.Current.Resources["LightColorBrush"]
				: Brushes.White;
			// A resource that exists but holds null casts to null, and this line then falls back
			// to white.
			ForegroundColor = lightBrush != null ? lightBrush.Color : Colors.White;
		}

		/// <summary>
		/// Defaults come first, so a missing Style child or any missing setting keeps its default.
		/// With a null element only the style defaults apply, and label is left unset for the
		/// subclass.
		/// </summary>
		internal TextDisplayItem(XElement element)
		{
			SetStyleDefaults();
			if (element != null)
			{
				// A missing Label attribute casts to null, so the ?? substitutes DefaultLabel.
				label = (string) element.Attribute("Label") ?? DefaultLabel;
				ParseStyleElement(element.Element("Style"));
			}
		}

		private const string DefaultLabel = "--";
		protected string label;
		public string Label
		{
			get { return label; }
			set
			{
				if (value != label)
				{
					label = value;
					RaisePropertyChanged("Label");
				}
			}
		}

		/// <summary>
		/// Type records the runtime class name, for example TextDisplayHeader. XAttribute rejects
		/// null values, so Label must be non-null when saving.
		/// </summary>
		public virtual XElement ToXElement(XName name)
		{
			return new XElement(name, new XAttribute("Type", GetType().Name),
				new XAttribute("Label", Label), GetStyleElement());
		}

		/// <summary>
		/// Builds the Style child that ParseStyleElement reads back. Font weights are written
		/// through ToString, such as Bold, which FontWeightConverter parses again, and colours go
		/// through ToColorString.
		/// </summary>
		private XElement GetStyleElement()
		{
			var styleElement = new XElement("Style",
			                                new XAttribute("CustomStyle", CustomStyle),
			                                new XElement("FontSize", FontSize),
			                                new XElement("FontWeight", FontWeight),
			                                new XElement("Foreground", ForegroundColor.ToColorString()),
			                                new XElement("LabelFontSize", LabelFontSize),
			                                new XElement("LabelFontWeight", LabelFontWeight),
			                                new XElement("LabelColor", LabelColor.ToColorString()));

			return styleElement;
		}

		/// <summary>
		/// Every setting is optional: an absent child leaves the value already held, which in the
		/// constructors is the default from SetStyleDefaults.
		/// </summary>
		private void ParseStyleElement(XElement styleElement)
		{
			if (styleElement == null)
			{
				return;
			}

			CustomStyle = styleElement.GetAttributeValue("CustomStyle", CustomStyle);

			var fontSizeElement = styleElement.Element("FontSize");
			// XElement's explicit double conversion parses invariant-culture text, so a FontSize
			// element holding 14.5 yields 14.5 whatever the current culture is.
			FontSize = fontSizeElement != null ? (double)fontSizeElement : FontSize;

			var fontWeightElement = styleElement.Element("FontWeight");
			if (fontWeightElement != null)
			{
				try
				{
					var converter = new FontWeightConverter();
					// An unrecognised weight name falls back to Bold, not to the weight held
					// before parsing.
					FontWeight = (FontWeight)converter.ConvertFromString(fontWeightElement.Value);
				}
				catch
				{
					FontWeight = FontWeights.Bold;
				}
			}

			// The current colour is passed in as the fallback value for FromColorString.
			ForegroundColor = styleElement.Element("Foreground").FromColorString(ForegroundColor);

			fontSizeElement = styleElement.Element("LabelFontSize");
			LabelFontSize = fontSizeElement != null ? (double) fontSizeElement : LabelFontSize;

			var labelFontWeightElement = styleElement.Element("LabelFontWeight");
			if (labelFontWeightElement != null)
			{
				try
				{
					var converter = new FontWeightConverter();
					LabelFontWeight = (FontWeight)converter.ConvertFromString(labelFontWeightElement.Value);
				}
				catch
				{
					LabelFontWeight = FontWeights.Bold;
				}
			}

			LabelColor = styleElement.Element("LabelColor").FromColorString(LabelColor);
		}

		/// <summary>
		/// TextDisplayProperty&lt;T&gt; builds its text here and publishes it in RenderDisplay;
		/// both passes receive the same system time and the optional window-level timeout.
		/// </summary>
		public abstract void EvaluateDisplay(TimeSpan systemTime, TimeSpan? windowLevelTimeoutOverride);

		public abstract void RenderDisplay(TimeSpan systemTime, TimeSpan? windowLevelTimeoutOverride);

		public event EventHandler<EventArgs> RequestConfigureDisplay;

		public ICommand ConfigureDisplayCommand
		{
			get
			{
				// The can-execute predicate returns true, so the command is always enabled.
				return configureDisplayCommand ?? (configureDisplayCommand = new RelayCommand(param => ConfigureDisplay(), param => true));
			}
		}

		/// <summary>
		/// Does nothing when there are no subscribers. Any exception thrown by a handler is
		/// discarded and does not reach the caller.
		/// </summary>
		public void ConfigureDisplay()
		{
			if (RequestConfigureDisplay != null)
			{
				try
				{
					RequestConfigureDisplay(this, EventArgs.Empty);
				}
				catch
				{
				}
			}
		}

		public bool CustomStyle
		{
			get { return customStyle; }
			// Raises a notification on every assignment, even when the value is unchanged, unlike
			// the guarded setters below.
			set { customStyle = value; NotifyOfPropertyChange("CustomStyle"); }
		}

		public Color ForegroundColor
		{
			get { return foregroundColor; }
			set
			{
				if (value != foregroundColor)
				{
					foregroundColor = value;
					// A new brush is built for each change before the notification, so
					// ForegroundBrush already holds the new colour when listeners react.
					ForegroundBrush = new SolidColorBrush(foregroundColor);
					NotifyOfPropertyChange(() => ForegroundColor);
				}
			}
		}

		public SolidColorBrush ForegroundBrush
		{
			get { return foregroundBrush; }
			set { foregroundBrush = value; NotifyOfPropertyChange(() => ForegroundBrush); }
		}

		public double FontSize
		{
			get { return fontSize; }
			set
			{
				if (value != fontSize)
				{
					fontSize = value;
					NotifyOfPropertyChange("FontSize");
				}
			}
		}

		public FontWeight FontWeight
		{
			get { return fontWeight; }
			set
			{
				if (value != fontWeight)
				{
					fontWeight = value;
					NotifyOfPropertyChange("FontWeight");
				}
			}
		}

		public Color LabelColor
		{
			get { return labelColor; }
			set
			{
				if (labelColor != value)
				{
					labelColor = value;
					// Same pairing as ForegroundColor: LabelBrush is rebuilt whenever the label
					// colour changes.
					LabelBrush = new SolidColorBrush(labelColor);
					NotifyOfPropertyChange("LabelColor");
				}
			}
		}

		public SolidColorBrush LabelBrush
		{
			get { return labelBrush; }
			set
			{
				labelBrush = value;
				NotifyOfPropertyChange(() => LabelBrush);
			}
		}

		public double LabelFontSize
		{
			get { return labelFontSize; }
			set
			{
				if (labelFontSize != value)
				{
					labelFontSize = value;
					NotifyOfPropertyChange("LabelFontSize");
				}
			}
		}

		public FontWeight LabelFontWeight
		{
			get { return labelFontWeight; }
			set
			{
				// There is no equality check, so each assignment raises a notification, including
				// the assignments made during parsing.
				labelFontWeight = value;
				NotifyOfPropertyChange("LabelFontWeight");
			}
		}

		/// <summary>
		/// A new array is built on every read: 54 sizes from 3 to 144, in half-point steps between
		/// 6 and 14 and in wider steps above that. The 3d literal makes the whole array double.
		/// </summary>
		public double[] FontSizeOptions
		{
			get
			{
				return new[]
				{
					3d,
					4, 5, 6, 6.5, 7, 7.5, 8, 8.5, 9, 9.5, 10, 10.5, 11, 11.5, 12, 12.5, 13, 13.5, 14,
					15, 16, 17, 18, 19, 20, 22, 24, 26, 28, 30, 32, 34, 36, 38, 40, 44, 48, 52, 56,
					60, 64, 68, 72, 76, 80, 88, 96, 104, 112, 120, 128, 136, 144
				};
			}
		}

		/// <summary>
		/// Static and re-enumerated on every read. In WPF several names share one weight value,
		/// such as Normal and Regular, so a search by weight finds the name listed first.
		/// </summary>
		public static IEnumerable<TupleEx<FontWeight, string>> FontWeightOptions
		{
			get
			{
				yield return TupleEx.Create(FontWeights.Black, "Black");
				yield return TupleEx.Create(FontWeights.Bold, "Bold");
				yield return TupleEx.Create(FontWeights.DemiBold, "DemiBold");
				yield return TupleEx.Create(FontWeights.ExtraBlack, "ExtraBlack");
				yield return TupleEx.Create(FontWeights.ExtraBold, "ExtraBold");
				yield return TupleEx.Create(FontWeights.ExtraLight, "ExtraLight");
				yield return TupleEx.Create(FontWeights.Heavy, "Heavy");
				yield return TupleEx.Create(FontWeights.Light, "Light");
				yield return TupleEx.Create(FontWeights.Medium, "Medium");
				yield return TupleEx.Create(FontWeights.Normal, "Normal");
				yield return TupleEx.Create(FontWeights.Regular, "Regular");
				yield return TupleEx.Create(FontWeights.SemiBold, "SemiBold");
				yield return TupleEx.Create(FontWeights.Thin, "Thin");
				yield return TupleEx.Create(FontWeights.UltraBlack, "UltraBlack");
				yield return TupleEx.Create(FontWeights.UltraBold, "UltraBold");
				yield return TupleEx.Create(FontWeights.UltraLight, "UltraLight");
			}
		}

		/// <summary>
		/// TextDisplayHeader turns HasLabel off, and TextDisplayProperty ties HasUnits to
		/// UseDefault and its item.
		/// </summary>
		public virtual bool HasLabel { get { return true; } }
		
		public virtual bool HasDefault { get { return true; } }

		public virtual bool HasUnits { get { return false; } }
	}
}
