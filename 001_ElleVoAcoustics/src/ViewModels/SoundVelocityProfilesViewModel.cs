/*
 * Shows the sound velocity profiles held by a profile service as a list of row view models, along
 * with an editable default velocity and sigma and an editor for the current single or multiple
 * selection. The constructor copies the service's defaults and profiles, then subscribes to its
 * added, removed and updated events so the list follows the service. Closing the screen drops
 * those subscriptions. Add, import and remove go through the service, and its events then change
 * the list. HasChanges, SaveChangesAsync and RevertChanges compare the local defaults with the
 * service values and pass the rest to the selection editor.
 */
using Caliburn.Micro;
using ElleVo.Acoustics.Models;
using ElleVo.Common.Commands;
using ElleVo.Common.Events;
using ElleVo.Common.Extensions;
using ElleVo.Common.Helpers;
using ElleVo.Common.Units;
using ElleVo.Framework;
using ElleVo.Framework.ViewModels;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace ElleVo.Acoustics.ViewModels
{
    public class SoundVelocityProfilesViewModel : AsyncSaveableScreen, IAddRemoveAsync
    {
        private ISoundVelocityProfileService soundVelocityProfileService;

        /// <summary>
        /// Set to true after an import, add or remove so that HasChanges reports a change; only
        /// SaveChangesAsync sets it back to false.
        /// </summary>
        private bool addedOrDeleted = false;
        /// <summary>
        /// Set by AddAsync before it awaits the service, so the added event that follows selects
        /// the new row; an import leaves it false, so an imported profile is not selected.
        /// </summary>
        private Boolean manuallyAdded = false;

        public SoundVelocityProfilesViewModel(ISoundVelocityProfileService soundVelocityProfileService, DialogButtons buttons = DialogButtons.OKCancel | DialogButtons.Apply) : base(buttons)
        {
            DisplayName = "Sound Velocity";

            this.soundVelocityProfileService = soundVelocityProfileService;

            // These are local copies, so edits to them stay pending until SaveChangesAsync writes
            // them back; HasChanges compares them with the service values.
            DefaultSoundVelocity = soundVelocityProfileService.DefaultSoundVelocity;
            SigmaDefaultSoundVelocity = soundVelocityProfileService.SigmaDefaultSoundVelocity;

            SoundVelocityProfileVMs = new BindableCollection<SoundVelocityProfileRefViewModel>();
            foreach (var profile in soundVelocityProfileService.SoundVelocityProfiles)
            {
                SoundVelocityProfileVMs.Add(new SoundVelocityProfileRefViewModel(profile));
            }
            // These handlers keep the list in step with the service; OnDeactivate removes them
            // when the screen closes.
            soundVelocityProfileService.SoundVelocityProfileAdded += OnSoundVelocityProfileAdded;
            soundVelocityProfileService.SoundVelocityProfileRemoved += OnSoundVelocityprofileRemoved;
            soundVelocityProfileService.SoundVelocityProfileUpdated += OnProfileUpdated;

            // Passes this screen, which implements IAddRemoveAsync, as the target of the add and
            // remove buttons.
            AddRemoveButtonsViewModel = new AddRemoveButtonsAsyncViewModel(AddRemoveButtons.Add | AddRemoveButtons.Remove, this);
        }

        /// <summary>
        /// Matches the row by Id and refreshes it in place; updates to profiles with no row are
        /// ignored.
        /// </summary>
        private void OnProfileUpdated(object sender, EventArgs<SoundVelocityProfile> e)
        {
            var row = SoundVelocityProfileVMs.FirstOrDefault(s => s.Id == e.Value.Id);

            if (row != null)
            {
                row.Refresh();
            }
        }

        protected override void OnDeactivate(bool close)
        {
            base.OnDeactivate(close);
            // Only a real close unsubscribes, so a screen that is only deactivated keeps following
            // service changes.
            if (close)
            {
                soundVelocityProfileService.SoundVelocityProfileAdded -= OnSoundVelocityProfileAdded;
                soundVelocityProfileService.SoundVelocityProfileRemoved -= OnSoundVelocityprofileRemoved;
                soundVelocityProfileService.SoundVelocityProfileUpdated -= OnProfileUpdated;
            }
        }

        public BindableCollection<SoundVelocityProfileRefViewModel> SoundVelocityProfileVMs { get; set; }

        private SoundVelocityProfileRefViewModel selectedItem = null;
        public SoundVelocityProfileRefViewModel SelectedItem
        {
            get { return selectedItem; }
            set 
            { 
                // A non-null item clears the selection field directly, without raising its
                // notification, and replaces the editor with a new single-profile editor that has
                // no buttons; null leaves the current editor in place.
                selectedItem = value;

                if (selectedItem != null)
                {
                    selection = null;
                    // The old editor is discarded, so HasChanges and SaveChangesAsync only see
                    // edits made in this new one.
                    SelectionVM = new SoundVelocityProfileViewModel(selectedItem.Model, soundVelocityProfileService, DialogButtons.None);
                }

                NotifyOfPropertyChange("SelectedItem");
            }
        }


        private IEnumerable<SoundVelocityProfileRefViewModel> selection;
        public IEnumerable<SoundVelocityProfileRefViewModel> Selection
        {
            get { return selection; }
            set
            {
                // This mirrors SelectedItem: a non-null selection clears selectedItem and builds a
                // multi-profile editor over the selected rows' models.
                selection = value;

                if (selection != null)
                {
                    selectedItem = null;
                    SelectionVM = new MultiSoundVelocityProfileViewModel(
                                    selection.Select(s => s.Model), soundVelocityProfileService, DialogButtons.None);
                }

                NotifyOfPropertyChange("Selection");
            }
        }

        /// <summary>
        /// Holds either the single or the multi editor; it stays null until something is selected,
        /// and the save, revert and change checks skip it while it is null.
        /// </summary>
        private AsyncSaveableScreen selectionVM;
        public AsyncSaveableScreen SelectionVM
        {
            get { return selectionVM; }
            set
            {
                selectionVM = value;
                NotifyOfPropertyChange("SelectionVM");
            }
        }

        private Speed defaultSoundVelocity;
        public Speed DefaultSoundVelocity
        {
            get { return defaultSoundVelocity; }
            set
            {
                defaultSoundVelocity = value;
                NotifyOfPropertyChange("DefaultSoundVelocity");
            }
        }

        private Speed sigmaDefaultSoundVelocity;
        public Speed SigmaDefaultSoundVelocity
        {
            get { return sigmaDefaultSoundVelocity; }
            set
            {
                sigmaDefaultSoundVelocity = value;
                NotifyOfPropertyChange("SigmaDefaultSoundVelocity");
            }
        }

        /// <summary>
        /// Every profile the service adds gets a row, whether it came from AddAsync, an import or
        /// elsewhere; only a manual add selects it and resets the flag.
        /// </summary>
        void OnSoundVelocityProfileAdded(object sender, ElleVo.Common.Events.EventArgs<SoundVelocityProfile> svp)
        {
            SoundVelocityProfileVMs.Add(new SoundVelocityProfileRefViewModel(svp));

            if (manuallyAdded)
            {
                SelectedItem = SoundVelocityProfileVMs.Last();
                manuallyAdded = false;
            }

            SaveChanges();
        }

        void OnSoundVelocityprofileRemoved(object sender, EventArgs<SoundVelocityProfile> e)
        {
            // Matches on the model reference, whereas OnProfileUpdated matches on Id.
            var row = SoundVelocityProfileVMs.FirstOrDefault(s => s.Model == e.Value);

            if (row != null)
            {
                SoundVelocityProfileVMs.Remove(row);
            }
        }

        private AsyncDelegateCommand importCommand;
        public ICommand ImportCommand
        {
            get
            {
                if (importCommand == null)
                {
                    // Created lazily on first access; CanImport always allows it.
                    importCommand = new AsyncDelegateCommand(() => ImportAsync(), () => CanImport());
                }
                return importCommand;
            }
        }

        private async Task ImportAsync()
        {
            // Returns without doing anything if the dialog is cancelled or the file is gone; the
            // wizard can also return null, and then nothing is saved.
            string fileName = FileHelpers.GetOpenFileName("Sound Velocity File (*.*)|*.*|Valeport File (*.000)|*.000|Ixmebex Pro File (*.pro)|*.pro");
            if (string.IsNullOrWhiteSpace(fileName) || !File.Exists(fileName))
            {
                return;
            }

            var profile = await ImportSoundVelocityWizard.Import(fileName);

            if (profile != null)
            {
                using (var source = new CancellationTokenSource())
                {
                    var token = source.Token;
                    var cancelProfileCommand = new CancelCommand(source);
                    var progressVM = new ProgressDialogViewModel(token, cancelProfileCommand)
                    {
                        DisplayName = "Bin+Average Profiles",
                    };
                    try
                    {
                        var windowMgr = IoC.Get<IWindowManager>();
                        // The progress window is opened through the UI dispatcher so that it is
                        // created on the UI thread, without a taskbar entry and at a fixed size.
                        Application.Current.Dispatcher.InvokeIfRequired(() =>
                        {
                            windowMgr.ShowWindow(progressVM, null, new Dictionary<string, object> { { "ShowInTaskbar", false }, {"ResizeMode", ResizeMode.NoResize } });
                        });

                        progressVM.Progress.Report("Saving SV Profile to Database");
                        await soundVelocityProfileService.AddSoundVelocityProfileAsync(profile);
                    }
                    catch (Exception ex)
                    {
                        Trace.WriteLine($"Failed to save Sound Velocity Profile{ex.Message}");
                    }
                    finally
                    {
                        progressVM.Progress.Report("Complete");
                        progressVM.TryClose();
                    }

                    // Set even when the save threw, so HasChanges then reports a change.
                    addedOrDeleted = true;
                }
            }
        }

        public bool CanImport()
        {
            return true;
        }


        /// <summary>
        /// Any one of the four checks is enough; for example, a local default of 1500 against a
        /// service value of 1480 returns true even if nothing else changed.
        /// </summary>
        public override bool HasChanges()
        {
            if (addedOrDeleted)
            {
                return true;
            }

            if (DefaultSoundVelocity != soundVelocityProfileService.DefaultSoundVelocity)
            {
                return true;
            }

            if (SigmaDefaultSoundVelocity != soundVelocityProfileService.SigmaDefaultSoundVelocity)
            {
                return true;
            }

            if (SelectionVM != null && SelectionVM.HasChanges())
            {
                return true;
            }

            return false;
        }
        public override async Task SaveChangesAsync()
        {
            // Only values that differ are written back. The editor saves next, then the service
            // persists through Save, and the flag clears last.
            if (DefaultSoundVelocity != soundVelocityProfileService.DefaultSoundVelocity)
            {
                soundVelocityProfileService.DefaultSoundVelocity = DefaultSoundVelocity;
            }

            if (SigmaDefaultSoundVelocity != soundVelocityProfileService.SigmaDefaultSoundVelocity)
            {
                soundVelocityProfileService.SigmaDefaultSoundVelocity = SigmaDefaultSoundVelocity;
            }


            if (SelectionVM != null && SelectionVM.HasChanges())
            {
                await SelectionVM.SaveChangesAsync();
            }

            soundVelocityProfileService.Save();

            addedOrDeleted = false;
        }

        public override void SaveChanges()
        {
        }

        public override void RevertChanges()
        {
            // Reverting restores the defaults and the editor but leaves addedOrDeleted set,
            // because profiles that were added or removed stay in the service.
            if (DefaultSoundVelocity != soundVelocityProfileService.DefaultSoundVelocity)
            {
                DefaultSoundVelocity = soundVelocityProfileService.DefaultSoundVelocity;
            }

            if (SigmaDefaultSoundVelocity != soundVelocityProfileService.SigmaDefaultSoundVelocity)
            {
                SigmaDefaultSoundVelocity = soundVelocityProfileService.SigmaDefaultSoundVelocity;
            }

            if (SelectionVM != null && SelectionVM.HasChanges())
            {
                SelectionVM.RevertChanges();

            }
        }

        /// <summary>
        /// Adds an empty multi-point profile; the row and its selection come from
        /// OnSoundVelocityProfileAdded, not from this method.
        /// </summary>
        public async Task AddAsync()
        {
            manuallyAdded = true;
            SoundVelocityProfile svp = new SoundVelocityProfile();
            svp.IsMultiPoint = true;
            await soundVelocityProfileService.AddSoundVelocityProfileAsync(svp);
            addedOrDeleted = true;
        }

        /// <summary>
        /// A multi-row Selection sets selectedItem to null, so remove is only available for a
        /// single selected row.
        /// </summary>
        public bool CanRemove()
        {
            return SelectedItem != null;
        }

        /// <summary>
        /// After the service removes the profile, the selection moves to the first row left in the
        /// list or becomes null; the row itself is removed by OnSoundVelocityprofileRemoved when
        /// the service raises its event.
        /// </summary>
        public async Task RemoveAsync()
        {
            if (SelectedItem != null && ElleVo.Framework.MessageBox.Show($"Are you sure you wish to delete {SelectedItem.Name} ?", "Delete Sound Velocity Profile", ElleVo.Framework.MessageBoxButton.YesNo) == ElleVo.Framework.MessageBoxResult.Yes)
            {
                await soundVelocityProfileService.RemoveSoundVelocityProfileAsync(SelectedItem.Model);
                if (SoundVelocityProfileVMs.Count > 0)
                {
                    SelectedItem = SoundVelocityProfileVMs.First();
                }
                else
                {
                    SelectedItem = null;
                }
                addedOrDeleted = true;
            }
        }

        public bool CanAdd()
        {
            return true;
        }

        public AddRemoveButtonsAsyncViewModel AddRemoveButtonsViewModel { get; set; }
    }
}
