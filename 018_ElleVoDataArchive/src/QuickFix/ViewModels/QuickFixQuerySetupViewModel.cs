/*
 * Backs an OK/Cancel dialog for editing a quick-fix query: its name, export file filter, the
 * report's header, repeated section and footer templates, and a list of formatter view models
 * built from data sources. Text edits go into a working copy of the configuration, while the
 * configuration passed in stays in Config until SaveChanges copies the working copy, with the
 * formatter configs gathered from Items, into a new Config. HasChanges compares the working copy
 * with Config, asks each formatter, and checks a flag that Add and Remove set. Formatter change
 * events go to the data source provider except during a save, and the attribute lists offered for
 * the templates are rebuilt from the saved Config after each save. Templates can be loaded from
 * JSON files or from three built-in JSON strings, and written back out as JSON.
 */
using Caliburn.Micro;
using ElleVo.Common.Commands;
using ElleVo.Common.Helpers;
using ElleVo.DataArchive.Query.Formatters.ViewModels;
using ElleVo.DataArchive.Query.Models;
using ElleVo.DataArchive.QuickFix.Models;
using ElleVo.Framework;
using ElleVo.NavViewCore;
using ElleVo.NavViewCore.Observations;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Input;

namespace ElleVo.DataArchive.QuickFix.ViewModels
{
    class QuickFixQuerySetupViewModel : SaveableScreen
    {
        /// <summary>
        /// Supplies the data sources and the per-fix and per-source attribute names. It also
        /// receives NotifyConfigChanged when a formatter reports a change outside a save.
        /// </summary>
        private IHaveDataSources _dataSourcesSource;
        /// <summary>
        /// Working copy edited by the bound properties; it reaches Config only when SaveChanges
        /// makes a new copy of it.
        /// </summary>
        private QuickFixQueryConfig local;
        /// <summary>
        /// Saved by ConfigureItem after each formatter dialog closes.
        /// </summary>
        private ISaveable parentSaveable;

        public QuickFixQuerySetupViewModel(ISaveable parentSaveable, IHaveDataSources dataSourcesSource, QuickFixQueryConfig queryConfig)
            : base(DialogButtons.OkCancel)
        {
            DisplayName = "Query Setup";
            this.parentSaveable = parentSaveable;

            RepeatedSectionAttributes = new BindableCollection<string>();
            HeaderFooterSectionAttributes = new BindableCollection<string>();

            _dataSourcesSource = dataSourcesSource;

            // The caller's instance is kept as the baseline and local is a separate copy made from
            // it, so HasChanges can compare the two.
            Config = queryConfig;

            local = new QuickFixQueryConfig(Config);
            Items = new BindableCollection<FormatterViewModel>();
            AvailableDataSources = new BindableCollection<DataSource>();
            // Filled here so the list is populated before the first activation; OnActivate refills
            // it.
            UpdateDataSources();

            //Create and cache viewmoels from config list
            foreach (var c in queryConfig.FormatterConfigs)
                AddHandler(FormatterVMFromDataSource(c));

            // Selects the first formatter, or null when the config has none, which leaves Remove
            // and ConfigureItem disabled.
            SelectedItem = Items.FirstOrDefault();

            // Must run after Config is assigned, because the repeated-section attributes are read
            // from Config.FormatterConfigs.
            UpdateAttributes();
        }

        protected override void OnActivate()
        {
            base.OnActivate();

            // Rebuilt on every activation, so sources the provider gained or lost since
            // construction show up.
            UpdateDataSources();
        }

        private void UpdateDataSources()
        {
            // Clearing first stops repeated calls from piling up duplicate entries.
            AvailableDataSources.Clear();
            AvailableDataSources.AddRange(_dataSourcesSource.DataSources);
        }

        public QuickFixQueryConfig Config { get; private set; }

        /// <summary>
        /// Name, ExportFileFilter and the three template strings write only to the working copy, so
        /// edits stay out of Config until SaveChanges; any difference from Config makes HasChanges
        /// return true.
        /// </summary>
        public string Name
        {
            get { return local.Name; }
            set
            {
                local.Name = value;
                NotifyOfPropertyChange(() => Name);
            }
        }

        public string ExportFileFilter
        {
            get { return local.ExportFileFilter; }
            set
            {
                local.ExportFileFilter = value;
                NotifyOfPropertyChange(() => ExportFileFilter);
            }
        }

        public IEnumerable<ReportType> AvailableReportTypes
        {
            get
            {
                // Lists every ReportType value in declaration order for binding.
                return Enum.GetValues(typeof(ReportType)).Cast<ReportType>();
            }
        }

