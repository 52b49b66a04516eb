/*
 * Edits a UDP port's settings on a working copy, taken from the port at initialization and on
 * revert. HasChanges compares that copy with the port's live config, and SaveChangesAsync applies
 * it, showing any error's message.
 */
using System;
using System.Threading.Tasks;
using ElleVo.Framework;
using ElleVo.IO.Lodestar.Config;

namespace ElleVo.IO.Lodestar.ViewModels
{
    internal class UdpPortViewModel : PortViewModel
    {
        public UdpPortViewModel(LodestarUdpPort udpPort) : base(udpPort)
        {
            UdpPort =udpPort;
        }

        public LodestarUdpPort UdpPort { get; }

        /// <summary>
        /// A port named Aux with Id 3 is shown as "Aux (3)".
        /// </summary>
        public override string PortName => $"{UdpPort.Name} ({UdpPort.Id})";

        public LodestarUdpPortConfig Config { get; private set; }

        public double HoldOffMilliseconds
        {
            // Hold-off is exposed in milliseconds: setting 20 stores a TimeSpan of 0.02 seconds.
            get => Config.HoldOff.TotalMilliseconds;
            set => Config.HoldOff = TimeSpan.FromMilliseconds(value);
        }

        protected override void OnInitialize()
        {
            UpdateFromModel();
            base.OnInitialize();
        }

        private void UpdateFromModel() 
        {
            Config = new LodestarUdpPortConfig(UdpPort.UdpPortConfig);
            // Refresh re-notifies every bound property, including HoldOffMilliseconds, which is
            // derived from the new Config.
            Refresh();
        }

        public override bool HasChanges()
        {
            // Config is set only in UpdateFromModel, so this requires OnInitialize to have run
            // first.
            return !Config.Equals(UdpPort.UdpPortConfig);
        }

        public override async Task SaveChangesAsync()
        {
            try
            {
                await UdpPort.ApplyConfigAsync(Config);
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }

        public override void RevertChanges()
        {
            UpdateFromModel();
        }
    }
}
