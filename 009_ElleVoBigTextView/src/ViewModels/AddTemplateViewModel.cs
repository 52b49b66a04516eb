/*
 * Dialog model that stamps a chosen text template onto one or more chosen text items. The result
 * is appended either to a flat list of display items or to a list of rows, depending on which
 * constructor built it. Picking a template narrows the offered items to that template's item type
 * and preselects the first one. The add command then expands the template once per selected item
 * and closes the dialog.
 */
using ElleVo.BigTextView.Models;
using ElleVo.Common.Commands;
using ElleVo.Framework;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace ElleVo.BigTextView.ViewModels
{
    class AddTemplateViewModel : WindowBase
    {
        /// <summary>
        /// Flat-list mode: rows stays null, so Add writes headers and properties straight into
        /// items.
        /// </summary>
        public AddTemplateViewModel(List<TextTemplate> availableTemplates, List<TextItem> availableItems,
            ObservableCollection<TextDisplayItem> items)
        {
            SelectedItems = new ObservableCollection<TextItem>();
            allAvailableItems = availableItems;
            AvailableTemplates = availableTemplates;
            this.items = items;
        }

        /// <summary>
        /// Row mode: items stays null, so Add builds one BigTextRowViewModel per selected item and
        /// appends it to rows.
        /// </summary>
        public AddTemplateViewModel(List<TextTemplate> availableTemplates, List<TextItem> availableItems,
            ObservableCollection<BigTextRowViewModel> rows)
        {
            SelectedItems = new ObservableCollection<TextItem>();
            allAvailableItems = availableItems;
            AvailableTemplates = availableTemplates;
            this.rows = rows;
        }

        public List<TextTemplate> AvailableTemplates { get; private set; }

        public TextTemplate SelectedTemplate
        {
            get => selectedTemplate;
            set
            {
                // The selection is reset because items picked for the old template may have the
                // wrong type. The first matching item is preselected so Add is usable at once;
                // nothing is selected when none match.
                if (selectedTemplate != value)
                {
                    selectedTemplate = value;
                    NotifyOfPropertyChange("SelectedTemplate");
                    NotifyOfPropertyChange("AvailableItems");

                    SelectedItems.Clear();
                    var first = AvailableItems.FirstOrDefault();
                    if (first != null)
                        SelectedItems.Add(first);
                }
            }
        }

        public IEnumerable<TextItem> AvailableItems
        {
            get
            {
                // Matches on exact runtime type, so subclasses of TextItemType are not offered.
                // With no template this returns null rather than an empty sequence.
                if (SelectedTemplate != null)
                    return allAvailableItems.Where(s => s.GetType() == SelectedTemplate.TextItemType);

                return null;
            }
        }

        public ObservableCollection<TextItem> SelectedItems { get; private set; }

        public System.Windows.Input.ICommand AddCommand
        {
            get
            {
                if (addCommand == null)
                {
                    addCommand = new RelayCommand(param => Add(),
                        param => CanAdd()
                    );
                }

                return addCommand;
            }
        }

        private void Add()
        {
            foreach (TextItem item in SelectedItems)
            {
                BigTextRowViewModel row = rows != null ? new BigTextRowViewModel() : null;

                // load template
                foreach (var templ in selectedTemplate.ItemTemplates)
                {
                    if (templ is TextHeaderTemplate)
                    {
                        if (items != null)
                            items.Add(new TextDisplayHeader(templ.Label));
                        else if (row != null)
                            row.Items.Add(new BigTextLabel(templ.Label));
                    }
                    else if (templ is TextLabelTemplate)
                    {
                        // Property templates are handled inside the label branch, so only a
                        // TextPropertyTemplate that is also a TextLabelTemplate reaches this
                        // lookup. Other label templates fall to the else branch and become plain
                        // headers or labels.
                        if (templ is TextPropertyTemplate)
                        {
                            var prop = templ as TextPropertyTemplate;
                            // Takes the first sub-item whose Path contains prop.Path as a
                            // substring, not an exact match. When none does, this template entry
                            // is skipped for this item. For example, a header-plus-property
                            // template with two selected items in row mode yields two rows, each
                            // holding one BigTextLabel and one BigTextValue.
                            TextItem labelItem =
                                item.All.Where(s => s.Path.Contains(prop.Path)).FirstOrDefault();
                            if (labelItem != null)
                            {
                                if (items != null)
                                {
                                    items.Add(TextDisplayProperty.Create(prop.Label, labelItem));
                                }
                                else
                                {
                                    if (row != null)
                                        row.Items.Add(new BigTextValue(labelItem));
                                }
                            }
                        }
                        else
                        {
                            if (items != null)
                                items.Add(new TextDisplayHeader(templ.Label));
                            else if (row != null)
                                row.Items.Add(new BigTextLabel(templ.Label));
                        }
                    }
                }
                // Rows left empty, such as when every property lookup failed, are not added.
                if (row != null && row.Items.Any())
                    rows.Add(row);
            }
            TryClose();
        }

        public bool CanAdd()
        {
            // Requiring a template here also keeps selectedTemplate non-null inside Add.
            return SelectedTemplate != null && SelectedItems.Any();
        }

        public System.Windows.Input.ICommand CancelCommand
        {
            get
            {
                if (cancelCommand == null)
                {
                    // Cancel is always enabled and only closes the dialog.
                    cancelCommand = new RelayCommand(param => TryClose(),
                        param => true
                    );
                }

                return cancelCommand;
            }
        }

        List<TextItem> allAvailableItems;
        private ObservableCollection<TextDisplayItem> items;
        private ObservableCollection<BigTextRowViewModel> rows;
        TextTemplate selectedTemplate;
        RelayCommand addCommand;
        RelayCommand cancelCommand;
    }
}