        public string ReportHeader
        {
            get { return local.ReportHeader; }
            set
            {
                local.ReportHeader = value;
                NotifyOfPropertyChange(() => ReportHeader);
            }
        }

        public string ReportFooter
        {
            get { return local.ReportFooter; }
            set
            {
                local.ReportFooter = value;
                NotifyOfPropertyChange(() => ReportFooter);
            }
        }

        public string RepeatedTemplate
        {
            get { return local.RepeatedTemplate; }
            set
            {
                local.RepeatedTemplate = value;
                NotifyOfPropertyChange(() => RepeatedTemplate);
            }
        }

        /// <summary>
        /// Filled by UpdateAttributes with the attribute names offered to the header/footer and
        /// repeated templates.
        /// </summary>
        public BindableCollection<string> HeaderFooterSectionAttributes { get; set; }
        public BindableCollection<string> RepeatedSectionAttributes { get; set; }

        public BindableCollection<FormatterViewModel> Items { get; set; }

        FormatterViewModel selectedItem;
        public FormatterViewModel SelectedItem
        {
            get { return selectedItem; }
            set
            {
                // Choosing a single item clears the multi-selection field without notifying
                // SelectedItems, so only one selection mode holds a value. Remove checks the
                // single item first.
                selectedItem = value;
                this.selectedItems = null;
                NotifyOfPropertyChange(() => SelectedItem);
            }
        }

        IEnumerable<FormatterViewModel> selectedItems;
        public IEnumerable<FormatterViewModel> SelectedItems
        {
            get { return selectedItems; }
            set
            {
                // Reference comparison: assigning the same enumerable instance again keeps the
                // single selection intact.
                if (value != selectedItems)
                {
                    selectedItems = value;
                    this.selectedItem = null;
                    NotifyOfPropertyChange(() => SelectedItems);
                }
            }
        }

        public BindableCollection<DataSource> AvailableDataSources { get; }

        DataSource selectedDataSource;
        public DataSource SelectedDataSource
        {
            get { return selectedDataSource; }
            set
            {
                // Same pairing as SelectedItem: choosing one source clears the multi-selection
                // field, and that decides which branch Add takes.
                selectedDataSource = value;
                this.selectedDataSources = null;
                NotifyOfPropertyChange(() => SelectedDataSource);
            }
        }

        IEnumerable<DataSource> selectedDataSources;
        public IEnumerable<DataSource> SelectedDataSources
        {
            get { return selectedDataSources; }
            set
            {
                if (value != selectedDataSources)
                {
                    selectedDataSources = value;
                    this.selectedDataSource = null;
                    NotifyOfPropertyChange(() => SelectedDataSources);
                }
            }
        }

        RelayCommand removeCommand;
        public ICommand RemoveCommand
        {
            get
            {
                // Created on first access and reused, so the view binds to one command instance.
                return removeCommand
                    ?? (removeCommand = new RelayCommand(
                        (param) =>
                        {
                            Remove();
                        },
                        (param) => CanRemove()));
            }
        }

        public bool CanRemove()
        {
            // Also true for an empty multi-selection. Remove then removes nothing but still marks
            // the order as changed.
            return selectedItem != null
                || selectedItems != null;
        }

        private void RemoveHandler(FormatterViewModel item)
        {
            // Unsubscribing before removal stops a removed formatter from triggering
            // NotifyConfigChanged later.
            item.FormatterChanged -= OnFormatterChanged;
            Items.Remove(item);
        }

        /// <summary>
        /// True only inside SaveChanges; OnFormatterChanged returns early while it is set.
        /// </summary>
        bool saving;

        public void Remove()
        {
            // Set before anything is removed, so HasChanges reports a change even when the
            // selection was empty.
            orderChanged = true;

            // Index of the item to select after removal; it stays 0 when neither selection holds
            // anything.
            var i = 0;

            if (selectedItem != null)
            {
                i = Items.IndexOf(selectedItem);
                RemoveHandler(selectedItem);
            }
            else if (selectedItems != null && selectedItems.Any())
            {
                // A multi-selection reuses the index of its last element, taken before removal.
                // Example: Items A,B,C,D with A and B selected gives i = 1; after both are removed
                // Items is C,D and ElementAt(1) selects D.
                i = Items.IndexOf(selectedItems.Last());

                // ToArray snapshots the selection first, so removing from Items does not disturb
                // the enumeration.
                foreach (var s in SelectedItems.ToArray())
                    RemoveHandler(s);
            }

            // Example: Items A,B,C with B selected gives i = 1 and leaves A,C, so C is selected.
            // With C selected, i = 2 is past the end of A,B, so the last item B is selected. An
            // emptied list selects null.
            if (Items.Count() > i)
                SelectedItem = Items.ElementAt(i);
            else
                SelectedItem = Items.LastOrDefault();
        }

