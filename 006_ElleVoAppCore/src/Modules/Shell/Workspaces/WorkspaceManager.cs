/*
 * Keeps the list of workspaces and which one is active, persisting them as workspaces.xml in the
 * local workspaces config folder and zipping that folder into archives. LoadConfig rebuilds the
 * list from the XML, falls back to scanning "Workspace<n>" subfolders and then to a single
 * workspace with id 1, and always leaves an active workspace set. Entries enter and leave through
 * DoAddWorkspace and DoRemoveWorkspace, which subscribe to and unsubscribe from each workspace's
 * PropertyChanged, so name and description edits raise Changed. AddWorkspace and RemoveWorkspace
 * then save the XML and raise Changed. LoadFromArchive backs up the current state, replaces the
 * folder with the archive's contents and reloads.
 */
namespace ElleVo.AppCore.Modules.Shell.Workspaces
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.ComponentModel.Composition;
    using System.Diagnostics;
    using System.IO;
    using System.IO.Compression;
    using System.Linq;
    using System.Xml.Linq;
    using ElleVo.AppCore.Modules.Shell.ViewModels;
    using ElleVo.Common;
    using ElleVo.Common.Events;
    using ElleVo.Common.Helpers;
    using ElleVo.Common.Time;

    [Export(typeof(IWorkspaceManager))]
    public class WorkspaceManager : IWorkspaceManager
    {
        #region Fields

        /// <summary>
        /// The extension has no leading dot; LoadFromArchive adds the dot when building the backup
        /// name.
        /// </summary>
        public static string ArchiveExtension = "wlpkg";        
        public static string ArchiveFileFilter = "Workspace Layout Package (*.wlpkg)|*.wlpkg";

        /// <summary>
        /// Entries are added through DoAddWorkspace, so each one gains the PropertyChanged handler.
        /// </summary>
        private readonly List<WorkspaceViewModel> workspaces;

        #endregion

        #region Constructors

        public WorkspaceManager()
        {
            this.workspaces = new List<WorkspaceViewModel>();
        }

        #endregion

        #region Methods

        public void LoadConfig()
        {
            this.workspaces.Clear();
            // LoadWorkspaces returns false when the XML cannot be loaded or yields no Workspace
            // element with a valid Id.
            if (!this.LoadWorkspaces(Config.LocalConfigWorkspacesProjectFolder))
            {
                var di = new DirectoryInfo(Config.LocalConfigWorkspacesProjectFolder);
                if (di.Exists)
                {
                    foreach (var fi in di.GetDirectories("Workspace*"))
                    {
                        int workspaceId;
                        // "Workspace" is 9 characters, so Substring(9) keeps the suffix. For
                        // example, "Workspace3" gives id 3, while "WorkspaceA" fails TryParse and
                        // is skipped.
                        if (int.TryParse(fi.Name.Substring(9), out workspaceId))
                        {
                            this.DoAddWorkspace(new WorkspaceViewModel(workspaceId));
                        }
                    }
                }

                // We didn't find any in the folder.
                if (!this.workspaces.Any())
                {
                    // AddWorkspace, not DoAddWorkspace, so this default is written to
                    // workspaces.xml at once. ActiveWorkspace is still null at that point, so the
                    // file gets no ActiveWorkspace attribute.
                    this.AddWorkspace(new WorkspaceViewModel(1));
                }
            }

            if (this.ActiveWorkspace == null)
            {
                // The list is not empty here: either LoadWorkspaces found entries or the fallback
                // added at least one, so First does not throw.
                this.ActiveWorkspace = this.workspaces.First();
            }

            this.NotifyChanged();
        }

        public void SaveConfig()
        {
            var workspaceFileName = Path.Combine(Config.LocalConfigWorkspacesProjectFolder, "workspaces.xml");
            try
            {
                // A save failure is only traced; callers are not told.
                XDocumentHelper.SaveDocument(workspaceFileName, new XComment("Survey Suite Workspaces"), this.ToXElement("Workspaces"));
            }
            catch (Exception ex)
            {
                Trace.WriteLine(string.Format("Failed to save workspace config file: {0}", ex.Message));
            }
        }

        private bool LoadWorkspaces(string workspaceDirectory)
        {
            // Resetting first means an active id missing from the file leaves this null, and
            // LoadConfig then picks the first workspace.
            this.ActiveWorkspace = null;
            var workspaceFileName = Path.Combine(workspaceDirectory, "workspaces.xml");
            try
            {
                // FromXElement is passed as the callback that fills the list.
                XDocumentHelper.LoadDocument(workspaceFileName, "Workspaces", this.FromXElement);
                return this.workspaces.Any();
            }
            catch (Exception ex)
            {
                Trace.WriteLine(string.Format("Failed to load workspaces config file: {0}", ex.Message));

                return false;
            }
        }

        private void FromXElement(XElement element)
        {
            foreach(var wsElement in element.Elements("Workspace"))
            {
                try
                {
                    // The int cast throws when Id is missing or not numeric. The catch below skips
                    // just that element, while a missing Name or Description falls back to a
                    // default.
                    int id = (int)wsElement.Attribute("Id");
                    string name = (string)wsElement.Attribute("Name") ?? "Workspace";
                    string description = (string)wsElement.Attribute("Description") ?? string.Empty;

                    var ws = new WorkspaceViewModel(id)
                    {
                        DisplayName = name,
                        Description = description,
                    };
                    this.DoAddWorkspace(ws);
                }
                catch { /* eat exceptions here; just skip */ }
            }

            // Set active workspace
            int activeWorkspaceId = (int?)element.Attribute("ActiveWorkspace") ?? -1;
            // A missing attribute gives -1. When no workspace has a matching id, ActiveWorkspace
            // becomes null.
            this.ActiveWorkspace = this.workspaces.FirstOrDefault(i => i.Id == activeWorkspaceId);
        }

        private XElement ToXElement(XName name)
        {
            XElement xml = new XElement(name);
            // When no workspace is active the attribute is omitted, and it reads back as -1.
            if (this.ActiveWorkspace != null)
            {
                xml.Add(new XAttribute("ActiveWorkspace", this.ActiveWorkspace.Id));
            }
            foreach (var ws in this.Workspaces)
            {
                var wsElement = new XElement("Workspace", 
                    new XAttribute("Id", ws.Id),
                    new XAttribute("Name", ws.DisplayName ?? "Workspace"),
                    new XAttribute("Description", ws.Description ?? string.Empty));
                xml.Add(wsElement);
            }

            return xml;
        }

        #endregion

        #region Implementation of IWorkspaceManager

        public IEnumerable<WorkspaceViewModel> Workspaces
        {
            get { return this.workspaces; }
        }

        public WorkspaceViewModel ActiveWorkspace { get; set; }

        public void SaveToArchive(string destinationArchiveFileName)
        {
            // First we save out the current workspaces in their entirety.
            foreach (var ws in this.workspaces)
            {
                // Each workspace is saved first, so the files on disk are current when the folder
                // is zipped.
                ws.Save();
            }

            // We need to create the folder first.
            Directory.CreateDirectory(Path.GetDirectoryName(destinationArchiveFileName));

            // The whole workspaces folder, workspaces.xml included, goes into the archive.
            // CreateFromDirectory throws IOException if the destination file already exists.
            ZipFile.CreateFromDirectory(Config.LocalConfigWorkspacesProjectFolder, destinationArchiveFileName);
        }

        public void LoadFromArchive(string sourceArchiveFileName)
        {
            // The backup is written beside the workspaces folder, so it is not part of the
            // archive taken from that folder.
            var backupArchiveFileName = TimeController.UtcNow.ToSafeFileNameDateTimeString() + "." + WorkspaceManager.ArchiveExtension;
            // The timestamped name gives each backup its own file, which the existing-file rule
            // above requires.
            var backupPath = Path.Combine(Config.LocalConfigProjectFolder, backupArchiveFileName);
            this.SaveToArchive(backupPath);

            foreach (var ws in this.workspaces)
            {
                ws.ClearWorkspace();
            }
            this.workspaces.Clear();

            // Recreate destination folder, empty: ExtractToDirectory throws if an archived file
            // (workspaces.xml among them) already exists in the folder.
            Directory.Delete(Config.LocalConfigWorkspacesProjectFolder, true);
            Directory.CreateDirectory(Config.LocalConfigWorkspacesProjectFolder);

            // The extracted workspaces.xml is what the LoadConfig call below reads.
            ZipFile.ExtractToDirectory(sourceArchiveFileName, Config.LocalConfigWorkspacesProjectFolder);

            // LoadConfig raises Changed itself, so together with the next line Changed is raised
            // twice.
            this.LoadConfig();

            this.NotifyChanged();
        }

        public void ActivateWorkspace(WorkspaceViewModel workspace)
        {
            // This only sets the property. Nothing is saved and Changed is not raised; the choice
            // reaches disk the next time SaveConfig runs.
            this.ActiveWorkspace = workspace;
        }

        public void AddWorkspace(WorkspaceViewModel workspace)
        {
            if (workspace == null)
            {
                return;
            }

            this.DoAddWorkspace(workspace);

            this.SaveConfig();

            this.NotifyChanged();
        }

        public void RemoveWorkspace(WorkspaceViewModel workspace)
        {
            // A null workspace, or one whose IsActive is true, is ignored and nothing is saved.
            if (workspace == null || workspace.IsActive)
            {
                return;
            }

            this.DoRemoveWorkspace(workspace);

            // Removed fires after the list is updated but before saving, so handlers see a list
            // that no longer holds the item.
            this.NotifyRemoved(workspace);

            this.SaveConfig();

            this.NotifyChanged();
        }

        private void DoAddWorkspace(WorkspaceViewModel workspace)
        {
            this.workspaces.Add(workspace);
            // With this handler, edits to DisplayName or Description raise Changed without a save.
            workspace.PropertyChanged += OnWorkspacePropertyChanged;
        }

        private void DoRemoveWorkspace(WorkspaceViewModel workspace)
        {
            if (workspace == null)
            {
                return;
            }

            this.workspaces.Remove(workspace);
            // Unsubscribing stops later edits to the removed workspace from raising Changed.
            workspace.PropertyChanged -= OnWorkspacePropertyChanged;
        }

        private void OnWorkspacePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            string c = e.PropertyName;
            if (c == "DisplayName" || c == "Description")
            {
                this.NotifyChanged();
            }
        }
        #endregion

        #region overrides

        public event EventHandler Changed;

        private void NotifyChanged()
        {
            var handler = Changed;
            if (handler != null)
            {
                // Handlers receive null instead of an EventArgs instance.
                handler(this, null);
            }
        }

        public event EventHandler<EventArgs<WorkspaceViewModel>> Removed;

        private void NotifyRemoved(WorkspaceViewModel item)
        {
            if (item == null)
            {
                return;
            }

            var handler = this.Removed;
            if (handler != null)
            {
                handler(this, new EventArgs<WorkspaceViewModel>(item));
            }
        }
        #endregion
    }
}
