using ElleVo.Common.Reports.Properties;
using Infragistics.Controls.Reports;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;

namespace ElleVo.Common.Reports
{
    /// <summary>
    /// Interaction logic for ReportViewerWindow.xaml
    /// </summary>
    public partial class ReportViewerWindow : Window
    {
        internal ReportViewerWindow()
        {
            // The public constructor chains here through this(), so xamReportViewer1 exists before
            // parameters are added to it.
            InitializeComponent();
        }

        /// <summary>
        /// Window that hosts the <see cref="XamReportViewer"/>.  Takes in 3 items for setup:
        /// </summary>
        /// <param name="reportUri">URI to the report to load (**SAMPLE** "/ElleVo.Common.Reports/Reports/ResultReports/RawExportReport.rdlx").</param>
        /// <param name="dataSources">List of Collections to pass to report (**SAMPLE** new Dictionary&lt;string, object&gt;() { { "GridCollection", grdResults.ItemsSource } })</param>
        /// <param name="parameters">List of Parameters to pass to the report (**SAMPLE** new Dictionary&lt;string, object&gt;() { { "Title", "Title For The Report" } })</param>
        public ReportViewerWindow(Uri reportUri, Dictionary<string, object> dataSources, Dictionary<string, object> parameters = null) : this()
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

            // Collections are bound whenever dataSources is not null. A null dictionary still
            // opens the layout with parameters only.
            if (dataSources != null)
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

            xamReportViewer1.RenderSettings = renderSettings;
        }

        /// <summary>
        /// This method will be called when the window is closing.  At this time, clear the report's data sources (if any)
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);

            // Only client render settings hold the collections passed in, so any other settings
            // type is left untouched. The null-conditional also allows for a null viewer.
            var renderSettings = xamReportViewer1?.RenderSettings as ViewerRenderSettings;
            if (renderSettings is ClientRenderSettings clientRenderSetting)
            {
                // This drops the window's references to the passed collections when it closes. The
                // caller's collections themselves are not emptied.
                clientRenderSetting.DataSources.Clear();
            }
        }
    }
}
