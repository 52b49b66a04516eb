/*
 * Async add/remove view model in which adding is a menu of parameterised choices rather than a
 * single command. Remove uses one lazily built AsyncDelegateCommand over IAddRemoveParamAsync.
 * AddParameter appends a MenuCommand per choice to MenuCommands, which the constructor creates
 * empty so callers can fill it straight away. Content, visibility and width follow the same flag
 * rules as the other add/remove view models.
 */
using Caliburn.Micro;
using ElleVo.Common.Commands;
using ElleVo.Framework.LocalizedResources;
using ElleVo.ResourceLibrary.Fonts;
using System.Windows.Controls;

namespace ElleVo.Framework.ViewModels
{
    public class AddRemoveButtonsParametersAsyncViewModel : PropertyChangedBase
    {
        private AddRemoveButtons buttons;
        private IAddRemoveParamAsync addRemoveAsync;

        public AddRemoveButtonsParametersAsyncViewModel(AddRemoveButtons buttons, IAddRemoveParamAsync addRemoveAsync)
        {
            this.buttons = buttons;
            this.addRemoveAsync = addRemoveAsync;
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

        /// <summary>
        /// The narrow width of 21 applies as soon as either image flag is set.
        /// </summary>
        public double ButtonWidth => !this.buttons.HasFlag(AddRemoveButtons.AddImage) && !this.buttons.HasFlag(AddRemoveButtons.RemoveImage) ? 65 : 21;

        private System.Windows.Input.ICommand removeCommand;

        public System.Windows.Input.ICommand RemoveCommand
        {
            get
            {
                if (this.removeCommand == null)
                {
                    removeCommand = new AsyncDelegateCommand(this.addRemoveAsync.RemoveAsync, this.addRemoveAsync.CanRemove);
                }

                return removeCommand;
            }
        }

        public BindableCollection<MenuCommand> MenuCommands { get; }

        public void AddParameter(string header, string parameter = null)
        {
            // With no explicit parameter the header text doubles as the parameter, so
            // AddParameter("Name") passes "Name" to AddAsync.
            if (parameter == null) parameter = header;

            // Each entry gets its own command whose lambdas forward that entry's string parameter
            // to AddAsync and CanAdd.
            this.MenuCommands.Add(new MenuCommand(header, new AsyncDelegateCommand<string>(param => this.addRemoveAsync.AddAsync(param), param => this.addRemoveAsync.CanAdd(param)), parameter));
        }
    }
}
