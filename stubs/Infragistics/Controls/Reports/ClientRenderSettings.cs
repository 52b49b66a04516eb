// Stand-in for Infragistics: render settings for a report rendered in process, with its data sources.
using System.Collections.ObjectModel;

namespace Infragistics.Controls.Reports;

public class ClientRenderSettings : ViewerRenderSettings
{
    public ObservableCollection<DataSource> DataSources { get; } = new ObservableCollection<DataSource>();
}
