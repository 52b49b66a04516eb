/*
 * Lets the user pick waypoint files and returns the waypoints read from them. If the first chosen
 * file ends in "4dw", all files are read as archives. Otherwise a two-page wizard runs (file
 * settings, then acceptance), and the accept page supplies the waypoints when the user confirms.
 * Cancelling the file dialog returns null; cancelling the wizard or hitting an exception returns
 * an empty list.
 */
using ElleVo.Common;
using ElleVo.Common.Extensions;
using ElleVo.Framework.Framework;
using ElleVo.Framework.ViewModels;
using ElleVo.Waypoints.ViewModels;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace ElleVo.Waypoints
{
  public static class ImportWaypoints
  {
    public static IList<Waypoint> ImportWaypointFiles(IWaypointService waypointService)
    {
      OpenFileDialog openFileDialog = new OpenFileDialog
      {
        Title = "Waypoint Data File",
        Filter = "All files (*.*)|*.*|4MelbeVel Archived Waypoint Files(*.4dw)|*.4dw",
        InitialDirectory = Config.SharedDataProjectFolder
      };

      if (openFileDialog.ShowDialog() != true || !openFileDialog.FileNames.Any())
        return null;

      var waypoints = new List<Waypoint>();
      bool? isSuccessful;
      try
      {
        // Only the first file's name picks the path for every selected file, and the check is
        // case-sensitive, so ".4DW" takes the wizard path.
        if (openFileDialog.FileName.EndsWith("4dw"))
        {
          waypoints = Archive.GetWaypointsFromArchive(openFileDialog.FileNames, waypointService.FileSyncService, out isSuccessful);
          if(isSuccessful == false)
            return null;
        }
        else
        {
          var pages = new List<AsyncConfigurationWizardPageViewModel>();

          // Both wizard pages receive this same ImportSettings object, so choices made on the
          // first page are visible to the second.
          var importSettings = new ImportSettings().WithDefaultTypes();

          var waypointImportSettings = new ImportWaypointFileSettingsWizardScreenViewModel(importSettings);
          pages.Add(waypointImportSettings);

          var acceptWp = new ImportWaypointsAcceptViewModel(importSettings, openFileDialog.FileNames, waypointService);
          pages.Add(acceptWp);

          var wm = Caliburn.Micro.IoC.Get<Caliburn.Micro.IWindowManager>();
          var wiz = new ConfigurationWizardViewModel(pages) { DisplayName = "Import Waypoints" };
          // The wizard window stays out of the taskbar, can be resized and sizes itself to its
          // content.
          var settings = new Dictionary<string, object>
          {
            { "ShowInTaskbar", false },
            { "ResizeMode", ResizeMode.CanResize },
            { "SizeToContent", SizeToContent.WidthAndHeight }
          };
          isSuccessful = wm.ShowDialog(wiz, null, settings);

          // Both false and null (the window was closed) count as cancelled.
          if (isSuccessful != true)
            waypoints.Clear();

          else
            waypoints = acceptWp.GetWaypoints();
        }
      }
      catch (Exception ex)
      {
        // The error is shown and traced with its source, and an empty list is returned rather than
        // null.
        ElleVo.Framework.MessageBox.Show(ex.Message);
        System.Diagnostics.Trace.WriteLine(ex.Source + " " + ex.Message);
        waypoints.Clear();
      }

      return waypoints;
    }
  }
}
