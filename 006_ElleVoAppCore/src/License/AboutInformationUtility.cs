/*
 * Gathers diagnostic text about the running application and machine, and packages it into a zip
 * support file. Three getters produce the configuration as JSON, a system report and a sorted list
 * of loaded assemblies. Each Export*ToDirectory method writes one of these, or a zipped copy of
 * the project files, into a given directory under a name stamped with a shared time. ExportInfo
 * ties them together: it stages the chosen parts in a fresh temporary directory, zips that
 * directory into the Support folder under the project root, deletes the staging directory and
 * returns the zip path.
 */
using Newtonsoft.Json;

using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Management;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;

using ElleVo.Common;
using ElleVo.Common.Helpers;
using ElleVo.Configuration.License;

using Microsoft.Win32;

namespace ElleVo.AppCore.License
{
	[Export]
	public class AboutInformationUtility
	{
		#region Private member variables

		/// <summary>
		/// These paths are built from Config.RootProjectFolder when the instance is created, so
		/// they hold the root folder as it was at that moment.
		/// </summary>
		private readonly string _rootSupportDirectoryPath = Path.Combine(Config.RootProjectFolder, "Support");
		private readonly string _geodesyFilePath = Path.Combine(Config.RootProjectFolder, "Geodesy.xml");
		private readonly string _preferencesFilePath = Path.Combine(Config.RootProjectFolder, "Preferences.xml");
		private readonly string _projectFilePath = Path.Combine(Config.RootProjectFolder, "Project.xml");
		private const string _supportSubDirectoryName = "Support_Data_";
		private const string _navViewInfoFileName = "NavViewInfo";
		private const string _systemInfoFileName = "SystemInfo";
		private const string _assemblyInfoFileName = "AssemblyInfo";
		private const string _geodesyFileName = "Geodesy.xml";
		private const string _preferencesFileName = "Preferences.xml";
		private const string _projectFileName = "Project.xml";
		private const string _localDirectoryName = "Local";
		private const string _projectDirectoryName = "Project";
		private const string _projectZipName = "Project";
		/// <summary>
		/// The month is written as an abbreviated name and the hour has no leading zero; the month
		/// name follows the current culture.
		/// </summary>
		private const string _dateTimeFormat = "yyyyMMMddTHmmss";

		#endregion Private member variables

		#region Properties

		/// <summary>
		/// Set by MEF composition; while it is null, GetNavViewAdditionalInfo returns an empty
		/// string.
		/// </summary>
		[Import]
		public IAppConfiguration AppConfiguration { get; set; }

		#endregion Properties

		#region Public Methods

		public string GetNavViewAdditionalInfo()
		{
			return ToJson(AppConfiguration);
		}

