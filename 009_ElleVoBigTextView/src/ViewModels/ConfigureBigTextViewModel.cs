using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Caliburn.Micro;
using ElleVo.BigTextView.Models;
using ElleVo.Common.Commands;
using ElleVo.Common.Helpers;
using ElleVo.Framework;
using ElleVo.Framework.ViewModels;
using MessageBox = ElleVo.Framework.MessageBox;
using MessageBoxButton = ElleVo.Framework.MessageBoxButton;
using MessageBoxImage = ElleVo.Framework.MessageBoxImage;
using MessageBoxResult = ElleVo.Framework.MessageBoxResult;

namespace ElleVo.BigTextView.ViewModels
{

    internal class ConfigureBigTextViewModel : SaveableScreen, IAddRemove
    {

        private ITextTemplateService textTemplateService;
        private ITextItemService textItemService;

        private readonly BigTextViewModel bigTextViewModel;
        private BigTextRowViewModel selectedRow;
        private RelayCommand configureConfigureTemplateslatesCommand;
        private RelayCommand configureBackgroundCommand;
        private RelayCommand addTemplateCommand;

        private int rows = 1;
        private RelayCommand saveLayoutCommand;
        private RelayCommand loadLayoutCommand;

        public ConfigureBigTextViewModel(BigTextViewModel bigTextViewModel)
            : base(DialogButtons.Ok)
        {
            DisplayName = "Configure Text View";

            if (bigTextViewModel == null)
            {
                throw new ArgumentNullException();
            }
            this.bigTextViewModel = bigTextViewModel;

            // Rows starts from the actual row count rather than the field default of 1, so the
            // first set of Rows compares against the real collection.
            rows = RowItems.Count;

            Trash = new TrashCollection();

            // Existing rows get the activation handler here; rows added later through Rows are
            // hooked there, and OnDeactivate detaches the handler from all rows still present.
            foreach (var rowViewModel in bigTextViewModel.RowItems)
            {
                rowViewModel.Activated += OnRowActivated;
            }

            textTemplateService = IoC.Get<ITextTemplateService>();
            textItemService = IoC.Get<ITextItemService>();

            SetupAvailableItems();

            AddRemoveButtonsViewModel =
                new AddRemoveButtonsViewModel(AddRemoveButtons.Add | AddRemoveButtons.Remove | AddRemoveButtons.Clear,
                                              this);
        }


        protected override void OnDeactivate(bool close)
        {
            base.OnDeactivate(close);

            foreach (var rowViewModel in bigTextViewModel.RowItems)
            {
                rowViewModel.Activated -= OnRowActivated;
            }

        }

        ///<summary>
        /// Collection holding items that have been deleted from the current view. This
        /// collection prevents references from being lost when the use opens up the modify
        /// dialog, deletes items, then cancels the process, which causes a revert. As
        /// references and the item content are not cloned, the un-bubliezed content is
        /// never restored.
        ///</summary>
        public TrashCollection Trash { get; protected set; }

        /// <summary>
        /// Get/set whether the width of each row of items is the same or whether they
        /// all have a differing width.
        /// </summary>
        public bool IsUniformWidth
        {
            get { return bigTextViewModel.IsUniformWidth; }
            set
            {
                bigTextViewModel.IsUniformWidth = value;
                NotifyOfPropertyChange(()=>IsUniformWidth);
            }
        }

        ///<summary>
        /// Get/set whether the window has a border or not.
        ///</summary>
        public bool HasBorder
        {
            get { return bigTextViewModel.HasBorder; }
            set { bigTextViewModel.HasBorder = value; 
                NotifyOfPropertyChange(()=>HasBorder);
            }
        }

        ///<summary>
        /// The collection of items 
        ///</summary>
        public ReadOnlyCollection<TextItem> AvailableItems { get; private set; }

        ///<summary>
        /// Set up the list of available items for the add menu.
        ///</summary>
        public void SetupAvailableItems()
        {
            // The list is copied once into a read-only snapshot; items added to the service later
            // appear only after this is called again.
            AvailableItems = new ReadOnlyCollection<TextItem>((textItemService.Items).ToList());
        }
            
        ///<summary>
        /// The collection of configured 
        ///</summary>
        public ObservableCollection<BigTextRowViewModel> RowItems
        {
            get { return bigTextViewModel.RowItems; }
        }

        ///<summary>
        /// The name of the view when selected
        ///</summary>
        public string Name
        {
            get { return bigTextViewModel.DisplayName; }
            set { bigTextViewModel.DisplayName = value; }
        }

