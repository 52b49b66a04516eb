/*
 * Serves as a base for screens that edit a DitGo's configuration on a working copy of
 * DitGo.Config. HasChanges compares the copy with the model, SaveChanges writes it back and
 * RevertChanges rebuilds it. When the model's config changes, the copy and the cable bodies view
 * are rebuilt on the UI dispatcher.
 */
using System;
using System.ComponentModel;
using System.Windows.Threading;
using Caliburn.Micro;
using ElleVo.Common.Extensions;
using ElleVo.ConnectionService.DitGo.Models;
using ElleVo.Framework;

namespace ElleVo.ConnectionService.DitGo.ViewModels
{
	internal abstract class DitGoConfigViewModel : SaveableScreen
	{
		private readonly Dispatcher dispatcher;

		protected DitGoConfigViewModel(DitGo ditGo, DialogButtons dialogButtons)
			: base(dialogButtons)
		{
			DitGo = ditGo ?? throw new ArgumentNullException(nameof(ditGo));
			DisplayName = "DitGo Configuration";
			// Captures the dispatcher of the constructing thread so ConfigChanged events can be
			// marshalled back to it.
			dispatcher = Dispatcher.CurrentDispatcher;
		}

		public DitGo DitGo { get; }
		public Config Config { get; private set; }

		public string Name
		{
			get => Config.Name;
			set
			{
				if (Config.Name == value)
				{
					return;
				}

				Config.Name = value;
				NotifyOfPropertyChange(nameof(Name));
			}
		}

		public Screen CableBodiesViewModel { get; private set; }

		/// <summary>
		/// A model change replaces the working copy, so any unsaved edits are discarded.
		/// </summary>
		private void OnConfigChanged(object sender, EventArgs e)
		{
			dispatcher.InvokeWithoutBlocking(UpdateFromModel);
		}

		protected override void OnInitialize()
		{
			// Subscribing before the first UpdateFromModel means a change that arrives in between
			// still triggers a rebuild.
			DitGo.ConfigChanged += OnConfigChanged;
			base.OnInitialize();
			UpdateFromModel();
		}

		protected override void OnDeactivate(bool close)
		{

			// Only closing unsubscribes; a screen that is merely deactivated keeps tracking model
			// changes.
			if (close)
			{
				DitGo.ConfigChanged -= OnConfigChanged;
			}

			base.OnDeactivate(close);
		}

		public virtual void UpdateFromModel()
		{
			// Edits go to a copy, so the model stays untouched until SaveChanges.
			Config = new Config(DitGo.Config);
			CableBodiesViewModel = new CableBodiesViewModel(Config);
			NotifyOfPropertyChange(nameof(Name));
			NotifyOfPropertyChange(nameof(CableBodiesViewModel));
		}

		public override bool HasChanges()
		{
			return !Config.Equals(DitGo.Config);
		}

		public override void SaveChanges()
		{
			DitGo.UpdateConfig(Config, false);
		}

		public override void RevertChanges()
		{
			UpdateFromModel();
		}
	}
}
