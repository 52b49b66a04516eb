/*
 * Console screen for a TRdiPD4Driver. It builds a WorkhorseController, exposes the controller's
 * received-message collection as console output, and maps each button to a command. The commands
 * send a break, a predefined Workhorse command, typed text or the lines of a chosen file, or open
 * the configuration wizard. The controller lives as long as the screen and is disposed only when
 * deactivation closes it. Send is enabled only when text has been entered; every other command
 * reports itself as always available.
 */
using Caliburn.Micro;
using ElleVo.Common;
using ElleVo.Common.Commands;
using ElleVo.IO.TrdiPD4.Models;
using System.Threading.Tasks;
using System.Windows.Input;
using ElleVo.Common.Helpers;
using System.IO;
using ElleVo.IO.Trdi;

namespace ElleVo.IO.TrdiPD4.ViewModels
{
    class WorkhorseControlViewModel : Screen
    {
        private WorkhorseController controller;

        public WorkhorseControlViewModel(TRdiPD4Driver device)
        {
            DisplayName = "Workhorse Controller";
            controller = new WorkhorseController(device);
            CommandToSend = string.Empty;
        }
        protected override void OnDeactivate(bool close)
        {
            base.OnDeactivate(close);
            // A deactivation without close, such as switching away, keeps the controller and its
            // received messages.
            if (close)
            {
                controller.Dispose();
            }
        }

        private string commandToSend;
        public string CommandToSend
        {
            get { return commandToSend; }
            set
            {
                if (value == commandToSend) return;
                commandToSend = value;
                NotifyOfPropertyChange(() => CommandToSend);
            }
        }

        /// <summary>
        /// Bound directly to the controller's collection, so new messages reach the view without
        /// being copied here.
        /// </summary>
        public BindableCollection<string> ConsoleData => controller.ReceivedMessages;

        private RelayCommand breakCommand;
        /// <summary>
        /// The backing field makes the command get created on first read and reused by every later
        /// binding.
        /// </summary>
        public ICommand BreakCommand => breakCommand ?? (breakCommand = new RelayCommand(param => Break(), _ => CanBreak()));
        private void Break()
        {
             controller.SendBreak();
        }
        public bool CanBreak()
        {
            return true;
        }

        private AsyncDelegateCommand getStatusCommand;
        public ICommand GetStatusCommand => getStatusCommand ?? (getStatusCommand = new AsyncDelegateCommand(() => GetStatus(), () => CanGetStatus()));
        /// <summary>
        /// The method contains no await, so it runs synchronously; the bottom query is sent before
        /// the water query.
        /// </summary>
        private async Task GetStatus()
        {
            controller.Send(WorkhorseCommands.QueryBottom);
            controller.Send(WorkhorseCommands.QueryWater);
        }
        public bool CanGetStatus()
        {
            return true;
        }

        private RelayCommand startPingingCommand;
        public ICommand StartPingingCommand => startPingingCommand ?? (startPingingCommand = new RelayCommand(param => StartPinging(), _ => CanStartPinging()));
        private void StartPinging()
        {
            controller.Send(WorkhorseCommands.StartPinging);
        }
        public bool CanStartPinging()
        {
            return true;
        }

        private RelayCommand saveCommand;
        public ICommand SaveCommand => saveCommand ?? (saveCommand = new RelayCommand(param => Save(), _ => CanSave()));
        private void Save()
        {
            controller.Send(WorkhorseCommands.Save);
        }
        public bool CanSave()
        {
            return true;
        }

        private RelayCommand sendCommand;
        public ICommand SendCommand => sendCommand ?? (sendCommand = new RelayCommand(param => Send(), _ => CanSend()));
        /// <summary>
        /// Text is sent exactly as typed.
        /// </summary>
        private void Send()
        {
            controller.Send(CommandToSend);
            // Clearing the text makes CanSend return false until something new is typed.
            CommandToSend = string.Empty;
        }
        public bool CanSend()
        {
            return !string.IsNullOrEmpty(CommandToSend);
        }

        private RelayCommand sendScriptFileCommand;
        public ICommand SendScriptFileCommand => sendScriptFileCommand ?? (sendScriptFileCommand = new RelayCommand(param => SendScriptFile(), _ => CanSendScriptFile()));
        private void SendScriptFile()
        {
            string filename = FileHelpers.GetOpenFileName("All File Types (*.*)|*.*", "Open File", "");
            // An empty or blank file name sends nothing.
            if (!string.IsNullOrWhiteSpace(filename))
            {
                // Every line of the file, blank ones included, goes to the controller in a single
                // call, in file order.
                var commands = File.ReadAllLines(filename);
                controller.Send(commands);
            }
        }
        public bool CanSendScriptFile()
        {
            return true;
        }

        private RelayCommand configWizardCommand;
        public ICommand ConfigWizardCommand => configWizardCommand ?? (configWizardCommand = new RelayCommand(param => ConfigWizard(), _ => CanConfigWizard()));
        private void ConfigWizard()
        {
            // Opening the wizard is left entirely to the controller.
            controller.RunConfigWizard();
        }
        public bool CanConfigWizard()
        {
            return true;
        }
    }

}
