/*
 * Edits one quick fix through a set of page screens that all share a working copy of its config.
 * Changes reach the model only when SaveChanges calls UpdateConfig. After that, or on revert,
 * UpdateFromModel throws the pages away and rebuilds them from a fresh copy, keeping the same page
 * selected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using ElleVo.Common;
using ElleVo.DataArchive.DataModels;
using ElleVo.DataArchive.QuickFix.Models;
using ElleVo.Framework;
using Caliburn.Micro;
using ElleVo.NavViewCore.Attributes.ViewModels;
using ElleVo.NavViewCore.Attributes.Models;

namespace ElleVo.DataArchive.QuickFix.ViewModels
{
    internal class QuickFixViewModel : SaveableScreen
    {
        readonly Models.QuickFix quickFix;
        /// <summary>
        /// The working copy of the model's config. It is replaced on every rebuild, so pages built
        /// earlier hold the old copy.
        /// </summary>
        QuickFixConfig config; 
        Screen selectedPage;
        /// <summary>
        /// Kept in a field because HasChanges copies its selected data sources into config.
        /// </summary>
        DataSourcesPageViewModel dataSourcesViewModel;

        public QuickFixViewModel(Models.QuickFix quickFix, DialogButtons dialogButtons = DialogButtons.None)
            : base(dialogButtons)
        {
            this.quickFix = quickFix ?? throw new ArgumentNullException("quickFix");

            Pages = new BindableCollection<Screen>();
            UpdateFromModel();
        }

        public Models.QuickFix QuickFix => quickFix;

        public BindableCollection<Screen> Pages { get; }

        public Screen SelectedPage
        {
            get => selectedPage;
            set
            {
                // Null and the page already selected are ignored, so no change notification is
                // raised for them.
                if (value == null || value == selectedPage)
                {
                    return;
                }

                selectedPage = value;
                NotifyOfPropertyChange(nameof(SelectedPage));
            }
        }
            
        public string Name => quickFix.Name;
        public string Description => quickFix.Description;
        public Key Key => quickFix.Key;

       
        void UpdateFromModel()
        {
            // The copy means page edits do not touch quickFix.Config until SaveChanges.
            config = new QuickFixConfig(quickFix.Config);

            foreach (Screen p in Pages)
            {
                p.TryDeactivate(true);
            }

            // Starts at 0 so a newly built screen selects the first page. If the old page is not
            // found, IndexOf gives -1 and no page is selected.
            var index = 0;
            if(!(selectedPage is null) && Pages != null)
            {
                index = Pages.IndexOf(selectedPage);
            }

            Pages.Clear();

            // Created before the list because FixPositionsConfigViewModel receives it.
            dataSourcesViewModel = new DataSourcesPageViewModel(config);
            Pages.AddRange(new Screen[]
            {
                new QuickFixPageViewModel(config),
                new FixAttributesConfigViewModel(config.Attributes),
                dataSourcesViewModel,
                new FixPositionsConfigViewModel(config.FixPositionConfigs, dataSourcesViewModel),
                new ImageSourcesConfigViewModel(config.ImageSources, quickFix.FrameSources),
                new QuickFixQuerySetupsViewModel(this, quickFix, config)
            });

            foreach (Screen p in Pages)
            {
                p.TryActivate();
            }

            if (index != -1)
            {
                SelectedPage = Pages[index];
            }
        }

        public override bool HasChanges()
        {
            // A page that reports changes is enough. Otherwise the data source selection is
            // written into config, so this check has a side effect, and then config is compared by
            // value with the model's config.
            if (Pages.OfType<SaveableScreen>().Any(s => s.HasChanges()))
            {
                return true;
            }

            if(dataSourcesViewModel != null && dataSourcesViewModel.HasChanges)
            {
                config.DataSourceIds = dataSourcesViewModel.GetSelectedItems();
            }

            return !config.Equals(quickFix.Config);
        }

        public override void SaveChanges()
        {
            // Pages save into config first, then config is pushed to the model, then the pages are
            // rebuilt from the updated model.
            foreach(var p in Pages.OfType<SaveableScreen>())
            {
                p.SaveChanges();
            }

            quickFix.UpdateConfig(config);
            NotifyOfPropertyChange(nameof(Name));
            NotifyOfPropertyChange(nameof(Description));
            NotifyOfPropertyChange(nameof(Key));

            UpdateFromModel();
        }

        public override void RevertChanges()
        {
            UpdateFromModel();
        }
    }
}
