/*
 * Edits a Lodestar TCP port through a working LodestarTcpPortConfig built from the port's current
 * config in OnInitialize. HasChanges compares that working config with the port's own, saving
 * applies it to the port, and reverting rebuilds it.
 */
using System;
using System.Threading.Tasks;
using Caliburn.Micro;
using ElleVo.Framework;
using ElleVo.IO.Lodestar.Config;

namespace ElleVo.IO.Lodestar.ViewModels
{
	internal class TcpPortViewModel : PortViewModel
	{
		public TcpPortViewModel(LodestarTcpPort tcpPort) : base(tcpPort)
		{
			TcpPort = tcpPort;
		}

		public LodestarTcpPort TcpPort { get; }

		public override string PortName => $"{TcpPort.Name} ({TcpPort.Id})";
		
		public LodestarTcpPortConfig Config { get; private set; }

		public double HoldOffMilliseconds
		{
			get => this.Config.HoldOff.TotalMilliseconds;
			set => this.Config.HoldOff = TimeSpan.FromMilliseconds(value);
		}

		protected override void OnInitialize()
		{
			UpdateFromModel();
			base.OnInitialize();			
		}

		private void UpdateFromModel()
		{
			Config = new LodestarTcpPortConfig(TcpPort.TcpPortConfig);
			// Refresh re-reads every bound property, since Config and HoldOffMilliseconds change
			// together.
			this.Refresh();
		}

		public override bool HasChanges()
		{
			return !Config.Equals(TcpPort.TcpPortConfig);
		}

		public override async Task SaveChangesAsync()
		{
			try
			{
				await TcpPort.ApplyConfigAsync(Config);
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message);
			}
		}

		public override void RevertChanges()
		{
			UpdateFromModel();
		}
	}
}