        ///<summary>
        /// The selected row
        ///</summary>
        public BigTextRowViewModel SelectedRow
        {
            get { return selectedRow; }
            set
            {
                if (selectedRow != value)
                {
                    // Deactivate the row to show that it is currently not active.
                    if (selectedRow != null)
                    {
                        // The previous row is deactivated first so only one row shows as active at
                        // a time.
                        selectedRow.TryDeactivate(false);
                    }

                    selectedRow = value;

                    // A row with no items is selected without being activated, so it keeps no
                    // SelectedItem and is not marked active.
                    if (selectedRow != null && selectedRow.Items.Count > 0)
                    {
                        selectedRow.SelectedItem = selectedRow.Items.First();
                        selectedRow.TryActivate();
                    }
                        
                }
                NotifyOfPropertyChange(()=>SelectedRow);
            }
        }


        ///<summary>
        /// The number of display rows we have
        ///</summary>
        public int Rows
        {
            get { return rows; }
            set
            {
                // Clamp keeps the row count within 1 to 32, so out-of-range input such as 0
                // becomes 1 and 40 becomes 32; the add and remove loops below rely on this range.
                rows = value.Clamp(1,32);

                if (RowItems.Count != rows)
                {
                    // Delta is the signed difference between the wanted and current row count,
                    // e.g. going from 3 to 5 rows gives 2 additions, from 5 to 3 gives 2 removals.
                    int delta = rows - RowItems.Count;
                    while (delta > 0)
                    {
                        BigTextRowViewModel viewModel = new BigTextRowViewModel();
                        // Each new row is hooked to OnRowActivated so that selecting it in the
                        // view deactivates the others; OnDeactivate unhooks every row in RowItems
                        // at close.
                        viewModel.Activated += OnRowActivated;

                        RowItems.Add(viewModel);

                        delta--;
                        // Selection follows the last row after each step, so after growing the
                        // newest row is selected and after shrinking the new last row, or null
                        // when none remain.
                        SelectedRow = RowItems.LastOrDefault();
                    }
                    while (delta < 0)
                    {
                        BigTextRowViewModel viewModel = RowItems.Last();

                        // The handler is detached before removal so a row that has left the
                        // collection no longer drives the selection.
                        viewModel.Activated -= OnRowActivated;

                        RowItems.Remove(viewModel);
                        delta++;
                        SelectedRow = RowItems.LastOrDefault();
                    }
                }

                NotifyOfPropertyChange(()=>Rows);
            }
        }

        #region Activate and Deactivate methods.
        
        /// <summary>
        /// Called when one of the rows is activated.
        /// Set to the active row and deactivate the rest to
        /// show that they are currently in-active.
        /// </summary>
        private void OnRowActivated(object sender, ActivationEventArgs e)
        {
            // Every row other than the sender is deactivated, keeping at most one row active.
            foreach (var rowViewModel in RowItems)
            {
                if (rowViewModel != sender)
                {
                    rowViewModel.TryDeactivate(false);
                }
            }

            // The type check ignores senders that are not rows; the inequality avoids re-running
            // the SelectedRow setter for the row already selected.
            if (sender != SelectedRow && sender is BigTextRowViewModel)
            {
                SelectedRow = sender as BigTextRowViewModel;
            }
        }
        #endregion Activate and Deactivate methods

        public AddRemoveButtonsViewModel AddRemoveButtonsViewModel { get; set; }

        public bool CanRemove()
        {
            return SelectedRow != null;
        }

