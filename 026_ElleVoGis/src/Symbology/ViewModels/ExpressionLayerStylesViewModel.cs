/*
 * Manages the ordered list of expression styles for a theme. It builds one view model per style
 * held by IManageExpressionLayerStyles and lets a supervisor add, remove, configure and reorder
 * them through button view models that call back into the Can and action methods. After a remove
 * or move, sequence numbers are renumbered through SequencingService, and the theme's style list
 * is cleared and refilled in on-screen order, so ExpressionLayers decides the order. Add instead
 * registers the new style with the theme directly, opens its configuration dialog, and then
 * appends its view model.
 */
namespace ElleVo.Gis.Symbology.ViewModels
{
    #region Using Directives

    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows.Input;

    using ElleVo.Common;
    using ElleVo.Common.Commands;
    using ElleVo.Common.Helpers;
    using ElleVo.Common.Services;
    using ElleVo.Framework;
    using ElleVo.Framework.Framework;
    using ElleVo.Framework.ViewModels;
    using ElleVo.Gis.Layers;

    using Caliburn.Micro;
    using ElleVo.Gis.Core;

    #endregion

    class ExpressionLayerStylesViewModel : Screen, IAddRemove, IMoveUpDown
    {
        /// <summary>
        /// Owns the real style list; this class rewrites it wholesale whenever the on-screen order
        /// changes.
        /// </summary>
        readonly IManageExpressionLayerStyles _theme;
        ExpressionLayerStyleViewModel _selectedExpressionLayerStyle;
        ICommand _configureCommand;

        public ExpressionLayerStylesViewModel(IManageExpressionLayerStyles theme)
        {
            _theme = theme;
            // One view model per existing style, in the theme's current order.
            ExpressionLayers = new ObservableCollection<ExpressionLayerStyleViewModel>(theme.ExpressionLayerStyles.Select(i =>
                new ExpressionLayerStyleViewModel(i)));
            // Both button view models receive this instance and use it through IAddRemove and
            // IMoveUpDown.
            AddRemoveButtonsViewModel = new AddRemoveButtonsViewModel(AddRemoveButtons.Add | AddRemoveButtons.Remove, this);
            MoveUpDownButtonsViewModel = new MoveUpDownButtonsViewModel(MoveUpDownButtons.Up | MoveUpDownButtons.Down, this);
        }

        public ObservableCollection<ExpressionLayerStyleViewModel> ExpressionLayers { get; }

        public ExpressionLayerStyleViewModel SelectedExpressionLayerStyle
        {
            get { return _selectedExpressionLayerStyle; }
            set
            {
                _selectedExpressionLayerStyle = value;
                NotifyOfPropertyChange(() => SelectedExpressionLayerStyle);
            }
        }

        /// <summary>
        /// Symbol details are shown only for point layers and fill details only for polygon layers;
        /// other geometry types show neither.
        /// </summary>
        public bool ShowSymbolInfo
        {
            get { return _theme.LayerData.GisGeometryType == GisGeometryType.Point; }
        }

        public bool ShowFillInfo
        {
            get { return _theme.LayerData.GisGeometryType == GisGeometryType.Polygon; }
        }

        /// <summary>
        /// Returns -1 when nothing is selected, and IndexOf also gives -1 if the selected item is
        /// not in the list.
        /// </summary>
        int IndexOfSelected()
        {
            // Unlikely but handle unset case.
            if (SelectedExpressionLayerStyle == null)
                return -1;

            return ExpressionLayers.IndexOf(SelectedExpressionLayerStyle);
        }

        /// <summary>
        /// With three items and the middle one selected this returns 2; with the last one selected
        /// it returns -1.
        /// </summary>
        int NextIndexAfterSelected()
        {
            if (SelectedExpressionLayerStyle == null)
                return -1;
            if (IsAtEndOfList(SelectedExpressionLayerStyle))
                return -1;

            return IndexOfSelected() + 1;
        }

        /// <summary>
        /// With three items and the middle one selected this returns 0; with the first one selected
        /// it returns -1.
        /// </summary>
        int IndexPreviousToSelected()
        {
            if (SelectedExpressionLayerStyle == null)
                return -1;
            if (IsAtBeginningOfList(SelectedExpressionLayerStyle))
                return -1;

            return IndexOfSelected() - 1;
        }

        /// <summary>
        /// Compares by reference. An empty list returns false, so no item counts as first.
        /// </summary>
        bool IsAtBeginningOfList(ExpressionLayerStyleViewModel vm)
        {
            if (!ExpressionLayers.Any())
                return false;

            return ExpressionLayers.First() == vm;
        }

        bool IsAtEndOfList(ExpressionLayerStyleViewModel vm)
        {
            if (!ExpressionLayers.Any())
                return false;

            return ExpressionLayers.Last() == vm;
        }

