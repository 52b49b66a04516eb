/*
 * A dialog that builds a guidance calculation between two chosen guidance objects and lays out its
 * values in a tabular text window. FromItems offers points and 3D lines, and ToItems narrows the
 * targets according to the chosen source. The paired booleans (true/grid, label side/top,
 * true/grid distance) each share one field, so a pair can never disagree. When the dialog is
 * saved, SaveChanges runs SetupGuidance. It creates the calculation through the factory, registers
 * it with the user guidance service, picks or creates a text window and adds a name row plus
 * type-specific rows. Finally it opens the text display configuration dialog and saves the
 * window's configuration.
 */
using Caliburn.Micro;
using ElleVo.BigTextView.ViewModels;
using ElleVo.Common.Extensions;
using ElleVo.Framework;
using ElleVo.Guidance.Calculations;
using ElleVo.Guidance.LocalizedResources;
using ElleVo.Guidance.Models;
using ElleVo.Guidance.ViewModels;
using ElleVo.NavViewCore.Guidance;
using System.Collections.Generic;
using System.Linq;

namespace ElleVo.Guidance.ViewModels
{
    public class GuidanceWizardViewModel : SaveableScreen
    {
        IGuidanceObject selectedFromItem = null;
        IGuidanceObject selectedToItem = null;

        TextDisplayViewModel selectedTabularTextWindow;

        /// <summary>
        /// Starts true, so by default each run of the wizard opens a fresh text window rather than
        /// reusing the selected one.
        /// </summary>
        bool newWindow;

        bool useTrue;

        /// <summary>
        /// Starts false, so by default the calculation is introduced by a header row rather than a
        /// side label.
        /// </summary>
        bool displayLabelSide;
        bool displayTrueDistance;
        bool displaySlopeDistance;

        public GuidanceWizardViewModel()
            : base(DialogButtons.Ok)
        {
            this.DisplayName = "Guidance Wizard";
            // The button set passed to the base constructor is replaced here, so the dialog shows
            // OK and Cancel.
            DialogButtons = DialogButtons.OkCancel;

            // Preselects the first text display tool of the active document, or null when there is
            // none.
            SelectedTabularTextWindow = TabularTextWindows.FirstOrDefault();

            newWindow = true;
            useTrue = true;
            displayTrueDistance = true;
        }

        public IGuidanceObject SelectedFromItem
        {
            get { return selectedFromItem; }
            // ToItems depends on the source item, so its change is raised as well. SelectedToItem
            // is left as it is, even if it no longer appears in the new ToItems.
            set
            {
                if (selectedFromItem != value)
                {
                    selectedFromItem = value;
                    NotifyOfPropertyChange(() => SelectedFromItem);
                    NotifyOfPropertyChange(() => ToItems);
                }
            }
        }

        public IGuidanceObject SelectedToItem
        {
            get { return selectedToItem; }
            set
            {
                if (selectedToItem != value)
                {
                    selectedToItem = value;
                    NotifyOfPropertyChange(() => SelectedToItem);
                    // IsNotRouteGuidance is derived from the target, so it is refreshed whenever
                    // the target changes.
                    NotifyOfPropertyChange(() => IsNotRouteGuidance);
                }
            }
        }

        public IEnumerable<IGuidanceObject> FromItems
        {
            get
            {
                // Queried afresh from the object service on every read, so the list reflects
                // objects added since the dialog opened.
                return IoC.Get<IGuidanceObjectService>().AllItems
                    .Where(i => i is IGuidancePoint || i is Guidance3DLine);
            }
        }

        public IEnumerable<IGuidanceObject> ToItems
        {
            get
            {
                // A 3D line can only be paired with 3D lines, and a point with points, routes or
                // 3D lines. With no source selected, or any other source kind, the list is empty.
                if (selectedFromItem is Guidance3DLine)
                {
                    return IoC.Get<IGuidanceObjectService>().AllItems
                        .Where(i => i is Guidance3DLine);
                }
                if (selectedFromItem is IGuidancePoint)
                {
                    return IoC.Get<IGuidanceObjectService>().AllItems
                        .Where(i => i is IGuidancePoint || i is IGuidanceRoute || i is Guidance3DLine);
                }
                return Enumerable.Empty<GuidanceObject>();
            }
        }

        public IEnumerable<TextDisplayViewModel> TabularTextWindows
        {
            get
            {
                var shell = IoC.Get<Framework.Services.IShell>();
                if (shell != null)
                {
                    // Only tools of the shell's currently active item are offered.
                    return shell.ActiveItem.Tools.OfType<TextDisplayViewModel>();
                }
                return Enumerable.Empty<TextDisplayViewModel>();
            }
        }

