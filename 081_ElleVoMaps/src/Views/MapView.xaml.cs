/*
 * Hosts the map control and wraps it with a toolbar, scale bar, north arrow and coordinate and
 * station text overlays. When the map shows its toolbar, a 10-second timer hides the toolbar, and
 * the next mouse movement brings it back and restarts the countdown. Files dropped on the control
 * are passed in turn to every IMapFileDropHandler resolved from the Caliburn.Micro container. The
 * scale bar is sized from the map's ActualScale and labelled with the working unit symbol from
 * Geodesy.
 */
using ElleVo.Geodetics;
using ElleVo.Maps.ViewModels;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Caliburn.Micro;
using System.Windows.Threading;
using ElleVo.Common.Units;

namespace ElleVo.Maps.Views
{
    public partial class MapView : UserControl, IMapView
    {
        /// <summary>
        /// Created only when the map shows its toolbar at construction, so it is null otherwise and
        /// every later use is null-conditional or guarded.
        /// </summary>
        DispatcherTimer timer;
        public MapView()
        {
            InitializeComponent();
            // InitializeMap uses the map element created by InitializeComponent, so it has to run
            // second.
            InitializeMap();

            if (Map.ShowToolbar)
            {
                timer = new DispatcherTimer {Interval = TimeSpan.FromSeconds(10), IsEnabled = true };
                timer.Tick += OnTimerTick;
            }
            else
            {
                ToolBarTray.Visibility = Visibility.Collapsed;
            }
        }

        public void UpdateMapSetup()
        {
            if (Map.ShowToolbar)
            {
                ToolBarTray.Visibility = Visibility.Visible;
                coordinateView.Visibility = Visibility.Visible;
            }
            else
            {
                ToolBarTray.Visibility = Visibility.Collapsed;
                coordinateView.Visibility = Visibility.Collapsed;
                // Without a toolbar the map is locked to a fixed 90-degree rotation.
                map.FixedRotation = Angle.FromDegrees(90);
                map.RotationOption = RotationOption.Fixed;
            }
        }

        public void InitializeMap()
        {
            map.MapView = this;
        }

        public Guid Id { get { return map.Id; } }

        public Map Map { get { return map; } }

        #region Timer Methods

        void OnMouseMove(object sender, MouseEventArgs e)
        {
            ShowControls();
        }

        void OnTimerTick(object sender, object e)
        {
            HideControls();
        }

        void HideControls()
        {
            ToolBarTray.Visibility = Visibility.Collapsed;
            timer?.Stop();
            // HideControls subscribes to MouseMove and ShowControls unsubscribes, so after a hide
            // the first mouse movement shows the toolbar again and restarts the timer.
            MouseMove += OnMouseMove;
        }

        void ShowControls()
        {
            // With the toolbar disabled this returns early, so the MouseMove subscription stays in
            // place.
            if (!Map.ShowToolbar)
                return;
            ToolBarTray.Visibility = Visibility.Visible;
            timer?.Start();
            MouseMove -= OnMouseMove;
        }
        #endregion
        async void OnHandleDrop(object sender, DragEventArgs e)
        {
            if (e.Data == null || !e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                return;
            }

            var files = e.Data.GetData(DataFormats.FileDrop) as string[];
            if (files == null || !files.Any())
            {
                return;
            }

            var handlers = Caliburn.Micro.IoC.GetAll<IMapFileDropHandler>();
            // Handlers run one after another, each awaited before the next, and an exception from
            // one is swallowed so the remaining handlers still receive the files.
            foreach(var handler in handlers)
            { 

                try
                {
                    await handler.ProcessFilesAsync(files);
                }
                catch
                {
                }
            };
        }

        public void Cleanup()
        {
            // With no timer, Cleanup returns before DataContext is cleared as well.
            if (timer == null)
                return;

            timer.Tick -= OnTimerTick;
            timer.Stop();
            timer = null;
            DataContext = null;
        }

        public void SetMap(Map map) { }

        public void UpdateScaleBar()
        {
            if (Map == null)
                return;
            // 200 / ActualScale is the ground length that spans 200 screen units; for example,
            // ActualScale 0.5 gives 400, and if NiceFloor keeps 400 the bar is 200 wide and the
            // label reads "Scale: 2".
            double length = Projection.NiceFloor(200 / Map.ActualScale);
            ScaleBarText.Text = $"{length:N0} {ElleVo.Geodetics.Geodesy.Instance.Working.UoM.Symbol} Scale: {(1.0 / Map.ActualScale):0.#}";
            ScaleBarRect.Height = 10;
            ScaleBarRect.Width = length * Map.ActualScale;
            ScaleBarText.UpdateLayout();
            ScaleBarRect.UpdateLayout();
        }

        public void ShowScaleBar(bool isVisible = true)
        {
            var visibility = isVisible ? Visibility.Visible : Visibility.Collapsed;
            ScaleBarText.Visibility = visibility;
            ScaleBarRect.Visibility = visibility;
        }

        public void ShowNorthArrow(bool isVisible = true)
        {
            var visibility = isVisible ? Visibility.Visible : Visibility.Collapsed;
            NorthArrow.Visibility = visibility;
        }

        public void ShowCoordinateText(bool isVisible = true)
        {
            var visibility = isVisible ? Visibility.Visible : Visibility.Collapsed;
            CoordinateTextBlock.Visibility = visibility;
        }

        public void ShowStationText(bool isVisible = true)
        {
            var visibility = isVisible ? Visibility.Visible : Visibility.Collapsed;
            StationTextBlock.Visibility = visibility;
        }

        public void SetCoordinateText(string value)
        {
            CoordinateTextBlock.Text = value;
            // UpdateLayout forces a layout pass at once, so the new text is measured straight
            // away.
            CoordinateTextBlock.UpdateLayout();
        }

        public void SetStationText(string value)
        {
            StationTextBlock.Text = value;
            StationTextBlock.UpdateLayout();
        }
    }
}
