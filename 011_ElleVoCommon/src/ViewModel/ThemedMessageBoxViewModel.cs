/*
 * Backs a themed replacement for the standard message box. The static Show builds this view model
 * from its arguments and shows a ThemedMessageBox window modally with it as DataContext. Once the
 * dialog closes, Show returns Result. ShowOk, ShowCancel and ShowYesNo derive from Buttons.
 * ButtonCommand maps a string parameter such as "Yes" to a MessageBoxResult before calling
 * RaiseCloseRequest.
 */
using ElleVo.Common.Commands;
using System;
using System.Windows;
using System.Windows.Input;

namespace ElleVo.Common.ViewModel
{
    public class ThemedMessageBoxViewModel : ViewModelBase
    {
        private MessageBoxButton buttons;
        private string caption;
        private string message;
        private MessageBoxResult result;

        /// <summary>
        /// Button texts stay null with this constructor; only the parameterised constructor fills
        /// them with defaults.
        /// </summary>
        public ThemedMessageBoxViewModel()
        {
            message = string.Empty;
            caption = string.Empty;
            Buttons = MessageBoxButton.OK;
        }

        public ThemedMessageBoxViewModel(string message, string caption = null, MessageBoxButton buttons = MessageBoxButton.OK, MessageBoxImage image = MessageBoxImage.None, string okButton = @"Ok", string cancelButton = @"Cancel", string yesButton = @"Yes", string noButton = @"No")
        {
            Message = message;
            // A null or empty caption is stored as an empty string.
            Caption = string.IsNullOrEmpty(caption) ? string.Empty : caption;
            Buttons = buttons;
            MessageBoxImage = image;
            OkButtonText = okButton;
            CancelButtonText = cancelButton;
            YesButtonText = yesButton;
            NoButtonText = noButton;
        }

        public MessageBoxButton Buttons
        {
            get { return buttons; }
            set { buttons = value; }
        }

        public string Caption
        {
            get { return caption; }
            set { caption = value; }
        }

        public string Message
        {
            get { return message; }
            set { message = value; }
        }

        public string OkButtonText { get; set; }

        public string CancelButtonText { get; set; }

        public string YesButtonText { get; set; }

        public string NoButtonText { get; set; }

        public bool ShowOk
        {
            get
            {
                if (buttons == MessageBoxButton.OK || buttons == MessageBoxButton.OKCancel)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Taken together, the flags show OK alone for OK, OK and Cancel for OKCancel, Yes and No
        /// for YesNo, and all three for YesNoCancel.
        /// </summary>
        public bool ShowCancel
        {
            get
            {
                return buttons == MessageBoxButton.OKCancel || buttons == MessageBoxButton.YesNoCancel;
            }
        }

        public bool ShowYesNo
        {
            get
            {
                return buttons == MessageBoxButton.YesNo || buttons == MessageBoxButton.YesNoCancel;
            }
        }

        public MessageBoxImage MessageBoxImage { get; set; }

        public System.Windows.Media.ImageSource Image
        {
            get
            {
                // Error and Warning share the error image, and None gives no image. Hand and Stop
                // have the same enum value as Error, and Exclamation the same as Warning, so they
                // follow those cases, while Question, Information and Asterisk fall through to the
                // help image. A new BitmapImage is created on every read.
                switch (MessageBoxImage)
                {
                    case MessageBoxImage.Error:
                    case MessageBoxImage.Warning:
                        {
                            return new System.Windows.Media.Imaging.BitmapImage(
                                new Uri(
                                    @"pack://application:,,,/ElleVo.ResourceLibrary;component/Images/Img48_48/Error.png"));
                        }
                    case MessageBoxImage.None:
                        {
                            return null;
                        }
                }
                return new System.Windows.Media.Imaging.BitmapImage(
                    new Uri(
                        @"pack://application:,,,/ElleVo.ResourceLibrary;component/Images/Img48_48/Help.png"));
            }
        }

        /// <summary>
        /// Stays MessageBoxResult.None unless ButtonCommand runs, for example when the window is
        /// closed some other way.
        /// </summary>
        public MessageBoxResult Result
        {
            get { return result; }
            set { result = value; }
        }

        public static MessageBoxResult Show(string message, string caption = null, MessageBoxButton buttons = MessageBoxButton.OK, MessageBoxImage image = MessageBoxImage.None, string okButton = @"Ok", string cancelButton = @"Cancel", string yesButton = @"Yes", string noButton = @"No")
        {
            var messageBoxViewModel = new ThemedMessageBoxViewModel(message, caption, buttons, image, okButton, cancelButton, yesButton, noButton);
            var messageBox = new ThemedMessageBox { DataContext = messageBoxViewModel };
            // WPF makes the first window created the application's MainWindow when none is set, so
            // the new box may be the main window itself, and a window cannot own itself.
            if (Application.Current.MainWindow != messageBox)
            {
                messageBox.Owner = Application.Current.MainWindow;
            }

            // Any exception from showing the dialog is swallowed, and the caller then receives
            // Result as it stands, normally None.
            try
            {
                messageBox.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                messageBox.ShowDialog();
            }
            catch
            {
                // do nothing
            }

            // ShowDialog blocks until the window closes, so Result here holds whatever the button
            // command recorded.
            return messageBoxViewModel.Result;
        }

        #region Button Command

        private RelayCommand buttonCommand;

        public ICommand ButtonCommand
        {
            get
            {
                if (buttonCommand == null)
                {
                    buttonCommand = new RelayCommand(
                        param => ButtonClicked(param),
                        param => CanClickButton(param));
                }
                return buttonCommand;
            }
        }

        private void ButtonClicked(object param)
        {
            // A non-string parameter is ignored and the dialog stays open; an unrecognised string
            // records None and still requests a close.
            if (param is string)
            {
                switch (param as string)
                {
                    case "OK":
                        {
                            Result = MessageBoxResult.OK;
                            RaiseCloseRequest();
                            break;
                        }
                    case "Yes":
                        {
                            Result = MessageBoxResult.Yes;
                            RaiseCloseRequest();
                            break;
                        }
                    case "No":
                        {
                            Result = MessageBoxResult.No;
                            RaiseCloseRequest();
                            break;
                        }
                    case "Cancel":
                        {
                            Result = MessageBoxResult.Cancel;
                            RaiseCloseRequest();
                            break;
                        }
                    default:
                        {
                            Result = MessageBoxResult.None;
                            RaiseCloseRequest();
                            break;
                        }
                }
            }
        }

        public bool CanClickButton(object param)
        {
            return true;
        }

        #endregion
    }
}
