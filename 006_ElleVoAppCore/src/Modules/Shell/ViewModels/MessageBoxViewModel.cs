/*
 * Backs a custom message box whose caption, text, icon, button set, default button and button
 * captions are set by the caller before it is shown. Button visibility and default state come from
 * bit tests on the Buttons and DefaultButton flags. Each button handler records a
 * MessageBoxResult, choosing the All variant when the apply-to-all option is shown and checked,
 * and then closes the screen. A close for OK or Yes carries true, and any other result carries
 * false. The icons are loaded lazily and shared by every instance.
 */
using Caliburn.Micro;
using ElleVo.Framework;
using System;
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace ElleVo.AppCore.Modules.Shell.ViewModels
{
    /// <summary>
    /// The view model for the user defined message box.
    /// </summary>
    [SuppressMessage("Microsoft.StyleCop.CSharp.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass", Justification = "Closely-related classes can be grouped in the same source file.")]
    [Export(typeof(IMessageBox))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class MessageBoxViewModel : Screen, IMessageBox
    {
        private string caption;
        private string message;

        private bool showApplyToAll;
        private bool applyToAll;

        /// <summary>
        /// When false, the screen closes without a dialog result, for use as a non-modal window.
        /// </summary>
        public bool IsModal { get; set; } = true;

        private MessageBoxViewModel()
        {
            OkButtonText = "OK";
            CancelButtonText = "Cancel";
            YesButtonText = "Yes";
            NoButtonText = "No";
        }

        /// <summary>
        /// Gets or sets the title of the message box.
        /// </summary>
        /// <value>The title of the message box.</value>
        public string Caption
        {
            get
            {
                return this.caption;
            }

            set
            {
                this.caption = value;
                // The caption is also used as the window title through DisplayName.
                this.DisplayName = value;
            }
        }

        /// <summary>
        /// Gets or sets the message that will be displayed in the message box.
        /// </summary>
        /// <value>The message.</value>
        public string Message
        {
            get
            {
                return this.message;
            }

            set
            {
                this.message = value;
                this.NotifyOfPropertyChange(() => this.Message);
            }
        }

        /// <summary>
        /// Gets or sets the buttons that will be displayed in the messagebox.
        /// </summary>
        public MessageBoxButton Buttons { get; set; }

        /// <summary>
        /// Gets or sets the default button displayed and emphasized in the messagebox.
        /// </summary>
        public MessageBoxButton DefaultButton { get; set; }

        /// <summary>
        /// Gets or sets a predefined image to be displayed in the message box.
        /// </summary>
        public MessageBoxImage MessageBoxImage { get; set; }

        /// <summary>
        /// Gets or sets the text of the OK button.
        /// </summary>
        public string OkButtonText { get; set; }

        /// <summary>
        /// Gets or sets the text of the cancel button.
        /// </summary>
        public string CancelButtonText { get; set; }

        /// <summary>
        /// Gets or sets the text of the yes button.
        /// </summary>
        public string YesButtonText { get; set; }

        /// <summary>
        /// Gets or sets the text of the no button.
        /// </summary>
        public string NoButtonText { get; set; }

        public bool ShowApplyToAll
        {
            get
            {
                return showApplyToAll;
            }
            set
            {
                // Returns early when the value is unchanged, so no change event is raised for it.
                if (value == showApplyToAll)
                    return;

                showApplyToAll = value;
                NotifyOfPropertyChange(() => ShowApplyToAll);
            }
        }
        public bool ApplyToAll
        {
            get { return applyToAll; }
            set
            {
                if (value == applyToAll)
                    return;

                applyToAll = value;
                NotifyOfPropertyChange(() => ApplyToAll);
            }
        }

        /// <summary>
        /// Gets a predefined image to be displayed in the message box.
        /// </summary>
        public ImageSource ImageSource
        {
            get
            {
                // MessageBoxImage raises no change notification, so the image matches its value at
                // the time the view reads this property; any value other than the four listed
                // gives no image.
                switch (this.MessageBoxImage)
                {
                    case MessageBoxImage.Error:
                        return ErrorImageSource.Value;
                    case MessageBoxImage.Warning:
                        return WarningImageSource.Value;
                    case MessageBoxImage.Information:
                        return InformationImageSource.Value;
                    case MessageBoxImage.Question:
                        return QuestionImageSource.Value;
                    default:
                        return null;
                }
            }
        }

        /// <summary>
        /// Gets the result of the message box interaction.
        /// </summary>
        public MessageBoxResult Result { get; private set; }

        #region Button Visibility properties.
        public bool OKVisible
        {
            get
            {
                return this.IsVisible(MessageBoxButton.OK);
            }
        }

        public bool CancelVisible
        {
            get
            {
                return this.IsVisible(MessageBoxButton.Cancel);
            }
        }

        public bool YesVisible
        {
            get
            {
                return this.IsVisible(MessageBoxButton.Yes);
            }
        }

        public bool NoVisible
        {
            get
            {
                return this.IsVisible(MessageBoxButton.No);
            }
        }

        public bool OKDefault
        {
            get
            {
                return this.IsDefault(MessageBoxButton.OK);
            }
        }

        public bool CancelDefault
        {
            get
            {
                return this.IsDefault(MessageBoxButton.Cancel);
            }
        }

        public bool YesDefault
        {
            get
            {
                return this.IsDefault(MessageBoxButton.Yes);
            }
        }

        public bool NoDefault
        {
            get
            {
                return this.IsDefault(MessageBoxButton.No);
            }
        }
        #endregion

        public void OK()
        {
            // The apply-to-all choice counts only while its option is shown, so a checked but
            // hidden box still gives plain OK.
            if (ShowApplyToAll && ApplyToAll)
                Select(MessageBoxResult.OKAll);
            else
                Select(MessageBoxResult.OK);
        }

        public void Cancel()
        {
            if (ShowApplyToAll && ApplyToAll)
                Select(MessageBoxResult.CancelAll);
            else
                Select(MessageBoxResult.Cancel);
        }

        public void Yes()
        {
            if (ShowApplyToAll && ApplyToAll)
                Select(MessageBoxResult.YesAll);
            else
                Select(MessageBoxResult.Yes);
        }

        public void No()
        {
            if (ShowApplyToAll && ApplyToAll)
                Select(MessageBoxResult.NoAll);
            else
                Select(MessageBoxResult.No);
        }

        /// <summary>
        /// Compares for exact equality, so a box closed with OKAll does not match OK here.
        /// </summary>
        public bool WasSelected(MessageBoxResult result)
        {
            return this.Result == result;
        }

        #region Helper methods.
        private bool IsVisible(MessageBoxButton option)
        {
            return (this.Buttons & option) == option;
        }

        private bool IsDefault(MessageBoxButton option)
        {
            // Uses the same flag test as IsVisible, so a DefaultButton with several flags makes
            // each of those buttons a default.
            return (this.DefaultButton & option) == option;
        }

        private void Select(MessageBoxResult result)
        {
            // Result is stored before closing, so handlers run during the close can already read
            // it.
            Result = result;

            // A result with the OK or Yes flag closes with true; any other result closes with
            // false.
            if (result.HasFlag(MessageBoxResult.OK) ||
                result.HasFlag(MessageBoxResult.Yes))
            {
                Close(true);
            }
            else
            {
                Close(false);
            }
        }

        private void Close(bool result)
        {
            if (IsModal)
            {
                TryClose(result);
            }
            else
            {
                TryClose();
            }
        }
        #endregion

        #region Lazy images so that we read the image from disk only once.
        /// <summary>
        /// Each Lazy creates its bitmap on first use only, and the static field shares it across
        /// all message box instances.
        /// </summary>
        private static readonly Lazy<ImageSource> ErrorImageSource = new Lazy<ImageSource>(
            () => new BitmapImage(new Uri("pack://application:,,,/ElleVo.ResourceLibrary;component/Images/Img48_48/Error.png")));
        private static readonly Lazy<ImageSource> WarningImageSource = new Lazy<ImageSource>(
            () => new BitmapImage(new Uri("pack://application:,,,/ElleVo.ResourceLibrary;component/Images/Img48_48/Warning.png")));
        private static readonly Lazy<ImageSource> InformationImageSource = new Lazy<ImageSource>(
            () => new BitmapImage(new Uri("pack://application:,,,/ElleVo.ResourceLibrary;component/Images/Img48_48/Info.png")));
        private static readonly Lazy<ImageSource> QuestionImageSource = new Lazy<ImageSource>(
            () => new BitmapImage(new Uri("pack://application:,,,/ElleVo.ResourceLibrary;component/Images/Img48_48/Help.png")));
        #endregion
    }
}
