/*
 * Backs a screen for managing vertical coordinate reference systems and vertical transformations
 * in a shared GeodesyModel. It sits inside a saveable screen whose buttons the caller chooses. The
 * constructor subscribes to the model's Changed event and fills two bindable lists. Each later
 * change queues a rebuild that keeps the selected position where it can. Commands open modal
 * wizards or dialogs and write straight into the model, so the save and revert hooks never have
 * anything pending. The add, remove, edit and change commands need administrator rights, and
 * Dispose or closing the screen detaches the Changed handler.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Windows.Input;
using Caliburn.Micro;
using ElleVo.Common;
using ElleVo.Common.Commands;
using ElleVo.Common.Extensions;
using ElleVo.Common.Helpers;
using ElleVo.Framework;
using ElleVo.Geodetics.LocalizedResources;
using ElleVo.Geodetics.Models;
using ElleVo.Geodetics.Views;

namespace ElleVo.Geodetics.ViewModels
{
    /// <summary>
    /// Derives from SaveableScreen, so the host reaches this screen's change state through the
    /// HasChanges, SaveChanges and RevertChanges overrides below.
    /// </summary>
    internal class ConfigureVerticalCrsViewModel : SaveableScreen
    {
        private readonly GeodesyModel geodesy;
        private VerticalCrsViewModel selectedVerticalCrsViewModel;
        private TransformationViewModel selectedTransformationViewModel;
        private bool transformTabSelected;


        /// <summary>
        /// The dialogButtons value goes straight to the base class, which is how the dialog and
        /// explorer variants differ.
        /// </summary>
        public ConfigureVerticalCrsViewModel(GeodesyModel geodesy, DialogButtons dialogButtons)
            : base(dialogButtons)
        {
            DisplayName = "Configure Vertical CRS";
            this.geodesy = geodesy;
            // There is no null check, so a null model fails here with a NullReferenceException
            // before any list exists.
            geodesy.Changed += OnGeodesyChanged;
            // Every instance starts with this set to true; the setter is public, so a host can
            // change it after construction.
            DisplaySaveAndRevert = true;
            VerticalCrsViewModels = new BindableCollection<VerticalCrsViewModel>();
            TransformationViewModels = new BindableCollection<TransformationViewModel>();
            // The collections must exist before the first rebuild, which clears and refills these
            // same instances.
            UpdateFromModel();

        }

        public void Dispose()
        {
            // Detaches the same handler as OnDeactivate(true); removing a handler that is not
            // attached does nothing, so both may run.
            geodesy.Changed -= OnGeodesyChanged;
        }

        public bool IsEnabled
        {
            get
            {
                // Administrator status is read on each access, and no change notification is
                // raised for it in this class.
                return Security.IsAdministrator;
            }
        }

        public  bool DisplaySaveAndRevert { get; set; } 

        #region Crs and Transformation List Methods

        public BindableCollection<VerticalCrsViewModel> VerticalCrsViewModels { get; private set; }

        public VerticalCrsViewModel SelectedVerticalCrsViewModel
        {
            get { return selectedVerticalCrsViewModel; }
            set
            {
                if (value != selectedVerticalCrsViewModel)
                {
                    selectedVerticalCrsViewModel = value;
                    // The property name is passed as a string, so it must match the property
                    // exactly for bindings to update.
                    NotifyOfPropertyChange("SelectedVerticalCrsViewModel");
                }
            }
        }

        public BindableCollection<TransformationViewModel> TransformationViewModels { get; private set; }

        public TransformationViewModel SelectedTransformationViewModel
        {
            get { return selectedTransformationViewModel; }
            set
            {
                if (value != selectedTransformationViewModel)
                {
                    selectedTransformationViewModel = value;
                    // As with the CRS selection, the string must match the property name, and only
                    // a different item raises notification.
                    NotifyOfPropertyChange("SelectedTransformationViewModel");
                }
            }
        }

        #endregion

        #region Save/Revert Commands

        public ICommand SaveCommand
        {
            get
            {
                return new RelayCommand(param =>
                {
                    Save();
                },
                  _ => CanSave
                );
            }
        }

        /// <summary>
        /// Left empty because every command here applies its change to the model as soon as it
        /// runs.
        /// </summary>
        public void Save()
        {
        }

        public bool CanSave
        {
            get { return false; } //nothing to save since we make immediate changes.
        }
        #endregion

        #region Revert Command

        public ICommand RevertCommand
        {
            get
            {
                return new RelayCommand(param =>
                {
                    Revert();
                },
                    _ => CanSave
                );
            }
        }

        public void Revert()
        {
        }
        #endregion  

        #region Changed Status Methods

        public override bool HasChanges()
        {
            // Always false through CanSave, so this screen reports no pending changes.
            return CanSave;
        }

        public override void SaveChanges()
        {
            // Both overrides route the base class's save and revert requests to the empty methods
            // above.
            Save();
        }

        public override void RevertChanges()
        {
            Revert();
        }

        #endregion

        #region Update From Model
        private void UpdateFromModel()
        {
            // Either failure is traced and swallowed; if the CRS rebuild throws, the
            // transformation list is not refreshed.
            try
            {
                UpdateVerticalCrsesFromModel();
                UpdateTransformationsFromModel();
            }
            catch (Exception ex)
            {
                Trace.WriteLine("Failed to update Vertical CRS view from model. " + ex.Message, "Geodesy View Update");
            }
        }
        private void UpdateVerticalCrsesFromModel()
        {
            // IndexOf gives -1 when nothing is selected or the old item is absent. Only the
            // position carries over, since the list is cleared and refilled.
            var selectedIndex = VerticalCrsViewModels.IndexOf(SelectedVerticalCrsViewModel);

            VerticalCrsViewModels.Clear();
            foreach (var vertcrs in geodesy.VerticalCrsSystems)
            {
                VerticalCrsViewModels.Add(new VerticalCrsViewModel(vertcrs, geodesy));
            }

            // Example: index 2 was selected and a removal leaves two systems, so the index becomes
            // 1, the last item. An empty list gives -1 and a null selection.
            selectedIndex = selectedIndex.Clamp(-1, VerticalCrsViewModels.Count - 1);
            // Index 0 also takes the else branch, where FirstOrDefault picks the same first item.
            if (selectedIndex > 0)
            {
                SelectedVerticalCrsViewModel = VerticalCrsViewModels[selectedIndex];
            }
            else
                SelectedVerticalCrsViewModel = VerticalCrsViewModels.FirstOrDefault();


        }

        private void UpdateTransformationsFromModel()
        {
            var selectedIndex = TransformationViewModels.IndexOf(SelectedTransformationViewModel);

            TransformationViewModels.Clear();
            // This reads VerticalTransformations rather than the horizontal list, and the view
            // models are built without a PreferTestView setting.
            foreach (Transformation trans in geodesy.VerticalTransformations)
            {
                TransformationViewModels.Add(new TransformationViewModel(trans));
            }

            selectedIndex = selectedIndex.Clamp(-1, TransformationViewModels.Count - 1);
            if (selectedIndex > 0)
            {
                SelectedTransformationViewModel = TransformationViewModels[selectedIndex];
            }
            else
                SelectedTransformationViewModel = TransformationViewModels.FirstOrDefault();

        }
        #endregion

        #region Add/Remove/Set Working Crs Commands

        public ICommand AddCrsCommand
        {
            get
            {
                return new RelayCommand(param =>
                {
                    AddCrs();
                },
                    _ => CanAddCrs
                );
            }
        }
        private void AddCrs()
        {
            // Only vertical systems are offered; the wizard opens at 1000 by 700, capped at the
            // main window's size.
            var svm = new SearchCrsViewModel(CrsGroupsTypes.Vertical);

            var optionsView = new SelectCrsWizard
            {
                DataContext = svm,
                Owner = System.Windows.Application.Current.MainWindow,
                SizeToContent = System.Windows.SizeToContent.Manual,
                Height = 700,
                Width = 1000,
                WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner,
                MaxHeight = System.Windows.Application.Current.MainWindow.Height,
                MaxWidth = System.Windows.Application.Current.MainWindow.Width,
                ShowInTaskbar = false
            };
            var result = optionsView.ShowDialog();
            // Comparing the nullable result with true treats both false and null as cancel.
            if (result == true && svm.SelectedItem != null)
            {
                var crs = svm.SelectedCrsViewModel.CoordRefSystem;
                if (crs != null)
                {
                    if (crs.Implemented)
                    {
                        try
                        {
                            // Adding to the model raises Changed, whose list rebuild runs through
                            // the dispatcher, so the lists are rebuilt here before the new system
                            // is looked up just below.
                            geodesy.AddVerticalCrs(new VerticalCrs(crs));
                            UpdateFromModel();

                            if (VerticalCrsViewModels != null && VerticalCrsViewModels.Count() > 0)
                            {
                                // The new system is matched by code. If no item matches, the
                                // selection becomes null and the user is not offered the
                                // working-system prompt.
                                SelectedVerticalCrsViewModel = VerticalCrsViewModels.FirstOrDefault(s => s.Code == crs.coord_ref_sys_code);
                                // Unlike the horizontal screen, no flag suppresses this prompt. A
                                // Yes answer calls SetWorkingCrs on the selection just assigned,
                                // which is the new system.
                                if (SelectedVerticalCrsViewModel != null)
                                {
                                    if (ElleVo.Framework.MessageBox.Show(string.Format("Do you wish to set vertical coordinate reference system {0} (code: {1}) to working?",
                                    SelectedVerticalCrsViewModel.Name,
                                    SelectedVerticalCrsViewModel.Code
                                    ), "New CRS Added",
                                    ElleVo.Framework.MessageBoxButton.YesNo, 
                                    ElleVo.Framework.MessageBoxImage.Question)
                                    == 
                                    ElleVo.Framework.MessageBoxResult.Yes)
                                {
                                    SetWorkingCrs();
                                }
                                }
                            }

                        }
                        catch (Exception e)
                        {
                            // Failures from AddVerticalCrs or SetWorkingCrs show the innermost
                            // exception's message with an error icon. UpdateFromModel traces its
                            // own failures, so they do not arrive here.
                            ElleVo.Framework.MessageBox.Show(e.GetBaseException().Message, "Error Adding CRS", ElleVo.Framework.MessageBoxButton.OK, ElleVo.Framework.MessageBoxImage.Error);
                        }
                    }
                    else
                    {
                        // Systems marked as not implemented are reported with an error icon and
                        // never reach the model.
                        ElleVo.Framework.MessageBox.Show(string.Format("CRS {0} is not currently supported.",
                            crs.coord_ref_sys_name),
                            "CRS Not Supported",
                            MessageBoxButton.OK,
                            MessageBoxImage.Error);
                    }
                }
            }
        }
        private bool CanAddCrs
        {
            get
            {
                return Security.IsAdministrator;
            }
        }

        public ICommand RemoveCrsCommand
        {
            get
            {
                return new RelayCommand(param =>
                {
                    RemoveCrs();
                },
                    _ => CanRemoveCrs
                );
            }
        }

        private void RemoveCrs()
        {
            if (selectedVerticalCrsViewModel != null)
            {
                // The model's removal check is repeated here before prompting, as well as in
                // CanRemoveCrs.
                if (geodesy.CanRemoveVerticalCrs(selectedVerticalCrsViewModel.VerticalCrs))
                {
                    var name = String.Format("{0}, {1}", selectedVerticalCrsViewModel.VerticalCrs.CrsName, selectedVerticalCrsViewModel.VerticalCrs.CrsCode);
                    // The localized prompt is formatted with the "name, code" text built just
                    // above.
                    var promptMessage = string.Format(Strings.RemoveCRSPromptMessage, name);
                    var promptCaption = Strings.RemoveCRSPromptCaption;
                    var promptButtons = ElleVo.Framework.MessageBoxButton.YesNo;

                    var result = ElleVo.Framework.MessageBox.Show(promptMessage, promptCaption, promptButtons);
                    if (result == ElleVo.Framework.MessageBoxResult.Yes)
                    {
                        // No rebuild happens here; any list refresh comes through
                        // OnGeodesyChanged.
                        geodesy.RemoveVerticalCrs(selectedVerticalCrsViewModel.VerticalCrs);
                    }
                }

            }
        }

        private bool CanRemoveCrs
        {
            get
            {
                if (!Security.IsAdministrator)
                    return false;

                return selectedVerticalCrsViewModel != null && geodesy.CanRemoveVerticalCrs(selectedVerticalCrsViewModel.VerticalCrs);
            }
        }

        public ICommand SetWorkingCrsCommand
        {
            get
            {
                return new RelayCommand(param =>
                {
                    SetWorkingCrs();
                },
                    _ => CanSetWorkingCrs
                );
            }
        }
        private void SetWorkingCrs()
        {
            if (selectedVerticalCrsViewModel != null)
            {
                // The vertical system goes to the model directly, with no cast.
                geodesy.SetWorkingVerticalCrs(selectedVerticalCrsViewModel.VerticalCrs);
            }
        }
        private bool CanSetWorkingCrs
        {
            get
            {
                if (!Security.IsAdministrator)
                    return false;

                // Only administrator rights and a selection are checked. Unlike removal, the model
                // is not asked whether the selected system can become working.
                if (selectedVerticalCrsViewModel != null)
                    return true;

                return false;
            }
        }

        #endregion

        public ICommand EditUserCrsCommand
        {
            get
            {
                return new RelayCommand(param =>
                {
                    EditUserCrs();
                },
                    _ => CanEditUserCrs
                );
            }
        }

        private void EditUserCrs()
        {
            var evm = new EditUserVerticalCrsesViewModel(geodesy);

            var editCrsView = new EditUserVerticalCrsesView
            {
                DataContext = evm,
                Owner = System.Windows.Application.Current.MainWindow,
                SizeToContent = System.Windows.SizeToContent.WidthAndHeight,
                WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner,
                MaxHeight = System.Windows.Application.Current.MainWindow.Height,
                MaxWidth = System.Windows.Application.Current.MainWindow.Width,
                ShowInTaskbar = false
            };
            // The dialog result is unused; the lists refresh only if the edits raise the model's
            // Changed event.
            var result = editCrsView.ShowDialog();

        }

        private bool CanEditUserCrs
        {
            get
            {
                return Security.IsAdministrator;
            }
        }

        private void MoveToTransformTab()
        {
            TransformTabSelected = true;
        }

        #region Transformation Modification Commands
        public bool TransformTabSelected
        {
            get { return transformTabSelected; }
            set
            {
                // Notification is raised on every assignment, including an unchanged value, so
                // setting true again still signals the view.
                transformTabSelected = value;
                NotifyOfPropertyChange("TransformTabSelected");
            }
        }

        public ICommand ChangeTransformationCommand
        {
            get
            {
                return new RelayCommand(param =>
                {
                    ChangeTransformation();
                },
                   _ => CanChangeTransformation
               );
            }
        }

        private void ChangeTransformation()
        {
            if (selectedTransformationViewModel != null)
            {
                var oldtrans = selectedTransformationViewModel.Transformation;

                // The search opens narrowed to the old transformation's source and target codes,
                // with true where the horizontal screen passes false.
                var svm = new SearchTransformationViewModel(oldtrans.Source.CrsCode, oldtrans.Target.CrsCode, true);

                var opView = new SelectTransformationWizard
                {
                    DataContext = svm,
                    Owner = System.Windows.Application.Current.MainWindow,
                    SizeToContent = System.Windows.SizeToContent.WidthAndHeight,
                    WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner,
                    MaxHeight = System.Windows.Application.Current.MainWindow.Height,
                    MaxWidth = System.Windows.Application.Current.MainWindow.Width,
                    ShowInTaskbar = false
                };
                var result = opView.ShowDialog();
                // Only a true result proceeds; false or null does nothing.
                if (result == true)
                {
                    if (svm.SelectedTransformViewModel != null)
                    {
                        var op = svm.SelectedTransformViewModel.CoordOp;
                        // A null operation and an unimplemented one both fall to the else branch
                        // below.
                        if (op != null && op.Implemented)
                        {
                            try
                            {
                                EpsgTransformation newtrans = null;
                                // For an existing A-to-B entry, an operation whose source code is
                                // A keeps A to B; any other source code builds B to A, so the new
                                // entry follows the operation's direction.
                                if (op.source_crs_code == oldtrans.Source.CrsCode)
                                {
                                    newtrans = new EpsgTransformation(oldtrans.Source, oldtrans.Target, op);
                                }
                                else
                                    newtrans = new EpsgTransformation(oldtrans.Target, oldtrans.Source, op);

                                // The old and new instances are both passed to
                                // ReplaceVerticalTransform; the list itself is not rebuilt here.
                                geodesy.ReplaceVerticalTransform(oldtrans, newtrans);
                            }
                            catch (Exception e)
                            {
                                ElleVo.Framework.MessageBox.Show(e.GetBaseException().Message, 
                                    "Error Configuring Vertical Transformation", ElleVo.Framework.MessageBoxButton.OK, ElleVo.Framework.MessageBoxImage.Error);
                            }
                        }
                        else
                        {
                            // This branch is also reached when op is null, and then no name is
                            // shown.
                            ElleVo.Framework.MessageBox.Show(string.Format("Vertical Transformation {0} is not currently supported.", op != null ? op.coord_op_name : string.Empty), 
                                "Transformation Not Supported", 
                                ElleVo.Framework.MessageBoxButton.OK, 
                                ElleVo.Framework.MessageBoxImage.Error);
                        }
                    }
                }
            }
        }
        private bool CanChangeTransformation
        {
            get
            {
                if (!Security.IsAdministrator)
                    return false;

                // Any selected transformation enables the command for administrators; the chosen
                // replacement is only checked after the dialog.
                if (selectedTransformationViewModel != null)
                    return true;

                return false;

            }
        }


        public ICommand AddNewTransformCommand
        {
            get
            {
                return new RelayCommand(param =>
                {
                    AddNewTransform();
                },
                   _ => CanAddNewTransform
               );
            }
        }

        private void AddNewTransform()
        {
            var confvm = new EditVerticalTransformViewModel(geodesy);

            var editView = new EditVerticalTransformView
            {
                DataContext = confvm,
                Owner = System.Windows.Application.Current.MainWindow,
                SizeToContent = System.Windows.SizeToContent.WidthAndHeight,
                WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner,
                MaxHeight = System.Windows.Application.Current.MainWindow.Height,
                MaxWidth = System.Windows.Application.Current.MainWindow.Width,
                ShowInTaskbar = false
            };
            // The result is discarded; the transformation list refreshes only through
            // OnGeodesyChanged.
            var result = editView.ShowDialog();
        }
        private bool CanAddNewTransform
        {
            get
            {
                return Security.IsAdministrator;
            }
        }
        #endregion

        #region Event Handlers

        private void OnGeodesyChanged(object sender, EventArgs e)
        {
            // Rather than rebuilding directly, this passes UpdateFromModel through
            // InvokeWithoutBlocking to the dispatcher of the thread that raised Changed. That is
            // why AddCrs rebuilds the lists itself before looking up the new system.
            System.Windows.Threading.Dispatcher.CurrentDispatcher.InvokeWithoutBlocking(UpdateFromModel);
        }

        #endregion

        protected override void OnDeactivate(bool close)
        {
            // Only a real close detaches the handler; a deactivation that keeps the screen open
            // leaves the lists following the model.
            if (close)
            {
                geodesy.Changed -= OnGeodesyChanged;
            }
            base.OnDeactivate(close);
        }
    }
}
