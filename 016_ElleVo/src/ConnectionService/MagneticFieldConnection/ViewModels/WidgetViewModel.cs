/*
 * Bottom-pane tool that drives compensation and capture for one magnetic field connection, with a
 * layout id built from the connection's Id and the tool name. It subscribes to the connection's
 * ConfigChanged on initialize and unsubscribes only on close, refreshing the title and TELVALOR
 * control visibility. Each command is built lazily on first access, with the connection's Can
 * methods as its can-execute checks.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using ElleVo.ConnectionService.MagneticFieldConnection.Models;
using ElleVo.Common.Commands;
using ElleVo.Framework;
using ElleVo.Framework.Services;
using MessageBox = ElleVo.Framework.MessageBox;
using MessageBoxButton = ElleVo.Framework.MessageBoxButton;
using MessageBoxImage = ElleVo.Framework.MessageBoxImage;
using MessageBoxResult = ElleVo.Framework.MessageBoxResult;

namespace ElleVo.ConnectionService.MagneticFieldConnection.ViewModels
{
    internal sealed class WidgetViewModel : Tool
    {
        /// <summary>
        /// Also used as the name when building the layout item id.
        /// </summary>
        public static readonly string ToolName = nameof(WidgetViewModel);
        private readonly MagneticFieldConnection.Models.MagneticFieldConnection _magneticFieldConnection;
        private readonly Dispatcher _dispatcher;

        public WidgetViewModel(MagneticFieldConnection.Models.MagneticFieldConnection magneticFieldConnection)
            : base(magneticFieldConnection.Id.CreateLayoutItemId(ToolName), contentId: null)
        {
            _dispatcher = Dispatcher.CurrentDispatcher;

            _magneticFieldConnection = magneticFieldConnection;
            DisplayName = _magneticFieldConnection.Name;
            // Assigned to the field, not the property, since no view is bound yet and no change
            // event is needed.
            _telvalorControlVisibility = _magneticFieldConnection.Config.IsTelvalor ? Visibility.Visible : Visibility.Collapsed;
        }

        protected override void OnInitialize()
        {
            // Subscribing here rather than in the constructor pairs with the unsubscribe in
            // OnDeactivate on close.
            _magneticFieldConnection.ConfigChanged += OnConnectionConfigChanged;

            base.OnInitialize();
        }

        protected override void OnDeactivate(bool close)
        {
            // A plain deactivation keeps the subscription, so a hidden tool still follows config
            // changes; only closing detaches it.
            if (close)
            {
                _magneticFieldConnection.ConfigChanged -= OnConnectionConfigChanged;
            }

            base.OnDeactivate(close);
        }

        public override PaneLocation PreferredLocation => PaneLocation.Bottom;

        private void OnConnectionConfigChanged(object? sender, EventArgs e)
        {
            // TELVALOR controls are shown only when the connection's config says IsTelvalor; before the
            // first config change the field keeps the value set in the constructor.
            TelvalorControlVisibility = _magneticFieldConnection.Config.IsTelvalor ? Visibility.Visible : Visibility.Collapsed;

            // The tool title follows the connection's current name.
            DisplayName = _magneticFieldConnection.Name;
        }

        private AsyncDelegateCommand? _startCompensationCommand;
        public AsyncDelegateCommand StartCompensationCommand => _startCompensationCommand ??= new AsyncDelegateCommand(BeginCompensationAsync, () =>
        {
            // Evaluated on each can-execute check, so the command's enabled state tracks the
            // connection.
            return _magneticFieldConnection.CanBeginCompensation();
        });

        private Task BeginCompensationAsync()
        {
            // Any answer other than Yes returns a completed task, leaving compensation unstarted.
            if (MessageBox.Show("Begin Compensation?", "Confirmation", MessageBoxButton.YesNo, MessageBoxImage.Information) != MessageBoxResult.Yes)
            {
                return Task.CompletedTask;
            }

            // An empty string is passed as the connection call's only argument.
            return _magneticFieldConnection.BeginCompensationAsync(string.Empty);
        }

        private AsyncDelegateCommand? _endCompensationCommand;
        /// <summary>
        /// CanEndCompensation is passed as a method group and is called on each can-execute check.
        /// </summary>
        public AsyncDelegateCommand EndCompensationCommand => _endCompensationCommand ??= new AsyncDelegateCommand(
            EndCompensationAsync, _magneticFieldConnection.CanEndCompensation);

        private Task EndCompensationAsync()
        {
            // As with beginning, only Yes reaches the connection.
            if (MessageBox.Show("End Compensation?", "Confirmation", MessageBoxButton.YesNo, MessageBoxImage.Information) != MessageBoxResult.Yes)
            {
                return Task.CompletedTask;
            }

            return _magneticFieldConnection.EndCompensationAsync();
        }

        #region TELVALOR Controls

        private Visibility _telvalorControlVisibility;

        public Visibility TelvalorControlVisibility
        {
            get => _telvalorControlVisibility;
            set
            {
                // Setting the same value raises no change notification.
                if (value == _telvalorControlVisibility) return;
                _telvalorControlVisibility = value;
                NotifyOfPropertyChange(nameof(TelvalorControlVisibility));
            }
        }

        private AsyncDelegateCommand? _startCaptureCommand;
        public AsyncDelegateCommand StartCaptureCommand => _startCaptureCommand ??= new AsyncDelegateCommand(
            StartCaptureAsync, () => _magneticFieldConnection.CanStartCapture());

        private Task StartCaptureAsync()
        {
            // A fresh dialog model each time means line number and tag start empty.
            StartCaptureViewModel vm = new();
            // Only OK starts the capture; a dismissed dialog returns a completed task so the
            // command still finishes.
            if (DialogHelper.ShowDialog(vm) != true)
            {
                return Task.CompletedTask;
            }

            // The strings are passed as entered, with no checks here; empty values reach the
            // connection unchanged.
            return _magneticFieldConnection.StartCaptureAsync(vm.LineNumber, vm.LineTag);
        }

        private AsyncDelegateCommand? _endCaptureCommand;
        /// <summary>
        /// End, clear and save call the connection directly, with no confirmation dialog.
        /// </summary>
        public AsyncDelegateCommand EndCaptureCommand => 
            _endCaptureCommand ??= new AsyncDelegateCommand(_magneticFieldConnection.EndCaptureAsync, 
                _magneticFieldConnection.CanEndCapture);

        private AsyncDelegateCommand? _clearCaptureCommand;
        public AsyncDelegateCommand ClearCaptureCommand => 
            _clearCaptureCommand ??= new AsyncDelegateCommand(_magneticFieldConnection.ClearCaptureAsync, 
                _magneticFieldConnection.CanClearCapture);

        private AsyncDelegateCommand? _saveCaptureCommand;
        public AsyncDelegateCommand SaveCaptureCommand => 
            _saveCaptureCommand ??= new AsyncDelegateCommand(_magneticFieldConnection.SaveCaptureAsync,
                _magneticFieldConnection.CanSaveCapture);

        #endregion
    }
}