        private void OnFormatterChanged(object sender, EventArgs e)
        {
            //Ignore notifications while saving. This avoids filtering a minute data source with no filters, 
            //which could be 100 times larger than the per flight data source size.
            if (saving)
                return;

            // Any formatter edit made outside a save is passed on to the provider.
            _dataSourcesSource.NotifyConfigChanged();
        }

        RelayCommand addCommand;
        public ICommand AddCommand
        {
            get
            {
                return addCommand
                    ?? (addCommand = new RelayCommand(
                        (param) =>
                        {
                            Add();
                        },
                        (param) => CanAdd()));
            }
        }

        public bool CanAdd()
        {
            // A single source needs an observation type. A multi-selection passes as soon as it is
            // non-null, because Add skips sources without a type.
            return ((selectedDataSource != null
                    && selectedDataSource.ObservationType != null)
                    || selectedDataSources != null);
        }

        /// <summary>
        /// Returns null for a source with no observation type; CanAdd blocks this for a single
        /// selection, and Add skips it for a multi-selection.
        /// </summary>
        private static FormatterViewModel FormatterVMFromDataSource(DataSource source, bool headerIsFullpath = false)
        {
            var type = source.ObservationType;

            if (type == null)
                return null;

            // The provider is built from the source's id, name and path; headerIsFullpath goes
            // unchanged to the formatter factory.
            var formatter = FormatterFactory.Create(
                QueryDataSourceProviderFactory.Create(type, source.Id, source.Name, source.Path),
                headerIsFullpath);

            var vm = FormatterViewModelFactory.Create(formatter);
            // Starts with the add-dialog title and OK/Cancel buttons; Add switches these to edit
            // mode once the dialog is accepted.
            vm.DisplayName = "Add Formatter";
            vm.DialogButtons = DialogButtons.OkCancel;
            return vm;
        }

        /// <summary>
        /// Rebuilds a formatter view model from a saved config. The provider comes from the stored
        /// observation type and data provider id, name and path, and UpdateConfig then restores the
        /// saved formatter settings. Unlike the DataSource overload, it never returns null.
        /// </summary>
        private static FormatterViewModel FormatterVMFromDataSource(FormatterConfig formatterConfig, bool headerIsFullpath = false)
        {
            var formatter = FormatterFactory.Create(
                QueryDataSourceProviderFactory.Create(formatterConfig.GetObservationType(),
                formatterConfig.DataProvider.DataSourceId,
                formatterConfig.DataProvider.Name,
                formatterConfig.DataProvider.Path),
                headerIsFullpath);

            formatter.UpdateConfig(formatterConfig);

            var vm = FormatterViewModelFactory.Create(formatter);
            // Formatters loaded from a saved config get the add-dialog title and buttons as well.
            vm.DisplayName = "Add Formatter";
            vm.DialogButtons = DialogButtons.OkCancel;
            return vm;
        }

        /// <summary>
        /// Set by Add and Remove, cleared by SaveChanges; it makes HasChanges true even when every
        /// formatter and the working copy match.
        /// </summary>
        bool orderChanged = false;

        public void Add()
        {
            try
            {
                // Set before the dialog is shown, so a cancelled or failed add still counts as a
                // change.
                orderChanged = true;

                if (SelectedDataSource != null)
                {
                    var vm = FormatterVMFromDataSource(SelectedDataSource);

                    // Only an accepted dialog adds the formatter; a false or null result discards
                    // it.
                    if (DialogHelper.ShowDialog(vm, null, settings: new Dictionary<string, object>
                    {
                        { "ShowInTaskbar", false },
                        { "ResizeMode", ResizeMode.CanResize }
                    }) == true)
                    {
                        vm.DisplayName = "Edit Formatter";
                        vm.DialogButtons = DialogButtons.OkCancelApply;
                        AddHandler(vm);
                    }
                }
                else if (SelectedDataSources != null)
                {
                    // A multi-selection adds formatters directly, without a dialog, one per source
                    // that has an observation type.
                    foreach (var ds in SelectedDataSources)
                    {
                        var dsVm = FormatterVMFromDataSource(ds);
                        if (dsVm != null)
                            AddHandler(dsVm);
                    }
                }
            }
            catch (Exception e)
            {
                // Exceptions from building a formatter or showing the dialog are reported, and
                // formatters already added stay in Items.
                ElleVo.Framework.MessageBox.Show(e.Message);
            }
        }

