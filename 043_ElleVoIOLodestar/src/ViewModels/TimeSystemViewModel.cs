/*
 * Edits the Lodestar time-system settings through a working TimeSystemConfig built from
 * TimeSystem.Config in OnInitialize and rebuilt on revert. The option lists feed selectors with
 * value/label pairs. The millisecond and second properties convert to and from the config's
 * TimeSpan fields. Saving applies the working config to the time system and then writes the device
 * settings to flash.
 */
using Caliburn.Micro;
using ElleVo.Framework;
using ElleVo.IO.Lodestar.Config;
using ElleVo.IO.Lodestar.Models;
using ElleVo.IODevice;
using System;
using System.Collections.Generic;
using System.ComponentModel;

using System.Diagnostics;

using System.Threading.Tasks;

namespace ElleVo.IO.Lodestar.ViewModels
{
	internal sealed class TimeSystemViewModel : SaveableScreenAsync
	{
		private readonly LodestarSystem lodestarSystem;
		private TimeSystemConfig config;

		public TimeSystemViewModel(LodestarSystem lodestarSystem, DialogButtons dialogButtons = 0)
			:base(dialogButtons)
		{			
			this.lodestarSystem = lodestarSystem;
			DisplayName = "Time";
		}

		public TimeSystem TimeSystem => lodestarSystem.Config.TimeSystem;
		
		public TimeSystemConfig Config
		{
			get => config;
			private set
			{
				if (config == value) return;
				config = value;
				NotifyOfPropertyChange(nameof(Config));
			}
		}

		public IEnumerable<Tuple<TimeSystemSource, string>> TimeSystemSourceOptions
		{
			get
			{
				yield return Tuple.Create(TimeSystemSource.NONE, "None");
				yield return Tuple.Create(TimeSystemSource.ZDA, "ZDA");
				yield return Tuple.Create(TimeSystemSource.ZDA_1PPS, "ZDA/1PPS");
			}
		}


		public IEnumerable<Tuple<PpsMode, string>> PpsModeOptions
		{
			get
			{
				yield return Tuple.Create(PpsMode.NONE, "None");
				yield return Tuple.Create(PpsMode.BEFORE, "Before");
				yield return Tuple.Create(PpsMode.TOA, "Time of arrival");
				yield return Tuple.Create(PpsMode.AFTER, "After");
			}
		}

		public IEnumerable<Tuple<int, string>> ZdaPortOptions
		{
			get
			{
				// Only serial, TCP and UDP ports are offered. Each Id is parsed as an int, which
				// throws FormatException if the Id is not numeric.
				foreach (var port in lodestarSystem.Config.PortManager.AllPorts)
				{
					if (port is LodestarSerialPort || port is LodestarTcpPort || port is LodestarUdpPort)
					{
						yield return Tuple.Create(int.Parse(port.Id), port.Name);
					}					
				}
			}
		}

		public IEnumerable<Tuple<PpsPort, string>> PpsPortOptions
		{
			get
			{
				yield return Tuple.Create(PpsPort.None, "None");
				yield return Tuple.Create(PpsPort.C1, "C1");
				yield return Tuple.Create(PpsPort.C2, "C2");
				yield return Tuple.Create(PpsPort.T1, "T1");
				yield return Tuple.Create(PpsPort.T2, "T2");
			}
		}

		public double ZdaLatencyMilliseconds
		{
			get => Config.ZdaLatency.TotalMilliseconds;
			set => Config.ZdaLatency = TimeSpan.FromMilliseconds(value);
		}

		public double RtcUpateIntervalSeconds
		{
			get => Config.RtcUpdateInterval.TotalSeconds;
			// For example, 2.5 entered here becomes a 2.5 s interval.
			set => Config.RtcUpdateInterval = TimeSpan.FromSeconds(value);
		}

		protected override void OnInitialize()
		{
			UpdateFromModel();
			base.OnInitialize();
		}

		private void UpdateFromModel()
		{
			Config = new TimeSystemConfig(TimeSystem.Config);
			
		}

		public override bool HasChanges()
		{
			// Before OnInitialize Config is null, and null == false is false, so no changes are
			// reported.
			return Config?.Equals(TimeSystem.Config) == false;
		}

		public override async Task SaveChangesAsync()
		{
			try
			{
				// Order matters: flash is written only after ApplyConfigAsync completes, so a
				// failed apply never reaches SaveToFlash.
				await TimeSystem.ApplyConfigAsync(Config);
				await lodestarSystem.SaveToFlash();
			}
			catch (TimeoutException ex)
			{
				Trace.WriteLine(ex);
				MessageBox.Show("Timeout saving changes to device. Please check the connection", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
			}
			catch (Exception ex)
			{
				Trace.WriteLine(ex);
				MessageBox.Show($"Error saving changes: {ex.Message}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
			}
		}

		public override void RevertChanges()
		{
			UpdateFromModel();
		}
	}
}
