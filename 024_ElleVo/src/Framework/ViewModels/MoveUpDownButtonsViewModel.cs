using Caliburn.Micro;
using ElleVo.Common.Commands;

namespace ElleVo.Framework.ViewModels
{
    /// <summary>
    /// View model for a pair of move up and move down buttons, shown as the MoveUpDownButtons
    /// flags say, whose actions go to the supplied IMoveUpDown.
    /// </summary>
    public class MoveUpDownButtonsViewModel : PropertyChangedBase
    {
        private readonly MoveUpDownButtons buttons;
        private readonly IMoveUpDown moveUpDown;
        private RelayCommand moveUpCommand;
        private RelayCommand moveDownCommand;

        public MoveUpDownButtonsViewModel(MoveUpDownButtons buttons, IMoveUpDown moveUpDown)
        {
            this.buttons = buttons;
            this.moveUpDown = moveUpDown;
        }

        public bool MoveUpVisible => buttons.HasFlag(MoveUpDownButtons.MoveUp);

        public bool MoveDownVisible => buttons.HasFlag(MoveUpDownButtons.MoveDown);

        public System.Windows.Input.ICommand MoveUpCommand =>
            moveUpCommand ?? (moveUpCommand = new RelayCommand(param => MoveUp(), param => CanMoveUp));

        public System.Windows.Input.ICommand MoveDownCommand =>
            moveDownCommand ?? (moveDownCommand = new RelayCommand(param => MoveDown(), param => CanMoveDown));

        public bool CanMoveUp => moveUpDown.CanMoveUp();

        public bool CanMoveDown => moveUpDown.CanMoveDown();

        private void MoveUp()
        {
            // Checked again, as the state may have changed since CanExecute was asked.
            if (moveUpDown.CanMoveUp())
                moveUpDown.MoveUp();
        }

        private void MoveDown()
        {
            if (moveUpDown.CanMoveDown())
                moveUpDown.MoveDown();
        }
    }
}
