/*
 * Renders the chart grid to a PNG file when the bound view model raises SaveChart. It follows data
 * context changes so that only the current view model's event reaches this view.
 */
using ElleVo.Common.Charts.ViewModels;
using Microsoft.Win32;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace ElleVo.Common.Charts
{
	public partial class GuidanceTrackingView : UserControl
	{
		private GuidanceTrackingViewModel bullsEyeVm;

		public GuidanceTrackingView()
		{
			InitializeComponent();
		}

		void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			// Detaching from the previous view model first keeps a replaced one from still
			// triggering saves here.
			if (bullsEyeVm != null)
				bullsEyeVm.SaveChart -= OnSaveChart;

			if (e.NewValue is GuidanceTrackingViewModel)
			{
				bullsEyeVm = e.NewValue as GuidanceTrackingViewModel;
				bullsEyeVm.SaveChart += OnSaveChart;
			}
		}

		void OnSaveChart(object sender, EventArgs e)
		{
			// Width and height are truncated, so a 400.7-unit grid gives 400 pixels, and 96 DPI
			// maps one unit to one pixel.
			RenderTargetBitmap dataChartBmp = new RenderTargetBitmap((int)dataChartGrid.ActualWidth, (int)dataChartGrid.ActualHeight, 96, 96, PixelFormats.Pbgra32);
			dataChartBmp.Render(dataChartGrid);
			SaveFileDialog dlg = new SaveFileDialog();
			dlg.DefaultExt = "PNG";
			bool? dialogResult = dlg.ShowDialog();
			if (dialogResult == true)
			{
				using (var fileStream = dlg.OpenFile())
				{
					new PngBitmapEncoder { Frames = { BitmapFrame.Create(dataChartBmp) } }.Save(fileStream);
				}
			}
		}
	}
}