        public TextDisplayViewModel SelectedTabularTextWindow
        {
            get
            {
                return selectedTabularTextWindow;
            }
            set
            {
                selectedTabularTextWindow = value;
                NotifyOfPropertyChange(() => SelectedTabularTextWindow);
            }
        }

        /// <summary>
        /// Re-enumerates the active item's tools on every read.
        /// </summary>
        public bool HasWindow => TabularTextWindows != null && TabularTextWindows.Any();

        /// <summary>
        /// Raises no change notification, unlike the other options.
        /// </summary>
        public bool NewWindow { get { return newWindow; } set { newWindow = value; } }

        /// <summary>
        /// Also true while no target is selected.
        /// </summary>
        public bool IsNotRouteGuidance => !(selectedToItem is IGuidanceRoute);

        public bool UseTrue
        {
            get { return useTrue; }
            set
            {
                useTrue = value;
                NotifyOfPropertyChange(() => UseTrue);
                NotifyOfPropertyChange(() => UseGrid);
            }
        }

        /// <summary>
        /// An inverse view of useTrue. Setting either property raises both notifications, so bound
        /// radio buttons stay in step.
        /// </summary>
        public bool UseGrid
        {
            get { return !useTrue; }
            set
            {
                useTrue = !value;
                NotifyOfPropertyChange(() => UseGrid);
                NotifyOfPropertyChange(() => UseTrue);
            }
        }

        public bool DisplayLabelSide
        {
            get { return displayLabelSide; }
            set
            {
                displayLabelSide = value;
                NotifyOfPropertyChange(() => DisplayLabelSide);
                NotifyOfPropertyChange(() => DisplayLabelTop);
            }
        }

        /// <summary>
        /// An inverse view of displayLabelSide, kept in step the same way as UseGrid.
        /// </summary>
        public bool DisplayLabelTop
        {
            get { return !displayLabelSide; }
            set
            {
                displayLabelSide = !value;
                NotifyOfPropertyChange(() => DisplayLabelTop);
                NotifyOfPropertyChange(() => DisplayLabelSide);
            }
        }

        public bool DisplayTrueDistance
        {
            get { return displayTrueDistance; }
            set
            {
                displayTrueDistance = value;
                NotifyOfPropertyChange(() => DisplayTrueDistance);
                NotifyOfPropertyChange(() => DisplayGridDistance);
            }
        }

        /// <summary>
        /// An inverse view of displayTrueDistance, kept in step the same way.
        /// </summary>
        public bool DisplayGridDistance
        {
            get { return !displayTrueDistance; }
            set
            {
                displayTrueDistance = !value;
                NotifyOfPropertyChange(() => DisplayGridDistance);
                NotifyOfPropertyChange(() => DisplayTrueDistance);
            }
        }

        public bool DisplaySlopeDistance
        {
            get { return displaySlopeDistance; }
            set
            {
                displaySlopeDistance = value;
                NotifyOfPropertyChange(() => DisplaySlopeDistance);
            }
        }

        /// <summary>
        /// Does nothing when the user guidance service or the factory result is null. The
        /// calculation is added to the service before any window work, so it stays registered even
        /// if the later display steps stop early.
        /// </summary>
        private void SetupGuidance()
        {
            // create calculation & add it to guidance
            var guidance = IoC.Get<UserGuidanceService>();
            if (guidance != null)
            {
                var calc = GuidanceCalculationFactory.Create(selectedFromItem, selectedToItem);

                if (calc != null)
                {
                    guidance.AddItem(calc);

                    // create window & add header
                    if (!HasWindow || NewWindow)
                    {
                        CreateTextWindow();
                    }

                    // add  features to table
                    var textWindowItems = calc.TextItem;

                    // A side label adds the calculation's name property as a row, while the top
                    // layout adds a plain header carrying the calculation name.
                    if (displayLabelSide)
                    {
                        // if using label to the side
                        var textItem = textWindowItems.AttributesText.NameText;
                        selectedTabularTextWindow
                            .AddItem(
                                TextDisplayProperty.Create(textItem.Name, textItem));
                    }
                    else
                    {
                        selectedTabularTextWindow
                            .AddItem(
                                new TextDisplayHeader(calc.Name));
                    }

                    // Only point-to-point and point-to-route calculations get value rows; the 3D
                    // kinds end up with just the name or header row.
                    if (calc is PointToPointGuidance)
                    {
                        CreatePointToPointDisplay(calc as PointToPointGuidance);
                    }
                    else if (calc is PointToRouteGuidance)
                    {
                        CreatePointToRouteDisplay(calc as PointToRouteGuidance);
                    }

                    // The configuration dialog's result is not checked, so SaveConfig runs however
                    // that dialog closes.
                    DialogHelper.ShowDialog(
                        new ConfigureTextDisplayViewModel(selectedTabularTextWindow), null,
                        new Dictionary<string, object>
                        {
                            { "ShowInTaskbar", false },
                            { "SizeToContent", System.Windows.SizeToContent.Manual },
                            { "Height", 400 },
                            { "Width", 600 },
                        });

                    selectedTabularTextWindow.SaveConfig();
                }
            }
        }

