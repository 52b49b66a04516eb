/*
 * Backs the dialog that edits a text window's contents and look, applying its edits directly to
 * the TextDisplayViewModel passed in, whose Items collection it exposes and whose AddItem,
 * InsertItem, RemoveItem and MoveItemUp/Down methods perform the list changes. Item commands wrap
 * a chosen TextItem as a TextDisplayProperty, or create a TextDisplayHeader, then set SelectedItem
 * so that later insert, remove and move commands act on the new entry. Font, style, background and
 * template settings open child dialogs through DialogHelper or a popup through the window manager.
 * SaveChanges offers to write the window's current state back into the stored layout it was loaded
 * from.
 */
namespace ElleVo.BigTextView.ViewModels
{
    #region Using Directives
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Caliburn.Micro;
using ElleVo.BigTextView.Models;
using ElleVo.Common.Commands;
using ElleVo.Common.Collections;
using ElleVo.Framework;
using MessageBox = ElleVo.Framework.MessageBox;
using MessageBoxButton = ElleVo.Framework.MessageBoxButton;
using MessageBoxResult = ElleVo.Framework.MessageBoxResult;
    #endregion

    #region public class ConfigureTextDisplayViewModel
    /// <summary>
    /// ConfigureTextDisplayViewModel class.
    /// Implements the <see cref="ElleVo.Framework.SaveableScreen" />
    /// </summary>
    /// <seealso cref="ElleVo.Framework.SaveableScreen" />
    public class ConfigureTextDisplayViewModel : SaveableScreen
    {
        #region Fields

        /// <summary>
        /// The window being configured; this class keeps no copy of its items, so every list edit,
        /// title change and layout save or load goes through this reference.
        /// </summary>
        private readonly TextDisplayViewModel textDisplayViewModel;

        /// <summary>
        /// Resolved from the IoC container in the constructor rather than passed in; the template
        /// commands' CanExecute checks test it for null.
        /// </summary>
        private readonly ITextTemplateService textTemplateService;

        private readonly ITextItemService textItemService;

        /// <summary>
        /// Backing field for SelectedItem. The insert, remove and move commands read it directly,
        /// and their CanExecute checks need it to be non-null.
        /// </summary>
        private TextDisplayItem selectedItem;

        /// <summary>
        /// Created on the first read of ConfigureTemplatesCommand and reused after that, as are the
        /// other cached command fields below, whereas the item commands build a new RelayCommand on
        /// every read.
        /// </summary>
        private RelayCommand configureConfigureTemplateslatesCommand;

        private RelayCommand addTemplateCommand;

        private RelayCommand configureBackgroundCommand;

        private RelayCommand saveLayoutCommand;

        private RelayCommand loadLayoutCommand;

        #endregion Fields

        #region Constructors
        /// <summary>
        /// Throws ArgumentNullException when no window is given; otherwise it stores the window,
        /// resolves both services and calls ResetPath on the TextItem of each TextDisplayProperty
        /// already in the list.
        /// </summary>
        public ConfigureTextDisplayViewModel(TextDisplayViewModel textDisplayViewModel)
            : base(DialogButtons.OkCancel)
        {
            DisplayName = "Configure Text Window";

            if (textDisplayViewModel == null)
            {
                throw new ArgumentNullException();
            }

            this.textDisplayViewModel = textDisplayViewModel;

            this.textTemplateService = IoC.Get<ITextTemplateService>();
            this.textItemService = IoC.Get<ITextItemService>();

            // Items reads through to textDisplayViewModel, so this loop has to run after the
            // assignment above; the as-cast skips headers and any other non-property items.
            foreach (TextDisplayItem item in Items)
            {
                (item as TextDisplayProperty)?.TextItem.ResetPath();
            }
        }
        #endregion Constructors

        #region properties

        public string Title
        {
            get { return textDisplayViewModel.DisplayName; }
            // Renaming also sets HasChanged on the window, so a title edit counts as a change to
            // it.
            set
            {
                textDisplayViewModel.DisplayName = value;
                textDisplayViewModel.HasChanged = true;
            }
        }

