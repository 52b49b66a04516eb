/*
 * Manages the whole set of text templates in a dialog with Ok, Cancel and Apply. Each stored
 * template whose item type has a templateable item in the item service is wrapped in a
 * ConfigureTemplateViewModel, and templates are added or removed through the IAddRemove buttons.
 * SaveChanges saves each changed child, reconciles the service's template list with the screen's
 * list and persists it with SaveConfig. RevertChanges reverts each changed child and brings the
 * screen's list back in line with the service. Single templates can also be exported to or
 * imported from XML files with a Template root, and a confirmed import saves everything at once.
 */
using ElleVo.BigTextView.LocalizedResources;
using ElleVo.BigTextView.Models;
using ElleVo.Common.Commands;
using ElleVo.Common.Helpers;
using ElleVo.Framework;
using ElleVo.Framework.ViewModels;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using System.Xml.Linq;

namespace ElleVo.BigTextView.ViewModels
{
    internal class ConfigureTemplatesViewModel : SaveableScreen, IAddRemove
    {
        ITextTemplateService textTemplateService;
        ITextItemService textItemService;

        /// <summary>
        /// Set when templates are added or removed in this screen; changes inside a template are
        /// reported by that template's own HasChanges.
        /// </summary>
        bool listChanged = false;

        TextItem selectedAvailableItem;
        ConfigureTemplateViewModel selectedTemplate;


        public ConfigureTemplatesViewModel(ITextTemplateService textTemplateService, ITextItemService textItemService)
            : base(DialogButtons.Ok | DialogButtons.Cancel | DialogButtons.Apply)
        {
            DisplayName = "Configure Templates";
            this.textTemplateService = textTemplateService;
            this.textItemService = textItemService;

            // This screen is passed as the IAddRemove target, so the buttons call CanAdd, Add,
            // CanRemove and Remove below.
            AddRemoveButtonsViewModel = new AddRemoveButtonsViewModel(AddRemoveButtons.Add | AddRemoveButtons.Remove, this);
            AddRemoveButtonsViewModel.AddToolTipTitle = Strings.AddTemplateTitle;
            AddRemoveButtonsViewModel.AddToolTipContent = Strings.AddTemplateContent;
            AddRemoveButtonsViewModel.RemoveToolTipTitle = Strings.RemoveTemplateTitle;
            AddRemoveButtonsViewModel.RemoveToolTipContent = Strings.RemoveTemplateContent;

            Templates = new ObservableCollection<ConfigureTemplateViewModel>();
            foreach (TextTemplate t in textTemplateService.Templates)
            {
                // A template is shown only when some templateable item has exactly its
                // TextItemType; any other template stays in the service, and SaveChanges leaves it
                // alone too.
                TextItem i = textItemService.AllItems.FirstOrDefault(s => s.GetType() == t.TextItemType && s.IsTemplateable);
                if (i != null)
                {
                    Templates.Add(new ConfigureTemplateViewModel(t, i));
                }
            }
            if (AvailableItems != null)
            {
                // Preselects the first available type, so Add is enabled from the start whenever
                // any type exists.
                SelectedAvailableItem = AvailableItems.FirstOrDefault();
            }
        }

        public IEnumerable<TextItem> AvailableItems
        {
            get
            {
                // Yields one representative per distinct templateable item type: the first item of
                // each type, in the order the types first appear. As an iterator, it re-reads
                // AllItems on every enumeration.
                IEnumerable<Type> types = textItemService.AllItems.Where(s => s.IsTemplateable).Select(s => s.GetType()).Distinct();

                foreach (Type type in types)
                {
                    yield return textItemService.AllItems.First(s => s.GetType() == type && s.IsTemplateable);
                }
            }
        }

        public TextItem SelectedAvailableItem
        {
            get { return selectedAvailableItem; }
            set
            {
                selectedAvailableItem = value;
                NotifyOfPropertyChange("SelectedAvailableItem");
            }
        }

