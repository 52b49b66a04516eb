/*
 * Builds the USBL configuration wizard. It starts with one message selection page, which is given
 * the same page collection. Any change to that collection raises a property change with an empty
 * name, which means all properties changed. On save, a page shown as "Geodesy" is saved before the
 * others, and then the device is saved.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using ElleVo.Common;
using ElleVo.Common.View;
using ElleVo.Framework.ViewModels;

namespace ElleVo.IO.Usbl.ViewModels
{
    public class ConfigWizardViewModel : WizardViewModelBase
    {
        private readonly Usbl device;

        public ConfigWizardViewModel(Usbl device)
        {
            this.device = device;
        }

        protected override void CreatePages()
        {
            pages = new ObservableCollection<ConfigurationPageViewModelBase>();
            pages.CollectionChanged += OnPagesCollectionChanged;
            pages.Insert(0, new MessageSelectionPageViewModel(device, pages));
        }

        private void OnPagesCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) => OnPropertyChanged(string.Empty);

        protected override void OnCancel() { }

        protected override void OnSave()
        {
            var geodesyPage = pages.FirstOrDefault(p => p.DisplayName == "Geodesy");
            if (geodesyPage != null) geodesyPage.SaveChanges();
            // The match is by display text. If no page is named Geodesy, every page is saved in
            // collection order.
            foreach (var p in pages) if (p != geodesyPage) p.SaveChanges();
            device.Save();
        }
    }
}