        /// <summary>
        /// Comes from the item service's Items, not AllItems; CanAddTemplate needs at least one
        /// entry here.
        /// </summary>
        public IEnumerable<TextItem> AvailableItems
        {
            get
            {
                return this.textItemService.Items;
            }
        }

        public NotifyOnItemChangedObservableCollection<TextDisplayItem> Items
        {
            get { return textDisplayViewModel.Items; }
        }

        public TextDisplayItem SelectedItem
        {
            get { return selectedItem; }
            // Notifies only when the value actually differs, so writing back the same item, as the
            // move methods do, raises no notification.
            set
            {
                if (value != selectedItem)
                {
                    selectedItem = value;
                    NotifyOfPropertyChange("SelectedItem");
                }
            }
        }
        #endregion properties

        #region Commands

        #region AddItem Command

        /// <summary>
        /// The parameter is cast with as, so any parameter that is not a TextItem becomes null and
        /// CanAddItem disables the command.
        /// </summary>
        public ICommand AddItemCommand
        {
            get
            {
                return new RelayCommand(
                    param => AddItem(param as TextItem),
                    param => CanAddItem(param as TextItem));
            }
        }

        /// <summary>
        /// Creates a property named after the TextItem, seeds it from the last existing property,
        /// appends it to the end of the list and selects it.
        /// </summary>
        private void AddItem(TextItem textItem)
        {
            if (CanAddItem(textItem))
            {
                TextDisplayProperty item = TextDisplayProperty.Create(textItem.Name, textItem);

                // This allows us to seed the new property with the 'appearance' of the last item that was a property.
                TextDisplayProperty textDisplayProperty = textDisplayViewModel.Items.OfType<TextDisplayProperty>().LastOrDefault();
                // Headers are not used as a source. When the list is empty or holds only headers,
                // the new item keeps whatever TextDisplayProperty.Create set.
                if (textDisplayProperty != null)
                {
                    item.UseDefault = textDisplayProperty.UseDefault;
                    item.FontSize = textDisplayProperty.FontSize;
                    item.FontWeight = textDisplayProperty.FontWeight;
                    item.LabelFontSize = textDisplayProperty.LabelFontSize;
                    item.LabelFontWeight = textDisplayProperty.LabelFontWeight;
                    item.ForegroundBrush = textDisplayProperty.ForegroundBrush;
                    item.LabelBrush = textDisplayProperty.LabelBrush;
                    item.CustomStyle = textDisplayProperty.CustomStyle;
                    item.Timeout = textDisplayProperty.Timeout;
                    item.UseTimeout = textDisplayProperty.UseTimeout;
                    item.ForegroundColor = textDisplayProperty.ForegroundColor;
                    item.LabelColor = textDisplayProperty.LabelColor;
                }

                textDisplayViewModel.AddItem(item);
                SelectedItem = item;
            }
        }

        /// <summary>
        /// Null or non-selectable items are refused, both for enabling the command and again inside
        /// AddItem.
        /// </summary>
        private bool CanAddItem(TextItem textItem)
        {
            return textItem != null && textItem.IsSelectable;
        }

        #endregion

        #region InsertItem Command

        public ICommand InsertItemCommand
        {
            get
            {
                return new RelayCommand(
                    param => InsertItem(param as TextItem),
                    param => CanInsertItem(param as TextItem));
            }
        }

        /// <summary>
        /// Uses the selected item's current index as the insert position; unlike AddItem, it does
        /// not seed the new property from an earlier property's appearance.
        /// </summary>
        private void InsertItem(TextItem textItem)
        {
            if (CanInsertItem(textItem))
            {
                int index = Items.IndexOf(selectedItem);
                TextDisplayProperty item = TextDisplayProperty.Create(textItem.Name, textItem);
                textDisplayViewModel.InsertItem(index, item);

                SelectedItem = item;
            }
        }

        private bool CanInsertItem(TextItem textItem)
        {
            // A selection is required because the insert position is taken from it.
            return textItem != null && textItem.IsSelectable && selectedItem != null;
        }

