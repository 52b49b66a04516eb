/*
 * Edits one survey line in a dialog, on top of the shared route editor. It adds a graphics
 * sub-editor, a station table rebuilt whenever nodes are reverted, and visibility flags for
 * optional columns. It also offers commands to split the line or to open an extend popup. Saving
 * commits the graphics and marks the line IsUpdated, which lets the sync service's change handler
 * schedule a sync, before deferring to the base save. The commands are enabled according to the
 * current user's security level.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using ElleVo.Common;
using ElleVo.Common.Commands;
using ElleVo.Common.Time;
using ElleVo.Common.Units;
using ElleVo.Geodetics;
using ElleVo.Geodetics.Extensions;
using ElleVo.NavViewCore.Routes.ViewModels;
using ElleVo.SurveyLines.Models;
using ElleVo.NavViewCore.Routes;
using ElleVo.Common.Coordinates;
using ElleVo.Common.ViewModel;
using ElleVo.Framework;
using Caliburn.Micro;

namespace ElleVo.SurveyLines.ViewModels
{
    public class SurveyLineViewModel : RouteViewModel, ISurveyLineViewModel
    {
        private bool showDialogButtons;
        private Visibility scaledStationVisibility = Visibility.Collapsed;
        private Visibility descriptionVisibility = Visibility.Collapsed;
        private RelayCommand splitCommand;
        private RelayCommand extendLineCommand;

        public SurveyLineViewModel(SurveyLine surveyLine, DialogButtons dialogButtons = DialogButtons.None)
            : base(surveyLine, dialogButtons)
        {
            if (surveyLine == null)
                throw new ArgumentNullException();

            SurveyLine = surveyLine;
            StationDetails = new AddRangeObservableCollection<StationDetailViewModel>();

            DisplayName = "Configure Survey Line";

            GraphicsVM = new SurveyLineGraphicsViewModel(surveyLine.Graphics);
            // StationDetails and GraphicsVM are assigned first, so any override this call reaches
            // finds them set.
            RevertChanges();
        }

        public SurveyLine SurveyLine { get; private set; }

        public SurveyLineGraphicsViewModel GraphicsVM { get; private set; }

        public string StationHeader
        {
            // The suffix follows the working geodesy: KP when it is metric, FP otherwise.
            get { return "Station (G) " + (Geodesy.Instance.Working.IsMetric ? "(KP)" : "(FP)"); }
        }

        public string StationHeaderTrue
        {
            get { return "Station (T) " + (Geodesy.Instance.Working.IsMetric ? "(KP)" : "(FP)"); }
        }

        public AddRangeObservableCollection<StationDetailViewModel> StationDetails { get; }

        public Visibility ScaledStationVisibility
        {
            get { return scaledStationVisibility; }
            private set
            {
                if (scaledStationVisibility == value)
                    return;
                scaledStationVisibility = value;
                // A setter's method name is set_X, so Substring(4) yields the property name X.
                NotifyOfPropertyChange(MethodBase.GetCurrentMethod().Name.Substring(4));
            }
        }

        public Visibility DescriptionVisibility
        {
            get { return descriptionVisibility; }
            private set
            {
                if (descriptionVisibility == value)
                    return;
                descriptionVisibility = value;
                NotifyOfPropertyChange(MethodBase.GetCurrentMethod().Name.Substring(4));
            }
        }

        public bool ShowDialogButtons
        {
            get { return showDialogButtons; }
            set
            {
                // There is no equality check here, so every assignment raises a notification.
                showDialogButtons = value;
                NotifyOfPropertyChange(MethodBase.GetCurrentMethod().Name.Substring(4));
            }
        }

        public bool IsEnabled
        {
            get { return Security.IsUser; }
        }

        public override void RevertNodes()
        {
            base.RevertNodes();
            UpdateStationDetails();
        }

        private void UpdateStationDetails()
        {
            try
            {
                // Reset enumerates the lazy rows, so errors from building them surface inside this
                // try, and any failure leaves an empty table.
                StationDetails.Reset(StationDetailViewModel.CreateRouteStationViewModels(SurveyLine));
            }
            catch
            {
                StationDetails.Clear();
            }
            // Computed after the try, so a failed build collapses both optional columns.
            var scaledStationExists = StationDetails.Any(i => i.HasScaledStation);
            ScaledStationVisibility = scaledStationExists ? Visibility.Visible : Visibility.Collapsed;
            var descriptionExists = StationDetails.Any(i => !string.IsNullOrWhiteSpace(i.Description));
            DescriptionVisibility = descriptionExists ? Visibility.Visible : Visibility.Collapsed;
        }

        private void GenerationStationing()
        {
        }

        public void InsertNode(Projected2D position)
        {
            // Segments come from the nodes being edited, not the saved line, so insertion follows
            // unsaved changes. For straight segments, a position that projects onto segment 1
            // (nodes 1 to 2) is inserted at node index 2.
            var tracker = new RouteTracker(RouteHelpers.CreateSegments(NodeViewModels.Select(i => i.Node).ToList(),
                Geodesy.Instance.Working, false, false));
            tracker.ProjectToRoute(position);
            var node = new Node { Geographic2D = position.ToGeographic2D() };
            InsertNode(tracker.CurrentIndex + 1, node);
            Resequence();
        }

        public override bool HasChanges()
        {
            // Both checks are evaluated before combining, so short-circuiting never skips the base
            // check.
            var flag1 = GraphicsVM.HasChanges();
            var flag2 = base.HasChanges();
            return  flag1 || flag2;
        }

        public override void SaveChanges()
        {
            GraphicsVM.SaveChanges();
            // Set before the base save, so the line is already flagged when its change is raised.
            SurveyLine.IsUpdated = true;
            base.SaveChanges();
            GenerationStationing();
        }

        protected override void OnDeactivate(bool close)
        {
        }

        public ICommand SplitCommand
        {
            get
            {
                if (splitCommand == null)
                    splitCommand = new RelayCommand(param => Split(), param => CanSplit());
                return splitCommand;
            }
        }

        private bool CanSplit()
        {
            // Needs a supervisor, at least three nodes and a selected node that is not an end, so
            // each half keeps at least two nodes.
            return Security.IsSupervisor && SelectedNodeViewModel != null && NodeViewModels.Count > 2
                   && SelectedNodeViewModel != NodeViewModels.First()
                   && SelectedNodeViewModel != NodeViewModels.Last();
        }

        private void Split()
        {
            var service = IoC.Get<ISurveyLineService>();
            // Trace with 5 nodes and index 2 selected: the first line gets nodes 0 to 2 and the
            // second gets 2 to 4. The split node appears in both halves as separate copies with
            // new ids, and the edited line itself is left unchanged.
            var firstIdx = NodeViewModels.IndexOf(SelectedNodeViewModel);

            var segmentNodes = new System.Collections.Generic.List<Node>();
            for (int i = 0; i <= firstIdx; i++)
                segmentNodes.Add(Node.UniqueNewCopy(Guid.NewGuid(), NodeViewModels[i].Node));
            // Names append to the current name; for example "Main" becomes "Main- 1" and "Main-
            // 2".
            var firstLine = new SurveyLine { Name = Name + "- 1"} ;
            firstLine.SetNodes(segmentNodes);
            service.Add(firstLine);
            if (firstIdx < NodeViewModels.Count-1)
            {
                segmentNodes.Clear();
                for (int i = firstIdx; i < NodeViewModels.Count; i++)
                    segmentNodes.Add(Node.UniqueNewCopy(Guid.NewGuid(), NodeViewModels[i].Node));
                var secondLine = new SurveyLine { Name = Name + "- 2" };
                secondLine.SetNodes(segmentNodes);
                service.Add(secondLine);
            }
        }

        public ICommand ExtendLineCommand
        {
            get
            {
                if (extendLineCommand == null)
                    extendLineCommand = new RelayCommand(param => ExtendLine(), param => CanExtendLine());
                return extendLineCommand;
            }
        }

        private bool CanExtendLine()
        {
            // Extending needs a user and at least two nodes.
            return Security.IsUser && NodeViewModels.Count > 1;
        }

        private void ExtendLine()
        {
            var service = IoC.Get<ISurveyLineService>();
            var windowManager = IoC.Get<IWindowManager>();
            // The popup gets the service and this line, and StaysOpen is false.
            windowManager.ShowPopup(new ExtendLineViewModel(service, SurveyLine), null, new System.Collections.Generic.Dictionary<string, object> { { "StaysOpen", false } });
        }
    }
}
