using System;
using System.IO;

using Autodesk.AutoCAD.DatabaseServices;

namespace ElleVo.AutoCAD
{
	/// <summary>
	/// The host services that the RealDWG runtime calls back into, chiefly to find the files
	/// (fonts, shape files, xrefs) that a drawing names.
	/// </summary>
	internal class DwgHost : HostApplicationServices, IDisposable
	{
		/// <summary>
		/// Looks for the file as given, then in the program's folder; a file found nowhere raises
		/// the runtime's filer error.
		/// </summary>
		public override string FindFile(string fileName, Database database, FindFileHint hint)
		{
			if (File.Exists(fileName))
			{
				return Path.GetFullPath(fileName);
			}

			var local = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Path.GetFileName(fileName));
			if (File.Exists(local))
			{
				return local;
			}

			throw new Autodesk.AutoCAD.Runtime.Exception(Autodesk.AutoCAD.Runtime.ErrorStatus.FilerError, $"Unable to find {fileName}");
		}

		public void Dispose()
		{
			// No drawing stays current once the host is gone.
			HostApplicationServices.WorkingDatabase = null;
		}
	}
}
