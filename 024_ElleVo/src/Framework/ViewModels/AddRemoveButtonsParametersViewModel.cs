/*
 * Synchronous counterpart of the parameterised add/remove view model, driving an IAddRemoveParam
 * through RelayCommand objects. The remove button has one lazily created command that asks
 * CanRemove before acting. Each AddParameter call adds a menu entry whose command passes its
 * string to Add and CanAdd. MenuCommands starts empty in the constructor and grows in call order;
 * nothing here clears or deduplicates it, so adding the same header twice yields two entries.
 */
using Caliburn.Micro;
using ElleVo.Common.Commands;
using ElleVo.Framework.LocalizedResources;
using ElleVo.ResourceLibrary.Fonts;
using System.Windows.Controls;

namespace ElleVo.Framework.ViewModels
{
    public class AddRemoveButtonsParametersViewModel : PropertyChangedBase
    {
        private AddRemoveButtons buttons;
        private IAddRemoveParam addRemove;

        public AddRemoveButtonsParametersViewModel(AddRemoveButtons buttons, IAddRemoveParam addRemove)
        {
            this.buttons = buttons;
            this.addRemove = addRemove;
            this.MenuCommands = new BindableCollection<MenuCommand>();
        }

        public object AddContent => this.buttons.HasFlag(AddRemoveButtons.AddText) ? new TextBlock() { Text = Strings.AddText } : (object)new IconAdd();

        public object RemoveContent => this.buttons.HasFlag(AddRemoveButtons.RemoveText)
            ? new TextBlock() { Text = Strings.RemoveText }
            : (object)new IconRemove();

        private bool IsVisible(AddRemoveButtons option)
        {
            return (this.buttons & option) == option;
        }

        public bool AddVisible => IsVisible(AddRemoveButtons.AddText) || IsVisible(AddRemoveButtons.AddImage);

        public bool RemoveVisible => IsVisible(AddRemoveButtons.RemoveText) || IsVisible(AddRemoveButtons.RemoveImage);

        public double ButtonWidth => !this.buttons.HasFlag(AddRemoveButtons.AddImage) && !this.buttons.HasFlag(AddRemoveButtons.RemoveImage) ? 65 : 21;

        private RelayCommand removeCommand;

        public System.Windows.Input.ICommand RemoveCommand
        {
            get
            {
                if (this.removeCommand == null)
                {
                    // The command parameter is ignored; execution and enablement both go through
                    // this view model's Remove and CanRemove.
                    this.removeCommand = new RelayCommand(param => { this.Remove(); }, param => this.CanRemove);
                }

                return this.removeCommand;
            }
        }

        private void Remove()
        {
            // Checking again at execution time means an invoke while removal is not allowed does
            // nothing instead of calling Remove.
            if (addRemove.CanRemove())
                addRemove.Remove();
        }

        public bool CanRemove => addRemove.CanRemove();

        public BindableCollection<MenuCommand> MenuCommands { get; }

        public void AddParameter(string header, string parameter = null)
        {
            // A null parameter falls back to the header, so AddParameter("Gain") both shows and
            // passes "Gain".
            if (parameter == null) parameter = header;

            this.MenuCommands.Add(new MenuCommand(header, new RelayCommand<string>(param => { this.addRemove.Add(param); }, param => this.addRemove.CanAdd(param)), parameter));
        }
    }
}
