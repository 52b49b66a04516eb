/*
 * Exposes the DWG writer to MEF composition as an ICadWriterFactory, passing through the writer's
 * static name, description and extension and building a new writer per file name.
 */
using Autodesk.AutoCAD.DatabaseServices;
using System.ComponentModel.Composition;
using ElleVo.Common.Cad;

namespace ElleVo.AutoCAD
{
	[Export(typeof(ICadWriterFactory))]
	public class AutoCadDbWriterFactory : ICadWriterFactory
	{
		public string Name => AutoCadDbWriter.Name;

		public string Description => AutoCadDbWriter.Description;

		public string Extension => AutoCadDbWriter.Extension;

		public ICadWriter CreateWriter(string fileName)
		{
			return new AutoCadDbWriter(fileName);
		}
	}
}