		public string GetSystemInfo()
		{
			StringBuilder sysInfoString = new StringBuilder(string.Empty);

			// Any exception ends the report early, and the text appended up to that point is still
			// returned.
			try
			{
				//Machine and Operating System info

				sysInfoString.AppendFormat("Operating System:  {0}\n", RuntimeInformation.OSDescription);

				//Operating System Build Number
				var subKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion");
				string UBR = subKey.GetValue("UBR").ToString();
				// Joins the build number and the update revision with a dot, e.g. CurrentBuild
				// 19045 with UBR 3803 gives "19045.3803".
				string build = subKey.GetValue("CurrentBuild").ToString() + "." + UBR;
				sysInfoString.AppendFormat("OS Build:  {0}\n", build);
				sysInfoString.AppendFormat("Version:  {0}\n", subKey.GetValue("DisplayVersion").ToString());
				sysInfoString.AppendFormat(".Net Version: {0}\n", Environment.Version.ToString());

				//Operating System Serial Number
				ManagementObject OperatingSystemSerialNo = new ManagementObject("Win32_OperatingSystem=@");
				// The "=@" path binds to the single WMI instance of the operating system class.
				var product = (string)OperatingSystemSerialNo["SerialNumber"];

				sysInfoString.AppendFormat("Product ID: {0}\n", product);

				//Operating System Architecture
				if (Environment.Is64BitOperatingSystem)
				{
					sysInfoString.AppendFormat("\t\t  64 Bit Operating System\n");
				}
				else
				{
					sysInfoString.AppendFormat("\t\t  32 Bit Operating System\n");
				}

				sysInfoString.AppendFormat("SystemDirectory:  {0}\n", Environment.SystemDirectory);
				sysInfoString.AppendFormat("ProcessorCount:  {0}\n", Environment.ProcessorCount);

				//Drive Information
				sysInfoString.AppendFormat("LogicalDrives:\n");
				foreach (DriveInfo di in DriveInfo.GetDrives())
				{
					// Every drive property is read before AppendFormat runs, so a drive that
					// throws (for example one that is not ready) adds nothing, and the loop moves
					// on to the next drive.
					try
					{
						sysInfoString.AppendFormat("\t Drive: {0}\n\t\t VolumeLabel: {1}\n\t\t DriveType: {2}\n\t\t DriveFormat: {3}\n\t\t TotalSize: {4}\n\t\t AvailableFreeSpace: {5}\n", di.Name, di.VolumeLabel, di.DriveType, di.DriveFormat, FormatBytes(di.TotalSize), FormatBytes(di.AvailableFreeSpace));
					}
					catch { }
				}

				sysInfoString.AppendFormat("SystemPageSize:  {0}\n", Environment.SystemPageSize);
			}
			catch
			{
			}

			return sysInfoString.ToString();
		}

		public string GetAssemblyInfo()
		{
			var assemblies = AppDomain.CurrentDomain.GetAssemblies();
			// Full names are sorted with the default string comparer and joined with newlines.
			return string.Join("\n", assemblies.Select(o => o.FullName).OrderBy(o => o).ToArray());
		}

		public string ExportInfo(ReportType infoType)
		{
			// One timestamp is taken up front so that every staged file and the final zip carry
			// the same stamp.
			DateTime utcNow = DateTime.UtcNow;
			// The staging directory is named from a new temporary file name with its extension
			// changed, which gives a path next to that file but not equal to it.
			string tempDirectory = Path.ChangeExtension(Path.GetTempFileName(), string.Empty);
			Directory.CreateDirectory(tempDirectory);

			// ReportType is tested as flags, so any combination of parts can be staged in one
			// call.
			if (infoType.HasFlag(ReportType.NavView))
			{
				ExportNavViewInfoToDirectory(tempDirectory, utcNow);
			}

			if (infoType.HasFlag(ReportType.System))
			{
				ExportSystemInfoToDirectory(tempDirectory, utcNow);
			}

			if (infoType.HasFlag(ReportType.Assembly))
			{
				ExportAssemblyInfoToDirectory(tempDirectory, utcNow);
			}

			if (infoType.HasFlag(ReportType.Project))
			{
				ExportProjectFolder(tempDirectory, utcNow);
			}

			CreateSupportDirectory();
			// The zip is named "Support_Data_" followed by the formatted timestamp and ".zip".
			string supportFile = Path.Combine(_rootSupportDirectoryPath, _supportSubDirectoryName + utcNow.ToString(_dateTimeFormat) + ".zip");
			ZipHelper.CreateFromDirectory(tempDirectory, supportFile, CompressionLevel.Optimal, false, x => true);
			Directory.Delete(tempDirectory, recursive: true);

			return supportFile;
		}

		public void ExportNavViewInfoToDirectory(string directory, DateTime date)
		{
			File.WriteAllText(Path.Combine(directory, CreateDatedFileName(_navViewInfoFileName, "txt", date)), GetNavViewAdditionalInfo());
		}

		public void ExportSystemInfoToDirectory(string directory, DateTime date)
		{
			File.WriteAllText(Path.Combine(directory, CreateDatedFileName(_systemInfoFileName, "txt", date)), GetSystemInfo());
		}

