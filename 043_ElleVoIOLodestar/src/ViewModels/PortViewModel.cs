/*
 * Base screen for one device port, chosen by the port's runtime type through Create. On each
 * activation it reloads the port's output, input and log message lists into bindable collections
 * for display. Subclasses supply the port name and the save and revert behavior.
 * UnknownPortViewModel covers port types without a dedicated screen as a read-only view.
 */
using System.Threading.Tasks;
using Caliburn.Micro;
using ElleVo.Common.ViewModel;
using ElleVo.Framework;
using ElleVo.IO.Lodestar.Config;
using ElleVo.IO.TrdiPD4.ViewModels;

namespace ElleVo.IO.Lodestar.ViewModels
{
    abstract class PortViewModel : SaveableScreenAsync
    {
        protected PortViewModel(Port port): base(DialogButtons.None)
        {
            Port = port;
            OutputMessages = new BindableCollection<OutputMessage>();
            InputMessages = new BindableCollection<string>();
            LogMessages = new BindableCollection<string>();
        }

        public static PortViewModel Create(Port port)
        {
            // Cases are tested in order and the first matching type wins; any port that matches
            // none of them falls to the default.
            switch (port)
            {
                case LodestarSerialPort serialPort: return new SerialPortViewModel(serialPort);
                case LodestarTcpPort tcpPort: return new TcpPortViewModel(tcpPort);
                case LodestarUdpPort udpPort:return new UdpPortViewModel(udpPort);
                case SdPort sdPort:return new SdPortViewModel(sdPort);
                default: return new UnknownPortViewModel(port);
            }
        }
        
        public Port Port { get; }

        public BindableCollection<OutputMessage> OutputMessages { get; }
        
        public BindableCollection<string> InputMessages { get; }
        
        public BindableCollection<string> LogMessages { get; }

        protected override void OnActivate()
        {
            // Each list is cleared before refilling, so repeated activations show the port's
            // current messages once rather than appended copies.
            OutputMessages.Clear();
            OutputMessages.AddRange(Port.OutputMessages);
            InputMessages.Clear();
            InputMessages.AddRange(Port.InputMessages);
            LogMessages.Clear();
            LogMessages.AddRange(Port.LogMessages);
            base.OnActivate();
        }

        public abstract string PortName { get; }
    }
    
    class UnknownPortViewModel : PortViewModel
    {
        public UnknownPortViewModel(Port port) : base(port)
        {
        }

        /// <summary>
        /// A port named Aux with Id p1 shows as "Aux (p1)".
        /// </summary>
        public override string PortName => Port.Name + " (" + Port.Id + ")";

        public override bool HasChanges()
        {
            return false;
        }

        public override Task SaveChangesAsync()
        {
            return Task.CompletedTask;
        }

        public override void RevertChanges()
        {
        }
    }
}
