/*
 * Builds a tabbed configuration dialog for a Lodestar device: the constructor adds one child
 * screen per configuration area, each bound to the same LodestarSystem, and the conductor's change
 * check, save and revert are each routed to whichever child is currently active. A status command
 * asks the system to apply its own current system configuration again. Only the active child is
 * consulted by these overrides, so edits left on other tabs are neither detected nor saved here.
 */
using System;
using Caliburn.Micro;
using ElleVo.Common.Commands;
using ElleVo.Framework;

namespace ElleVo.IO.Lodestar.ViewModels
{
	internal sealed class ConfigureLodestarViewModel : SaveableScreenConductorAsync<Screen>
	{
		private RelayCommand getStatusCommand;

		public ConfigureLodestarViewModel(Lodestar lodestar, DialogButtons buttons = DialogButtons.OkApplyCancel) : base(buttons)
		{
			Lodestar = lodestar;

			DisplayName = "Lodestar Configuration";

			// The order of these adds is the order of the child screens; every child shares
			// lodestar.LodestarSystem rather than a copy of its own.
			Items.Add(new LodestarSystemConfigViewModel(lodestar.LodestarSystem));
			Items.Add(new PortsViewModel(lodestar.LodestarSystem));
			Items.Add(new RemotePointsViewModel(lodestar.LodestarSystem));
			Items.Add(new TimeSystemViewModel(lodestar.LodestarSystem));
			Items.Add(new ImuViewModel(lodestar.LodestarSystem));
			Items.Add(new SUsblViewModel(lodestar.LodestarSystem));
			Items.Add(new DepthViewModel(lodestar.LodestarSystem));
			Items.Add(new DvlViewModel(lodestar.LodestarSystem));
			Items.Add(new SoundVelocityViewModel(lodestar.LodestarSystem));
			Items.Add(new InsViewModel(lodestar.LodestarSystem));
			Items.Add(new LodestarAidingConfigViewModel(lodestar.LodestarSystem));
		}

		public Lodestar Lodestar { get; }

		/// <summary>
		/// The command is created on first access and reused afterwards; its can-execute check
		/// always returns true.
		/// </summary>
		public System.Windows.Input.ICommand GetStatusCommand => getStatusCommand ?? (getStatusCommand = new RelayCommand(p => this.GetStatus(), p => this.CanGetStatus()));

	    private void GetStatus()
	    {
			// The system's current SystemConfig is passed straight back into
			// ForceUpdateSystemConfig.
			Lodestar.LodestarSystem.ForceUpdateSystemConfig(Lodestar.LodestarSystem.SystemConfig);
	    }

	    public bool CanGetStatus()
	    {
		    return true;
	    }

        public override bool HasChanges()
        {
            if (ActiveItem is ISaveable saveableItem)
            {
                if (saveableItem.HasChanges())
                {
                    return true;
                }
            }

            // Tested separately from ISaveable because an item may implement either interface or
            // both; a change reported by either one returns true.
            if (ActiveItem is ISaveableAsync saveableAsyncItem)
            {
                if (saveableAsyncItem.HasChanges())
                {
                    return true;
                }
            }

            return false;
        }

        public override async System.Threading.Tasks.Task SaveChangesAsync()
        {
            try
            {
                // ISaveable is checked first, so an item implementing both interfaces only gets
                // the synchronous save.
                if (ActiveItem is ISaveable saveableItem)
                {
                    saveableItem.SaveChanges();
                }
                else if (ActiveItem is ISaveableAsync saveableAsyncItem)
                {
                    await saveableAsyncItem.SaveChangesAsync();
                }

            }
            catch (Exception ex)
            {
                // Exceptions from either save end here and are shown to the user, so the returned
                // task completes without faulting.
                MessageBox.Show(ex.Message, "Save Error");
            }
        }

        public override void RevertChanges()
        {
            if (ActiveItem is ISaveable saveableItem)
            {
                saveableItem.RevertChanges();
            }
            else if (ActiveItem is ISaveableAsync saveableAsyncItem)
            {
                saveableAsyncItem.RevertChanges();
            }
        }
    }
}