        #endregion

        #region RemoveItem Command

        public ICommand RemoveItemCommand
        {
            get
            {
                return new RelayCommand(
                    param => RemoveItem(),
                    param => selectedItem != null);
            }
        }

        private void RemoveItem()
        {
            if (selectedItem != null)
            {
                // The index must be read before removal, because IndexOf on the removed item would
                // no longer find it.
                int currentIndex = Items.IndexOf(selectedItem);
                textDisplayViewModel.RemoveItem(selectedItem);
                // Clamps the old position to the new last index so a neighbour stays selected. For
                // example, removing index 4 of 5 items leaves 4 items, so index 4 becomes 3.
                // Removing the only item gives -1, and SelectedItem is then not changed.
                if (currentIndex >= Items.Count)
                {
                    currentIndex = Items.Count - 1;
                }
                if (currentIndex >= 0)
                {
                    SelectedItem = Items[currentIndex];
                }
            }
        }

        #endregion

        #region AddHeader Command

        public ICommand AddHeaderCommand
        {
            get
            {
                return new RelayCommand(
                    param => AddHeader());
            }
        }

        /// <summary>
        /// Adds a header with the text "Header", copies the appearance of the last existing header,
        /// ignoring properties, then selects it. Timeout settings are not copied here, unlike in
        /// AddItem.
        /// </summary>
        private void AddHeader()
        {
            TextDisplayHeader item = new TextDisplayHeader("Header");
            TextDisplayHeader textDisplayHeader = textDisplayViewModel.Items.OfType<TextDisplayHeader>().LastOrDefault();
            if (textDisplayHeader != null)
            {
                item.UseDefault = textDisplayHeader.UseDefault;
                item.FontSize = textDisplayHeader.FontSize;
                item.FontWeight = textDisplayHeader.FontWeight;
                item.LabelFontSize = textDisplayHeader.LabelFontSize;
                item.LabelFontWeight = textDisplayHeader.LabelFontWeight;
                item.ForegroundBrush = textDisplayHeader.ForegroundBrush;
                item.LabelBrush = textDisplayHeader.LabelBrush;
                item.CustomStyle = textDisplayHeader.CustomStyle;
                item.ForegroundColor = textDisplayHeader.ForegroundColor;
                item.LabelColor = textDisplayHeader.LabelColor;
            }

            textDisplayViewModel.AddItem(item);
            SelectedItem = item;
        }

        #endregion

        #region MoveUp/Down Commands

        public ICommand MoveUpCommand
        {
            get
            {
                return new RelayCommand(
                    param => MoveItemUp(),
                    param => selectedItem != null && textDisplayViewModel.CanMoveItemUp(selectedItem));
            }
        }

        private void MoveItemUp()
        {
            // The reference is kept across the move and written back afterwards, so the moved item
            // is the selection when the method returns.
            TextDisplayItem item = selectedItem;
            if (item != null)
            {
                textDisplayViewModel.MoveItemUp(selectedItem);
                SelectedItem = item;
            }
        }

        public ICommand MoveDownCommand
        {
            get
            {
                return new RelayCommand(
                    param => MoveItemDown(),
                    param => selectedItem != null && textDisplayViewModel.CanMoveItemDown(selectedItem));
            }
        }

        private void MoveItemDown()
        {
            TextDisplayItem item = selectedItem;
            if (item != null)
            {
                textDisplayViewModel.MoveItemDown(selectedItem);
                SelectedItem = item;
            }
        }
        #endregion

        #region AddTemplate Command

        /// <summary>
        /// The commands in this region each open a dialog and are always enabled.
        /// </summary>
        public ICommand ConfigureHeaderConfigCommand
        {
            get
            {
                return new RelayCommand(
                    param => ConfigureHeaderConfig(),
                    param => true);
            }
        }

        private void ConfigureHeaderConfig()
        {
            // HeaderConfig is edited in a dialog that offers OK, Cancel and Restore.
            TextConfigViewModel viewModel = new TextConfigViewModel(this.textDisplayViewModel.HeaderConfig, DialogButtons.OkCancel | DialogButtons.Restore);
            this.ConfigureFont(viewModel);
        }

