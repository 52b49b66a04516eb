/*
 * Builds the add and remove buttons for a plain IAddRemove, combining the AddRemoveButtons flags
 * with optional custom labels and tooltips. The flags decide whether each button shows text or an
 * icon, whether it is visible and how wide it is. The custom text properties override the
 * localized labels only when the matching text flag is on. The two RelayCommand objects are
 * created on first access and reused; their can-execute checks query the IAddRemove, and each
 * action re-asks it before running.
 */
using Caliburn.Micro;
using ElleVo.Common.Commands;
using ElleVo.Framework.LocalizedResources;
using ElleVo.ResourceLibrary.Fonts;
using System.Windows.Controls;

namespace ElleVo.Framework.ViewModels
{
    public class AddRemoveButtonsViewModel : PropertyChangedBase
    {
        private AddRemoveButtons buttons;
        private IAddRemove addRemove;

        public AddRemoveButtonsViewModel(AddRemoveButtons buttons, IAddRemove addRemove)
        {
            this.buttons = buttons;
            this.addRemove = addRemove;

            // Default tooltip titles; the tooltip contents start null, so both
            // Has...ToolTipContent properties start false.
            this.AddToolTipTitle = "Add item";
            this.RemoveToolTipTitle = "Remove item";
        }

        /// <summary>
        /// Without the AddText flag the icon is used whatever CustomAddText holds; with AddText, a
        /// null or empty CustomAddText falls back to the localized string, while CustomAddText =
        /// "New" shows "New".
        /// </summary>
        public object AddContent => this.buttons.HasFlag(AddRemoveButtons.AddText)
            ? !string.IsNullOrEmpty(this.CustomAddText) ?
                new TextBlock() { Text = this.CustomAddText } :
                new TextBlock() { Text = Strings.AddText } :
            (object)new IconAdd();

        public object RemoveContent => this.buttons.HasFlag(AddRemoveButtons.RemoveText)
            ? !string.IsNullOrEmpty(this.CustomDeleteText) ?
                new TextBlock() { Text = this.CustomDeleteText } :
                new TextBlock() { Text = Strings.RemoveText }
            : (object)new IconRemove();

        private bool IsVisible(AddRemoveButtons option)
        {
            return (this.buttons & option) == option;
        }

        public bool AddVisible => IsVisible(AddRemoveButtons.AddText) || IsVisible(AddRemoveButtons.AddImage);
        public bool RemoveVisible => IsVisible(AddRemoveButtons.RemoveText) || IsVisible(AddRemoveButtons.RemoveImage);

        public double ButtonWidth => !this.buttons.HasFlag(AddRemoveButtons.AddImage) && !this.buttons.HasFlag(AddRemoveButtons.RemoveImage) ? 65 : 21;

        public string CustomAddText { get; set; }

        public string CustomDeleteText { get; set; }

        public string AddToolTipTitle { get; set; }

        public string AddToolTipContent { get; set; }

        /// <summary>
        /// Only null counts as absent; an empty string still reports tooltip content.
        /// </summary>
        public bool HasAddToolTipContent => this.AddToolTipContent != null;

        public string RemoveToolTipTitle { get; set; }

        public string RemoveToolTipContent { get; set; }

        public bool HasRemoveToolTipContent => this.RemoveToolTipContent != null;


        private RelayCommand addCommand;

        public System.Windows.Input.ICommand AddCommand
        {
            get
            {
                if (this.addCommand == null)
                {
                    // The parameter is ignored; the command delegates to Add and CanAdd on this
                    // instance.
                    this.addCommand = new RelayCommand(param => { this.Add(); }, param => this.CanAdd);
                }

                return this.addCommand;
            }
        }

        private void Add()
        {
            // Re-checking here makes an execute while adding is not allowed do nothing.
            if (addRemove.CanAdd())
                addRemove.Add();
        }

        public bool CanAdd => addRemove.CanAdd();

        private RelayCommand removeCommand;

        public System.Windows.Input.ICommand RemoveCommand
        {
            get
            {
                if (this.removeCommand == null)
                {
                    this.removeCommand = new RelayCommand(param => { this.Remove(); }, param => this.CanRemove);
                }

                return this.removeCommand;
            }
        }

        private void Remove()
        {
            if (addRemove.CanRemove())
                addRemove.Remove();
        }

        public bool CanRemove => addRemove.CanRemove();
    }
}
