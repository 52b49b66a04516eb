/*
 * Edits a GenericStrategyConfig through a working copy. LoadFromModel copies the original into
 * local and builds both child view models over that copy and a shared item list. Saving asks both
 * children to save, copies the service model's collection config into the copy, merges the copy
 * into the original with UpdateFrom, then reloads. Reverting only reloads, which drops every
 * unsaved edit. Pending changes are reported when either child reports any.
 */
using System.Collections.Generic;
using Caliburn.Micro;
using ElleVo.Common;
using ElleVo.Framework;
using ElleVo.NavViewCore.DataToObs.Models;

namespace ElleVo.NavViewCore.DataToObs.ViewModels
{
    public class ConfigureGenericDataViewModel : SaveableScreen
    {
        /// <summary>
        /// The config being edited; only SaveChanges changes it, through UpdateFrom.
        /// </summary>
        private readonly GenericStrategyConfig strategyConfig;
        /// <summary>
        /// The working copy the children edit; every reload replaces it with a fresh copy of the
        /// original.
        /// </summary>
        private GenericStrategyConfig local;
        /// <summary>
        /// The same list instance is handed to both children on every reload and is not cleared
        /// here.
        /// </summary>
        private readonly List<GenericItemConfig> items;
        private GenericItemSetupViewModel genericItemSetupViewModel;
        private DataToObsServiceViewModel dataToObsServiceViewModel;
        public ConfigureGenericDataViewModel(GenericStrategyConfig strategyConfig, DialogButtons buttons = default(DialogButtons)) : base(buttons)
        {
            this.strategyConfig = strategyConfig;
            this.local = new GenericStrategyConfig(strategyConfig);
            this.items = new List<GenericItemConfig>();
            LoadFromModel();
        }

        public GenericStrategyConfig ModelConfig => strategyConfig;
        
        public GenericItemSetupViewModel GenericItemSetupViewModel 
        {
            get => genericItemSetupViewModel;
            set
            {
                if (Equals(value, genericItemSetupViewModel)) return;
                genericItemSetupViewModel = value;
                NotifyOfPropertyChange(() => GenericItemSetupViewModel);
            }
        }
        public DataToObsServiceViewModel DataToObsServiceViewModel 
        { 
            get => dataToObsServiceViewModel;
            set
            {
                if (Equals(value, dataToObsServiceViewModel)) return;
                dataToObsServiceViewModel = value;
                NotifyOfPropertyChange(() => DataToObsServiceViewModel);
            }
        }
        public override bool HasChanges()
        {
            return genericItemSetupViewModel.HasChanges() ||
                dataToObsServiceViewModel.HasChanges();
        }
        public override void SaveChanges()
        {
            genericItemSetupViewModel.SaveChanges();
            dataToObsServiceViewModel.SaveChanges();

            // Copies the service child's model into the working copy before the merge, so its
            // collection settings reach UpdateFrom.
            local.DataToObsCollectionConfig = new DataToObsCollectionConfig(this.DataToObsServiceViewModel.Model);
            strategyConfig.UpdateFrom(local);
            // Rebuilds the children over a fresh copy of the now-updated original.
            LoadFromModel();
        }

        private void LoadFromModel()
        {
            this.local = new GenericStrategyConfig(strategyConfig);
            GenericItemSetupViewModel = new GenericItemSetupViewModel(this.local, items);
            DataToObsServiceViewModel = new DataToObsServiceViewModel(local.DataToObsCollectionConfig, new BindableCollection<IUniqueFieldType>(items));
        }

        public override void RevertChanges()
        {
            LoadFromModel();
        }
    }
}