        private void AddHandler(FormatterViewModel vm)
        {
            // Formatters are subscribed here as they enter Items; RemoveHandler undoes it.
            vm.FormatterChanged += OnFormatterChanged;
            Items.Add(vm);
        }

        public override bool HasChanges()
        {
            // local and Config are distinct instances, so this check depends on how
            // QuickFixQueryConfig defines Equals.
            if (!local.Equals(Config))
                return true;

            // One formatter with unsaved edits is enough to report a change.
            foreach (var c in Items)
                if (c.HasChanges())
                    return true;

            if (orderChanged)
                return true;

            return false;
        }

        public override void RevertChanges()
        {
        }

        public override void SaveChanges()
        {
            // Raises the guard so FormatterChanged events fired while each formatter saves are not
            // forwarded.
            saving = true;
            orderChanged = false;

            foreach (var f in Items)
                f.SaveChanges();

            // Formatter configs are collected in the current Items order. This is how additions
            // and removals reach the saved config.
            local.FormatterConfigs = Items.Select(s => s.Formatter.GetConfig()).ToList();

            // Config becomes a fresh copy rather than local itself, so HasChanges can still detect
            // later edits to local.
            Config = new QuickFixQueryConfig(local);

            saving = false;

            // Runs after Config is replaced, so the output tags of the just-saved formatters
            // become available to the repeated template.
            UpdateAttributes();
        }

        RelayCommand configureItemCommand;
        public ICommand ConfigureItemCommand
        {
            get
            {
                return configureItemCommand
                    ?? (configureItemCommand = new RelayCommand(
                        (param) =>
                        {
                            ConfigureItem();
                        },
                        (param) => CanConfigureItem()));
            }
        }

        private void ConfigureItem()
        {
            // The dialog result is not checked. The item is refreshed and the parent saved
            // whenever the dialog closes.
            DialogHelper.ShowDialog(SelectedItem, null, settings: new Dictionary<string, object>
                    {
                        { "ShowInTaskbar", false },
                        { "ResizeMode", ResizeMode.CanResize }
                    });

            SelectedItem.Refresh();

            parentSaveable.SaveChanges();
        }

        public bool CanConfigureItem()
        {
            // Only a single selection can be configured; a multi-selection leaves SelectedItem
            // null.
            return SelectedItem != null;
        }

        private void UpdateAttributes()
        {
            // Repeated attributes are the provider's per-fix attributes followed by the tag of
            // every output item of every formatter in the saved Config. Duplicates are kept.
            RepeatedSectionAttributes.Clear();

            foreach (var p in _dataSourcesSource.GetPerFixAttributes())
                RepeatedSectionAttributes.Add(p);

            // Reads Config, not the working copy, so tags from unsaved formatter edits do not
            // appear until SaveChanges.
            foreach (var c in Config.FormatterConfigs)
                foreach (var r in c.Items)
                    if (r.Output)
                        RepeatedSectionAttributes.Add(r.Tag);

            // Header/footer attributes come only from the provider's source attributes.
            HeaderFooterSectionAttributes.Clear();

            foreach (var s in _dataSourcesSource.GetSourceAttributes())
                HeaderFooterSectionAttributes.Add(s);
        }

        #region Helpers

        /// <summary>
        /// Tag snippets offered for the header and footer templates. Each entry starts after its
        /// opening angle bracket.
        /// </summary>
        public IEnumerable<string> HeaderFooterHtmlTags
        {
            get
            {
                yield return "!DOCTYPE html>";
                yield return "html>";
                yield return "/html>";
                yield return "head>";
                yield return "/head>";
                yield return "title>";
                yield return "title></title>";
                yield return "/title>";

                // Builds a multi-line document skeleton from the doctype through the opening body
                // tag, one tag per line; its first line also starts after the angle bracket.
                var s = new StringBuilder();
                s.AppendLine("!DOCTYPE html>");
                s.AppendLine("<html>");
                s.AppendLine("<head>");
                s.AppendLine("<title></title>");
                s.AppendLine("</head>");
                s.AppendLine("<body>");

                yield return s.ToString();

                yield return "body>";
                yield return "/body>";
                yield return "style></style>";
                yield return "style>";
                yield return "table>";
                yield return "/table>";
            }
        }

