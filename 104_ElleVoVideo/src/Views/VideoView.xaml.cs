/*
 * Auto-hides the ButtonsPanel after 10 seconds and brings it back on mouse movement. The timer
 * runs only while the panel is visible, and the MouseMove handler is attached only while it is
 * hidden. Because the tick stops the timer, a hide adds the handler once, and the next mouse move
 * removes it again.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace ElleVo.Video.Views
{
    /// <summary>
    /// Interaction logic for VideoView.xaml
    /// </summary>
    public partial class VideoView : UserControl
    {
        private DispatcherTimer timer;

        public VideoView()
        {
            InitializeComponent();   
            
            // The timer is enabled here, so the first hide comes 10 seconds after construction.
            timer = new DispatcherTimer()
            {
                Interval = TimeSpan.FromSeconds(10),
                IsEnabled = true
            };
            timer.Tick += OnTimerTick;
        }
       

        private void OnMouseMove(object sender, MouseEventArgs e)
        {
            ShowControls();
        }
        private void OnTimerTick(object sender, object e)
        {
            HideControls();
        }

        private void HideControls()
        {
            ButtonsPanel.Visibility = Visibility.Hidden;

            timer?.Stop();
            this.MouseMove += OnMouseMove;
        }

        private void ShowControls()
        {
            ButtonsPanel.Visibility = Visibility.Visible;

            // Restarting the timer starts the 10-second interval over.
            timer?.Start();
            this.MouseMove -= OnMouseMove;
        }

        /// <summary>
        /// The timer is set to null here, which is why HideControls and ShowControls use
        /// null-conditional calls; a second call returns at the null check.
        /// </summary>
        internal void CleanupView()
        {
            if (this.timer == null)
                return;

            this.timer.Tick -= OnTimerTick;
            this.timer.Stop();
            this.timer = null;
            this.DataContext = null;
        }
    }
}
