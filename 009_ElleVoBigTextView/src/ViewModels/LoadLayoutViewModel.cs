/*
 * Lets the user choose a stored text layout and load it into either a tabular TextDisplayViewModel
 * or a BigTextViewModel, depending on which public constructor was used. Only layouts whose
 * IsTabular flag matches that target are listed. Both public constructors load the layout
 * service's configuration first if it is not loaded yet. Loading clears the target, after asking
 * if it has items, rebuilds it from the layout's XML and records the layout id, which
 * ConfigureTextDisplayViewModel.SaveChanges later uses to find the layout. Deleting goes through
 * add/remove buttons set up with Remove only and saves at once.
 */
namespace ElleVo.BigTextView.ViewModels
{
    #region Using Directives
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Caliburn.Micro;
using ElleVo.BigTextView.Models;
using ElleVo.Common.Commands;
using ElleVo.Framework;
using ElleVo.Framework.ViewModels;
using MessageBox = ElleVo.Framework.MessageBox;
using MessageBoxButton = ElleVo.Framework.MessageBoxButton;
using MessageBoxImage = ElleVo.Framework.MessageBoxImage;
using MessageBoxResult = ElleVo.Framework.MessageBoxResult;
    #endregion

    #region internal class LoadLayoutViewModel
    /// <summary>
    /// LoadLayoutViewModel class.
    /// Implements the <see cref="ElleVo.Framework.WindowBase" />
    /// </summary>
    /// <seealso cref="ElleVo.Framework.WindowBase" />
    internal class LoadLayoutViewModel : WindowBase, IAddRemove
    {
        #region Fields
        private ITextLayoutService textLayoutService;

        /// <summary>
        /// Each public constructor sets only one of these two fields. AvailableLayouts and Load
        /// test textDisplayVM against null to choose the tabular path.
        /// </summary>
        private TextDisplayViewModel textDisplayVM;

        private BigTextViewModel bigTextVM;

        private PersistentTextLayout selectedLayout;

        private RelayCommand loadCommand;

        private RelayCommand cancelCommand;
        #endregion Fields

        #region Constructors
        /// <summary>
        /// Shared setup for both public constructors. The buttons are created with Remove only and
        /// call back into this object through IAddRemove.
        /// </summary>
        internal LoadLayoutViewModel()
        {
            DisplayName = "Load Layout";

            this.AddRemoveButtonsViewModel = new AddRemoveButtonsViewModel(AddRemoveButtons.Remove, this);
        }

        public LoadLayoutViewModel(ITextLayoutService textLayoutService, TextDisplayViewModel textDisplayVM)
            : this()
        {
            if (textLayoutService != null && !textLayoutService.IsLoaded)
            {
                textLayoutService.LoadConfig();
            }

            this.textLayoutService = textLayoutService;
            this.textDisplayVM = textDisplayVM;
        }

        public LoadLayoutViewModel(ITextLayoutService textLayoutService, BigTextViewModel bigTextViewModel)
            : this()
        {
            if (textLayoutService != null && !textLayoutService.IsLoaded)
            {
                textLayoutService.LoadConfig();
            }

            this.textLayoutService = textLayoutService;
            this.bigTextVM = bigTextViewModel;
        }
        #endregion Constructors

        #region properties

        /// <summary>
        /// Evaluated again on each read, which is why Remove raises a notification for it.
        /// </summary>
        public IEnumerable<PersistentTextLayout> AvailableLayouts
        {
            get
            {
                return textLayoutService.Layouts
                    .Where(s => s.IsTabular == (textDisplayVM != null));
            }
        }

        public PersistentTextLayout SelectedLayout
        {
            get { return selectedLayout; }
            // Unlike most setters, this one notifies even when the same layout is assigned again.
            set
            {
                selectedLayout = value;
                this.NotifyOfPropertyChange("SelectedLayout");
            }
        }
        #endregion properties

        #region Commands

        #region Load Command

        public ICommand LoadCommand
        {
            get
            {
                if (loadCommand == null)
                {
                    loadCommand = new RelayCommand(
                        param => Load(),
                        param => CanLoad());
                }

                return loadCommand;
            }
        }

        /// <summary>
        /// With an empty target, result stays OK and loading goes ahead without a prompt. The
        /// window closes whether the user confirmed or cancelled.
        /// </summary>
        private void Load()
        {
            MessageBoxResult result = MessageBoxResult.OK;
            if ((textDisplayVM != null && textDisplayVM.Items.Count > 0) ||
                (bigTextVM != null && bigTextVM.RowItems.Count > 0))
            {
                result = MessageBox.Show("You are about to load a text layout. This will clear all current items from the text display. Do you wish to proceed?", "Load Layout", MessageBoxButton.OKCancel);
            }

            if (result == MessageBoxResult.OK)
            {
                // textDisplayVM is checked first, so it wins if both fields are set.
                if (textDisplayVM != null)
                {
                    textDisplayVM.Items.Clear();
                    // A layout without a LayoutElement still clears the target, but the target's
                    // layout id is then left as it was.
                    if (SelectedLayout.LayoutElement != null)
                    {
                        textDisplayVM.FromXElement(SelectedLayout.LayoutElement);
                        textDisplayVM.PersistentTextLayoutId = SelectedLayout.Id;
                    }
                }
                else if(bigTextVM != null)
                {
                    bigTextVM.RowItems.Clear();
                    if (SelectedLayout.LayoutElement != null)
                    {
                        bigTextVM.FromXElement(SelectedLayout.LayoutElement);
                        bigTextVM.PersistentTextLayoutId = SelectedLayout.Id;
                    }
                }
            }

            TryClose();
        }

        public bool CanLoad()
        {
            // Load reads SelectedLayout without a null check, so the command stays disabled until
            // a layout is chosen.
            return SelectedLayout != null;
        }

        #endregion

        #region CancelCommand Command

        public ICommand CancelCommand
        {
            get
            {
                if (cancelCommand == null)
                {
                    cancelCommand = new RelayCommand(
                        param => TryClose(),
                        param => true);
                }

                return cancelCommand;
            }
        }
        #endregion

        #region IAddRemove

        public bool CanRemove()
        {
            return SelectedLayout != null;
        }

        /// <summary>
        /// After confirmation, removes the layout, refreshes the list, selects the last remaining
        /// layout (or null when none remain) and writes the configuration straight away.
        /// </summary>
        public void Remove()
        {
            MessageBoxResult result = MessageBox.Show("Are you sure you wish to delete this text layout?", "Delete text layout", MessageBoxButton.OKCancel, MessageBoxImage.Warning);
            if (result == MessageBoxResult.OK)
            {
                this.textLayoutService.Remove(this.SelectedLayout);
                this.NotifyOfPropertyChange("AvailableLayouts");
                this.SelectedLayout = AvailableLayouts.LastOrDefault();

                this.textLayoutService.SaveConfig();
            }
        }

        /// <summary>
        /// Add and CanAdd are part of IAddRemove; the buttons here are created with Remove only.
        /// </summary>
        public bool CanAdd()
        {
            return true;
        }

        public void Add()
        {
        }
        #endregion IAddRemove

        public AddRemoveButtonsViewModel AddRemoveButtonsViewModel { get; set; }
        #endregion Commands
    }
    #endregion
}