        public void Remove()
        {
            if (SelectedRow != null && MessageBox.Show("Are you sure you wish to delete the selected row?", "Delete Row", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                // Removal here bypasses the Rows setter, so the removed row keeps its activation
                // handler and the row count field is resynchronised by hand on the next line.
                RowItems.Remove(SelectedRow);
                rows = RowItems.Count;
                NotifyOfPropertyChange(() => Rows);
            }

        }

        public bool CanAdd()
        {
            // The comparison allows the command while Rows is 32; the setter's clamp then keeps
            // the count at 32, so Add has no effect at the limit.
            return Rows <= 32;
        }

        public void Add()
        {            
            // Adding goes through the Rows setter so the new row is hooked, clamped and selected
            // in one place.
            Rows = rows + 1;
        }

        public ICommand MoveUpCommand
        {
            get
            {
                // A new command is built on every property read, unlike the cached commands
                // further down.
                return new RelayCommand(param => MoveUp(), param => CanMoveUp);
            }
        }

        public void MoveUp()
        {
            if (CanMoveUp)
            {
                // CanMoveUp guarantees an index of at least 1, so index - 1 is in range.
                int index = RowItems.IndexOf(SelectedRow);
                BigTextRowViewModel item = RowItems[index];
                BigTextRowViewModel otherItem = RowItems[index - 1];
                RowItems[index] = otherItem;
                RowItems[index - 1] = item;
                // Reassigning the moved row keeps it selected; since it is the same instance the
                // setter only raises the change notification.
                SelectedRow = item;
            }
        }



        public bool CanMoveUp
        {
            get { return SelectedRow != null && RowItems.IndexOf(SelectedRow) > 0; }
        }

        public ICommand MoveDownCommand
        {
            get
            {
                return new RelayCommand(param => MoveDown(), param => CanMoveDown);
            }
        }

        public void MoveDown()
        {
            if (CanMoveDown)
            {

                // CanMoveDown guarantees the row is not last, so index + 1 is in range.
                int index = RowItems.IndexOf(SelectedRow);
                BigTextRowViewModel item = RowItems[index];
                BigTextRowViewModel otherItem = RowItems[index + 1];
                RowItems[index] = otherItem;
                RowItems[index + 1] = item;
                SelectedRow = item;
            }
        }


        public bool CanMoveDown
        {
            get { return SelectedRow != null && RowItems.IndexOf(SelectedRow) < RowItems.Count - 1; }
        }

        public ICommand AddLabelCommand
        {
            get
            {
                return new RelayCommand(param => AddLabel(), param => CanAddLabel());
            }
        }

        private void AddLabel()
        {
            if (CanAddLabel())
            {
                SelectedRow.Add();
            }
        }

        private bool CanAddLabel()
        {
            return SelectedRow != null;
        }

        /// <summary>
        /// Configure the basic font properties.
        /// </summary>
        private void ConfigureFont(TextConfig textConfig)
        {
            // The config type decides the dialog, because ValueTextConfig carries extra properties
            // that only its own view model edits.
            IWindowManager windowManager = IoC.Get<IWindowManager>();
            // Check the type of the text config to determine which viewmodel is used, as each viewmodel has
            // additional properties for the derived config type.

            if (textConfig is ValueTextConfig)
            {
                ValueTextConfigViewModel vm = new ValueTextConfigViewModel(textConfig as ValueTextConfig ,DialogButtons.Ok | DialogButtons.Cancel);
                windowManager.ShowDialog(vm,null,new Dictionary<string, object>{ { "ShowInTaskbar", false }, { "ResizeMode", ResizeMode.CanResize } });
            }
            else
            {
                TextConfigViewModel vm = new TextConfigViewModel(textConfig, DialogButtons.Ok | DialogButtons.Cancel); 
                windowManager.ShowDialog(vm,null,new Dictionary<string, object>{ { "ShowInTaskbar", false }, { "ResizeMode", ResizeMode.CanResize } });
            }
        }

    
        public ICommand ConfigureLabelConfigCommand
        {
            get
            {
                return new RelayCommand(param => ConfigureLabelConfig(), param => true);
            }
        }
        
        /// <summary>
        /// Configure the basic font properties.
        /// </summary>
        public void ConfigureLabelConfig()
        {
            ConfigureFont(bigTextViewModel.LabelConfig);
        }

        public ICommand ConfigureValueConfigCommand
        {
            get
            {
                return new RelayCommand(param => ConfigureValueConfig(), param => true);
            }
        }

        public void ConfigureValueConfig()
        {
            ConfigureFont(bigTextViewModel.ValueConfig);
        }


        ///<summary>
        /// The command to open the configure templates dialog box.
        ///</summary>
        public ICommand ConfigureTemplatesCommand
        {
            get
            {
                return configureConfigureTemplateslatesCommand ??
                    (configureConfigureTemplateslatesCommand =
                     new RelayCommand(param => ConfigureTemplates(), param => CanConfigureTemplates()));
            }
        }

        /// <summary>
        /// Open the configure templates dialog box.
        /// </summary>
        private void ConfigureTemplates()
        {
            DialogHelper.ShowDialog(new ConfigureTemplatesViewModel(textTemplateService, textItemService), null, new Dictionary<string, object> { { "ShowInTaskbar", false }, { "ResizeMode", ResizeMode.CanResize }, {"SizeToContent", SizeToContent.Manual}, { "Height", 400}, { "Width", 600}});
        }

        ///<summary>
        /// Is the open templates menu item enabled?
        ///</summary>
        public bool CanConfigureTemplates()
        {
            // Templates can only be configured when both services were resolved from the container
            // in the constructor.
            return textTemplateService != null && textItemService != null;
        }


        ///<summary>
        /// The command to open the configure background dialog box.
        ///</summary>
        public ICommand ConfigureBackgroundCommand
        {
            get
            {
                return configureBackgroundCommand ??
                    (configureBackgroundCommand =
                     new RelayCommand(param => ConfigureBackground(), param => CanConfigureBackground()));
            }
        }

        /// <summary>
        /// Open the configure background dialog box.
        /// </summary>
        private void ConfigureBackground()
        {
            DialogHelper.ShowDialog(new ConfigureBackgroundViewModel(bigTextViewModel, DialogButtons.Ok | DialogButtons.Cancel), null, new Dictionary<string, object> { { "Owner", Application.Current.MainWindow }, { "ShowInTaskbar", false }, { "ResizeMode", ResizeMode.CanResize }, { "SizeToContent", SizeToContent.WidthAndHeight } });
        }

        ///<summary>
        /// Is the configure background menu item enabled?
        ///</summary>
        public bool CanConfigureBackground()
        {
            return true;
        }

        #region Add Template

        ///<summary>
        /// The command to open up the add template UI.
        ///</summary>
        public ICommand AddTemplateCommand
        {
            get
            {
                return addTemplateCommand ??
                    (addTemplateCommand =
                     new RelayCommand(param => AddTemplate(), param => CanAddTemplate()));
            }
        }

        /// <summary>
        /// Open up the Add Template dialog box.
        /// </summary>
        private void AddTemplate()
        {
            IWindowManager windowManager = IoC.Get<IWindowManager>();

            // AllItems is passed to the template dialog, whereas the add menu uses the Items list
            // held in AvailableItems.
            List<TextItem> textItems = textItemService.AllItems.ToList();
            AddTemplateViewModel viewModel = new AddTemplateViewModel(textTemplateService.Templates.ToList(), textItems, RowItems);
            // The popup closes when it loses focus because StaysOpen is false.
            windowManager.ShowPopup(viewModel, null, new Dictionary<string, object> { { "StaysOpen", false } });
        }

        ///<summary>
        /// Is the Add Template Button enabled?
        ///</summary>
        public bool CanAddTemplate()
        {
            // Templates are offered only when at least one template and one available item exist,
            // otherwise there is nothing to apply.
            return textTemplateService != null && textTemplateService.Templates.Any() && AvailableItems.Any();
        }
        #endregion Add Template

        #region Save/Load Layouts

        ///<summary>
        /// The command to save the layout.
        ///</summary>
        public ICommand SaveLayoutCommand
        {
            get
            {
                return saveLayoutCommand ??
                    (saveLayoutCommand =
                     new RelayCommand(param => bigTextViewModel.SaveLayout(), param => bigTextViewModel.CanSaveLayout()));
            }
        }

        ///<summary>
        /// The command to load the layout
        ///</summary>
        public ICommand LoadLayoutCommand
        {
            get
            {
                return loadLayoutCommand ??
                    (loadLayoutCommand =
                     new RelayCommand(param => bigTextViewModel.LoadLayout(), param => bigTextViewModel.CanLoadLayout()));
            }
        }
        #endregion Save/Load Layouts

        #region Add Item Commands
        ///<summary>
        /// The command to add an item to the row.
        ///</summary>
        public ICommand AddItemCommand
        {
            get { return new RelayCommand(param => AddItem(param as TextItem), param => CanAddItem(param as TextItem)); }
        }

        /// <summary>
        /// Add the TextItem to selected row.
        /// </summary>
        private void AddItem(TextItem textItem)
        {
            if (CanAddItem(textItem))
            {
                SelectedRow.Add(textItem);

                BigTextItem bigTextItem = SelectedRow.Items.Last();
            }
        }

        ///<summary>
        /// Can we add this item to the row?
        ///</summary>
        private bool CanAddItem(TextItem textItem)
        {
            // Only selectable items can be added, and only when a row is selected to receive them.
            return textItem != null && textItem.IsSelectable && SelectedRow != null;
        }
        #endregion Add Item Commands

        #region IRevertableChangeTracking Methods
        /// <summary>
        /// Always reports no changes, since edits are written straight to the text view model as
        /// they are made.
        /// </summary>
        public override bool HasChanges()
        {
            return false;
        }

        /// <summary>
        /// Offers to update the stored layout the view was loaded from.
        /// </summary>
        public override void SaveChanges()
        {
            // An empty id means the view was not loaded from a stored layout, so there is nothing
            // to offer to update.
            if (bigTextViewModel.PersistentTextLayoutId != Guid.Empty)
            {
                ITextLayoutService service = IoC.Get<ITextLayoutService>();
                PersistentTextLayout layout =
                    service.Layouts.Where(s => s.Id == bigTextViewModel.PersistentTextLayoutId).FirstOrDefault();

                if (layout != null)
                {
                    MessageBoxResult result = MessageBox.Show(string.Format("Do you wish to update layout '{0}' with changes to the current text window?", layout.Name), "Save Layout", MessageBoxButton.YesNo);

                    if (result == MessageBoxResult.Yes)
                    {
                        // The stored layout is replaced with the current view serialised under the
                        // element name LayoutElement, then the service configuration is written
                        // out.
                        layout.LayoutElement = bigTextViewModel.ToXElement("LayoutElement");
                        service.SaveConfig(null);
                    }           
                }
            }
        }

        public override void RevertChanges()
        {
            
        }
        #endregion
    }
}