        public ObservableCollection<ConfigureTemplateViewModel> Templates { get; set; }
        /// <summary>
        /// Setting it also raises TemplateIsSelected, which is derived from it.
        /// </summary>
        public ConfigureTemplateViewModel SelectedTemplate
        {
            get { return selectedTemplate; }
            set
            {
                selectedTemplate = value;
                NotifyOfPropertyChange("SelectedTemplate");
                NotifyOfPropertyChange("TemplateIsSelected");
            }
        }
        public bool TemplateIsSelected
        {
            get { return SelectedTemplate != null; }
        }

        public bool CanRemove()
        {
            return SelectedTemplate != null;
        }
        public void Remove()
        {
            Templates.Remove(SelectedTemplate);
            // After removal, the last remaining template is selected, or none when the list is
            // empty.
            SelectedTemplate = Templates.LastOrDefault();

            listChanged = true;
        }
        public bool CanAdd()
        {
            return SelectedAvailableItem != null;
        }
        public void Add()
        {
            // The default name counts the existing templates: with two in the list, the new one is
            // "Template 3", so names can repeat after a removal. Type and description come from
            // the selected available item.
            TextTemplate t = new TextTemplate() { Name = "Template " + (Templates.Count + 1), TextItemType = SelectedAvailableItem.GetType(), Description = SelectedAvailableItem.DisplayName };
            Templates.Add(new ConfigureTemplateViewModel(t, SelectedAvailableItem));
            SelectedTemplate = Templates.Last();

            listChanged = true;
        }

        public AddRemoveButtonsViewModel AddRemoveButtonsViewModel { get; set; }

        /// <summary>
        /// True when the list itself changed or any single template has pending edits; the check
        /// stops at the first one found.
        /// </summary>
        public override bool HasChanges()
        {
            if (listChanged)
            {
                return true;
            }
            foreach (ConfigureTemplateViewModel t in Templates)
            {
                if (t.HasChanges())
                {
                    return true;
                }
            }

            return false;
        }
        public override void SaveChanges()
        {
            // Collects the underlying template of every entry, changed or not, to compare against
            // the service's list.
            List<TextTemplate> appliedTemplates = new List<TextTemplate>();
            foreach (ConfigureTemplateViewModel t in Templates)
            {
                if (t.HasChanges())
                {
                    t.SaveChanges();
                }
                appliedTemplates.Add(t.Template);
            }

            //Remove
            TextTemplate[] templatesToRemove = textTemplateService.Templates.Except(appliedTemplates).Where(template => textItemService.AllItems.Any(s => s.GetType() == template.TextItemType && s.IsTemplateable)).ToArray();
            // The array above holds templates the service has but the list lacks, limited to types
            // that have a templateable item; templates that were never shown because no such item
            // exists are kept.
            if (templatesToRemove.Any())
            {
                foreach (TextTemplate t in templatesToRemove)
                {
                    textTemplateService.RemoveTemplate(t);
                }
            }

            //Add
            TextTemplate[] templatesToAdd = appliedTemplates.Except(textTemplateService.Templates).ToArray();
            // Templates in the list that the service lacks, such as ones added or imported here,
            // are added; removal always runs first.
            if (templatesToAdd.Any())
            {
                foreach (TextTemplate t in templatesToAdd)
                {
                    textTemplateService.AddTemplate(t);
                }
            }

            listChanged = false;
            // Runs once per save, after the service's list has been fully reconciled.
            textTemplateService.SaveConfig(null);
        }
        /// <summary>
        /// Works in the opposite direction from SaveChanges: the service's list is the reference,
        /// and the screen's list is brought back to it.
        /// </summary>
        public override void RevertChanges()
        {
            //List of templates to compare against
            List<TextTemplate> appliedTemplates = new List<TextTemplate>();
            foreach (ConfigureTemplateViewModel t in Templates)
            {
                if (t.HasChanges())
                {
                    t.RevertChanges();
                }
                appliedTemplates.Add(t.Template);
            }

            // Templates the service still holds but the list lacks were removed in this screen;
            // they are listed again when a matching available item exists.
            TextTemplate[] templatesToRemove = textTemplateService.Templates.Except(appliedTemplates).ToArray();
            if (templatesToRemove.Any())
            {
                foreach (TextTemplate t in templatesToRemove)
                {
                    // Matching uses AvailableItems, which holds only templateable types, so a
                    // template of any other type is not brought back.
                    TextItem availableItem = AvailableItems.FirstOrDefault(s => s.GetType() == t.TextItemType);

                    if (availableItem != null)
                    {
                        Templates.Add(new ConfigureTemplateViewModel(t, availableItem));
                    }
                }
            }

            //Remove
            TextTemplate[] templatesToAdd = appliedTemplates.Except(textTemplateService.Templates).ToArray();
            // Entries whose template the service does not hold were added or imported here, so
            // they are dropped from the list.
            if (templatesToAdd.Any())
            {
                foreach (TextTemplate t in templatesToAdd)
                {
                    ConfigureTemplateViewModel templateVm = Templates.FirstOrDefault(s => s.Template == t);

                    if (templateVm != null)
                    {
                        Templates.Remove(templateVm);
                    }
                }
            }

            listChanged = false;
        }


