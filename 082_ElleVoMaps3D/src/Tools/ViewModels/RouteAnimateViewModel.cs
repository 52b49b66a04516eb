/*
 * Floating control pane for a route animation. Speed and altitude are copied into editable
 * properties; Apply writes them back, and CanApply is true only while the edits differ from the
 * animation. Start, Pause and Cancel forward to the animation and then call Notify, because their
 * Can* guards read the animation's Status, which raises no change here.
 */
using System.ComponentModel.Composition;

using Caliburn.Micro;

using ElleVo.Documents.Models;
using ElleVo.Framework;
using ElleVo.Framework.Services;
using ElleVo.Common.Units;
using ElleVo.Framework.Results;
using ElleVo.Modules.Menu.ViewModels;
using System.Windows;
using ElleVo.Common.Interfaces;
using ElleVo.Maps3D.Models;

namespace ElleVo.Maps3D.Tools.ViewModels
{
    public class RouteAnimateViewModel : ElleVo.Framework.Tool
    {
        private RouteAnimate routeAnimate = null;
        private Speed speed;
        private Length altutude;


        public RouteAnimateViewModel(RouteAnimate animation)
        {
            RouteAnimate = animation;
            DisplayName = "Animation Control";
        }

        public RouteAnimate RouteAnimate
        {
            get
            {
                return routeAnimate;
            }

            set
            {
                routeAnimate = value;
                // Setting the animation copies its values through the notifying setters. A null
                // animation throws NullReferenceException here.
                Speed = routeAnimate.Speed;
                Altitude = routeAnimate.Altitude;
            }
        }

        public Speed Speed
        {
            get { return speed; }
            set
            {
                speed = value;
                NotifyOfPropertyChange("Speed");
                // Every edit re-evaluates CanApply. For example, with the animation at speed 10,
                // editing Speed to 12 makes CanApply true, and after Apply both hold 12 and it is
                // false.
                NotifyOfPropertyChange("CanApply");
            }
        }

        public Length Altitude
        {
            get { return altutude; }
            set
            {
                altutude = value;
                NotifyOfPropertyChange("Altitude");
                NotifyOfPropertyChange("CanApply");
            }
        }


        public void Apply()
        {
            routeAnimate.Speed = Speed;
            routeAnimate.Altitude = Altitude;
            // Values are copied across before CanApply is notified, so the guard now sees matching
            // values.
            NotifyOfPropertyChange("CanApply");
        }

        public bool CanApply => (routeAnimate.Speed != Speed) || (routeAnimate.Altitude != Altitude);

        public void Start()
        {
            routeAnimate.Start();
            Notify();
        }

        /// <summary>
        /// Start is enabled unless the animation is already running, Pause only while it runs, and
        /// Cancel unless it is stopped.
        /// </summary>
        public bool CanStart => routeAnimate.Status != AnimateStatus.Start;

        public void Pause()
        {
            routeAnimate.Pause();
            Notify();
        }

        public bool CanPause => routeAnimate.Status == AnimateStatus.Start;

        public void Cancel()
        {
            routeAnimate.Cancel();
            Notify();
        }

        public bool CanCancel => routeAnimate.Status != AnimateStatus.Stop;

        public void Notify()
        {
            NotifyOfPropertyChange("CanStart");
            NotifyOfPropertyChange("CanPause");
            NotifyOfPropertyChange("CanCancel");

        }

        protected override void OnDeactivate(bool close)
        {
            // Deactivating or closing the pane cancels the animation, so it does not keep running
            // without its controls.
            Cancel();
        }

        /// <summary>
        /// This panel is floating by default.
        /// </summary>
        public override PaneLocation PreferredLocation
        {
            get
            {
                return PaneLocation.Floating;
            }
        }
    }
}
