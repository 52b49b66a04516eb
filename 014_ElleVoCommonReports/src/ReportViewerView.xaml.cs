using ElleVo.Common.Reports.Properties;
using Infragistics.Controls.Reports;
using System;
using System.Collections.Generic;
using System.Windows.Controls;

namespace ElleVo.Common.Reports
{
    /// <summary>
    /// Interaction logic for ReportViewerView.xaml
    /// </summary>
    public partial class ReportViewerView : UserControl
    {
        internal ReportViewerView()
        {
            // Must run first: the public constructor chains here through this(), so
            // xamReportViewer1 exists before parameters are added to it.
            InitializeComponent();
        }

        /// <summary>
        /// View that hosts the <see cref="XamReportViewer"/>.
        /// </summary>
        /// <param name="reportUri">URI to the report to load (**SAMPLE** "/ElleVo.Common.Reports/Reports/ResultReports/RawExportReport.rdlx").</param>
        /// <param name="dataSources">List of Collections to pass to report (**SAMPLE** new Dictionary&lt;string, object&gt;() { { "GridCollection", grdResults.ItemsSource } })</param>
        /// <param name="parameters">List of Parameters to pass to the report (**SAMPLE** new Dictionary&lt;string, object&gt;() { { "Title", "Title For The Report" } })</param>
        /// <param name="licensedForReporting">Denote if we are licensed for the Infragistics Reporting products</param>
        public ReportViewerView(Uri reportUri, Dictionary<string, object> dataSources, Dictionary<string, object> parameters = null, bool licensedForReporting = true) : this()
        {
            if (parameters != null)
            {
                foreach (var p in parameters)
                {
                    xamReportViewer1.Parameters.Add(new Parameter()
                    {
                        ParameterName = p.Key,
                        ParameterValue = p.Value
                    });
                }
            }

            var renderSettings = new ClientRenderSettings()
            {
                DefinitionUri = reportUri
            };

            // Collections are passed only when licensed for reporting. Otherwise, or when
            // dataSources is null, the layout and parameters still load but no data is bound.
            if (dataSources != null & licensedForReporting == true)
            {
                foreach (var ds in dataSources)
                {
                    renderSettings.DataSources.Add(new DataSource()
                    {
                        TargetDataSource = ds.Key,
                        ItemsSource = ds.Value
                    });
                }
            }

            // Set after every data source is added, so the viewer receives the finished settings.
            xamReportViewer1.RenderSettings = renderSettings;
        }
    }
}
