/*
 * Wraps a Fix model for editing. Name, Description and Archived write straight to the model and
 * raise a notification only when the value really changes. Attributes holds view models parsed
 * from the model's serialized attribute text. UpdateFromModel rebuilds that list and refreshes
 * every binding, and the constructor calls it once so the list is filled before first display.
 * AttributesSummary and AttributesVisibility are computed from Attributes on each read, so they
 * stay current only because Refresh raises all properties again after a rebuild.
 */
using System;
using System.Linq;
using Caliburn.Micro;
using ElleVo.DataArchive.DataModels;
using ElleVo.NavViewCore.Attributes.Models;

namespace ElleVo.DataArchive.QuickFix.ViewModels
{
    internal class FixViewModel : Screen
    {
        public FixViewModel(Fix fix)
        {
            Fix = fix;

            Attributes = new BindableCollection<FixAttributeViewModel>();
            Positions = new BindableCollection<FixPositionViewModel>();
            UpdateFromModel();
        }

        public Fix Fix { get; }

        public DateTime Timestamp => Fix.UtcTimeCreated;

        public string Name
        {
            get => Fix.Name;
            set
            {
                // An equal value returns early, so bindings that echo the same text back raise no
                // change notification.
                if (Fix.Name == value)
                {
                    return;
                }

                Fix.Name = value;
                NotifyOfPropertyChange();
            }
        }

        public string Description
        {
            get => Fix.Description;
            set
            {
                if (Fix.Description == value)
                {
                    return;
                }

                Fix.Description = value;
                NotifyOfPropertyChange();
            }
        }

        public bool Archived
        {
            get => Fix.Archived;
            set
            {
                if (Fix.Archived == value)
                {
                    return;
                }

                Fix.Archived = value;
                NotifyOfPropertyChange();
            }
        }

        public string AttributesSummary => string.Join("; ", Attributes.Select(i => i.Header + ": " + i.Value));

        public BindableCollection<FixAttributeViewModel> Attributes { get; }

        public System.Windows.Visibility AttributesVisibility => Attributes.Any() ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;

        public BindableCollection<FixPositionViewModel> Positions { get; }

        public void UpdateFromModel()
        {
            // The list is cleared first, so a blank or whitespace-only Fix.Attributes leaves it
            // empty and AttributesVisibility becomes Collapsed.
            Attributes.Clear();
            
            if (!string.IsNullOrWhiteSpace(Fix.Attributes))
            {
                Attributes.AddRange(Fix.Attributes.FromDbToFixAttribute().Select(i => new FixAttributeViewModel(i)));
            }

            Refresh();
        }
    }
}
