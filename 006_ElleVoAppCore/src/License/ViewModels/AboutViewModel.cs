using System;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Reflection;
using System.Windows.Input;

using Caliburn.Micro;

using ElleVo.Common;
using ElleVo.Common.Commands;
using ElleVo.Framework;

namespace ElleVo.AppCore.License.ViewModels
{
	[Export]
	internal class AboutViewModel : WindowBase
	{
		#region attributes

		private DelegateCommand _exportNavViewInfoCommand;
		private DelegateCommand _exportSystemInfoCommand;
		private DelegateCommand _exportAssemblyInfoCommand;
		private DelegateCommand _exportFolderCommand;
		private DelegateCommand _exportAllCommand;
		private RelayCommand _cancelCommand;

		#endregion

		#region Constructor

		public AboutViewModel()
		{
			// https://stackoverflow.com/questions/909555/how-can-i-get-the-assemblys-last-modification-date
			FileVersionInfo fvi = FileVersionInfo.GetVersionInfo(Assembly.GetEntryAssembly().Location);
			this.ProductName = fvi.ProductName;
			// Version shows the product version, a line break, then the build timestamp formatted
			// with the D specifier.
			this.Version = string.Format("{0}{1}{2:D}", 
				fvi.ProductVersion, Environment.NewLine, BuildInfo.BuildTimestampUtc);
			this.Copyright = fvi.LegalCopyright;

			// Resolved from the Caliburn IoC container. The three texts below are snapshots taken
			// when the window is built and are not refreshed afterwards.
			InformationUtility = IoC.Get<AboutInformationUtility>();
			NavViewInfo = InformationUtility.GetNavViewAdditionalInfo();
			SystemInfo = InformationUtility.GetSystemInfo();
			AssemblyInfo = InformationUtility.GetAssemblyInfo();            
			DisplayName = "About";
		}

		#endregion

		public AboutInformationUtility InformationUtility { get; set; }
		public string ProductName { get; set; }
		public string Version { get; set; }
		public string Copyright { get; set; }
		public string NavViewInfo { get; set; }
		public string SystemInfo { get; set; }
		public string AssemblyInfo { get; set; }

		private Func<System.Collections.Generic.IEnumerable<IResult>> ManageLicenseFunc { get; set; }

		private void OpenSupportDirectoryOnSuccess(string supportFile)
		{
			// Yes is passed as the default button of the prompt.
			var msgResult = MessageBox.Show($"Export Successful. Do you wish to view the file?", "Export Complete", MessageBoxButton.YesNo, MessageBoxImage.Information, MessageBoxButton.Yes);
			if (msgResult == MessageBoxResult.Yes)
			{
				// The /select switch opens the containing folder with the new zip highlighted; the
				// path is quoted so that spaces in it survive.
				Process.Start("explorer.exe", "/select,\"" + supportFile + "\"");
			}
		}

		private void ExportInfoAndOpenSupport(ReportType info)
		{
			// ExportInfo runs synchronously on the caller's thread, so the prompt appears only
			// after the zip has been written.
			string supportFile = InformationUtility.ExportInfo(info);
			OpenSupportDirectoryOnSuccess(supportFile);
		}
		/// <summary>
		/// Each export command is created on first access and cached in its field, so bindings keep
		/// receiving the same instance.
		/// </summary>
		public ICommand ExportNavViewInfoCommand => _exportNavViewInfoCommand ?? (_exportNavViewInfoCommand = new DelegateCommand(this.ExportNavViewInfo));

		private void ExportNavViewInfo()
		{
			ExportInfoAndOpenSupport(ReportType.NavView);
		}

		public ICommand ExportSystemInfoCommand => _exportSystemInfoCommand ?? (_exportSystemInfoCommand = new DelegateCommand(this.ExportSystemInfo));

		private void ExportSystemInfo()
		{
			ExportInfoAndOpenSupport(ReportType.System);
		}

		public ICommand ExportAssemblyInfoCommand => _exportAssemblyInfoCommand ?? (_exportAssemblyInfoCommand = new DelegateCommand(this.ExportAssemblyInfo));

		private void ExportAssemblyInfo()
		{
			ExportInfoAndOpenSupport(ReportType.Assembly);
		}

		public ICommand ExportFolderCommand => _exportFolderCommand ?? (_exportFolderCommand = new DelegateCommand(this.ExportFolder));

		private void ExportFolder()
		{
			ExportInfoAndOpenSupport(ReportType.Project);
		}

		public ICommand ExportAllCommand => _exportAllCommand ?? (_exportAllCommand = new DelegateCommand(this.ExportAll));

		private void ExportAll()
		{
			ExportInfoAndOpenSupport(ReportType.All);
		}

		public ICommand CancelCommand
		{
			get
			{
				if (_cancelCommand == null)
				{
					// The command parameter is ignored; executing the command just closes the
					// window.
					_cancelCommand = new RelayCommand(param => this.TryClose());
				}
				return _cancelCommand;
			}
		}
	}
}
