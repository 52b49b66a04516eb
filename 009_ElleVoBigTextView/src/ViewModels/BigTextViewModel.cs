/*
 * Backs a floating text tool window that shows a list of rows, refreshes every row once a second
 * from a timer, and saves its look and its rows as XML. The constructor sets default label and
 * value text styles and one empty row. LoadState then reads the config file through FromXElement,
 * and Configure writes it back through ToXElement once its dialog closes. The load and save layout
 * dialogs go through a layout service that is resolved lazily. TryClose uses HasChanged and
 * PersistentTextLayoutId to decide whether to ask about saving, update a stored layout silently,
 * or just close. A second screen edits a copy of a background colour and pushes it to its owner
 * only on save.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using System.Xml.Linq;
using Caliburn.Micro;
using ElleVo.BigTextView.Models;
using ElleVo.Common.Commands;
using ElleVo.Common.Extensions;
using ElleVo.Common.Helpers;
using ElleVo.Common.Time;
using ElleVo.Framework;
using ElleVo.Framework.Services;
using ElleVo.ResourceLibrary;
using ElleVo.ResourceLibrary.Fonts;

namespace ElleVo.BigTextView.ViewModels
{
    [Export(typeof(BigTextViewModel))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    internal class BigTextViewModel : Tool, IHaveConfigurableBackgroundColor
    {
        private const double DefaultFontSize = 36;

        /// <summary>
        /// Created when the view loads and disposed only on a closing deactivation. Its callback
        /// runs on a thread-pool thread, so TimerTick reads RowItems off the UI thread.
        /// </summary>
        private Timer updateTimer;
        private ImageSource iconSource;
        private TextConfig labelConfig;
        private ValueTextConfig valueConfig;
        /// <summary>
        /// Resolves ITextLayoutService from the IoC container on first use, so construction does
        /// not need the service to be available yet. CanLoadLayout and CanSaveLayout force that
        /// resolution.
        /// </summary>
        private Lazy<ITextLayoutService> lazyTextLayoutService;
        private Color backgroundColor;
        private bool isUniformWidth;
        private bool hasBorder;

        [ImportingConstructor]
        public BigTextViewModel()
        {
            // In the designer the constructor returns here, leaving both text configs, RowItems
            // and the layout service null.
            if (DesignerProperties.GetIsInDesignMode(new DependencyObject()))
                return;

            DisplayName = "Text";

            lazyTextLayoutService = new Lazy<ITextLayoutService>(() =>
                IoC.Get<ITextLayoutService>());

            labelConfig = new TextConfig()
            {
                TextAlignment = TextAlignment.Left,
                FontSize = 14,
                FontWeight = FontWeights.DemiBold
            };

            valueConfig = new ValueTextConfig()
            {
                TextAlignment = TextAlignment.Right,
                FontSize = 14,
                FontWeight = FontWeights.Normal
            };

            // Assigning through the property raises change notifications for both BackgroundColor
            // and BackgroundBrush.
            BackgroundColor = Colors.Transparent;
            // The tool starts with one blank row. FromXElement replaces it only when the loaded
            // config has a Rows element.
            RowItems = new ObservableCollection<BigTextRowViewModel>();
            var row = new BigTextRowViewModel();
            RowItems.Add(row);

            iconSource = new ImageFromFont(
                new TextBlock() { Text = "T" }).GetImageSource();

            // Guid.Empty marks a window that is not linked to a stored layout, which makes
            // TryClose offer to save.
            PersistentTextLayoutId = Guid.Empty;
        }
        #region Config...
        public override void LoadState(XElement state)
        {
            base.LoadState(state);
            // Runs after the base state is restored, so the config file's title, styles, colour
            // and rows override whatever the base state set.
            LoadConfig();
        }
        void SaveConfig(string filePath = null)
        {
            // A null path falls back to ConfigFilePath.
            if (filePath == null)
            {
                // Save to Preferred location...
                filePath = ConfigFilePath;
            }

            // Failures are only traced, so a bad path or a disk error never reaches the caller.
            try
            {
                XDocumentHelper.SaveDocument(filePath, new XComment("Northwind Text"), ToXElement("Config"));
            }
            catch (Exception ex)
            {
                Trace.WriteLine(string.Format("Failed to save text display config file: {0}", ex.Message));
            }
        }
        void LoadConfig(string filePath = null)
        {
            if (filePath == null)
            {
                // Load from Preferred location...
                filePath = ConfigFilePath;
            }

            try
            {
                // Hands FromXElement to the helper together with the same root name, "Config",
                // that SaveConfig writes, so saving and loading stay paired.
                XDocumentHelper.LoadDocument(filePath, "Config", FromXElement);
            }
            catch (Exception ex)
            {
                Trace.WriteLine(string.Format("Failed to load text display config file: {0}", ex.Message));
            }
        }
        #endregion
        #region Serialization...
        /// <summary>
        /// Writes the Id attribute, the two flags, the title, both text configs, the background as
        /// a colour string, and one Row per item in the current order. TryClose reuses this output
        /// as a stored layout's LayoutElement.
        /// </summary>
        public XElement ToXElement(XName name)
        {
            var xElement = new XElement(name,
                new XAttribute("Id", Id),
                new XElement("IsUniformWidth", IsUniformWidth),
                new XElement("HasBorder", hasBorder),
                new XElement("WindowTitle", DisplayName));

            xElement.Add(LabelConfig.ToXElement("LabelConfig"));
            xElement.Add(ValueConfig.ToXElement("ValueConfig"));
            xElement.Add(new XElement("BackgroundColor", BackgroundColor.ToColorString()));
            XElement rowsElement = new XElement("Rows");
            foreach (var item in RowItems)
            {
                rowsElement.Add(item.ToXElement("Row"));
            }
            xElement.Add(rowsElement);
            return xElement;
        }
        public  void FromXElement(XElement xElement)
        {
            DisplayName = (string)xElement.Element("WindowTitle") ?? "Text";
            // When an element is missing, the cast gives null and the current value is kept. The
            // title instead falls back to "Text".
            IsUniformWidth = (bool?)xElement.Element("IsUniformWidth") ?? IsUniformWidth;
            hasBorder = (bool?)xElement.Element("HasBorder") ?? hasBorder;
            LabelConfig.FromXElement(xElement.Element("LabelConfig"));
            ValueConfig.FromXElement(xElement.Element("ValueConfig"));

            var bgColor = xElement.Element("BackgroundColor");
            if (bgColor != null)
            {
                BackgroundColor = bgColor.FromColorString(BackgroundColor);
            }

            var rowsElement = xElement.Element("Rows");
            if (rowsElement != null)
            {
                // Rows are cleared only when a Rows element exists. An empty Rows element
                // therefore leaves zero rows, which makes CanSaveLayout return false.
                RowItems.Clear();
                // The text item list is fetched once and shared by every row built below.
                var textitems = IoC.Get<ITextItemService>().AllItems.ToList();
                foreach (XElement rowElem in rowsElement.Elements("Row"))
                {
                    // A row that throws while being built is dropped and loading goes on. For
                    // example, three Row elements with a bad second one give two rows.
                    try
                    {
                        this.RowItems.Add(new BigTextRowViewModel(rowElem, textitems));
                    }
                    catch
                    {
                        // move on to next row
                    }
                }
            }
        }
        #endregion
        #region Properties
       // Display...
        public TextConfig LabelConfig
        {
            get { return labelConfig; }
        }

        public ValueTextConfig ValueConfig
        {
            get { return valueConfig; }
        }


        // Background...
        public Color BackgroundColor
        {
            get { return backgroundColor; }
            set
            {
                backgroundColor = value;
                NotifyOfPropertyChange("BackgroundColor");
                NotifyOfPropertyChange("BackgroundBrush");
            }
        }

        public Brush BackgroundBrush
        {
            // A new brush is built on every read. The BackgroundColor setter notifies
            // BackgroundBrush so that bindings read it again.
            get { return new SolidColorBrush(BackgroundColor); }
        }
        // Rows...
        public ObservableCollection<BigTextRowViewModel> RowItems { get; protected set; }

        public bool IsUniformWidth 
        {
            get { return isUniformWidth; }
            // The change notifies RowItemsPanel as well, so the items control rebuilds its panel.
            set
            {
                if (value != isUniformWidth)
                {
                    isUniformWidth = value;
                    NotifyOfPropertyChange("IsUniformWidth");
                    NotifyOfPropertyChange("RowItemsPanel");
                }
            } 
        }

        public bool HasBorder 
        {
            get { return hasBorder; }
            set
            {
                if (value != hasBorder)
                {
                    hasBorder = value;
                    NotifyOfPropertyChange("HasBorder");
                }
            } 
        }

        public ItemsPanelTemplate RowItemsPanel
        {
            get
            {
                FrameworkElementFactory panelFactory;
                // A UniformGrid with one row gives every item an equal share of the width on a
                // single line. The horizontal StackPanel instead sizes each item to its content.
                if (isUniformWidth)
                {
                    panelFactory = new FrameworkElementFactory(typeof(System.Windows.Controls.Primitives.UniformGrid));
                    panelFactory.SetValue(System.Windows.Controls.Primitives.UniformGrid.RowsProperty, 1);
                }
                else
                {
                    panelFactory = new FrameworkElementFactory(typeof(StackPanel));
                    panelFactory.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);
                }
                ItemsPanelTemplate template = new ItemsPanelTemplate();
                template.VisualTree = panelFactory;
                return template;
            }
        }

        public override PaneLocation PreferredLocation
        {
            get
            {
                return PaneLocation.FloatingOnly;
            }
        }

        public override double PreferredHeight
        {
            get
            {
                return 200;
            }
        }

        /// <summary>
        /// Static, so it is shared by all instances. It serves as both the first delay and the
        /// period.
        /// </summary>
        static TimeSpan UpdateInterval = TimeSpan.FromMilliseconds(1000.0);
        #endregion
        #region Framework Overrides
        protected override void OnDeactivate(bool close)
        {
            // The timer is disposed only when close is true. A plain deactivation leaves it
            // ticking.
            if (close && updateTimer !=null)
            {
                updateTimer.Dispose();
            }

            base.OnDeactivate(close);
        }
        protected override void OnViewLoaded(object view)
        {
             // The first tick comes one interval after the view loads.
             updateTimer = new Timer((Action) => { TimerTick(); },
                    null, UpdateInterval, UpdateInterval);

            base.OnViewLoaded(view);
        }
        int inTimerCallback = 0;
        void TimerTick()
        {
            // Make sure we are not blocking or reentrant...
            if (Interlocked.Exchange(ref inTimerCallback, 1)!= 0)
                return;

            try
            {
                // Reading the time once gives every row the same timestamp for this tick.
                var now = TimeController.SystemNow;
                foreach (var item in RowItems)
                {
                    item.UpdateDisplay(now);
                }
            }
            catch
            {
            }
            finally
            {
                // allow us to be called again...
                Interlocked.Exchange(ref inTimerCallback, 0);
            }
        }
        #endregion
        #region Configure

        RelayCommand configureCommand;

        public ICommand ConfigureCommand
        {
            get
            {
                // Created on first access and always enabled.
                if (configureCommand == null) configureCommand = new RelayCommand((param) => Configure(), (param) => { return true; });
                return configureCommand;
            }
        }

        void Configure()
        {
            try
            {
                var wm = IoC.Get<IWindowManager>();
                var configDlg = new ConfigureBigTextViewModel(this);
                var result = wm.ShowDialog(configDlg, settings: new Dictionary<string, object>
                {
                    { "ShowInTaskbar", false },
                    { "SizeToContent", SizeToContent.Manual },
                    { "Height", 400 },
                    { "Width", 600 }
                });
                // Runs whatever the dialog returns, so the current settings are written to the
                // config file after every configure session.
                SaveConfig();
            }
            catch
            {
            }
        }
        #endregion
        #region Layout Handlers
        /// <summary>
        /// Caliburn.Micro pairs this action with CanLoadLayout by name and uses that method as its
        /// guard.
        /// </summary>
        public void LoadLayout()
        {
            var wm = IoC.Get<IWindowManager>();
            var dlg = new LoadLayoutViewModel(lazyTextLayoutService.Value, this);
            wm.ShowDialog(dlg, settings: new Dictionary<string, object>
            {
                { "Height", 300 },
                { "SizeToContent", SizeToContent.Manual },
                { "Width", 200 },
                {"CanResize", true}
            });
        }
        public bool CanLoadLayout()
        {
            return lazyTextLayoutService.Value != null;
        }

        public void SaveLayout()
        {
            var wm = IoC.Get<IWindowManager>();
            var dlg = new SaveLayoutViewModel(lazyTextLayoutService.Value, this);
            wm.ShowDialog(dlg, settings: new Dictionary<string, object>
            {
                {"Height", 300 },
                { "SizeToContent", SizeToContent.Manual},
                { "Width", 200},
                {"CanResize", true}
            });
        }

        public bool CanSaveLayout()
        {
            // Saving needs at least one row and a resolved layout service.
            return RowItems.Count > 0 && lazyTextLayoutService.Value != null;
        }

        public Guid PersistentTextLayoutId { get; set; }
        #endregion

        public bool HasChanged { get; set; }

        public override void TryClose(bool? dialogResult)
        {
            // Changed and not linked to a stored layout: Yes opens the save dialog and then
            // closes, No closes without saving, and Cancel leaves the window open.
            if (this.HasChanged && this.PersistentTextLayoutId == Guid.Empty)
            {
                ElleVo.Framework.MessageBoxResult result = ElleVo.Framework.MessageBox.Show("Closing Text Window - Do you wish to save this layout?",
                    "Closing Text Window",
                    ElleVo.Framework.MessageBoxButton.YesNoCancel);

                if (result == ElleVo.Framework.MessageBoxResult.Yes)
                {
                    SaveLayout();
                    base.TryClose(dialogResult);
                }
                else if (result == ElleVo.Framework.MessageBoxResult.No)
                {
                    base.TryClose(dialogResult);
                }
                // Cancel:  do not close
            }
            else if (this.HasChanged)
            {
                // Changed and linked: the stored layout with the same Id gets the current state
                // and the service saves its config. If no layout matches the Id, nothing is saved,
                // but the window still closes.
                var persistentLayout = lazyTextLayoutService.Value.Layouts.Where(s => s.Id == this.PersistentTextLayoutId).FirstOrDefault();
                if (persistentLayout != null)
                {
                    persistentLayout.LayoutElement = this.ToXElement("LayoutElement");
                    lazyTextLayoutService.Value.SaveConfig();
                }
                base.TryClose(dialogResult);
            }
            else
            {
                // Nothing changed, so the window closes without a prompt.
                base.TryClose(dialogResult); 
            }
        }
    }
    #region Configure Background...
    /// <summary>
    /// Edits a local copy of the owner's background colour. SaveChanges writes the copy back only
    /// when it differs from the owner's colour, and RevertChanges resets the copy to the owner's
    /// current colour.
    /// </summary>
    class ConfigureBackgroundViewModel : SaveableScreen
    {
        IHaveConfigurableBackgroundColor vm;
        Color backgroundColor;

        public ConfigureBackgroundViewModel(IHaveConfigurableBackgroundColor vm, DialogButtons buttons= DialogButtons.Ok | DialogButtons.Cancel | DialogButtons.Apply)
            :base(buttons)
        {
            DisplayName = "Config Background Color";
            this.vm = vm;
            // Copied once at construction, so later changes to the owner are not seen until
            // RevertChanges runs.
            this.backgroundColor = vm.BackgroundColor;
        }

        public Color BackgroundColor
        {
            get
            {
                return backgroundColor;
            }
            set
            {
                backgroundColor = value;
                NotifyOfPropertyChange(() => BackgroundColor);
            }
        }

        public override bool HasChanges()
        {
            // Compares against the owner's live colour, not the value captured at construction.
            return this.backgroundColor != vm.BackgroundColor;
        }

        public override void SaveChanges()
        {
            if (this.HasChanges())
            {
                vm.BackgroundColor = backgroundColor;
            }
        }

        public override void RevertChanges()
        {
            if (this.HasChanges())
            {
                BackgroundColor = vm.BackgroundColor;
            }
        }
    }
    #endregion
}
