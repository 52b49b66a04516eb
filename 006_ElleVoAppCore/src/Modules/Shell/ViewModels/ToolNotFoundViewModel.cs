using System;
using System.Xml.Linq;
using ElleVo.Framework;
using ElleVo.Framework.Services;

namespace ElleVo.AppCore.Modules.Shell.ViewModels
{
	/// <summary>
	/// Stands in a restored workspace for a tool whose type could not be created (for example an
	/// unlicensed feature). It remembers the missing type and keeps the saved state as it was, so
	/// saving the workspace again loses neither.
	/// </summary>
	public class ToolNotFoundViewModel : Tool
	{
		private XElement state;

		public ToolNotFoundViewModel(Type missingType, Guid id, string message)
			: base(id)
		{
			MissingType = missingType;
			Message = message;
			DisplayName = missingType?.Name ?? "Tool not found";
		}

		public Type MissingType { get; }

		public string Message { get; }

		public override PaneLocation PreferredLocation => PaneLocation.Center;

		public override void LoadState(XElement state)
		{
			this.state = state;
		}

		public override XElement SaveState(XName name)
		{
			return state == null ? new XElement(name) : new XElement(name, state.Attributes(), state.Nodes());
		}
	}
}
