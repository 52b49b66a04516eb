/*
 * Save-or-Cancel dialog that edits a private copy of the device's DamsInputConfig. Property
 * setters change only that copy. HasChanges compares the copy with the live config through Equals,
 * and SaveChanges hands the copy to DamsInput.UpdateConfig only when the two differ. RevertChanges
 * takes a fresh copy.
 */
using System;
using ElleVo.Common.Helpers;
using ElleVo.Framework;

namespace ElleVo.IO.Dams.ViewModels
{
	internal class ConfigureDamsInputViewModel : SaveableScreen
	{
		private DamsInputConfig config;

		public ConfigureDamsInputViewModel(DamsInput damsInput)
			: base( DialogButtons.Save_or_Cancel )
		{
			DisplayName = "Configure Dams Input";

			this.DamsInput = damsInput ?? throw new ArgumentNullException();

			UpdateFromModel();
		}

		public DamsInput DamsInput { get; }

		public bool UseMessageTime
		{
			get => config.UseMessageTime;
			set
			{
				config.UseMessageTime = value;
				NotifyOfPropertyChange( () => UseMessageTime );
			}
		}

		public TimeSpan Latency
		{
			get => config.Latency;
			set
			{
				config.Latency = value;
				NotifyOfPropertyChange( () => Latency );
			}
		}

		protected override void OnInitialize()
		{
			UpdateFromModel();
			base.OnInitialize();
		}

		private void UpdateFromModel()
		{
			// A copy is taken so that edits stay out of the live config until they are saved.
			config = new DamsInputConfig( DamsInput.Config );
			Refresh();
		}

		public override bool HasChanges()
		{
			return !config.Equals( DamsInput.Config );
		}

		public override void SaveChanges()
		{
			if ( config.Equals( DamsInput.Config ) )
			{
				return;
			}
			DamsInput.UpdateConfig( config );
		}

		public override void RevertChanges()
		{
			UpdateFromModel();
		}
	}
}
