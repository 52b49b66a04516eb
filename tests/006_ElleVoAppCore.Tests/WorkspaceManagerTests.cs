/*
 * Saves and reloads workspace lists through WorkspaceManager, with a unique temporary root folder
 * for each test instance. The constructor sets the static Config project, station and root folder,
 * and LocalConfigWorkspacesProjectFolder then resolves under that root. The tests cover four
 * paths: a workspace added through one manager and loaded by another, a list restored from an
 * archive, a workspaces.xml with an unusable entry, and folder names used as the list when no
 * workspaces.xml exists.
 */
using System;
using System.IO;
using System.Linq;
using ElleVo.AppCore.Modules.Shell.ViewModels;
using ElleVo.AppCore.Modules.Shell.Workspaces;
using ElleVo.Common;
using Xunit;

namespace ElleVo.AppCore.Tests
{
    public class WorkspaceManagerTests : IDisposable
    {
        private readonly string root = Path.Combine(Path.GetTempPath(), "AppCoreWorkspaceTests", Guid.NewGuid().ToString("N"));

        public WorkspaceManagerTests()
        {
            // Config is static, so these calls set shared state that each later Config path in the
            // test depends on.
            Config.SetProjectName("Project");
            Config.SetStationName("Station");
            Config.SetRootProjectFolder(root, "Station");
        }

        public void Dispose()
        {
            // Errors while deleting are swallowed so that leftover locks cannot fail a finished
            // test.
            try { Directory.Delete(root, true); } catch { }
        }

        [Fact]
        public void SavedWorkspaceIsListedBackWithItsNameAndDescription()
        {
            var manager = new WorkspaceManager();
            // AddWorkspace persists straight away: the second manager below sees the workspace
            // only through LoadConfig.
            manager.AddWorkspace(new WorkspaceViewModel(2) { DisplayName = "Survey", Description = "Survey screens" });

            var reloaded = new WorkspaceManager();
            reloaded.LoadConfig();

            var workspace = Assert.Single(reloaded.Workspaces);
            Assert.Equal(2, workspace.Id);
            Assert.Equal("Survey", workspace.DisplayName);
            Assert.Equal("Survey screens", workspace.Description);
            // As the only workspace, it also comes back as the active one.
            Assert.Same(workspace, reloaded.ActiveWorkspace);
        }

        [Fact]
        public void ArchiveTakenEarlierIsRestored()
        {
            var manager = new WorkspaceManager();
            manager.AddWorkspace(new WorkspaceViewModel(2) { DisplayName = "Survey" });
            var archive = Path.Combine(root, "layouts." + WorkspaceManager.ArchiveExtension);
            manager.SaveToArchive(archive);
            // Added after the archive was taken, so a restore must drop it.
            manager.AddWorkspace(new WorkspaceViewModel(3) { DisplayName = "Later" });

            // The archive replaces the current list rather than merging with it, so only Survey
            // remains.
            manager.LoadFromArchive(archive);

            var workspace = Assert.Single(manager.Workspaces);
            Assert.Equal("Survey", workspace.DisplayName);
        }

        [Fact]
        public void EntryWithoutNumericIdIsSkippedAndTheActiveOneKept()
        {
            Directory.CreateDirectory(Config.LocalConfigWorkspacesProjectFolder);
            // The entry with Id "x" has no numeric id and is skipped; ActiveWorkspace="5" selects
            // by id among the entries that remain.
            File.WriteAllText(Path.Combine(Config.LocalConfigWorkspacesProjectFolder, "workspaces.xml"),
                "<Workspaces ActiveWorkspace=\"5\"><Workspace Id=\"x\" Name=\"Bad\" /><Workspace Id=\"4\" Name=\"Four\" /><Workspace Id=\"5\" Name=\"Five\" /></Workspaces>");

            var manager = new WorkspaceManager();
            manager.LoadConfig();

            Assert.Equal(new[] { 4, 5 }, manager.Workspaces.Select(w => w.Id));
            Assert.Equal(5, manager.ActiveWorkspace.Id);
        }

        [Fact]
        public void WithoutWorkspacesFileTheWorkspaceFoldersAreListed()
        {
            // Only a folder named Workspace followed by a number becomes a workspace with that
            // number as its id: Workspace3 gives id 3, and WorkspaceOld is ignored.
            Directory.CreateDirectory(Path.Combine(Config.LocalConfigWorkspacesProjectFolder, "Workspace3"));
            Directory.CreateDirectory(Path.Combine(Config.LocalConfigWorkspacesProjectFolder, "WorkspaceOld"));

            var manager = new WorkspaceManager();
            manager.LoadConfig();

            var workspace = Assert.Single(manager.Workspaces);
            Assert.Equal(3, workspace.Id);
        }
    }
}
