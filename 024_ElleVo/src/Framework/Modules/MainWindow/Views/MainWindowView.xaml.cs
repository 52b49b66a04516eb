/*
 * Code-behind for the main window that applies the RoyalDarkTheme as the application theme without
 * styling standard controls. On first load it finds two named parts of the window template and
 * caps their widths. SavePlacement runs on closing and RestorePlacement on source initialization,
 * both passed the view's type name.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using ElleVo.Framework.Services;
using Infragistics.Themes;
using Infragistics.Windows.Ribbon;

namespace ElleVo.Framework.Modules.MainWindow.Views
{
	/// <summary>
	/// Interaction logic for MainWindowView.xaml
	/// </summary>
	public partial class MainWindowView
	{
		public MainWindowView()
		{
			InitializeComponent();

			RoyalDarkTheme theTheme = new RoyalDarkTheme();
			theTheme.StyleMicrosoftControls = false;
			// The theme goes on ThemeManager.ApplicationTheme, so it affects the whole application
			// and not only this window.
			ThemeManager.ApplicationTheme = theTheme;

			Loaded += OnLoaded;
		}

		private void OnLoaded(object sender, RoutedEventArgs e)
		{
			// The handler unhooks itself, so the width caps run only on the first Loaded event.
			Loaded -= OnLoaded;
			Grid theGrid =  Infragistics.Windows.Utilities.GetDescendantFromName(this, "rootVisual") as Grid;

			// Column 2 is touched only when the grid exists and has at least three columns;
			// otherwise nothing is changed.
			if (theGrid != null && theGrid.ColumnDefinitions.Count > 2 )
			{
				theGrid.ColumnDefinitions[2].MaxWidth = 110;
			}

			Control control = Infragistics.Windows.Utilities.GetDescendantFromName(this, "captionButtonArea") as Control;
			if (control != null)
			{
                control.MaxWidth = 109;
			}

		}

		protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
		{
            this.SavePlacement(typeof(MainWindowView).Name);
			base.OnClosing(e);
		}

		protected override void OnSourceInitialized(EventArgs e)
		{
            // OnSourceInitialized runs after the window handle exists and before the window is
            // shown, and the same name is passed here and in OnClosing.
            this.RestorePlacement(typeof(MainWindowView).Name);
			base.OnSourceInitialized(e);			
		}
	}
}
