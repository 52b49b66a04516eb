using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Xml.Linq;
using ElleVo.AppCore.Modules.Shell.Views;
using ElleVo.Framework;

namespace ElleVo.AppCore.Modules.Shell.ViewModels
{
	public partial class WorkspaceViewModel
	{
		/// <summary>
		/// Reads back what SaveToStream wrote: the tool count, then each tool's type name, content
		/// id, index and state, then the docking layout. Each tool is created again (a placeholder
		/// when its type cannot be created, nothing when its factory asks not to restore it) and
		/// given its index and state; the layout then places the tools it holds into the workspace.
		/// </summary>
		private void LoadStateStream(Stream stream, IWorkspaceView workspaceView)
		{
			var items = new Dictionary<string, ILayoutItem>();

			using (var reader = new BinaryReader(stream, Encoding.UTF8, true))
			{
				int count = reader.ReadInt32();
				for (int i = 0; i < count; i++)
				{
					string typeName = reader.ReadString();
					string contentId = reader.ReadString();
					int index = reader.ReadInt32();
					string state = reader.ReadString();

					var type = FindType(typeName);
					if (type == null)
					{
						// Without a type there is nothing to create, not even a placeholder that
						// could write the entry back.
						Trace.WriteLine("Workspace tool type not found: " + typeName);
						continue;
					}

					var item = CreateLayoutItem(type, contentId);
					if (item == null)
						continue;

					item.Update(this, index);
					try
					{
						// A tool whose state cannot be read still opens with its defaults.
						item.LoadState(string.IsNullOrEmpty(state) ? null : XElement.Parse(state));
					}
					catch { }

					// The layout names its panes by the content ids that were saved.
					items[contentId] = item;
				}

				workspaceView.LoadLayout(reader.BaseStream, tool =>
				{
					if (!Tools.Contains(tool))
						Tools.Add(tool);
				}, items);
			}
		}
	}
}
