/*
 * Conductor for one workspace's tool windows: it holds the open tools, activates one at a time,
 * and keeps their layout in a binary state file inside the workspace directory. That file holds a
 * tool count, then each tool's type name, content id, index and saved state, followed by the
 * view's docking layout. It is rewritten when a tool is shown or closed and when the workspace
 * deactivates. On the first view load the state is restored, or else the modules' default tools
 * are created. The whole workspace directory can also be packed into, or restored from, a zip
 * package given as a file or as bytes.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using ElleVo.AppCore.Modules.Shell.Views;

using Caliburn.Micro;
using ElleVo.Common;
using ElleVo.Common.Exceptions;
using ElleVo.Framework;
using ElleVo.Framework.Services;
using ElleVo.Framework.ViewModels;
using System.ComponentModel.Composition;
using ElleVo.Common.Helpers;
using ElleVo.Common.Time;
using Action = System.Action;
using MessageBox = System.Windows.MessageBox;


namespace ElleVo.AppCore.Modules.Shell.ViewModels
{
	public partial class WorkspaceViewModel : Conductor<ITool>.Collection.OneActive, IWorkspace
	{

		public const string ArchiveExtension = "wpkg";
		public const string ArchiveFileFilter = "Workspace Package (*.wpkg)|*.wpkg";
		/// <summary>
		/// Subfolder of the workspace directory that holds the packages ClearWorkspace makes
		/// automatically; it is left out of new packages.
		/// </summary>
		public const string BackupFolder = "Backup";

		private readonly int id;
		/// <summary>
		/// Set while the workspace deactivates so that ActivateItem ignores requests; reset in
		/// OnActivate.
		/// </summary>
		private bool closing;
		/// <summary>
		/// Makes OnViewLoaded restore state only once, and stops ShowTool from writing the state
		/// file until that first restore is done.
		/// </summary>
		private bool isStateLoaded;
		private string description;


		/// <summary>
		/// Size of the loaded view together with the packed workspace as package bytes, as returned
		/// by GetLayout.
		/// </summary>
		public class Layout
		{
			public double Height { get; set; }
			public double Width { get; set; }
			public byte[] Content { get; set; }
		}


		public WorkspaceViewModel(int id)
		{
			this.id = id;
			DisplayName = "Workspace" + id;

			// For id 2 the directory is the local config project folder plus
			// Workspaces/Workspace2.
			this.WorkspaceDirectory = Path.Combine(Config.LocalConfigProjectFolder, "Workspaces", "Workspace" + id);

			isStateLoaded = false;
		}


		public int Id => id;

		public string Description
		{
			get => description;
			set
			{
				if (description != value)
				{
					description = value;
					NotifyOfPropertyChange(nameof(Description));
				}
			}
		}

		public string WorkspaceDirectory { get; protected set; }

		protected virtual string StateFile => Path.Combine(WorkspaceDirectory, "Layout.bin");

		public IObservableCollection<ITool> Tools => Items;

		protected override void OnInitialize()
		{
			base.OnInitialize();
		}

		protected override void OnViewAttached(object view, object context)
		{
			base.OnViewAttached(view, context);
		}

		protected override void OnViewLoaded(object view)
		{
			base.OnViewLoaded(view);
			if (!isStateLoaded)
			{
				var workspaceView = (IWorkspaceView)view;
				// LoadState returns false when neither the state file nor its backup could be
				// read; only then are the modules' default tools opened.
				if (!LoadState(StateFile, workspaceView))
				{
					// Load default tools.
					foreach (var toolType in (Parent as ShellViewModel).Modules.SelectMany(x => x.Value.DefaultTools))
					{
						var tool = CreateLayoutItem(toolType, null) as ITool;
						if (tool != null)
							ShowTool(tool);
					}
				}

				isStateLoaded = true;
			}
		}

		private ILayoutItem CreateLayoutItem(Type itemType, string contentId = null)
		{
			// Resolution order: the IoC container, then each module that is an ILayoutItemFactory,
			// then a placeholder view model.
			var item = IoC.GetInstance(itemType, null) as ILayoutItem;
			if (item == null)
			{
				foreach (var factory in (Parent as ShellViewModel).Modules.Where(m => m.Value is ILayoutItemFactory).Select(m => m.Value as ILayoutItemFactory))
				{
					try
					{
						item = factory.CreateLayoutItem(itemType, contentId);
					}
					catch (DoNotRestoreViewException)
					{
						// A factory can veto restoring a tool; returning null tells the caller to
						// skip it.
						return null;
					}

					if (item != null)
						break;
				}
			}

			if (item == null)
			{
				// Reuses the saved content id when it is a valid GUID, so the placeholder keeps
				// its identity in the layout; otherwise a new GUID is used.
				if (!Guid.TryParse(contentId, out var guid))
					guid = Guid.NewGuid();

				item = new ToolNotFoundViewModel(itemType, guid, "Tool not found.\r\n" + itemType.Name + "\r\n" + "Possibly due to unlicensed feature.");
			}

			return item;
		}

		public void ShowTool(ITool model)
		{
			// If tool is already open, make it visible.
			if (Tools.Contains(model))
				model.IsVisible = true;

			// If the tool hasn't been given an index then set it.
			// Find the lowest index that has no other used slots
			if (model.Index == 0)
			{
				// Index 0 marks a tool without a slot. The new index is the lowest positive number
				// not used by another tool of the same type, e.g. existing indices 1 and 3 give 2.
				var usedIndices = Tools.Where(t => t.GetType() == model.GetType()).Select(t => t.Index);
				var newIndex = Enumerable.Range(1, int.MaxValue).Except(usedIndices).First();
				model.Update(this, newIndex);
				try
				{
					// Loads default state for the newly indexed tool; errors are ignored so the
					// tool still opens.
					model.LoadState(null);
				}
				catch { }
			}

			ActivateItem(model);

			// Until the first restore has finished, for example while default tools are being
			// added, the state file is not rewritten.
			if (isStateLoaded)
				SaveState(StateFile);
		}


		// Fires when active tool changes and when new tool is added
		public event EventHandler ActiveItemChanging;
		
		// Fires only when active tool changes and after tool has been opened and loaded
		public event EventHandler ActiveItemChanged;

		ITool IWorkspace.ActiveItem => base.ActiveItem;


		public override void ActivateItem(ITool item)
		{
			// Null items and requests made during deactivation are ignored, so no tool becomes
			// active while the workspace shuts down.
			if (item == null || closing)
				return;

			// Raised before the base conductor switches items; ActiveItemChanged follows from
			// OnActivationProcessed.
			ActiveItemChanging?.Invoke(this, EventArgs.Empty);

			base.ActivateItem(item);
		}

		protected override void OnActivationProcessed(ITool item, bool success)
		{
			ActiveItemChanged?.Invoke(this, EventArgs.Empty);

			base.OnActivationProcessed(item, success);
		}


		public override void DeactivateItem(ITool item, bool close)
		{
			base.DeactivateItem(item, close);

			// Closing a tool changes the layout, so the state file is rewritten; a deactivation
			// without closing leaves it as is.
			if (close)
				SaveState(StateFile);
		}


		protected override void OnActivate()
		{
			closing = false;

			base.OnActivate();
		}

		public override void CanClose(Action<bool> callback)
		{
			// The workspace never blocks closing; its state is saved in OnDeactivate instead.
			callback(true);
		}

		protected override void OnDeactivate(bool close)
		{
			// Set before saving so that activations triggered while the tools shut down are
			// ignored.
			closing = true;
			SaveState(StateFile);

			base.OnDeactivate(close);
		}

		public void Save()
		{
			SaveState(StateFile);
		}

		private void SaveState(string path)
		{
			if (path == null)
				return;

			// Without an attached view there is no docking layout to write, so nothing is saved.
			var view = GetView() as IWorkspaceView;
			if (view == null)
				return;

			try
			{
				string directory = Path.GetDirectoryName(path);
				if (directory != null)
					Directory.CreateDirectory(directory);

				// Existing state is moved to a .bak file first and removed only after the new file
				// is fully written. If writing fails, the backup remains and LoadState falls back
				// to it. All errors are swallowed.
				string backupFileName = Path.ChangeExtension(path, "bak");

				if (File.Exists(path))
				{
					if (File.Exists(backupFileName))
						File.Delete(backupFileName);
					File.Move(path, backupFileName);
				}

				using (var stream = new FileStream(path, FileMode.Create, FileAccess.Write))
				{
					SaveToStream(view, stream);
				}

				if (File.Exists(backupFileName))
					File.Delete(backupFileName);
			}
			catch
			{
			}
		}

		public void SaveToStream(IWorkspaceView shellView, Stream stream)
		{
			// Disposing the writer also closes the caller's stream.
			using (var writer = new BinaryWriter(stream))
			{
				var tools = Tools;
				
				// A placeholder count is written first and patched once the tools are counted,
				// which needs a seekable stream; e.g. with three tools, 3 overwrites the leading 0
				// at offset 0.
				int count = 0;
				writer.Write(count);

				// Save toolWindows.
				foreach (var tool in tools)
				{
					string typeName = tool.GetType().AssemblyQualifiedName;
					// Placeholders store the type they stand for, so the real tool can be restored
					// once it is available again.
					if (tool is ToolNotFoundViewModel)
						typeName = ((ToolNotFoundViewModel)tool).MissingType.AssemblyQualifiedName;

					writer.Write(typeName);
					writer.Write(tool.ContentId);
					writer.Write(tool.Index);
					try
					{
						var state = tool.SaveState("State");
						writer.Write(state.ToString());
					}
					catch
					{
						// A tool whose state cannot be saved still gets an entry with an empty
						// state, which keeps the record layout intact.
						writer.Write(string.Empty);
					}
					count++;
				}

				writer.BaseStream.Seek(0, SeekOrigin.Begin);
				writer.Write(count);
				writer.BaseStream.Seek(0, SeekOrigin.End);

				// The view's layout follows the tool records in the same stream.
				shellView.SaveLayout(writer.BaseStream);
			}
		}

		protected bool LoadState(string fileName, IWorkspaceView workspaceView)
		{
			// Tries the state file, then the .bak copy an interrupted save leaves behind; read
			// errors are swallowed and only decide which file is used.
			if (File.Exists(fileName))
			{
				try
				{
					LoadStateFile(fileName, workspaceView);
					return true;
				}
				catch { }
			}

			fileName = Path.ChangeExtension(fileName, "bak");
			if (File.Exists(fileName))
			{
				try
				{
					LoadStateFile(fileName, workspaceView);
					return true;
				}
				catch { }
			}

			return false;
		}
		
		private void LoadStateFile(string fileName, IWorkspaceView workspaceView)
		{
			using (var stream = new FileStream(fileName, FileMode.Open, FileAccess.Read))
			{
				LoadStateStream(stream, workspaceView);
			}
		}

		public void LoadStateStream(Stream stream)
		{
			var view = GetView() as IWorkspaceView;
			if (view != null)
				LoadStateStream(stream, view);
		}

		public static Type FindType(string qualifiedTypeName)
		{
			// Type.GetType resolves assembly-qualified names and types in mscorlib or the calling
			// assembly. Otherwise every loaded assembly is searched, and null is returned if none
			// has the type.
			Type t = Type.GetType(qualifiedTypeName);

			if (t != null)
				return t;

			foreach (Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
			{
				t = asm.GetType(qualifiedTypeName);
				if (t != null)
					return t;
			}
			return null;
		}

		public void ClearWorkspace()
		{
			// Before anything is removed, the current workspace is packed into Backup under a name
			// built from the current UTC time.
			var backupFileName = TimeController.UtcNow.ToSafeFileNameDateString() + "." + ArchiveExtension;
			var backupFullPath = Path.Combine(WorkspaceDirectory, BackupFolder, backupFileName);
			SaveToArchive(backupFullPath);

			void close(ITool item)
			{
				DeactivateItem(item, true);
			}

			// A copy of Items is iterated because closing a tool removes it from the collection;
			// each close also rewrites the state file.
			foreach (ITool tool in Items.ToList())
				close(tool);

			var directoryName = WorkspaceDirectory;
			if (Directory.Exists(directoryName))
			{
				// Only files directly in the workspace directory are deleted; subfolders such as
				// Backup remain.
				foreach (var fileName in Directory.EnumerateFiles(directoryName).ToArray())
					File.Delete(fileName);
			}
		}

		public void SaveToArchive(string destinationArchiveFileName)
		{
			// The state file is written first so the package contains the current layout.
			SaveState(StateFile);

			Directory.CreateDirectory(Path.GetDirectoryName(destinationArchiveFileName));

			// Files under the Backup folder are filtered out so packages do not contain earlier
			// backups.
			ZipHelper.CreateFromDirectory(WorkspaceDirectory,
										  destinationArchiveFileName,
										  CompressionLevel.Optimal,
										  false,
										  fileName => !fileName.StartsWith(Path.Combine(WorkspaceDirectory, BackupFolder)));

		}

		public void LoadFromArchive(string sourceArchiveFileName)
		{
			// Clearing first makes a backup package and empties the directory before extraction.
			ClearWorkspace();

			ZipFile.ExtractToDirectory(sourceArchiveFileName, WorkspaceDirectory);

			var workspaceView = (IWorkspaceView)GetView();
			if (workspaceView != null)
			{
				// State is loaded on the application's dispatcher thread because it works with the
				// view.
				Application.Current.Dispatcher.Invoke(() =>
				{
					LoadState(StateFile, workspaceView);
				});
			}
		}

		public Layout GetLayout()
		{
			var view = (FrameworkElement)GetView();

			if (view == null)
				throw new InvalidOperationException("View has not been loaded");

			var result = new Layout()
						 {
							 Height = view.ActualHeight,
							 Width = view.ActualWidth,
							 Content = SaveToArchive()
						 };

			return result;
		}

		public byte[] SaveToArchive()
		{
			// The package is built in a temporary file, read back into memory, and the file is
			// then deleted.
			string path = Path.GetTempFileName();

			SaveToArchive(path);

			byte[] result = File.ReadAllBytes(path);

			File.Delete(path);

			return result;
		}

		public void LoadFromArchive(byte[] data)
		{
			// The bytes go through a temporary file because the other overload reads from a path.
			string path = Path.GetTempFileName();
			File.WriteAllBytes(path, data);
			LoadFromArchive(path);
			File.Delete(path);
		}

		public void GotFocus()
		{
		}

		public void LostFocus()
		{
			
		}
	}


	/// <summary>
	/// Workspace with id -1 whose directory is a new random folder under the system temp path; the
	/// folder and all its contents are deleted when the workspace closes.
	/// </summary>
	public class RemoteWorkspaceViewModel : WorkspaceViewModel
	{
		public RemoteWorkspaceViewModel()
: base(-1)
		{
			// Create a temporary directory for the project.
			string projectFolder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
			Directory.CreateDirectory(projectFolder);
			this.WorkspaceDirectory = projectFolder;
		}

		protected override void OnDeactivate(bool close)
		{
			base.OnDeactivate(close);

			if(close)
			{
				try
				{
					// Deletion errors, such as files still in use, are ignored.
					Directory.Delete(WorkspaceDirectory, true);
				}
				catch { }
			}
		}
	}


}
