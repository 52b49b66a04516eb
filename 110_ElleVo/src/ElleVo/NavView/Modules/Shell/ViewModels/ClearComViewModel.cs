/*
 * A tool-pane view model, docked on the right, whose IsPressed flag switches a button between an
 * active look (text "Active" on red) and an idle look (text "PTT" on transparent). The constructor
 * applies the idle look so the bound text and brush are never null at start. Each property raises
 * change notification only when its value really changes, so setting the same value again is
 * silent.
 */
namespace ElleVo.NavView.Modules.Shell.ViewModels
{
	using ElleVo.Framework;
    using System.ComponentModel.Composition;
    using ElleVo.Framework.Services;
    using System.Windows.Media;
    using Caliburn.Micro;
    
    [Export]
	internal class ClearComViewModel : Tool
    {
        private bool isPressed;
        private string buttonText;
        private Brush buttonBackground;

        public ClearComViewModel()
        {
            this.DisplayName = @"Clear-com";
            SetInactive();
        }
		
        public override PaneLocation PreferredLocation { get; } = PaneLocation.Right;

        /// <summary>
        /// IsPressed announces its own change before the look switches, so a listener reacting to
        /// it still sees the old ButtonText and ButtonBackground until their notifications follow.
        /// </summary>
        public bool IsPressed { get { return isPressed; } set
            {
                if (isPressed == value)
                    return;

                isPressed = value;
                NotifyOfPropertyChange(() => IsPressed);

                if (isPressed)
                    SetActive();
                else
                    SetInactive();
            }
        }

        public string ButtonText
        {
            get { return buttonText; }
            set {
                if (buttonText == value)
                    return;

                buttonText = value;
                NotifyOfPropertyChange(() => ButtonText);
            }
        }


        public Brush ButtonBackground
        {
            get { return buttonBackground; }
            set {
                if (buttonBackground == value)
                    return;

                buttonBackground = value;
                NotifyOfPropertyChange(() => ButtonBackground);
            }
        }

        private void SetActive()
        {
            this.ButtonText = "Active";
            this.ButtonBackground = Brushes.Red;
        }

        private void SetInactive()
        {
            this.ButtonText = "PTT";
            this.ButtonBackground = Brushes.Transparent;
        }
        
    }
}