        /// <summary>
        /// Created on first read and cached, unlike the commands of ConfigureTemplateViewModel,
        /// which are rebuilt on every read.
        /// </summary>
        public ICommand ExportTemplatesCommand
        {
            get
            {
                if (exportCommand == null)
                {
                    exportCommand = new RelayCommand(param => Export(), param => CanExport());
                }
                return exportCommand;
            }
        }
        private RelayCommand exportCommand = null;
        void Export()
        {
            SaveFileDialog dialog = new SaveFileDialog();
            dialog.Filter = "Northwind Template Config(*.4dt)|*.4dt";
            // ShowDialog returns a nullable bool, so only an explicit true proceeds.
            if (dialog.ShowDialog() == true)
            {
                if (!string.IsNullOrEmpty(dialog.FileName))
                {
                    if (!System.IO.Path.HasExtension(dialog.FileName))
                    {
                        System.IO.Path.ChangeExtension(dialog.FileName, "4dt");
                    }

                    // Only the selected template is written, as an element named Template, which
                    // is also the root name Import expects.
                    XElement x = SelectedTemplate.Template.ToXElement("Template");
                    XDocumentHelper.SaveDocument(dialog.FileName, null, x);
                }
            }
        }
        public bool CanExport()
        {
            return SelectedTemplate != null;
        }

        public ICommand ImportTemplatesCommand
        {
            get
            {
                if (importCommand == null)
                {
                    importCommand = new RelayCommand(param => Import(), param => CanImport());
                }
                return importCommand;
            }
        }
        private RelayCommand importCommand = null;
        void Import()
        {
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.Filter = "Northwind Template Config(*.4dt)|*.4dt";
            if (dialog.ShowDialog() == true)
            {
                if (!string.IsNullOrEmpty(dialog.FileName))
                {
                    XElement x = XDocumentHelper.LoadDocument(dialog.FileName, "Template");
                    if (x != null)
                    {
                        // Building the template from XML or looking up its item may throw; any
                        // exception is reported with a message, and nothing is added.
                        try
                        {
                            TextTemplate template = new TextTemplate(x);
                            // The imported template is kept only if a templateable item of its
                            // type exists, which is the same rule the constructor applies.
                            TextItem availableItem = textItemService.AllItems.FirstOrDefault(s => s.GetType() == template.TextItemType && s.IsTemplateable);
                            if (availableItem != null)
                            {
                                Templates.Add(new ConfigureTemplateViewModel(template, availableItem));
                                SelectedTemplate = Templates.Last();
                            }
                            else
                            {
                                MessageBox.Show("No text items associated with imported template type exist. Cannot add template");
                            }
                        }
                        catch
                        {
                            MessageBox.Show("Failed to load template");
                        }
                    }
                }
                // Once a file is confirmed, SaveChanges runs whether or not the import succeeded,
                // so every pending edit in this screen, not just the import, is applied and
                // persisted right away.
                SaveChanges();
            }
        }
        /// <summary>
        /// Import is always available and needs no selection.
        /// </summary>
        public bool CanImport()
        {
            return true;
        }
    }
}
