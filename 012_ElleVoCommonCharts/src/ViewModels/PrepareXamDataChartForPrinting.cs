/*
 * Temporarily turns a XamDataChart white for printing. The constructor saves the chart, legend and
 * plot-area backgrounds and sets them to white on the chart's dispatcher. Dispose puts the saved
 * brushes back, so a using block around printing code restores the chart's look afterwards.
 */
using Infragistics.Controls.Charts;
using System;
using System.Windows.Media;
using Action = System.Action;
using DispatcherPriority = System.Windows.Threading.DispatcherPriority;

namespace ElleVo.Common.Charts.ViewModels
{
		internal class PrepareXamDataChartForPrinting: IDisposable
		{
				private readonly Brush background;
				private readonly Brush legendBackground;
				private readonly Brush plotAreaBackground;

				public PrepareXamDataChartForPrinting(XamDataChart chart)
				{
						XamDataChart = chart;
						background = chart.Background;
						legendBackground = chart.Legend?.Background;
						plotAreaBackground = chart.PlotAreaBackground;
						XamDataChart.Dispatcher.Invoke(new Action(() =>
						{
								XamDataChart.Background = Brushes.White;
								if (XamDataChart.Legend != null)
										XamDataChart.Legend.Background = Brushes.White;
								XamDataChart.PlotAreaBackground = Brushes.White;
								XamDataChart.InvalidateVisual();
								// The empty Invoke at Render priority blocks until the dispatcher
								// has worked through queued work down to that priority, so the
								// white backgrounds are drawn before the constructor returns.
								XamDataChart.Dispatcher.Invoke(new Action(() =>
								{
								}), DispatcherPriority.Render);
						}));

				}

				public XamDataChart XamDataChart { get; }

				/// <summary>
				/// Sets the brushes directly rather than through the dispatcher, so it has to run
				/// on the chart's UI thread.
				/// </summary>
				public void Dispose()
				{
						XamDataChart.Background = background;
						if (XamDataChart.Legend != null)
								XamDataChart.Legend.Background = legendBackground;
						XamDataChart.PlotAreaBackground = plotAreaBackground;
				}
		}
}
