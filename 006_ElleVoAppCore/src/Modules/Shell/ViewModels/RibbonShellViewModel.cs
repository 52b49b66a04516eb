/*
 * Builds the ribbon and application menu for a workspace-based shell, and keeps two workspace
 * selectors in step with the workspace manager. The ribbon and explorer arrive by MEF import. When
 * the view loads, the Workspaces group and its selectors are built first. InitializeMenu then sets
 * the tab order, fills both application menus and adds the explorer roots. Both selectors share
 * one item list built from the manager's workspaces: picking in either activates that workspace
 * and copies the choice to the other, and any manager change tears both down and rebuilds them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Caliburn.Micro;
using ElleVo.AppCore.LocalizedResources;
using ElleVo.Common;
using ElleVo.Framework;
using ElleVo.Modules.Explorer;
using ElleVo.Modules.Explorer.Models;
using ElleVo.Modules.Ribbon;
using ElleVo.Modules.Ribbon.Models;
using ElleVo.ResourceLibrary.Fonts;
using Resources = ElleVo.Framework.LocalizedResources.Strings;

namespace ElleVo.AppCore.Modules.Shell.ViewModels
{
    /// <summary>
    /// Subclasses inherit all the ribbon wiring. InitializeMenu is virtual so they can alter the
    /// menu; calling the base keeps the tab ranks, menu entries and explorer roots.
    /// </summary>
    public abstract class RibbonShellViewModel : ShellViewModel
    {
        /// <summary>
        /// Set by MEF composition, not by this class; both stay null until then, which is why
        /// InitializeMenu checks them.
        /// </summary>
        [Import] private IRibbon ribbon = null;
        [Import] private ISystemExplorer explorer = null;

        /// <summary>
        /// Selector shown among the ribbon's right-hand tools; null means it is not currently on
        /// the ribbon.
        /// </summary>
        private ComboBoxData workspaceComboBox;
        /// <summary>
        /// Second selector, placed in the Setup tab's Workspaces group; null means it is not on the
        /// ribbon. It shares its item list with the right-hand selector.
        /// </summary>
        private ComboBoxData workspaceComboBox1;

        public override IRibbon Ribbon
        {
            get { return ribbon; }
        }

        public override ISystemExplorer Explorer
        {
            get { return explorer; }
        }

        protected override void OnInitialize()
        {
            base.OnInitialize();
            // The handler rebuilds both selectors whenever the manager reports a change. It is
            // hooked in OnInitialize rather than OnViewLoaded, so a reloaded view does not add a
            // second subscription.
            workspaceManager.Changed += WorkspaceManagerWorkspacesUpdated;
        }

        protected override void OnViewLoaded(object view)
        {
            // The workspace group is built before the menu; InitializeMenu then ranks the tabs,
            // including the Setup tab that holds this group.
            SetupRibbon();
            InitializeMenu();
            base.OnViewLoaded(view);
        }

        private void SetupRibbon()
        {
            AddWorkspaceRibbonItems();
        }


        private void AddWorkspaceRibbonItems()
        {
            // Drops any selectors from an earlier build, so the new pair does not sit beside the
            // old one.
            RemoveRightHandTool();
            IObservableCollection<ControlData> content = Ribbon.FindOrCreateGroup(Resources.Setup, "Workspaces").
                ControlDataCollection;
            // The button's enabled state comes from CanManageWorkspaces through the command; it
            // has no image.
            content.Add(
            new ButtonData
            {
                Id = "workspaceManagerTool",
                Label = "Manage",
                Command =
                new DelegateResultCommand(ManageWorkspaces, CanManageWorkspaces),
                SmallImageSource = null,
                ToolTipTitle = "Manage Workspaces",
                ToolTipDescription = "Manage workspaces in the current project",
                KeyTip = "M"
            });


            // Added after the Manage button, so the group's selector follows it.
            AddRightHandTool();
        }

        private void RemoveRightHandTool()
        {
            // Unhooking the handler stops a removed selector from still calling
            // WorkspaceSelectionChanged. Nulling the field marks it as gone, so a second call does
            // nothing.
            if (workspaceComboBox != null)
            {
                Ribbon.RightHandTools.Remove(workspaceComboBox);
                workspaceComboBox.SelectionChanged -= WorkspaceSelectionChanged;
                workspaceComboBox = null;
            }

            if (workspaceComboBox1 != null)
            {
                // The group is found again by tab and name rather than kept in a field; if it does
                // not exist yet, this call makes it.
                Ribbon.FindOrCreateGroup(Resources.Setup, "Workspaces").
                    ControlDataCollection.Remove(workspaceComboBox1);
                workspaceComboBox1.SelectionChanged -= WorkspaceSelectionChanged;
                workspaceComboBox1 = null;
            }
        }

        private void AddRightHandTool()
        {
            // One item per workspace, in the manager's order, with the workspace itself in Tag so
            // a selection maps back to it.
            List<ComboBoxItemData> workspaces = new List<ComboBoxItemData>();
            foreach (WorkspaceViewModel workspace in workspaceManager.Workspaces)
            {
                workspaces.Add(
                    new ComboBoxItemData
                {
                    DisplayName = workspace.DisplayName,
                    Description = workspace.Description,
                    Tag = workspace
                });
            }

            // SelectedItem is the item whose Tag is the active workspace. With no active
            // workspace, or no match, FirstOrDefault yields null and nothing is selected.
            workspaceComboBox = new ComboBoxData
            {
                Items = workspaces,
                SelectedItem = workspaces.FirstOrDefault(i => i.Tag as WorkspaceViewModel == workspaceManager.ActiveWorkspace)
            };

            Ribbon.RightHandTools.Add(workspaceComboBox);
            workspaceComboBox.SelectionChanged += WorkspaceSelectionChanged;

            // Uses the same list instance as the right-hand selector, so both show identical
            // items; only this one gets an Id.
            workspaceComboBox1 = new ComboBoxData
            {
                Id = "workspaceSelectorTool",
                Items = workspaces,
                SelectedItem = workspaces.FirstOrDefault(i => i.Tag as WorkspaceViewModel == workspaceManager.ActiveWorkspace)
            };
            workspaceComboBox1.SelectionChanged += WorkspaceSelectionChanged;

            Ribbon.FindOrCreateGroup(Resources.Setup, "Workspaces").
                ControlDataCollection.Add(workspaceComboBox1);
        }

        protected virtual void InitializeMenu()
        {
            // Without a composed ribbon the whole menu is skipped, but the explorer roots below
            // are still added.
            if (ribbon != null)
            {
                // Ranks the tabs by name: Home 1, View 2, Setup 3.
                ribbon.FindOrCreateTab(Resources.Home).Priority = 1;
                ribbon.FindOrCreateTab(Resources.View).Priority = 2;
                ribbon.FindOrCreateTab(Resources.Setup).Priority = 3;

                // Every command appears twice: here through ribbon.Add as
                // ApplicationMenu2010ItemData, and further down as ButtonData in
                // ApplicationMenuData. Changing one entry usually needs the matching change in the
                // other.
                ribbon.Add(new ApplicationMenu2010ItemData {
                        Label = LocalizedResources.Strings.Open,
                        Command = new DelegateResultCommand(OpenProject, CanOpenProject),
                        SmallImageSource = new BitmapImage(new Uri("pack://application:,,,/ElleVo.ResourceLibrary;component/Images/Img16_16/Open.png")),
                        ToolTipTitle = "Open project",
                        ToolTipDescription = "Open project",
                        KeyTip = "O"
                });


                // New project is offered only when SecurityViewModel.HidePosition is false; the
                // second menu repeats this check.
                if (!SecurityViewModel.HidePosition)
                {
                    ribbon.Add(new ApplicationMenu2010ItemData
                    {
                        Label = LocalizedResources.Strings.New,
                        Command = new DelegateResultCommand(NewProject, CanNewProject),
                        SmallImageSource = new BitmapImage(new Uri("pack://application:,,,/ElleVo.ResourceLibrary;component/Images/Img16_16/New.png")),
                        ToolTipTitle = "New project",
                        ToolTipDescription = "Create a new project",
                        KeyTip = "N"
                    });
                }

                ribbon.Add(new ApplicationMenu2010ItemData()
                {
                    Label = LocalizedResources.Strings.ImportStation,
                    Command = new DelegateResultCommand(ImportStation, CanImportStation),
                    SmallImageSource = new IconImport().GetImageSource(),
                    ToolTipTitle = "Import Station",
                    ToolTipDescription = "Import an existing station into the current project.",
                    KeyTip = "I"
                });

                ribbon.Add(new ApplicationMenu2010ItemData
                {
                    Label = "Save as ..",
                    Command = new DelegateResultCommand(ProjectSaveAs, CanProjectSaveAs),
                    SmallImageSource = new BitmapImage(new Uri("pack://application:,,,/ElleVo.ResourceLibrary;component/Images/Img16_16/Save.png")),
                    ToolTipTitle = "Save project as ...",
                    ToolTipDescription = "Saves an existing project as a new project.",
                    KeyTip = "O"
                });
                ribbon.Add(new ApplicationMenu2010SeparatorData());

                // The exit icon is rendered from a TextBlock showing X. It is built once and used
                // for both image sizes.
                ImageSource exitImage = new ImageFromFont(new System.Windows.Controls.TextBlock() {Text = "X"}).GetImageSource();
                ribbon.Add(new ApplicationMenu2010ItemData
                {
                    Label = LocalizedResources.Strings.Exit,
                    Command = new DelegateResultCommand(Exit, null),
                    SmallImageSource = exitImage,
                    LargeImageSource = exitImage,
                    ToolTipTitle = "Exit",
                    ToolTipDescription = "Exit the application",
                    KeyTip = "X"
                });

                // Second set of entries, in the same order: Open, New, Import, Save as, Exit.
                ribbon.ApplicationMenuData.ControlDataCollection.Add(new ButtonData
                {
                    Label = LocalizedResources.Strings.Open,
                    Command = new DelegateResultCommand(OpenProject, CanOpenProject),
                    SmallImageSource = new BitmapImage(new Uri("pack://application:,,,/ElleVo.ResourceLibrary;component/Images/Img16_16/Open.png")),
                    ToolTipTitle = "Open project",
                    ToolTipDescription = "Open project.",
                    KeyTip = "O"
                });

                if (!SecurityViewModel.HidePosition)
                {
                    ribbon.ApplicationMenuData.ControlDataCollection.Add(new ButtonData
                    {
                        Label = LocalizedResources.Strings.New,
                        Command = new DelegateResultCommand(NewProject, CanNewProject),
                        SmallImageSource = new BitmapImage(new Uri("pack://application:,,,/ElleVo.ResourceLibrary;component/Images/Img16_16/New.png")),
                        ToolTipTitle = "New project",
                        ToolTipDescription = "Create a new project",
                        KeyTip = "N"
                    });
                }

                ribbon.ApplicationMenuData.ControlDataCollection.Add(new ButtonData()
                {
                    Label = LocalizedResources.Strings.ImportStation,
                    Command = new DelegateResultCommand(ImportStation, CanImportStation),
                    SmallImageSource = new IconImport().GetImageSource(),
                    ToolTipTitle = "Import station",
                    ToolTipDescription = "Import an existing station into the current project.",
                    KeyTip = "I"
                });
                ribbon.Add(new ApplicationMenu2010ItemData[] { new ApplicationMenu2010SeparatorData() });
                ribbon.ApplicationMenuData.ControlDataCollection.Add(new ButtonData
                {
                    Label = "Save as ..",
                    Command = new DelegateResultCommand(ProjectSaveAs, CanProjectSaveAs),
                    SmallImageSource = new BitmapImage(new Uri("pack://application:,,,/ElleVo.ResourceLibrary;component/Images/Img16_16/SaveAs.png")),
                    LargeImageSource = new BitmapImage(new Uri("pack://application:,,,/ElleVo.ResourceLibrary;component/Images/Img48_48/SaveAs.png")),
                    ToolTipTitle = "Save project to a new project folder",
                    ToolTipDescription = "Saves an existing project to a new project folder.",
                    KeyTip = "O"
                });
                ribbon.Add(new ApplicationMenu2010ItemData[] { new ApplicationMenu2010SeparatorData() });
                ribbon.ApplicationMenuData.ControlDataCollection.Add(new ButtonData
                {
                    Label = LocalizedResources.Strings.Exit,
                    Command = new DelegateResultCommand(Exit, null),
                    SmallImageSource = new ImageFromFont(new System.Windows.Controls.TextBlock() { Text = "X" }).GetImageSource(),
                    ToolTipTitle = "Exit",
                    ToolTipDescription = "Exit the application",
                    KeyTip = "X"
                });
            }

            // Runs whether or not a ribbon exists, adding Setup and Data as explorer entries.
            if (Explorer != null)
            {
                Explorer.Add(
                    new ExplorerItem(Resources.Setup),
                    new ExplorerItem(Resources.Data)
                    );
            }
        }

        /// <summary>
        /// Tag is cast with as, so an item whose Tag is not a workspace passes null to
        /// ActivateWorkspace. The selector that did not raise the event, told apart by reference to
        /// sender, gets the same item and is refreshed, so both show the chosen workspace.
        /// </summary>
        private void WorkspaceSelectionChanged(object sender, ComboBoxItemData newValue)
        {
            ActivateWorkspace(newValue.Tag as WorkspaceViewModel);
            if (sender == workspaceComboBox)
            {
                workspaceComboBox1.SelectedItem = newValue;
                workspaceComboBox1.Refresh();
            }
            else
            {
                workspaceComboBox.SelectedItem = newValue;
                workspaceComboBox.Refresh();
            }
        }

        /// <summary>
        /// Rebuilds both selectors from scratch: the old ones are removed and unhooked, and new
        /// ones are built from the current workspace list with the active one selected. The Manage
        /// button is left as it is.
        /// </summary>
        private void WorkspaceManagerWorkspacesUpdated(object sender, EventArgs e)
        {
            RemoveRightHandTool();
            AddRightHandTool();
        }
    }
}