        private void CreatePointToPointDisplay(PointToPointGuidance calc)
        {
            if (calc == null)
            {
                return;
            }

            // Returns without adding rows when the text item is not point-to-point text.
            if (!(calc.TextItem is PointToPointGuidanceText textWindowItems))
            {
                return;
            }

            var ptTrackText = textWindowItems.PointToPointTrackingText;

            // azimuth or direction text
            var textItem = useTrue ? ptTrackText.LineSegmentDataText.BearingText.AzimuthText : ptTrackText.LineSegmentDataText.BearingText.BearingTextItem;
            selectedTabularTextWindow
                .AddItem(
                    TextDisplayProperty.Create(textItem.Name, textItem));

            // distance
            var distTextItem = displayTrueDistance ? ptTrackText.LineSegmentDataText.HorizontalDistanceText.TrueText : ptTrackText.LineSegmentDataText.HorizontalDistanceText.GridText;
            selectedTabularTextWindow
                .AddItem(
                    TextDisplayProperty.Create("Distance (T)", distTextItem));

            // slope distance
            if (displaySlopeDistance)
            {
                var slopeTextItem = ptTrackText.LineSegmentDataText.SlopeDistanceGridText;
                selectedTabularTextWindow
                    .AddItem(
                        TextDisplayProperty.Create("Slope Range", slopeTextItem));
            }
        }

        /// <summary>
        /// Adds four rows in order: station, off-segment distance, distance to route end and
        /// forward bearing. None of the true/grid or distance options are consulted here.
        /// </summary>
        private void CreatePointToRouteDisplay(PointToRouteGuidance calc)
        {
            if (calc == null)
            {
                return;
            }

            if (!(calc.TextItem is PointToRouteGuidanceText textWindowItems))
            {
                return;
            }

            var ptTrackText = textWindowItems.PointToRouteTrackingText;

            // station distance
            var textItem = ptTrackText.RouteTrackingDetailsText.StationText;
            selectedTabularTextWindow
                .AddItem(
                    TextDisplayProperty.Create(textItem.Name, textItem));

            // offsegment distance
            var offSegDistTextItem = ptTrackText.RouteTrackingDetailsText.OffSegmentDistanceText;
            selectedTabularTextWindow
                .AddItem(
                    TextDisplayProperty.Create("Offline", offSegDistTextItem));

            // distance end
            var distEndTextItem = ptTrackText.RouteTrackingDetailsText.RouteEndText.RouteDistanceToEndText;
            selectedTabularTextWindow
                .AddItem(
                    TextDisplayProperty.Create("Distance To End", distEndTextItem));

            // forward bearing
            var fwdBrgTextItem = ptTrackText.RouteTrackingDetailsText.ForwardBearingText;
            selectedTabularTextWindow
                .AddItem(
                    TextDisplayProperty.Create(fwdBrgTextItem.Name, fwdBrgTextItem));
        }

        /// <summary>
        /// Sets the window through the property so bindings see it, shows it as a tool, then
        /// empties its Items so that only the rows added afterwards appear. With no shell, the
        /// previous selection stays.
        /// </summary>
        private void CreateTextWindow()
        {
            // create
            var shell = IoC.Get<Framework.Services.IShell>();
            if (shell != null)
            {
                SelectedTabularTextWindow = new TextDisplayViewModel();
                shell.ShowTool(SelectedTabularTextWindow);
                SelectedTabularTextWindow.Items.Clear();
            }
        }

        /// <summary>
        /// The dialog counts as changed only when both a source and a target are selected.
        /// </summary>
        public override bool HasChanges()
        {
            return selectedFromItem != null && selectedToItem != null;
        }

        /// <summary>
        /// Only the source is cleared afterwards, through the field and without notification; the
        /// target, window and display options carry over.
        /// </summary>
        public override void SaveChanges()
        {
            SetupGuidance();
            selectedFromItem = null;
        }

        public override void RevertChanges()
        {
            // Cancelling clears the source the same way and keeps the other selections.
            selectedFromItem = null;
        }
    }
}
