/*
 * Merges several report definitions into one report XAML document, shows it in a modal viewer
 * window and then deletes the temporary file it used. CreateReport builds the first report and
 * loads its definition as the base document. For each other creator it builds that report, folds
 * its definition into the base through the three-argument LoadReport, and copies its first data
 * source into the first report's data sources. The merged XML is written to a temporary .igr file,
 * whose URI goes to ReportViewerWindow together with the first report's data sources, parameters,
 * title and view model. Failures are written to Trace instead of being thrown.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Windows;
using System.Diagnostics;
using ElleVo.Common.Interfaces;


namespace ElleVo.Common.Reports
{
    /// <summary>
    /// Helper methods for creating consolidated reports.
    /// </summary>
    public class ReportHelper
    {
        /// <summary>
        /// Creates the report.
        /// </summary>
        /// <param name="reports">The reports.</param>
        /// <param name="name">The name.</param>
        public static void CreateReport(IList<INavViewReportCreator> reports, string name = null)
        {
            try
            {
                // The first report stays undisposed for the whole method because its DataSources
                // collect the other reports' entries and are handed to the viewer.
                using (INavViewReport firstSelectedReport = reports.First().CreateReport())
                {

            
                    if (firstSelectedReport != null)
                    {
                        XDocument consolidatedReport = LoadReport(firstSelectedReport.Uri);


                        foreach (var report in reports)
                        {
                            // The comparison is by reference to the first creator, so a later
                            // entry holding that same instance is skipped too. With a single
                            // creator nothing is merged and the first report's own header title is
                            // kept.
                            if (report != reports.First())
                            {
                                using (var otherSelectedReport = report.CreateReport())
                                {

                                    if (otherSelectedReport != null)
                                    {
                                        // If a merge fails, this becomes null and stays null for
                                        // later passes, because the merge returns a null source
                                        // unchanged; no window is then shown.
                                        consolidatedReport = LoadReport(consolidatedReport, otherSelectedReport.Uri , name );
                                        var dataSource = otherSelectedReport.DataSources;
                                        // Only the first key/value pair of each other report's
                                        // data sources is carried over.
                                        firstSelectedReport.DataSources.Add(dataSource.First().Key,
                                            dataSource.First().Value);
                                    }
                                }

                            }
                        }

                        string consolidatedReportPath = null;
                        try
                        {
                            if (consolidatedReport != null)
                            {
                                // The merged definition gets a path in the temp folder with its
                                // extension changed to .igr.
                                consolidatedReportPath = Path.ChangeExtension(Path.GetTempFileName(), ".igr");

                                Stream consolidatedReportToStream = new MemoryStream();
                                consolidatedReport.Save(consolidatedReportToStream);

                                // Saving leaves the position at the end of the stream, so without
                                // this rewind CopyTo would write an empty file.
                                consolidatedReportToStream.Position = 0;
                                using (var fileStream = File.Create(consolidatedReportPath))
                                {
                                    consolidatedReportToStream.CopyTo(fileStream);
                                }

                                var reportViewerWindow = new ReportViewerWindow(new Uri(consolidatedReportPath),
                                    firstSelectedReport.DataSources, firstSelectedReport.Parameters)
                                {
                                    Title = firstSelectedReport.Title,
                                    DataContext = firstSelectedReport.ViewModelBase,
                                    Owner = Application.Current.MainWindow,
                                    SizeToContent = SizeToContent.Width,
                                    WindowStartupLocation = WindowStartupLocation.CenterScreen,
                                    ResizeMode = ResizeMode.CanResizeWithGrip,
                                    WindowStyle = WindowStyle.ThreeDBorderWindow
                                };
                                // ShowDialog blocks until the window closes, so the finally block
                                // deletes the temporary file only after the viewer is finished
                                // with it.
                                reportViewerWindow.ShowDialog();
                            }
                        }
                        catch (Exception exc)
                        {
                            Trace.WriteLine(string.Format("Failed to create consolidated report: {0}", exc.Message));
                        }
                        finally
                        {
                            // A null path means no file was planned, either because the merged
                            // document was null or because the failure happened before the path
                            // was assigned.
                            if (consolidatedReportPath != null)
                            {
                                File.Delete(consolidatedReportPath);
                            }
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                // This also catches an empty list, where First throws, and errors raised while
                // creating or disposing the reports.
                Trace.WriteLine(string.Format("Failed to create consolidated report: {0}", exc.Message));
            }

        }

        private static XDocument LoadReport(Uri uriSource)
        {
            try
            {
                
                // Reads the definition as an application resource; any failure is traced and null
                // is returned.
                return XDocument.Load(Application.GetResourceStream(uriSource).Stream);
            }
            catch (Exception exc)
            {
                Trace.WriteLine(string.Format("Failed to load .igr report file: {0}", exc.Message));
            }
            return null;
        }

        private static XDocument LoadReport(XDocument source, Uri uriSecond, string name)
        {
            try
            {
                XDocument second = XDocument.Load(Application.GetResourceStream(uriSecond).Stream);
                // After Load, second is never null, so this check depends on source; with a null
                // source nothing is merged and null is returned.
                if (source != null && second != null)
                {
                    var ns = (XNamespace)"http://schemas.infragistics.com/xaml/reports";
                    // Only the first ObjectDataSource under the second report's data sources is
                    // merged into the base.
                    XElement secondDataSourceElement = second.Descendants().FirstOrDefault(i => i.Name == ns + "Report.DataSources");
                    if (secondDataSourceElement != null)
                    {
                        XElement secondObjectDataSourceElement = secondDataSourceElement.Descendants()
                            .FirstOrDefault(i => i.Name == ns + "ObjectDataSource");

                        if (secondObjectDataSourceElement != null)
                        {
                            XElement sourceDataSourceElement = source.Descendants()
                                .FirstOrDefault(i => i.Name == ns + "Report.DataSources");

                            // XContainer.Add copies an element that already has a parent, so the
                            // second document keeps its own tree.
                            if (sourceDataSourceElement != null)
                                sourceDataSourceElement.Add(secondObjectDataSourceElement);
                        }
                    }

                    var sourceSectionElement = source.Descendants().FirstOrDefault(i => i.Name == ns + "Report.Sections");

                    if (sourceSectionElement != null)
                    {

                        var consolidatedReportTitleElement = sourceSectionElement.Descendants().FirstOrDefault(
                            i => i.Name == ns + "PageHeaderSection");
                        
                        if (consolidatedReportTitleElement != null)
                        {
                            var labelElement = consolidatedReportTitleElement.Descendants().FirstOrDefault(i => i.Name == ns + "Label");
                            if (labelElement != null)
                            {
                                // For example, a null or empty name gives the header label the
                                // text "Consolidated System Report", and "Weekly" gives "Weekly".
                                // This runs on every merge, so with three reports it is set twice
                                // to the same value.
                                labelElement.SetAttributeValue("Text", string.IsNullOrEmpty(name) ? "Consolidated System Report" : name);
                                var bindings = labelElement.Descendants().FirstOrDefault(i => i.Name == ns + "Label.Bindings");

                                if (bindings != null)
                                {
                                    // The bindings are removed so that the label shows the fixed
                                    // text set above.
                                    bindings.Remove();
                                }
                            }
                        }

                    }


                    var secondReportSectionsElement =
                        second.Descendants().FirstOrDefault(i => i.Name == ns + "Report.Sections");

                    if (secondReportSectionsElement != null)
                    {
                        // Only SectionIterator and Section children are appended, in their
                        // original order, after the base document's sections; other nodes are
                        // ignored. Because Add copies parented elements, enumerating these nodes
                        // is not disturbed.
                        foreach (var node in secondReportSectionsElement.Nodes())
                        {
                            if (node.NodeType == XmlNodeType.Element)
                            {
                                var element = node as XElement;
                                if (element.Name == ns + "SectionIterator")
                                {
                                    sourceSectionElement?.Add(element);
                                }
                                else if (element.Name == ns + "Section")
                                {
                                    sourceSectionElement?.Add(element);
                                }
                            }
                        }
                    }
                }
                return source;
            }
            catch (Exception exc)
            {
                Trace.WriteLine(string.Format("Failed to load .igr report file: {0}", exc.Message));
            }
            return null;
        }
    }


}