        public IEnumerable<string> RepeatedHtmlTags
        {
            get
            {
                // Row, cell and image snippets for the repeated template, written in the same form
                // as HeaderFooterHtmlTags.
                yield return "tr>";
                yield return "/tr>";
                yield return "td>";
                yield return "/td>";
                yield return "img src=\"\" width=\"350\" height=\"300\"/>";
            }
        }

        #endregion


        #region Import Template
        /// <summary>
        /// JSON with Header, RepeatedSection and Footer keys, which DefaultHtml deserializes into
        /// Template. The header opens a table and the footer closes it, so each repeated section
        /// becomes one row.
        /// </summary>
        public static string DefaultHtmlJson
        {
            get { return "{\"Header\":\"<!DOCTYPE html>\\r\\n<html>\\r\\n<head>\\r\\n<title>@SourceName Report</title>\\r\\n</head>\\r\\n<body>\\r\\n<h1>Query: @QueryName </h1>\\r\\n<table>\\r\\n<tr>\\r\\n <th>Fix Name</th>\\r\\n <th>Description</th>\\r\\n <th>Time Stamp</th>\\r\\n</tr>\",\"RepeatedSection\":\"<tr>\\r\\n\\t<td>@Name</td>\\r\\n\\t<td>@Description</td>\\r\\n\\t<td>@TimeStamp</td>\\r\\n</tr>\",\"Footer\":\"</table>\\r\\n</body>\\r\\n</html>\"}"; }
        }

        public static string DefaultJsonJson
        {
            get
            {
                // The header opens a JSON object and a Results array, and the footer closes both.
                // Each repeated section ends with a comma after its object.
                return "{\"Header\":\"{\\r\\n  \\\"SourceName\\\" : \\\"@SourceName\\\",\\r\\n  \\\"SourceDescription\\\" : \\\"@SourceDescription\\\",\\r\\n  \\\"Min Time\\\" : \\\"@MinTime\\\",\\r\\n  \\\"Max Time\\\" : \\\"@MaxTime\\\",\\r\\n  \\\"Query Name\\\" : \\\"@QueryName\\\",\\r\\n   \\\"Results\\\" : [\",\"RepeatedSection\":\"{\\r\\n    \\\"Fix Name\\\" : \\\"@Name\\\",\\r\\n    \\\"Fix Description\\\" : \\\"@Description\\\",\\r\\n    \\\"Time Stamp\\\" : \\\"@TimeStamp\\\"\\r\\n },\",\"Footer\":\"\\t]\\r\\n}\"}";
            }
        }

        public static string DefaultCsvJson
        {
            get
            {
                // Footer is null, so choosing the CSV default sets ReportFooter to null.
                return "{\"Header\":\"Fix Name, TimeStamp, Description\",\"RepeatedSection\":\"@Name,@TimeStamp,@Description\",\"Footer\":null}";
            }
        }

        RelayCommand importTemplateCommand;

        public ICommand ImportTemplateCommand
        {
            get
            {
                return importTemplateCommand
                    ?? (importTemplateCommand = new RelayCommand(
                        (param) =>
                        {
                            ImportTemplate();
                        },
                        (param) => CanImportTemplate()));
            }
        }

        private void ImportTemplate()
        {
            try
            {
                // Nothing changes when no file name comes back.
                var filename = FileHelpers.GetOpenFileName("Export Template Files (*.json)|*.json", "Open File");

                if (!string.IsNullOrEmpty(filename))
                {
                    // The whole file is parsed before any field is set, so a read or parse error
                    // leaves all three templates as they were. Keys missing from the file yield
                    // null fields.
                    var template = JsonConvert.DeserializeObject<Template>(System.IO.File.ReadAllText(filename));
                    ReportHeader = template.Header;
                    ReportFooter = template.Footer;
                    RepeatedTemplate = template.RepeatedSection;
                }
            }
            catch (Exception e)
            {
                Framework.MessageBox.Show(e.Message, "Error", Framework.MessageBoxButton.OK, Framework.MessageBoxImage.Error);
            }
        }

        public bool CanImportTemplate()
        {
            return true;
        }
        #endregion

        #region Export Template

        RelayCommand exportTemplateCommand;

        public ICommand ExportTemplateCommand
        {
            get
            {
                return exportTemplateCommand
                    ?? (exportTemplateCommand = new RelayCommand(
                        (param) =>
                        {
                            ExportTemplate();
                        },
                        (param) => CanExportTemplate()));
            }
        }

