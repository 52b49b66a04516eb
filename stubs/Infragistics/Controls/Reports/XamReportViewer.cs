// Stand-in for Infragistics: the report viewer control (holds the report to show and its parameters).
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;

namespace Infragistics.Controls.Reports;

/// <summary>Shows a report: the definition and data named by <see cref="RenderSettings"/>, with <see cref="Parameters"/>.</summary>
public class XamReportViewer : Control
{
    public static readonly DependencyProperty RenderSettingsProperty = DependencyProperty.Register(
        nameof(RenderSettings), typeof(ViewerRenderSettings), typeof(XamReportViewer), new PropertyMetadata(null));

    public ObservableCollection<Parameter> Parameters { get; } = new ObservableCollection<Parameter>();

    public ViewerRenderSettings RenderSettings
    {
        get { return (ViewerRenderSettings)GetValue(RenderSettingsProperty); }
        set { SetValue(RenderSettingsProperty, value); }
    }
}
