/*
 * Dialog screen for cable data import settings: it wraps the given ImportSettings in an
 * ImportSettingsViewModel, and Ok calls Save on that view model before closing the dialog with a
 * true result.
 */
using System.Windows;
using Caliburn.Micro;
using ElleVo.Common;
using ElleVo.Common.ViewModels;
using ElleVo.ConnectionService.DitGo.Models;
using ElleVo.Framework;
using ElleVo.Common.ViewModel;

namespace ElleVo.ConnectionService.DitGo.ViewModels
{
	internal class ImportCableDataViewModel : Screen
	{
		public ImportSettings ImportSettings { get; }
		public ImportSettingsViewModel? ImportSettingsViewModel { get; }

		public ImportCableDataViewModel(ImportSettings importSettings)
		{
			DisplayName = "Import Cable Data";
			ImportSettings = importSettings;

			ImportSettingsViewModel = new ImportSettingsViewModel(importSettings,false, true,false);

		}

		public void Ok()
		{
			ImportSettingsViewModel?.Save();
			TryClose(true);
		}
	}
}
