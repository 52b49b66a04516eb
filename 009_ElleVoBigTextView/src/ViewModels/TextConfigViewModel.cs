/*
 * Edits a TextConfig's text formatting through buffered fields: font size, weight, colour,
 * alignment, margin and hidden state. UpdateFromModel copies the model into the fields.
 * SaveChanges writes them back and raises a change for every property of the model. RevertChanges
 * reloads from the model. Closing with pending edits reverts them, so only SaveChanges commits
 * anything. The static option lists supply choices for pickers.
 */
using ElleVo.BigTextView.Models;
using ElleVo.Framework;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace ElleVo.BigTextView.ViewModels
{
	internal class TextConfigViewModel : SaveableScreen
	{

		#region Fields

		/// <summary>
		/// Readonly and protected so derived view models can read the model that UpdateFromModel
		/// and SaveChanges use.
		/// </summary>
		protected readonly TextConfig textConfig;

		double fontSize;
		FontWeight fontWeight;
		Color foreground;
		TextAlignment textAlignment;
		Thickness margin;
		bool isHidden;

		#endregion Fields

		#region Constructors

		/// <summary>
		/// A null config throws. The hide option starts collapsed unless a caller sets it.
		/// UpdateFromModel is virtual and is called here, so an override runs before a derived
		/// constructor body.
		/// </summary>
		public TextConfigViewModel(TextConfig textConfig, DialogButtons buttons = DialogButtons.None) : base(buttons)
		{
			DisplayName = "Config";
			if (textConfig == null)
				throw new ArgumentNullException();

			this.textConfig = textConfig;

			HideOptionVisibility = Visibility.Collapsed;
			UpdateFromModel();
		}

		#endregion Constructors

		/// <summary>
		/// Only a real close discards edits. Deactivating without closing leaves them pending.
		/// </summary>
		protected override void OnDeactivate(bool close)
		{
			if (close && HasChanges())
				RevertChanges();

			base.OnDeactivate(close);
		}

		#region Editable Properties

		public double[] FontSizeOptions
		{
			// Returns a new array on every read.
			get { return new double[] { 3, 4, 5, 6, 6.5, 7, 7.5, 8, 8.5, 9, 9.5, 10, 10.5, 11, 11.5, 12, 12.5, 13, 13.5, 14, 15, 16, 17, 18, 19, 20, 22, 24, 26, 28, 30, 32, 34, 36, 38, 40, 44, 48, 52, 56, 60, 64, 68, 72, 76, 80, 88, 96, 104, 112, 120, 128, 136, 144 }; }
		}

		public double FontSize
		{
			get { return fontSize; }
			set
			{
				// Notifies only when the value actually changes, as the other setters do.
				if (value != fontSize)
				{
					fontSize = value;
					NotifyOfPropertyChange(nameof(FontSize));
				}
			}
		}

		/// <summary>
		/// Pairs each weight with its display label. The iterator rebuilds the sequence on each
		/// enumeration.
		/// </summary>
		public static IEnumerable<Tuple<FontWeight, string>> FontWeightOptions
		{
			get
			{
				yield return Tuple.Create(FontWeights.Black, "Black");
				yield return Tuple.Create(FontWeights.Bold, "Bold");
				yield return Tuple.Create(FontWeights.DemiBold, "DemiBold");
				yield return Tuple.Create(FontWeights.ExtraBlack, "ExtraBlack");
				yield return Tuple.Create(FontWeights.ExtraBold, "ExtraBold");
				yield return Tuple.Create(FontWeights.ExtraLight, "ExtraLight");
				yield return Tuple.Create(FontWeights.Heavy, "Heavy");
				yield return Tuple.Create(FontWeights.Light, "Light");
				yield return Tuple.Create(FontWeights.Medium, "Medium");
				yield return Tuple.Create(FontWeights.Normal, "Normal");
				yield return Tuple.Create(FontWeights.Regular, "Regular");
				yield return Tuple.Create(FontWeights.SemiBold, "SemiBold");
				yield return Tuple.Create(FontWeights.Thin, "Thin");
				yield return Tuple.Create(FontWeights.UltraBlack, "UltraBlack");
				yield return Tuple.Create(FontWeights.UltraBold, "UltraBold");
				yield return Tuple.Create(FontWeights.UltraLight, "UltraLight");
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
					NotifyOfPropertyChange(nameof(FontWeight));
				}
			}
		}

		public Color Foreground
		{
			get { return foreground; }
			set
			{
				if (value != foreground)
				{
					foreground = value;
					NotifyOfPropertyChange(nameof(Foreground));
				}
			}
		}

		public static IEnumerable<Tuple<TextAlignment, string>> TextAlignmentOptions
		{
			get
			{
				yield return Tuple.Create(TextAlignment.Left, "Left");
				yield return Tuple.Create(TextAlignment.Center, "Center");
				yield return Tuple.Create(TextAlignment.Right, "Right");
				yield return Tuple.Create(TextAlignment.Justify, "Justify");
			}
		}


		public TextAlignment TextAlignment
		{
			get { return textAlignment; }
			set
			{
				if (value != textAlignment)
				{
					textAlignment = value;
					NotifyOfPropertyChange(nameof(TextAlignment));
				}
			}
		}



		/// <summary>
		/// Exposes the margin as text through ThicknessConverter. "5" gives 5 on every side and
		/// "1,2,3,4" gives left 1, top 2, right 3, bottom 4. Unparsable text keeps the old margin
		/// but still notifies, so the box shows the prior value again.
		/// </summary>
		public string MarginString
		{
			get { return ToString(margin); }
			set
			{
				margin = ToThickness(value, margin);
				NotifyOfPropertyChange(nameof(MarginString));
			}
		}

		static Thickness ToThickness(string value, Thickness defaultValue)
		{
			try
			{
				// Any exception from the converter falls back to defaultValue.
				return (Thickness)new ThicknessConverter().ConvertFrom(value);
			}
			catch
			{
				return defaultValue;
			}
		}

		static string ToString(Thickness value)
		{
			return new ThicknessConverter().ConvertToString(value);
		}


		public Visibility HideOptionVisibility { get; set; }

		public bool IsHidden
		{
			get { return isHidden; }
			set
			{
				if (value != isHidden)
				{
					isHidden = value;
					NotifyOfPropertyChange(nameof(IsHidden));
				}
			}
		}

		#endregion Editable Properties

		#region Load and Save to model

		/// <summary>
		/// Writes the fields directly, bypassing the setters, so no notifications are raised.
		/// RevertChanges raises them afterwards.
		/// </summary>
		protected virtual void UpdateFromModel()
		{
			margin = textConfig.Margin;
			fontSize = textConfig.FontSize;
			fontWeight = textConfig.FontWeight;
			foreground = textConfig.Foreground.Color;
			textAlignment = textConfig.TextAlignment;
			// Hidden and Collapsed both count as hidden. SaveChanges writes Collapsed, so a Hidden
			// model becomes Collapsed after saving.
			isHidden = textConfig.Visibility != Visibility.Visible;
		}

		/// <summary>
		/// Compares each buffered field with the model. This is what decides whether OnDeactivate
		/// reverts.
		/// </summary>
		public override bool HasChanges()
		{
			return (margin != textConfig.Margin ||
					fontSize != textConfig.FontSize ||
					fontWeight != textConfig.FontWeight ||
					foreground != textConfig.Foreground.Color ||
					textAlignment != textConfig.TextAlignment ||
					margin != textConfig.Margin ||
					isHidden != (textConfig.Visibility != Visibility.Visible));
		}

		public override void SaveChanges()
		{
			textConfig.Margin = margin;
			textConfig.FontSize = fontSize;
			textConfig.FontWeight = fontWeight;
			// Sets Color on the model's existing Foreground object instead of assigning a new one.
			textConfig.Foreground.Color = foreground;
			textConfig.TextAlignment = textAlignment;
			textConfig.Visibility = isHidden ? Visibility.Collapsed : Visibility.Visible;
			// An empty property name signals that all properties of the model changed.
			textConfig.NotifyOfPropertyChange(string.Empty);
		}

		public override void RevertChanges()
		{
			UpdateFromModel();
			NotifyOfPropertyChange(string.Empty);
		}

		#endregion Load and Save to model
	}
}