		public void ExportAssemblyInfoToDirectory(string directory, DateTime date)
		{
			File.WriteAllText(Path.Combine(directory, CreateDatedFileName(_assemblyInfoFileName, "txt", date)), GetAssemblyInfo());
		}

		public void ExportProjectFolder(string directory, DateTime date)
		{
			// Stages a Project folder that holds a recursive copy of the project's Local
			// directory, plus the Geodesy, Project and Preferences XML files when they exist. It
			// zips that folder as Project-<stamp>.zip inside directory and then deletes the
			// staging folder, so only the zip remains.
			string projectFolder = Path.Combine(directory, _projectDirectoryName);
			string localProjectFolder = Path.Combine(projectFolder, _localDirectoryName);
			Directory.CreateDirectory(localProjectFolder);

			CopyFilesRecursively(new DirectoryInfo(Path.Combine(Config.RootProjectFolder, _localDirectoryName)), new DirectoryInfo(localProjectFolder));
			if (File.Exists(_geodesyFilePath))
			{
				File.Copy(_geodesyFilePath, Path.Combine(projectFolder, _geodesyFileName));
			}
			if (File.Exists(_projectFilePath))
			{
				File.Copy(_projectFilePath, Path.Combine(projectFolder, _projectFileName));
			}
			if (File.Exists(_preferencesFilePath))
			{
				File.Copy(_preferencesFilePath, Path.Combine(projectFolder, _preferencesFileName));
			}

			ZipHelper.CreateFromDirectory(projectFolder, Path.Combine(directory, CreateDatedFileName(_projectDirectoryName, "zip", date)), CompressionLevel.Optimal, false, x => true);
			Directory.Delete(projectFolder, recursive: true);
		}

		public string CreateDatedFileName(string name, string ext, DateTime date)
		{
			// For example, name "SystemInfo" and ext "txt" give "SystemInfo-" followed by the
			// formatted date and ".txt".
			return name + "-" + date.ToString(_dateTimeFormat) + "." + ext;
		}
		#endregion Public Methods

		#region Private Method

		private void CreateSupportDirectory()
		{
			Directory.CreateDirectory(_rootSupportDirectoryPath);
		}

		/// <summary>
		/// Divides by 1024 while the value is at least 1024 and counts the steps to pick the
		/// suffix. 1536 takes one step to 1.5 and gives "1.5 KB". 3221225472 goes to 3145728, then
		/// 3072, then 3, and gives "3 GB". A value under 1024 keeps its byte count, e.g. "512 B".
		/// </summary>
		static String FormatBytes(long bytes)
		{
			string[] Suffix = { "B", "KB", "MB", "GB", "TB" };
			int i;
			double dblSByte = bytes;

			for (i = 0; i < Suffix.Length && bytes >= 1024; i++, bytes /= 1024)
			{
				dblSByte = bytes / 1024.0;
			}

			return String.Format("{0:0.##} {1}", dblSByte, Suffix[i]);
		}

		public static string ToJson(IAppConfiguration value)
		{
			if (value == null)
			{
				return string.Empty;
			}

			return JsonConvert.SerializeObject(value, Formatting.Indented);
		}

		/// <summary>
		/// Recreates the source tree depth-first under target, handling subdirectories before the
		/// files of the current level. FileInfo.CopyTo without overwrite throws if a file of that
		/// name already exists in target.
		/// </summary>
		public static void CopyFilesRecursively(DirectoryInfo source, DirectoryInfo target)
		{
			foreach (DirectoryInfo dir in source.GetDirectories())
				CopyFilesRecursively(dir, target.CreateSubdirectory(dir.Name));
			foreach (FileInfo file in source.GetFiles())
				file.CopyTo(Path.Combine(target.FullName, file.Name));
		}
		#endregion Private Method
	}
}
