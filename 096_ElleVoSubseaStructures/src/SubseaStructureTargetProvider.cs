/*
 * Publishes the service's structures as targets, under a fixed id and the localized Structures
 * name, with no routes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using ElleVo.Common.Interfaces;
using ElleVo.SubseaStructures.LocalizedResources;

namespace ElleVo.SubseaStructures
{
	/// <summary>
	/// MEF creates this as an ITargetProvider export and injects the service through the importing
	/// constructor.
	/// </summary>
	[Export(typeof(ITargetProvider))]
	class SubseaStructureTargetProvider : ITargetProvider, IUniqueName
	{
		private static readonly Guid UniqueId = new Guid("72CAA107-F1E1-4289-829C-FB49C1E369D3");
		private readonly ISubseaStructuresService _subseaStructureService;

		[ImportingConstructor]
		public SubseaStructureTargetProvider(ISubseaStructuresService subseaStructureService)
		{
			_subseaStructureService = subseaStructureService;
		}

		public Guid Id => UniqueId;

		public string Name => Strings.Structures;

		public string Description => string.Empty;

		/// <summary>
		/// Read from the service on each access, relying on its structures implementing ITarget.
		/// </summary>
		public IEnumerable<ITarget> Targets => _subseaStructureService.Structures;

		public IEnumerable<ITarget> Routes => Enumerable.Empty<ITarget>();
	}
}