        private void ExportTemplate()
        {
            try
            {
                // Only the three template strings are written; Name and ExportFileFilter are not
                // part of the file.
                var template = new Template { Header = ReportHeader, RepeatedSection = RepeatedTemplate, Footer = ReportFooter };
                // Serialized with the property names Header, RepeatedSection and Footer, the same
                // shape that ImportTemplate and the built-in defaults read.
                var json = JsonConvert.SerializeObject(template);
                var fileName = FileHelpers.GetSaveFileName("Export Template Files *.json|*.json");

                // Nothing is written when the save dialog returns no file name.
                if (!string.IsNullOrEmpty(fileName))
                    System.IO.File.WriteAllText(fileName, json);
            }
            catch (Exception e)
            {
                Framework.MessageBox.Show(e.Message, "Error", Framework.MessageBoxButton.OK, Framework.MessageBoxImage.Error);
            }
        }

        public bool CanExportTemplate()
        {
            return true;
        }

        #endregion

        RelayCommand defaultCsvCommand;

        public ICommand DefaultCsvCommand
        {
            get
            {
                return defaultCsvCommand
                    ?? (defaultCsvCommand = new RelayCommand(
                        (param) =>
                        {
                            DefaultCsv();
                        },
                        (param) => CanDefaultCsv()));
            }
        }

        private void DefaultCsv()
        {
            // The template is replaced only after a Yes answer, and the export filter is switched
            // to CSV files as well.
            if (Framework.MessageBox.Show("Do you wish to replace the current template data with the default CSV template?", "Default CSV", Framework.MessageBoxButton.YesNo, Framework.MessageBoxImage.Information) == Framework.MessageBoxResult.Yes)
            {

                var template = JsonConvert.DeserializeObject<Template>(DefaultCsvJson);
                ReportFooter = template.Footer;
                RepeatedTemplate = template.RepeatedSection;
                ReportHeader = template.Header;
                ExportFileFilter = "Comma Separated Values (*.csv)| *.csv";
            }

        }

        public bool CanDefaultCsv()
        {
            return true;
        }

        RelayCommand defaultHtmlCommand;

        public ICommand DefaultHtmlCommand
        {
            get
            {
                return defaultHtmlCommand
                    ?? (defaultHtmlCommand = new RelayCommand(
                        (param) =>
                        {
                            DefaultHtml();
                        },
                        (param) => CanDefaultHtml()));
            }
        }

        private void DefaultHtml()
        {
            if (Framework.MessageBox.Show("Do you wish to replace the current template data with the default HTML template?", "Default HTML", Framework.MessageBoxButton.YesNo, Framework.MessageBoxImage.Information) == Framework.MessageBoxResult.Yes)
            {

                // Same steps as DefaultCsv, with the HTML template and an HTML file filter.
                var template = JsonConvert.DeserializeObject<Template>(DefaultHtmlJson);
                ReportFooter = template.Footer;
                RepeatedTemplate = template.RepeatedSection;
                ReportHeader = template.Header;
                ExportFileFilter = "HTML (*.html)| *.html";
            }
        }

        public bool CanDefaultHtml()
        {
            return true;
        }

        RelayCommand defaultJsonCommand;

        public ICommand DefaultJsonCommand
        {
            get
            {
                return defaultJsonCommand
                    ?? (defaultJsonCommand = new RelayCommand(
                        (param) =>
                        {
                            DefaultJson();
                        },
                        (param) => CanDefaultJson()));
            }
        }

        private void DefaultJson()
        {
            if (Framework.MessageBox.Show("Do you wish to replace the current template data with the default JSON template?", "Default JSON", Framework.MessageBoxButton.YesNo, Framework.MessageBoxImage.Information) == Framework.MessageBoxResult.Yes)
            {

                // Same steps as DefaultCsv, with the JSON template and a JSON file filter.
                var template = JsonConvert.DeserializeObject<Template>(DefaultJsonJson);
                ReportFooter = template.Footer;
                RepeatedTemplate = template.RepeatedSection;
                ReportHeader = template.Header;
                ExportFileFilter = "JSON (*.json)| *.json";
            }
        }

        public bool CanDefaultJson()
        {
            return true;
        }
    }

    /// <summary>
    /// JSON shape shared by template import, export and the three built-in defaults.
    /// </summary>
    class Template
    {
        public string Header { get; set; }
        public string RepeatedSection { get; set; }
        public string Footer { get; set; }
    }
}
