using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using ElleVo.Modules.Menu.Models;

namespace ElleVo.Modules.Menu.Models
{
	/// <summary>
	/// Represents a <see cref="MenuItem"/> with standard properties.
	/// </summary>
	public abstract class StandardMenuItem : MenuItemBase
	{
		/// <summary>
		/// Set only by the constructor that takes a key; otherwise null, and InputGestureText is
		/// then empty.
		/// </summary>
		private KeyGesture keyGesture;

		private object symbolContent;
		/// <summary>
		/// Gets the tooltip.
		/// </summary>
		/// <value>The tooltip.</value>
		public string ToolTip { get; set; }

		/// <summary>
		/// Gets the <see cref="KeyGesture" /> of the menu item.
		/// </summary>
		/// <value>The input gesture.</value>
		public string InputGestureText
			=> keyGesture != null ? keyGesture.GetDisplayStringForCulture(CultureInfo.CurrentUICulture) : string.Empty;

		/// <summary>
		/// Gets or sets the image content.
		/// </summary>
		/// <value>The image content.</value>
		public object SymbolContent
		{
			get { return symbolContent; }
			set
			{
				// Reference comparison; assigning the same object again raises no change
				// notification.
				if (symbolContent != value)
				{
					symbolContent = value;
					NotifyOfPropertyChange(() => SymbolContent);
				}
			}
		}

		/// <summary>
		/// Gets the text of the action button.
		/// </summary>
		/// <value>The text of the action button.</value>
		public string ActionText => "Execute";

		/// <summary>
		/// Initializes a new instance of the <see cref="StandardMenuItem"/> class.
		/// </summary>
		/// <param name="header">The header.</param>
		protected StandardMenuItem(string header)
		{
			Header = header;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="StandardMenuItem"/> class.
		/// </summary>
		/// <param name="header">The header.</param>
		/// <param name="canExecute">Returns whether the command can be executed or not.</param>
		protected StandardMenuItem(string header, Func<bool> canExecute) : this(header)
		{
			// Read by the base CanExecute; subclasses that override CanExecute do not use it.
			this.canExecute = canExecute;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="StandardMenuItem"/> class.
		/// </summary>
		/// <param name="header">The header.</param>
		/// <param name="canExecute">Returns whether the command can be executed or not.</param>
		/// <param name="modifier">The modifier that needs to be combined with <paramref name="key"/> to invoke the menu item.</param>
		/// <param name="key">The key of the menu item.</param>
		protected StandardMenuItem(string header, Func<bool> canExecute, ModifierKeys modifier, Key key)
			: this(header, canExecute)
		{
			// Within this class the gesture only supplies the display text in InputGestureText,
			// formatted for the current UI culture.
			keyGesture = new KeyGesture(key, modifier);
		}

		/// <summary>
		/// Gets a value indicating whether this <see cref="StandardMenuItem"/> is executable.
		/// </summary>
		/// <value><c>true</c> if the item can be executed; otherwise, <c>false</c>.</value>
		public virtual bool CanExecute
		{
			get { return canExecute(); }
		}

		/// <summary>
		/// Default for constructors without a predicate: always enabled.
		/// </summary>
		private readonly Func<bool> canExecute = () => true;

		/// <summary>
		/// Sets an UISymbol as Content.
		/// </summary>
		/// <param name="uiSymbol">The ui symbol.</param>
		/// <param name="fontFamily">The font family (default: Segoe UI Symbol)</param>
		public MenuItemBase WithUISymbol(string uiSymbol, string fontFamily = "Segoe UI Symbol")
		{
			// Wraps the symbol in a new TextBlock each call and returns this, so it can be chained
			// right after construction.
			SymbolContent = new TextBlock
			{
				Text = uiSymbol,
				FontFamily = new FontFamily(fontFamily),
			};
			return this;
		}

		/// <summary>
		/// Sets an UISymbol as Content.
		/// </summary>
		/// <param name="uiSymbol">The ui symbol.</param>
		/// <param name="fontFamily">The font family.</param>
		public MenuItemBase WithUISymbol(string uiSymbol, FontFamily fontFamily)
		{
			SymbolContent = new TextBlock
			{
				Text = uiSymbol,
				FontFamily = fontFamily
			};
			return this;
		}

		/// <summary>
		/// Sets an image as Content.
		/// </summary>
		/// <param name="imageSource">The image source.</param>
		public MenuItemBase WithImageSource(ImageSource imageSource)
		{
			// Shown at a fixed 16 by 16 device-independent pixels, whatever the source image size.
			SymbolContent = new Image
			{
				Source = imageSource,
				Height = 16.0,
				Width = 16.0
			};
			return this;
		}

		/// <summary>
		/// Sets a visual as Content.
		/// </summary>
		/// <param name="visual">The visual.</param>
		public MenuItemBase WithUISymbol(Visual visual)
		{
			// Stored as given; a WPF visual can have only one parent, so one instance should not
			// be used as the symbol of two shown items.
			SymbolContent = visual;
			return this;
		}
	}
}
