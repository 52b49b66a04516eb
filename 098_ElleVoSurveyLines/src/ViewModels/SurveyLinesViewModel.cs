/*
 * Backs a survey line editing window. It mirrors the lines held by a survey line service into a
 * bindable list and keeps either one selected line or a multi-selection, each with a matching
 * detail view model. Add, remove, copy, derive, import and export actions all go through that
 * service. The list is not edited directly: the service's added and removed events drive list and
 * selection changes, so every change arrives through the two handlers here. Save, revert and
 * change checks act on whichever detail view model is current, and a line with an empty Guid id is
 * treated as new and unsaved.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using ElleVo.Common;
using ElleVo.Common.Commands;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Extensions;
using ElleVo.Common.Helpers;
using ElleVo.Common.Units;
using ElleVo.Common.Events;
using ElleVo.Common.Time;
using ElleVo.Framework;
using ElleVo.Framework.ViewModels;
using ElleVo.Geodetics;
using ElleVo.Geodetics.Extensions;
using ElleVo.NavViewCore.Routes;
using ElleVo.NavViewCore.Routes.Importers;
using ElleVo.NavViewCore.Routes.Rtz;
using Route = ElleVo.NavViewCore.Routes.Route;
using ElleVo.SurveyLines.Models;
using Microsoft.Win32;
using Caliburn.Micro;
using Trace = System.Diagnostics.Trace;
using MessageBox = ElleVo.Framework.MessageBox;
using MessageBoxButton = ElleVo.Framework.MessageBoxButton;
using MessageBoxImage = ElleVo.Framework.MessageBoxImage;
using MessageBoxResult = ElleVo.Framework.MessageBoxResult;

namespace ElleVo.SurveyLines.ViewModels
{
   /// <summary>
   /// Passes itself as the IAddRemove target to the add/remove button view model built in the
   /// constructor, which is how the Add, Remove, CanAdd and CanRemove members below get called.
   /// </summary>
   public class SurveyLinesViewModel : SaveableWindow, IAddRemove
   {
      /// <summary>
      /// Backing field for SurveyLineService. Assign it through the property so that the event
      /// subscriptions and the SurveyLines list stay in step with it.
      /// </summary>
      private ISurveyLineService surveyLineService;

      private AddRemoveButtons addRemoveButtons;
      private SurveyLineItemViewModel selectedSurveyLine;
      /// <summary>
      /// Holds a value only while a multi-selection is active. The two selection setters each clear
      /// the other's field, so this and selectedSurveyLine are never both set.
      /// </summary>
      private IEnumerable<SurveyLineItemViewModel> selectedSurveyLines;
      /// <summary>
      /// Holds either a single-line SurveyLineViewModel or a MultiSurveyLineViewModel, depending on
      /// which selection setter ran last.
      /// </summary>
      private ISurveyLineViewModel selectedSurveyLineVM;

      private RelayCommand createParallelLinesCommand;
      private RelayCommand createPerpendicularLineCommand;
      private RelayCommand createGridLinesCommand;

      private RelayCommand<string> exportLinesCommand;
      private RelayCommand importLinesCommand;

      private string surveyLineMessage;

      public SurveyLinesViewModel(ISurveyLineService surveyLineService)
         : base(DialogButtons.Ok | DialogButtons.Cancel)
      {
         // Rejects a null service before any state is built.
         if (surveyLineService == null)
         {
            throw new ArgumentNullException();
         }

         DisplayName = "Survey Lines";

         // Replaces the buttons passed to the base constructor, adding Apply to Ok and Cancel.
         DialogButtons = DialogButtons.Ok | DialogButtons.Cancel | DialogButtons.Apply;
         addRemoveButtons = AddRemoveButtons.Add | AddRemoveButtons.Remove;

         AddRemoveButtonsViewModel = new AddRemoveButtonsViewModel(addRemoveButtons, this);

         SurveyLines = new BindableCollection<SurveyLineItemViewModel>();

         // Assigned last, because the property setter fills SurveyLines and selects its first
         // item, so the collection must already exist.
         SurveyLineService = surveyLineService;
      }

      /// <summary>
      /// Called by the ViewManager when the view is being closed.
      /// </summary>
      /// <param name="close"></param>
      protected override void OnDeactivate(bool close)
      {
         //If it has a multi-surveyline control inside it, make sure it gets cleaned up BEFORE
         //we unhook from the surveyline service and everything gets disposed.
         if (SelectedSurveyLineVM is MultiSurveyLineViewModel)
         {
            SelectedSurveyLineVM = null;
         }


        base.OnDeactivate(close);
         // Only a real close detaches the service and empties the list; a deactivation without
         // close keeps both.
         if (close)
         {
            SurveyLineService = null;
         }
      }

      /// <summary>
      /// Wraps each line the service reports as added and selects it, so a newly added, imported or
      /// saved line becomes the current one.
      /// </summary>
      private void OnSurveyLineAdded(object sender, EventArgs<SurveyLine> args)
      {
         if (args.Value != null)
         {
            SurveyLineItemViewModel surveyLineItemVM = SurveyLineItemViewModel.Create(args.Value);
            SurveyLines.Add(surveyLineItemVM);
            SelectedSurveyLine = surveyLineItemVM;
         }
      }

      private void OnSurveyLineRemoved(object sender, EventArgs<SurveyLine> args)
      {
         SurveyLine removedItem = args.Value;

         if (removedItem == null)
         {
            return;
         }

         // Matches by Id rather than by reference. Selection then moves to the item that took the
         // removed slot, or to the new last item. For example, removing index 4 of 5 leaves 4
         // items, so the index clamps to 3; removing the only item gives -1 and clears the
         // selection.
         int index = SurveyLines.FindIndex(i => i.SurveyLine.Id == removedItem.Id);

         SurveyLines.RemoveAt(index);

         if (index != -1)
         {
            //If it's gone off the end, changed selection to the last item.
            if (index >= SurveyLines.Count)
            {
               index = SurveyLines.Count - 1;
            }

            if (index >= 0)
            {
               SelectedSurveyLine = SurveyLines[index];
            }
            else
            {
               SelectedSurveyLine = null;
            }
         }
      }

      /// <summary>
      /// The survey line service.
      /// </summary>
      private ISurveyLineService SurveyLineService
      {
         get
         {
            return surveyLineService;
         }
         set
         {
            // Assigning the same reference does nothing, so events are never hooked twice.
            if (surveyLineService != value)
            {
               if (surveyLineService != null)
               {
                  surveyLineService.SurveyLineAdded -= OnSurveyLineAdded;
                  surveyLineService.SurveyLineRemoved -= OnSurveyLineRemoved;
                  // Unhooks and empties the list before switching, so lines from the old service
                  // never mix with lines from the new one.
                  SurveyLines.Clear();
               }

               surveyLineService = value;
               if (surveyLineService != null)
               {
                  // Loads the existing lines before subscribing, then selects the first one, or
                  // null when the service holds none.
                  SurveyLines.AddRange(surveyLineService.SurveyLines.Select(SurveyLineItemViewModel.Create));
                  surveyLineService.SurveyLineAdded += OnSurveyLineAdded;
                  surveyLineService.SurveyLineRemoved += OnSurveyLineRemoved;
                  SelectedSurveyLine = SurveyLines.FirstOrDefault();
               }
            }
         }
      }

      /// <summary>
      /// The survey line collection.
      /// </summary>
      public BindableCollection<SurveyLineItemViewModel> SurveyLines { get; private set; }

      /// <summary>
      /// The selected survey line.
      /// </summary>
      public SurveyLineItemViewModel SelectedSurveyLine
      {
         get
         {
            return selectedSurveyLine;
         }
         set
         {
            if (value != selectedSurveyLine)
            {
               selectedSurveyLine = value;
               // Clears the multi-selection field directly rather than through its setter, so no
               // multi-line view model is built on the way.
               selectedSurveyLines = null;

               if (selectedSurveyLine != null)
               {
                  try
                  {
                     // Builds a fresh detail view model for each selection. If construction
                     // throws, the previous detail view model stays in place and the message
                     // reports the error instead.
                     SelectedSurveyLineVM = new SurveyLineViewModel(selectedSurveyLine.SurveyLine);
                  }
                  catch (Exception ex)
                  {
                     Trace.WriteLine("Error loading survey line VM: " + selectedSurveyLine.SurveyLine.Name + "  " + ex.Message);
                     SurveyLineMessage = "Error loading surveyline: " + selectedSurveyLine.SurveyLine.Name + "  " + ex.Message;
                  }
               }
               else
               {
                  SelectedSurveyLineVM = null;
                  SurveyLineMessage = "No surveyline selected.";
               }

               // Only SelectedSurveyLine is announced; the cleared multi-selection field raises no
               // notification.
               NotifyOfPropertyChange(nameof(SelectedSurveyLine));
            }
         }
      }

      /// <summary>
      /// The message shown for the current survey line selection.
      /// </summary>
      public string SurveyLineMessage
      {
         get
         {
            return surveyLineMessage;
         }
         set
         {
            if (value == surveyLineMessage)
            {
               return;
            }
            surveyLineMessage = value;
            NotifyOfPropertyChange("SurveyLineMessage");
         }
      }

      /// <summary>
      /// When the multi-select grid is in use - e.g. used to bulk export.
      /// </summary>
      public IEnumerable<SurveyLineItemViewModel> SelectedSurveyLines
      {
         get
         {
            return selectedSurveyLines;
         }
         set
         {
            if (value != selectedSurveyLines)
            {
               selectedSurveyLines = value;
               // Clears the single selection field directly, so SurveyLineMessage and the
               // SelectedSurveyLine binding are left untouched.
               selectedSurveyLine = null;

               // A null multi-selection leaves the current detail view model as it is.
               if (selectedSurveyLines != null)
               {
                  SelectedSurveyLineVM = new MultiSurveyLineViewModel(selectedSurveyLines);
               }

               NotifyOfPropertyChange(nameof(SelectedSurveyLines));
            }
         }
      }

      /// <summary>
      /// The viewmodel for the selected survey line.
      /// </summary>
      public ISurveyLineViewModel SelectedSurveyLineVM
      {
         get
         {
            return selectedSurveyLineVM;
         }
         set
         {
            // Raises a change notification only when the reference actually changes.
            if (value != selectedSurveyLineVM)
            {
               selectedSurveyLineVM = value;
               NotifyOfPropertyChange(nameof(SelectedSurveyLineVM));
            }
         }
      }

      /// <summary>
      /// Get the viewmodel for the Add/Remove buttons
      /// </summary>
      public AddRemoveButtonsViewModel AddRemoveButtonsViewModel
      {
         get;
         set;
      }

      /// <summary>
      /// Add a new survey line.
      /// </summary>
      public void Add()
      {
         // Offers to save pending edits first. Answering No goes on without saving and does not
         // revert those edits here.
         if (HasChanges())
         {
            if (MessageBox.Show("There are unsaved changes. Would you like to save your changes?", "Warning", MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes)
            {
               SaveChanges();
            }
         }


         SurveyLine surveyLine = new SurveyLine();
         // The new line is edited in its own modal dialog and reaches the service only on
         // confirmation.
         SurveyLineViewModel surveyLineVm = new SurveyLineViewModel(surveyLine, DialogButtons.Cancel | DialogButtons.Ok);
         bool? testor = DialogHelper.ShowDialog(surveyLineVm, null, new Dictionary<string, object> { { "ShowInTaskbar", false } });
         bool? testand = true;
         // Comparing against a nullable true accepts only an explicit true result; a false or null
         // dialog result adds nothing.
         if (testor == testand)
         {
            
            // The service's added event then selects the new line through OnSurveyLineAdded.
            surveyLineService.Add(surveyLineVm.SurveyLine);
         }
      }

      public bool CanAdd()
      {
         return Common.Security.IsUser;
      }

      public bool CanRemove()
      {
         // Removing needs a single or multi selection plus the supervisor role, a stricter check
         // than CanAdd uses.
         return (SelectedSurveyLine != null || SelectedSurveyLines != null) && Common.Security.IsSupervisor;
      }

      public void Remove()
      {
         if (MessageBox.Show("This will remove the selected survey line(s)?", "Confirmation", MessageBoxButton.OKCancel, MessageBoxImage.Warning) == MessageBoxResult.OK)
         {
            if (SelectedSurveyLine != null)
            {
               // A line with an empty Id was never given to the service, so nothing is removed
               // from it. Setting null first forces the setter to run again even when the last
               // item is already selected, which rebuilds the detail view model and drops the
               // unsaved state.
               if (SelectedSurveyLine.SurveyLine.Id == Guid.Empty)
               {
                  SelectedSurveyLine = null;
                  SelectedSurveyLine = SurveyLines.LastOrDefault();
               }
               else
               {
                  surveyLineService.Remove(SelectedSurveyLine.SurveyLine);
               }
            }
            else if (SelectedSurveyLines != null)
            {
               // Iterates over a snapshot: each removal raises the removed event, whose handler
               // sets SelectedSurveyLine and thereby nulls the multi-selection mid-loop.
               foreach (SurveyLineItemViewModel line in SelectedSurveyLines.ToList())
               {
                  surveyLineService.Remove(line.SurveyLine);
               }
            }
         }
      }

      #region Derived Survey Lines

      /// <summary>
      /// The Create parallel lines command.
      /// </summary>
      public ICommand CreateParallelLinesCommand
      {
         get
         {
            // Created on first read and cached, so the view always binds to the same command
            // instance.
            return createParallelLinesCommand ?? (createParallelLinesCommand = new RelayCommand(param => { CreateParallelLines(); },
               param => CanCreateParallelLines));
         }
      }

      private void CreateParallelLines()
      {
         // The StaysOpen entry is passed through as a popup setting, so the derived-line popup
         // closes when the user clicks outside it.
         IoC.Get<IWindowManager>().ShowPopup(new ParallelLinesViewModel(surveyLineService, SelectedSurveyLine.SurveyLine), null,
            new Dictionary<string, object> { { "StaysOpen", false } });
      }

      /// <summary>
      /// Deriving lines needs the user role and a selected line that reports itself valid.
      /// </summary>
      private bool CanCreateParallelLines => Common.Security.IsUser && SelectedSurveyLine != null && SelectedSurveyLine.SurveyLine.IsValid;

      /// <summary>
      /// The Create perpendicular line command.
      /// </summary>
      public ICommand CreatePerpendicularLineCommand
      {
         get
         {
            return createPerpendicularLineCommand ?? (createPerpendicularLineCommand = new RelayCommand(param => { CreatePerpendicularLine(); },
               param => CanCreatePerpendicularLine));
         }
      }

      private void CreatePerpendicularLine()
      {
         IoC.Get<IWindowManager>().ShowPopup(new PerpendicularLineViewModel(surveyLineService, SelectedSurveyLine.SurveyLine), null,
            new Dictionary<string, object> { { "StaysOpen", false } });
      }

      private bool CanCreatePerpendicularLine => Common.Security.IsUser && SelectedSurveyLine != null && SelectedSurveyLine.SurveyLine.IsValid;

      /// <summary>
      /// The Create grid lines command.
      /// </summary>
      public ICommand CreateGridLinesCommand
      {
         get
         {
            return createGridLinesCommand ?? (createGridLinesCommand = new RelayCommand(param => { CreateGridLines(); },
               param => CanCreateGridLines));
         }
      }

      private void CreateGridLines()
      {
         // Grid lines are built from the service alone, so no selected line is needed.
         IoC.Get<IWindowManager>().ShowPopup(new GridLinesViewModel(surveyLineService), null,
            new Dictionary<string, object> { { "StaysOpen", false } });
      }

      private bool CanCreateGridLines => Common.Security.IsUser;

      #endregion

      /// <summary>
      /// The export lines command.
      /// </summary>
      public ICommand ExportLinesCommand
      {
         get
         {
            return exportLinesCommand ?? (exportLinesCommand = new RelayCommand<string>(ExportLines,
               param => CanExportLines));
         }
      }

      private void ExportLines(string parameter)
      {
         // Suggests the selected line's name as the file name, or a generic name when only a
         // multi-selection exists.
         SaveFileDialog saveFile = new SaveFileDialog
         {
            FileName = SelectedSurveyLine?.SurveyLine.Name ?? "Survey Lines Export",
            DefaultExt = ".rln",
            Filter = "Route Exchange Format (*.rtz)|*.rtz|Navipac Runline (*.rln)|*.rln",
            RestoreDirectory = true,
         };

         if (saveFile.ShowDialog() != true)
         {
            return;
         }

         string fileName = saveFile.FileName;

         try
         {
            // The chosen extension decides the format: .rtz takes the branch below, and any other
            // extension is written as an rln file.
            string ext = Path.GetExtension(fileName).ToLowerInvariant();
            switch (ext)
            {
               // RTZ export writes the single selected line only; File.Create truncates any
               // existing file before writing.
               case ".rtz":
                  using (FileStream fs = File.Create(fileName))
                  {
                     SelectedSurveyLine.SurveyLine.ToRtzStream(fs, null);
                     break;
                  }

               default:
                  // A single selection takes precedence; the multi-line writer runs only when no
                  // single line is selected.
                  if (SelectedSurveyLine != null)
                  {
                     ExportOneLineRln(SelectedSurveyLine.SurveyLine, fileName);
                  }
                  else if (SelectedSurveyLines != null && SelectedSurveyLines.Any())
                  {
                     ExportMultipleRln(SelectedSurveyLines.Select(i => i.SurveyLine), fileName);
                  }
                  break;
            }
         }
         catch (Exception ex)
         {
            // Any failure while writing is shown to the user rather than propagated.
            MessageBox.Show(ex.Message, "Error", MessageBoxButton.OK);
         }
      }

      private void ExportOneLineRln(SurveyLine line, string fileName)
      {
         // The formatter gets a reprojector from the working geodesy's source geographic CRS to
         // its working CRS, plus the working unit of measure.
         NavipacRln rln = new NavipacRln(ReprojectorFactory.CreateFromCrs(Geodesy.Instance.Working.SourceGeographic2DCrs, Geodesy.Instance.Working, Geodesy.Instance) as IReprojector<Geographic2D, Projected2D>, Geodesy.Instance.Working.UoM);
         using (FileRouteExporter exporter = new FileRouteExporter(fileName))
         {
            // Each node is converted to an export node before writing, and the exporter is
            // disposed as soon as the file is written.
            exporter.Export(line, line.Nodes.Select(ExportNode.Create).ToList(), rln);
         }

         if (MessageBox.Show("Survey line " + line.Name + " has been exported to " + fileName + ". Do you wish to open this file in the default program?", "Exported", MessageBoxButton.YesNo, MessageBoxImage.Information) == MessageBoxResult.Yes)
         {
            try
            {
               // Starting the file by name opens it in its associated program. A failure here is
               // only traced, because the export itself has already succeeded.
               Process.Start(fileName);
            }
            catch (Exception ex)
            {
               System.Diagnostics.Trace.WriteLine("Error Opening file: " + ex.Message);
            }
         }
      }

      private void ExportMultipleRln(IEnumerable<SurveyLine> lines, string fileName)
      {
         NavipacRln rln = new NavipacRln(ReprojectorFactory.CreateFromCrs(Geodesy.Instance.Working.SourceGeographic2DCrs, Geodesy.Instance.Working, Geodesy.Instance) as IReprojector<Geographic2D, Projected2D>, Geodesy.Instance.Working.UoM);

         using (StreamWriter sw = new StreamWriter(fileName))
         {
            // Two leading comment lines record the line count, the current user name and the UTC
            // time from TimeController.
            sw.WriteLine(String.Format("# Exporting {0} Survey Lines from NavView", lines.Count()));
            sw.WriteLine(String.Format("# Exported By {0} At {1}", Environment.UserName, TimeController.UtcNow));
            ExportPatternAsRln(sw, rln, lines);
         }

         if (MessageBox.Show(String.Format("{0} survey lines have been exported to {1}. Do you wish to open this file in the default program?", lines.Count(), fileName), "Exported", MessageBoxButton.YesNo, MessageBoxImage.Information) == MessageBoxResult.Yes)
         {
            try
            {
               Process.Start(fileName);
            }
            catch (Exception ex)
            {
               System.Diagnostics.Trace.WriteLine("Error Opening file: " + ex.Message);
            }
         }
      }

      //Only enable this if all lines are valid. Exporting invalid lines will, generally, corrupt the file.
      private bool CanExportLines => 
         SelectedSurveyLine != null && SelectedSurveyLine.SurveyLine.IsValid || 
         SelectedSurveyLines != null && SelectedSurveyLines.Any() && SelectedSurveyLines.All(s => s.SurveyLine.IsValid);

      private static void ExportPatternAsRln(StreamWriter sw, NavipacRln rln, IEnumerable<SurveyLine> lines)
      {
         foreach (SurveyLine line in lines)
         {
            // Each line is written as its quoted name, then its nodes, then a blank separator. For
            // example, line A with 3 nodes gives the quoted A, formatted nodes numbered 1, 2 and
            // 3, and an empty line.
            sw.WriteLine("\"" + line.Name + "\"");
            // Node numbering restarts at 1 for every line.
            int offset = 1;
            foreach (Node route in line.Nodes)
            {
               sw.WriteLine(rln.FormatNode(ExportNode.Create(route), offset++));
            }
            sw.WriteLine();
         }
      }

      /// <summary>
      /// The import survey lines command.
      /// </summary>
      public ICommand ImportLinesCommand
      {
         get
         {
            return importLinesCommand ?? (importLinesCommand = new RelayCommand(param => { ImportLines(); },
               param => CanImportLines));
         }
      }

      /// <summary>
      /// Runs as async void, so the surrounding try is the only place import errors are caught and
      /// shown.
      /// </summary>
      private async void ImportLines()
      {
         try
         {
            ImportSettings importSettings = null;
            IHorizontalCrs crs = null;

            //IoC to allow for mocks during testing
            IRouteImporter importer = IoC.Get<IRouteImporter>();
            // Multiple files may be chosen in one dialog, and each one is handled by suffix in
            // turn.
            string[] fileNames = FileHelpers.GetOpenFileNames("Any Line File (*.*)|*.*|ESRI Shape Files *.shp|*.shp|RLN Files (*.rln)|*.rln|WinFrog PTS Files (*.pts)|*.pts|MB-System Route (*.rte)|*.rte", "Open Surveyline Files");


            // When no file is chosen the loop is skipped, but the selection is still reset to the
            // last line below.
            if (fileNames != null && fileNames.Length > 0)
            {
               foreach (string file in fileNames)
               {
                  string fileType = file;

                  // The suffix test is case-insensitive and checks only the end of the name,
                  // without the dot.
                  if (fileType.ToLowerInvariant().EndsWith("rln"))
                  {
                     IEnumerable<SurveyLine> surveyLines = SurveyLineImporter.RlnImportWizard(file);
                     foreach (SurveyLine route in surveyLines)
                     {
                        // rln and shp results are passed through the SurveyLine constructor before
                        // adding, while pts and rte results are added exactly as the importer
                        // returns them.
                        surveyLineService.Add(new SurveyLine(route));              
                     }
                     continue;
                  }

                  if (fileType.ToLowerInvariant().EndsWith("shp"))
                  {
                     IEnumerable <SurveyLine> surveyLines = SurveyLineImporter.ShpImportWizard(file);
                     foreach (SurveyLine route in surveyLines)
                     {
                        surveyLineService.Add(new SurveyLine(route));
                     }
                     continue;
                  }

                  if (fileType.ToLowerInvariant().EndsWith("pts"))
                  {
                     IEnumerable<SurveyLine> surveyLines = SurveyLineImporter.WinFrogPtsImportWizard(file);
                     foreach (SurveyLine route in surveyLines)
                     {
                        surveyLineService.Add(route);
                     }
                     continue;
                  }

                  if (fileType.ToLowerInvariant().EndsWith("rte"))
                  {
                     IEnumerable<SurveyLine> surveyLines = SurveyLineImporter.MBSystemsRteImportWizard(file);
                     foreach (SurveyLine route in surveyLines)
                     {
                        surveyLineService.Add(route);
                     }
                     continue;
                  }


                  //fall back to the standard route importers
                  (IEnumerable<Route> routes, ImportSettings importSty, IHorizontalCrs horizCrs) 
                     = await importer.ImportFromFileAsync(file, "SurveyLine", false, importSettings, crs);
                  // Settings and CRS returned by one import are fed into the next file's import in
                  // the same batch, so those choices carry over across files.
                  importSettings = importSty;
                  crs = horizCrs;


                  foreach (Route item in routes)
                  {
                     
                        ImportPolylineViewModel vm = new ImportPolylineViewModel();
                     int count = item.Nodes.Count;
                        // Only routes with more than 20 nodes offer simplification; a route with
                        // 21 nodes prompts, and one with 20 does not.
                        if (count > 20)
                        {
                           if (DialogHelper.ShowDialog(vm, null, null) == true)
                           {
                           
                              // Node positions are converted to points in the same order, so each
                              // returned index maps back to the matching node.
                              List<Point> posts = item.Nodes.Select(n => n.Geographic2D.ToPoint()).ToList();

                              // An invalid or zero tolerance leaves every node in place.
                              if (vm.SimplificationTolerance.IsValid &&
                                  vm.SimplificationTolerance > Length.Empty)
                              {
                                 // Douglas-Peucker reduction returns the indices of the points to
                                 // keep. The original node objects are then picked by those
                                 // indices, so kept nodes keep their data.
                                 IList<int> reducedIndex =
                                    DouglasPeuker.DouglasPeuckerReduction(posts,
                                       vm.SimplificationTolerance.Projected2DValue);
                                 item.SetNodes(reducedIndex.Select(idx => item.Nodes[idx]));
                              }
                           }
                        }
                     // Every route is added whether or not the simplification dialog was
                     // confirmed.
                     surveyLineService.Add(new SurveyLine(item));

                  }
               }
            }
            // After the batch, the last list item is selected, overriding the selection made by
            // each added event.
            SelectedSurveyLine = SurveyLines.LastOrDefault();
         }
         catch (Exception ex)
         {
            MessageBox.Show(ex.Message, "Error", MessageBoxButton.OK);
         }
      }

      /// <summary>
      /// Determines weather an import survey lines command can be executed.
      /// </summary>
      /// <returns>true if it can</returns>
      private bool CanImportLines => Common.Security.IsUser;

      public ICommand CopyLineCommand
      {
         get
         {
            // Unlike the other commands, a new RelayCommand is built on every read of this
            // property.
            return new RelayCommand(param => { CopyLine(); },
               param => CanCopyLine);
         }
      }

      private void CopyLine()
      {
         try
         {
            CopyLineOptions options = new CopyLineOptions();

            CopyLineViewModel dialog = new CopyLineViewModel(options);

            var context = new Dictionary<string, object>
            {
               {"SizeToContent", SizeToContent.WidthAndHeight},
               {"ShowInTaskbar", false },
               {"Owner", System.Windows.Application.Current.MainWindow }
            };

            if (DialogHelper.ShowDialog(dialog, null, context) == true)
            {
               // The options object was filled in by the dialog and is handed to the service
               // together with the selected line.
               surveyLineService.CopyLine(SelectedSurveyLine.SurveyLine, options);
            }
         }
         catch (Exception ex)
         {
            MessageBox.Show(ex.Message, "Error", MessageBoxButton.OK);
         }
      }

      /// <summary>
      /// Copying needs a selected line and the supervisor role.
      /// </summary>
      private bool CanCopyLine => SelectedSurveyLine != null && Common.Security.IsSupervisor;

      #region IPersistentScreen

      public override void SaveChanges()
      {
         if (selectedSurveyLineVM != null)
         {
            // The detail view model saves its edits first. Only after that does a new line get an
            // id and join the service.
            selectedSurveyLineVM.SaveChanges();
            if (selectedSurveyLineVM.SurveyLine.Id == Guid.Empty)
            {
               selectedSurveyLineVM.SurveyLine.Id = Guid.NewGuid();
               // Adding raises the added event, which selects the newly added item, so the Refresh
               // below applies to that item.
               surveyLineService.Add(selectedSurveyLineVM.SurveyLine);
            }
            SelectedSurveyLine?.Refresh();
         }
      }

      public override bool HasChanges()
      {
         // A new line with an empty Id counts as a change even when nothing in it has been edited.
         return selectedSurveyLineVM != null && ((selectedSurveyLineVM.SurveyLine != null && selectedSurveyLineVM.SurveyLine.Id == Guid.Empty) || selectedSurveyLineVM.HasChanges());
      }

      public override void RevertChanges()
      {
         if (selectedSurveyLineVM != null)
         {
            // Reverting a line that was never saved just reselects the last list item, which
            // replaces its detail view model.
            if (selectedSurveyLineVM.SurveyLine.Id == Guid.Empty)
            {
               SelectedSurveyLine = SurveyLines.LastOrDefault();
            }
            else
            {
               selectedSurveyLineVM.RevertChanges();
            }
         }

      }
      #endregion IPersistentScreen
   }
}