        /// <summary>
        /// Resequence runs first so each SequenceNumber matches its position, then the theme list
        /// is rebuilt from the view models so it holds the same styles in the same order.
        /// </summary>
        void UpdateSequencesToMatchOrder()
        {
            SequencingService.Resequence(ExpressionLayers);

            _theme.ExpressionLayerStyles.Clear();
            _theme.ExpressionLayerStyles.AddRange(ExpressionLayers.Select(i => i.ExpressionLayerStyle));
        }

        public ICommand ConfigureCommand
        {
            // Created on first access and reused; CanConfigure decides whether the command can
            // run.
            get { return _configureCommand ?? (_configureCommand = new AsyncDelegateCommand(ConfigureAsync, CanConfigure)); }
        }

        Task ConfigureAsync()
        {
            return ShowConfigurationAsync(SelectedExpressionLayerStyle);
        }

        public bool CanConfigure()
        {
            return SelectedExpressionLayerStyle != null && HasPrivileges();
        }

        public AddRemoveButtonsViewModel AddRemoveButtonsViewModel { get; set; }

        public bool CanRemove()
        {
            return HasPrivileges() && (SelectedExpressionLayerStyle != null);
        }

        bool HasPrivileges()
        {
            // All editing rights here rest on this single supervisor check.
            return Security.IsSupervisor;
        }

        public void Remove()
        {
            // Answering No leaves both the list and the theme untouched.
            if (!ConfirmRemove())
                return;

            // The style also leaves the theme, because the resync below rebuilds the theme list
            // from the items that remain.
            ExpressionLayers.Remove(SelectedExpressionLayerStyle);
            UpdateSequencesToMatchOrder();
        }

        bool ConfirmRemove()
        {
            return MessageBox.Show("Are you sure you wish to remove this expression style from the list?", "Confirm",
                MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes;
        }

        public bool CanAdd()
        {
            return HasPrivileges();
        }

        /// <summary>
        /// Any exception thrown while creating, registering or configuring the style is caught and
        /// discarded, leaving the list and theme as far as the steps had got.
        /// </summary>
        public async void Add()
        {
            try
            {
                // One past the highest current sequence number, e.g. 1, 2, 5 gives 6; an empty
                // list gives 1.
                var sequence = GetNextSequenceNumber();
                var style = new ExpressionLayerStyle { SequenceNumber = sequence };
                // Ties the new style to the theme's layer data, which supplies attribute names and
                // the feature used for validation.
                style.WithGisLayerData(_theme.LayerData);

                // The style joins the theme before the dialog opens; its view model is appended
                // after the dialog returns, whatever the dialog's outcome.
                _theme.AddExpressionLayerStyle(style);
                var vm = new ExpressionLayerStyleViewModel(style);
                await ShowConfigurationAsync(vm);
                ExpressionLayers.Add(vm);
            }
            catch { }
        }

        /// <summary>
        /// DialogHelper.ShowDialog is called synchronously and an already completed task is
        /// returned, so awaiting this continues as soon as that call returns.
        /// </summary>
        Task ShowConfigurationAsync(ExpressionLayerStyleViewModel item)
        {
            DialogHelper.ShowDialog(item);
            return Task.CompletedTask;
        }

        int GetNextSequenceNumber()
        {
            if (!ExpressionLayers.Any())
                return 1;

            return ExpressionLayers.Max(s => s.SequenceNumber) + 1;
        }

        /// <summary>
        /// MoveUp depends on this guard; it keeps its index calculations from ever being -1.
        /// </summary>
        public bool CanMoveUp()
        {
            return SelectedExpressionLayerStyle != null && !IsAtBeginningOfList(SelectedExpressionLayerStyle);
        }

        public void MoveUp()
        {
            // The target index is taken before the move. Example: selected at 2, the item moves to
            // 1, sequences are renumbered, and element 1, the moved item, is reselected.
            var selectedIndex = IndexPreviousToSelected();
            ExpressionLayers.Move(IndexOfSelected(), IndexPreviousToSelected());
            UpdateSequencesToMatchOrder();
            SelectedExpressionLayerStyle = ExpressionLayers.ElementAt(selectedIndex);
        }

        public bool CanMoveDown()
        {
            return SelectedExpressionLayerStyle != null && !IsAtEndOfList(SelectedExpressionLayerStyle);
        }

        public void MoveDown()
        {
            // Example: selected at 0, the item moves to 1 and element 1, the moved item, is
            // selected again after renumbering.
            var nextIndex = NextIndexAfterSelected();
            ExpressionLayers.Move(IndexOfSelected(), nextIndex);
            UpdateSequencesToMatchOrder();
            SelectedExpressionLayerStyle = ExpressionLayers.ElementAt(nextIndex);
        }

        public MoveUpDownButtonsViewModel MoveUpDownButtonsViewModel { get; set; }
    }
}
