/*
 * Edits the pressure and depth settings on a working copy: on initialization, and again on revert,
 * a new PressConfig is built from the live Press.Config, the view binds to that copy, and saving
 * hands it to Press.ApplyConfigAsync together with the port manager. HasChanges compares the copy
 * with the live config through Equals. Two lists supply the view with choices: the pressure
 * message types and the physical I/O ports.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Serialization;
using ElleVo.Common.Commands;
using ElleVo.Framework;
using ElleVo.IO.Lodestar.Config;
using ElleVo.IO.Lodestar.Models;


namespace ElleVo.IO.Lodestar.ViewModels
{
    internal sealed class DepthViewModel : SaveableScreenAsync
    {
        private readonly LodestarSystem lodestarSystem;
        private PressConfig config;

        public DepthViewModel(LodestarSystem lodestarSystem, DialogButtons dialogButtons = DialogButtons.None) : base(dialogButtons)
        {
            DisplayName = "Depth";
            this.lodestarSystem = lodestarSystem;
        }


        /// <summary>
        /// Read through lodestarSystem.Config on every access rather than cached.
        /// </summary>
        public Press Press => lodestarSystem.Config.Pressure;


        public PressConfig Config
        {
            get => config;
            private set
            {
                // Assigning a value equal to the current one returns early, so no property change
                // notification fires.
                if (config == value)
                {
                    return;
                }

                config = value;
                NotifyOfPropertyChange(nameof(Config));
            }
        }


        /// <summary>
        /// Each enumeration yields the same nine pairs, each label matching its enum member's name.
        /// </summary>
        public IEnumerable<Tuple<PressureDepthMessageType, string>> PressureMessageTypes
        {
            get
            {
                yield return Tuple.Create(PressureDepthMessageType.PRDXDEPTH, "PRDXDEPTH");
                yield return Tuple.Create(PressureDepthMessageType.PRDDIGIQM, "PRDDIGIQM");
                yield return Tuple.Create(PressureDepthMessageType.PRDDIGIQPSI, "PRDDIGIQPSI");
                yield return Tuple.Create(PressureDepthMessageType.PRDDIGIQKPA, "PRDDIGIQKPA");
                yield return Tuple.Create(PressureDepthMessageType.PRDKELLBAR, "PRDKELLBAR");
                yield return Tuple.Create(PressureDepthMessageType.PRDSONDEPM, "PRDSONDEPM");
                yield return Tuple.Create(PressureDepthMessageType.PRDDPT, "PRDDPT");
                yield return Tuple.Create(PressureDepthMessageType.EVNEVIO, "EVNEVIO");
                yield return Tuple.Create(PressureDepthMessageType.PRDSVX2DBAR, "PRDSVX2DBAR");
            }
        }

        /// <summary>
        /// Pairs each physical I/O port with its Name for display; the port list is re-read every
        /// time the sequence is enumerated.
        /// </summary>
        public IEnumerable<Tuple<Port, string>> InputPortOptions => lodestarSystem.Config.PortManager
            .PhysicalIoPorts.Select(item => Tuple.Create(item, item.Name));
        

	    protected override void OnInitialize()
	    {
		    // The working copy is built before the base initialization runs.
		    UpdateFromModel();
		    base.OnInitialize();
	    }

	    private void UpdateFromModel()
        {
            // Copying keeps edits away from Press.Config until SaveChangesAsync applies them.
            Config = new PressConfig(Press.Config);
        }

        public override bool HasChanges()
        {
            // Before initialization Config is null, so the null-conditional gives null and the ??
            // reports no changes; otherwise a copy unequal to the live config counts as a change.
            return !Config?.Equals(Press.Config) ?? false;
        }

        public override async Task SaveChangesAsync()
        {
            try
			{
				// Failures are traced and shown rather than thrown: a TimeoutException gets a
				// connection message, any other exception shows its own message, and the copy
				// keeps the user's edits either way.
				await Press.ApplyConfigAsync(Config, lodestarSystem.Config.PortManager);
            }
			catch (TimeoutException timeoutEx)
			{
				System.Diagnostics.Trace.WriteLine(timeoutEx);
				Framework.MessageBox.Show("Timeout saving changes to device. Please check the connection", "Error", ElleVo.Framework.MessageBoxButton.OK, ElleVo.Framework.MessageBoxImage.Error);
			}
			catch (Exception ex)
			{
				System.Diagnostics.Trace.WriteLine(ex);
				Framework.MessageBox.Show("Error saving changes: " + ex.Message, "Error", ElleVo.Framework.MessageBoxButton.OK, ElleVo.Framework.MessageBoxImage.Error);
		    }
		}

        public override void RevertChanges()
        {
            // Discards edits by rebuilding the copy from the live config, which also raises a
            // Config change notification.
            UpdateFromModel();
        }
    }
}
