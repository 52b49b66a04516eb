/*
 * Turns an AddRemoveButtons flag set into bindable content, visibility, width and commands for an
 * add button and a remove button whose actions run through an IAddRemoveAsync. The flags are set
 * at construction, and every derived property is recomputed from them on each read. The two
 * commands are built on first access and then reused. Reading AddContent or RemoveContent yields a
 * new TextBlock or icon control each time.
 */
using Caliburn.Micro;
using ElleVo.Common.Commands;
using ElleVo.Framework.LocalizedResources;
using ElleVo.ResourceLibrary.Fonts;
using System.Collections.Generic;
using System.Windows.Controls;

namespace ElleVo.Framework.ViewModels
{
    public class AddRemoveButtonsAsyncViewModel : PropertyChangedBase
    {
        private AddRemoveButtons buttons;
        private IAddRemoveAsync addRemoveAsync;

        public AddRemoveButtonsAsyncViewModel(AddRemoveButtons buttons, IAddRemoveAsync addRemoveAsync)
        {
            this.buttons = buttons;
            this.addRemoveAsync = addRemoveAsync;
        }

        /// <summary>
        /// With buttons = AddText | RemoveImage this returns a new TextBlock holding the localized
        /// add text; without AddText it returns a new add icon.
        /// </summary>
        public object AddContent => this.buttons.HasFlag(AddRemoveButtons.AddText) ? new TextBlock() { Text = Strings.AddText } : (object)new IconAdd();

        public object RemoveContent => this.buttons.HasFlag(AddRemoveButtons.RemoveText)
            ? new TextBlock() { Text = Strings.RemoveText }
            : (object)new IconRemove();

        private bool IsVisible(AddRemoveButtons option)
        {
            // True only when every bit of option is set, which matches HasFlag for the single
            // flags passed here.
            return (this.buttons & option) == option;
        }

        public bool AddVisible => IsVisible(AddRemoveButtons.AddText) || IsVisible(AddRemoveButtons.AddImage);
        public bool RemoveVisible => IsVisible(AddRemoveButtons.RemoveText) || IsVisible(AddRemoveButtons.RemoveImage);

        /// <summary>
        /// 65 when neither image flag is set, otherwise 21; for example AddText | RemoveImage gives
        /// 21 because RemoveImage is present.
        /// </summary>
        public double ButtonWidth => !this.buttons.HasFlag(AddRemoveButtons.AddImage) && !this.buttons.HasFlag(AddRemoveButtons.RemoveImage) ? 65 : 21;

        private System.Windows.Input.ICommand addCommand;

        public System.Windows.Input.ICommand AddCommand
        {
            get
            {
                if (this.addCommand == null)
                {
                    // Created once and cached; the interface's AddAsync and CanAdd are handed over
                    // as the execute and can-execute delegates.
                    addCommand = new AsyncDelegateCommand(this.addRemoveAsync.AddAsync, this.addRemoveAsync.CanAdd);
                }

                return addCommand;
            }
        }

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



        public List<MenuCommand> MenuCommands { get; set; }
    }
}