        public ICommand ConfigureLabelConfigCommand
        {
            get
            {
                return new RelayCommand(
                    param => ConfigureLabelConfig(),
                    param => true);
            }
        }

        public void ConfigureLabelConfig()
        {
            // Label settings get only an OK button, and HideOptionVisibility is switched on for
            // this dialog alone.
            TextConfigViewModel viewModel = new TextConfigViewModel(this.textDisplayViewModel.LabelConfig, DialogButtons.Ok);
            viewModel.HideOptionVisibility = Visibility.Visible;
            this.ConfigureFont(viewModel);
        }

        public ICommand ConfigureAllConfigCommand
        {
            get
            {
                return new RelayCommand(
                    param => ConfigureAllConfig(),
                    param => true);
            }
        }

        public void ConfigureAllConfig()
        {
            // The whole window, rather than one of its configs, is handed to the style editor.
            TextStyleConfigViewModel viewModel = new TextStyleConfigViewModel(this.textDisplayViewModel);
            DialogHelper.ShowDialog(viewModel, context: null, settings: new Dictionary<string, object>
            {
                { "ShowInTaskbar", false },
                { "ResizeMode", ResizeMode.CanResize },
            });
        }

        public ICommand ConfigureValueConfigCommand
        {
            get
            {
                return new RelayCommand(
                    param => ConfigureValueConfig(),
                    param => true);
            }
        }

        public void ConfigureValueConfig()
        {
            // The dialog is passed to ConfigureFont, whose parameter type is TextConfigViewModel,
            // so ValueTextConfigViewModel must derive from it.
            ValueTextConfigViewModel viewModel = new ValueTextConfigViewModel(this.textDisplayViewModel.ValueConfig, DialogButtons.Ok);
            this.ConfigureFont(viewModel);
        }

        /// <summary>
        /// Shared by the header, label and value settings. It returns without showing anything on
        /// null; otherwise it shows a resizable dialog kept out of the taskbar.
        /// </summary>
        private void ConfigureFont(TextConfigViewModel textConfigViewModel)
        {
            if (textConfigViewModel == null)
            {
                return;
            }

            DialogHelper.ShowDialog(textConfigViewModel, context: null, settings: new Dictionary<string, object>
            {
                { "ShowInTaskbar", false },
                { "ResizeMode", ResizeMode.CanResize },
            });
        }

        public ICommand ConfigureTemplatesCommand
        {
            get
            {
                if (configureConfigureTemplateslatesCommand == null)
                {
                    configureConfigureTemplateslatesCommand = new RelayCommand(
                        param => ConfigureTemplates(),
                        param => CanConfigureTemplates());
                }

                return configureConfigureTemplateslatesCommand;
            }
        }

        private void ConfigureTemplates()
        {
            // Opens the template editor over the two services resolved in the constructor.
            ConfigureTemplatesViewModel viewModel = new ConfigureTemplatesViewModel(this.textTemplateService, this.textItemService);
            DialogHelper.ShowDialog(viewModel, context: null, settings: new Dictionary<string, object>
            {
                { "ShowInTaskbar", false },
                { "ResizeMode", ResizeMode.CanResize },
            });
        }

        public bool CanConfigureTemplates()
        {
            return this.textTemplateService != null && this.textItemService != null;
        }

        public ICommand AddTemplateCommand
        {
            get
            {
                if (addTemplateCommand == null)
                {
                    addTemplateCommand = new RelayCommand(
                        param => AddTemplate(),
                        param => CanAddTemplate());
                }

                return addTemplateCommand;
            }
        }

