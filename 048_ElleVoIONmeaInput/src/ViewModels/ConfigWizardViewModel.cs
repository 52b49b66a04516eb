/*
 * Builds the device configuration wizard. It starts with a message-type page and saves every page
 * back to the NMEA input device. CreatePages passes the page collection to that first page, which
 * can add or remove further pages. Any change to the collection makes the wizard refresh all its
 * bindings.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows;

using ElleVo.Framework.ViewModels;

namespace ElleVo.IO.NmeaInput.ViewModels
{
    /// <summary>
    /// A wizard to guide the user through configuring an NMEA input device.
    /// </summary>
    public class ConfigWizardViewModel : WizardViewModelBase
    {
        #region Private Fields

        private NmeaInput device;

        #endregion

        #region Construction

        public ConfigWizardViewModel(NmeaInput device)
        {
            this.device = device;
        }
        #endregion

        #region Overrides

        protected override void CreatePages()
        {
            this.pages = new ObservableCollection<ConfigurationPageViewModelBase>();
            // The handler is attached before the first page is inserted, so that insertion also
            // raises the refresh.
            this.pages.CollectionChanged += OnPagesCollectionChanged;

            this.pages.Insert(0, new MessageTypeViewModel(device, pages));
        }

        private void OnPagesCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // An empty property name tells WPF bindings that every property may have changed, so
            // page-dependent wizard state is re-read.
            this.OnPropertyChanged(string.Empty);
        }

        protected override void OnCancel() {}
        protected override void OnSave()
        {
            // Pages first write their edited values into the strategies, and only then is the
            // device persisted, so the save includes those edits.
            foreach (var page in this.pages)
                page.SaveChanges();

            device.Save();
        }

        #endregion
    }
}
