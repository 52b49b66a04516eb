/*
 * Supplies the context menu for one calibration epoch drawn on the map. Edit opens a dialog over
 * that epoch, and Accept and Reject set its IsUsed flag. Each action ends by calling NotifyChanged
 * on the calibration, so layers listening to its Changed event redraw. A new menu is built on each
 * read of ContextMenu.
 */
namespace ElleVo.UsblCal.ViewModels
{
    using Caliburn.Micro;
    using Common;
    using Common.Coordinates;
    using ElleVo.Maps;
    using Framework;
    using Framework.Results;
    using Modules.Menu;
    using Modules.Menu.Models;
    using Modules.Menu.ViewModels;
    using Models;
    using System.Collections.Generic;
    using System.Windows;

    /// <summary>
    /// The context menu provider for the MapLayer.
    /// </summary>
    internal class SelectableEpoch : ISelectable
    {
        private UsblEpoch epoch;
        private Map map;
        private UsblCalibration cal;

        /// <summary>
        /// Initializes a new instance of the <see cref="SelectableEpoch"/> class.
        /// </summary>
        /// <param name="epoch">Epoch that the map symbol represents.</param>
        /// <param name="map">Map which supplies Projection.</param>
        /// <param name="cal">Usbl Calibration that context menu is triggered from.</param>
        public SelectableEpoch(UsblEpoch epoch, Map map, UsblCalibration cal)
        {
            this.epoch = epoch;
            this.map = map;
            this.cal = cal;
        }

        /// <inheritdoc/>
        public IMenu ContextMenu
        {
            get
            {
                var menu = new MenuViewModel();

                // Add whatever menu items we need
                menu.Add(new MenuItem("Edit", Edit));
                // Accept and Reject exclude each other: CanAccept holds only while IsUsed is
                // false, and CanReject only while it is true.
                menu.Add(new MenuItem("Accept", Accept, CanAccept));
                menu.Add(new MenuItem("Reject", Reject, CanReject));

                return menu;
            }
        }

        /// <inheritdoc/>
        public Projected2D MousePosition { get; set; }

        private UsblEpochViewModel ViewModel { get; set; }

        private IEnumerable<IResult> Edit()
        {
            var epochViewModel = new UsblEpochViewModel(epoch);
            // The editor gets a one-item list, so it works on this single epoch, together with the
            // calibration's station list.
            var ctr = new EditUsblRangePropertiesViewModel(new List<UsblEpochViewModel> { epochViewModel }, cal.StationDataList);

            yield return Show.ScreenDialog(
            ctr,
            settings: new Dictionary<string, object> { { "ShowInTaskbar", false }, { "Owner", Application.Current.MainWindow } });

            // This runs only when the coroutine resumes after the dialog result completes, so
            // listeners redraw with the edited values.
            cal.NotifyChanged();
        }

        private IEnumerable<IResult> Accept()
        {
            epoch.IsUsed = true;

            cal.NotifyChanged();

            // The empty result only makes this method an iterator, so the flag change and
            // notification above run when the coroutine starts enumerating it.
            yield return new LambdaResult(Action =>
            {
            });
        }

        private bool CanAccept()
        {
            return epoch.IsUsed == false;
        }

        private IEnumerable<IResult> Reject()
        {
            epoch.IsUsed = false;

            cal.NotifyChanged();

            yield return new LambdaResult(Action =>
            {
            });
        }

        private bool CanReject()
        {
            return epoch.IsUsed;
        }
    }
}
