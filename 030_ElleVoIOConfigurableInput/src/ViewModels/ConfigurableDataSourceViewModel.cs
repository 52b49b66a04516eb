/*
 * Edits which field definitions a ConfigurableDataSource uses, as a dialog screen with OK and
 * Cancel. The constructor resolves the source's stored field ids against the import settings and
 * puts the matches into SelectedFields, which the view then edits. HasChanges compares
 * SelectedFields with the stored ids. SaveChanges writes the differences back into the source's id
 * list, and RevertChanges rebuilds SelectedFields from that list, so the stored ids stay the
 * reference until a save.
 */
using System;
using System.Linq;
using ElleVo.Framework;
using ElleVo.Common;
using ElleVo.Common.Extensions;
using ElleVo.Common.ViewModels;
using Caliburn.Micro;

namespace ElleVo.IO.ConfigurableInput.ViewModels
{
    public class ConfigurableDataSourceViewModel : SaveableScreen
    {
        private readonly ConfigurableDataSource configurableDataSource;
        /// <summary>
        /// Supplies the FieldDefinitions that stored ids are looked up in, both in the constructor
        /// and in RevertChanges.
        /// </summary>
        private readonly ImportSettings importSettings;

        private FieldDefinitionsCollection selectedFields;
        private string name;

        public ConfigurableDataSourceViewModel(ConfigurableDataSource configurableDataSource, ImportSettings importSettings) :
            base(DialogButtons.Ok | DialogButtons.Cancel)
        {
            this.configurableDataSource = configurableDataSource;
            this.importSettings = importSettings;
            this.name = configurableDataSource.Name;
            //Init 
            SelectedFields = new FieldDefinitionsCollection();
            // Each stored id is matched against importSettings.FieldDefinitions. An id with no
            // match gets no entry, and if several definitions share an id only the first is used.
            foreach(var id in configurableDataSource.FieldDefinitionIds)
            {
                var fieldDefinition = importSettings.FieldDefinitions.Where(s => s.Id == id).FirstOrDefault();
                if (fieldDefinition != null)
                {
                    SelectedFields.Add(FieldDefinitionViewModelFactory.Create(fieldDefinition));
                }
            }
            
        }

        public FieldDefinitionsCollection SelectedFields
        {
            get
            {
                return selectedFields;
            }
            set
            {
                selectedFields = value;
                NotifyOfPropertyChange("SelectedFields");
            }
        }

        public ConfigurableDataSource ConfigurableDataSource
        {
            get { return configurableDataSource; }
        }

        public string Name
        {
            get { return name; }
            set 
            { 
                name = value; 
                NotifyOfPropertyChange("Name");
            }
        }

        public FieldDefinitionViewModel SelectedFieldDefinition { get; set; }

        public override bool HasChanges()
        {

            // SkipWhile drops only the leading run of stored ids that are also selected, and any
            // id left after that run counts as a change. For example, stored [A,B] with selected
            // [A] leaves [B] and returns true.
            if (configurableDataSource.FieldDefinitionIds.SkipWhile(s => SelectedFields.Select(t => t.FieldDefinition.Id).Contains(s)).Count() > 0) 
            {
                return true;
            }
            // The same check the other way round: selected [A,C] against stored [A] leaves [C].
            if (SelectedFields.Select(t => t.FieldDefinition.Id).SkipWhile(s => configurableDataSource.FieldDefinitionIds.Contains(s)).Count() > 0) 
            {
                return true;
            }
            
            return false;
        }

        public override void SaveChanges()
        {
            // The ToList snapshot lets the loop change FieldDefinitionIds without enumerating it
            // at the same time. For example, stored [A,B] with selected [A,C] drops B here and
            // adds C below, giving [A,C].
            var removedFieldDefinitions = configurableDataSource.FieldDefinitionIds.SkipWhile(s => SelectedFields.Select(t => t.FieldDefinition.Id).Contains(s)).ToList();
            while (removedFieldDefinitions.Count() > 0)
            {
                configurableDataSource.FieldDefinitionIds.Remove(removedFieldDefinitions.First());
                removedFieldDefinitions.RemoveAt(0);
            }
            var addedFieldDefinitions = SelectedFields.Select(t => t.FieldDefinition.Id).Where(s => !configurableDataSource.FieldDefinitionIds.Contains(s)).ToList();
            foreach (var newGuid in addedFieldDefinitions)
            {
                configurableDataSource.FieldDefinitionIds.Add(newGuid);
            }
        }

        public override void RevertChanges()
        {

            // Each stored id with no selected entry gets a new view model, resolved through
            // importSettings as in the constructor. The ToList snapshot is needed because
            // SelectedFields is added to inside the loop.
            foreach (var newGuid in configurableDataSource.FieldDefinitionIds.Where(s => !SelectedFields.Select(t => t.FieldDefinition.Id).Contains(s)).ToList())
            {
                var fieldDefinition = importSettings.FieldDefinitions.Where(s => s.Id == newGuid).FirstOrDefault();
                if (fieldDefinition != null)
                {
                    SelectedFields.Add(FieldDefinitionViewModelFactory.Create(fieldDefinition));
                }
            }
            // Selected entries whose ids are not in the stored list are then dropped. The second
            // ToList keeps the removals from disturbing the enumeration.
            var removedFieldDefinitions = SelectedFields.Select(t => t.FieldDefinition.Id).Where(s => !configurableDataSource.FieldDefinitionIds.Contains(s)).ToList();
            foreach (var removedField in SelectedFields.Where(t => removedFieldDefinitions.Contains(t.FieldDefinition.Id)).ToList())
            {
                SelectedFields.Remove(removedField);
            }

        }
    }
}