        /// <summary>
        /// Shows a popup instead of a modal dialog; StaysOpen false lets it close on a click
        /// outside it.
        /// </summary>
        private void AddTemplate()
        {
            IWindowManager windowManager = IoC.Get<IWindowManager>();

            List<TextItem> allTextItems = this.textItemService.AllItems.ToList();
            // Templates and AllItems are copied into new lists, while the window's Items
            // collection is passed as is, not as a copy.
            AddTemplateViewModel viewModel = new AddTemplateViewModel(this.textTemplateService.Templates.ToList(), allTextItems, this.textDisplayViewModel.Items);
            windowManager.ShowPopup(viewModel, settings: new Dictionary<string, object>
            {
                { "StaysOpen", false },
            });
        }

        /// <summary>
        /// Needs the template service, at least one template and at least one entry in
        /// AvailableItems.
        /// </summary>
        public bool CanAddTemplate()
        {
            return this.textTemplateService != null &&
                   this.textTemplateService.Templates.Any() &&
                   this.AvailableItems.Any();
        }

        #endregion AddTemplate Command

        #region ConfigureBackground Command

        public ICommand ConfigureBackgroundCommand
        {
            get
            {
                if (configureBackgroundCommand == null)
                {
                    configureBackgroundCommand = new RelayCommand(
                        (param) => ConfigureBackground(),
                        (param) => CanConfigureBackground());
                }

                return configureBackgroundCommand;
            }
        }

        private void ConfigureBackground()
        {
            // The whole window goes to the background editor with OK, Cancel and Restore, and the
            // dialog sizes itself to its content.
            var viewModel = new ConfigureBackgroundViewModel(this.textDisplayViewModel, DialogButtons.OkCancel | DialogButtons.Restore);
            DialogHelper.ShowDialog(viewModel, context: null, settings: new Dictionary<string, object>
            {
                { "Ownder", Application.Current.MainWindow },
                { "ShowInTaskbar", false },
                { "ResizeMode", ResizeMode.CanResize },
                { "SizeToContent", SizeToContent.WidthAndHeight },
            });
        }

        public bool CanConfigureBackground()
        {
            return true;
        }
        #endregion ConfigureBackground Command

        #region Layout Commands

        /// <summary>
        /// Both the action and the enabled state are delegated to the window's own layout methods.
        /// </summary>
        public ICommand SaveLayoutCommand
        {
            get
            {
                if (saveLayoutCommand == null)
                {
                    saveLayoutCommand = new RelayCommand(
                        (param) => this.textDisplayViewModel.SaveLayout(),
                        (param) => this.textDisplayViewModel.CanSaveLayout());
                }

                return saveLayoutCommand;
            }
        }

        public ICommand LoadLayoutCommand
        {
            get
            {
                if (loadLayoutCommand == null)
                {
                    loadLayoutCommand = new RelayCommand(
                        (param) => this.textDisplayViewModel.LoadLayout(),
                        (param) => this.textDisplayViewModel.CanLoadLayout());
                }

                return loadLayoutCommand;
            }
        }

        #endregion Layout Commands

        #endregion Commands

        #region override voids

        public override bool HasChanges()
        {
            return false;
        }

        /// <summary>
        /// Runs only when the window's PersistentTextLayoutId matches a layout held by the layout
        /// service. It then asks the user, and on OK replaces that layout's element with the
        /// window's current XML.
        /// </summary>
        public override void SaveChanges()
        {
            if (textDisplayViewModel.PersistentTextLayoutId != Guid.Empty)
            {
                ITextLayoutService service = IoC.Get<ITextLayoutService>();

                PersistentTextLayout layout = service.Layouts
                    .Where(s => s.Id == textDisplayViewModel.PersistentTextLayoutId)
                    .FirstOrDefault();

                if (layout != null)
                {
                    MessageBoxResult result = MessageBox.Show($"Do you wish to update layout '{layout.Name}' with changes to the current text window?", "Save Layout", MessageBoxButton.OKCancel);
                    if (result == MessageBoxResult.OK)
                    {
                        // This changes the layout only in memory; the following SaveConfig call
                        // writes the service's layouts out.
                        layout.LayoutElement = this.textDisplayViewModel.ToXElement("LayoutElement");

                        service.SaveConfig();
                    }
                }
            }
        }

        public override void RevertChanges()
        {
        }

        #endregion
    }
    #endregion
}
