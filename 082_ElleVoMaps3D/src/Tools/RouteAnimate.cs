/*
 * Flies the map camera along a route's points, one segment at a time, at a set speed and height
 * above each point. AnimatePath copies the points from the route's selected point onward and opens
 * the dialog. Start aims the camera and calls ContinueAnimation, which hands the next pair of
 * points to Animate. Animate turns the segment length into a duration, and AnimateTo starts camera
 * animations; the position animation's Completed event calls ContinueAnimation again until the
 * points run out and Cancel restores the camera. Pause and Start share index, startTime and
 * elapsedTime, so a resumed segment plays only its remaining time.
 */
namespace ElleVo.Maps3D.Tools
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Media.Animation;
    using System.Windows.Media.Media3D;
    using System.Windows.Threading;
    using Caliburn.Micro;
    using ElleVo.Common.Time;
    using ElleVo.Common.Units;
    using ElleVo.Framework.Results;
    using ElleVo.Maps3D.Lib3D.Controls;
    using ElleVo.Maps3D.Models;
    using ElleVo.Maps3D.Tools.ViewModels;
    using HelixToolkit.Wpf;

    public class RouteAnimate : IDisposable
    {
        private Map3D map3D;

        /// <summary>
        /// Position in Points of the end of the next segment to play. ContinueAnimation reads
        /// Points[index - 1] and Points[index] and then advances it, so it starts at 1.
        /// </summary>
        private int index;

        /// <summary>
        /// Clock reading when the current segment's position animation began; Pause subtracts it
        /// from the current time.
        /// </summary>
        private TimeSpan startTime;

        /// <summary>
        /// Time of the current segment already played before one or more pauses. It adds up over
        /// repeated pauses and is cleared when a segment is reached from a Completed event or an
        /// internal skip.
        /// </summary>
        private TimeSpan elapsedTime;

        /// <summary>
        /// Animations for the camera's position, look direction and up direction; only a1 carries
        /// the run from one segment to the next.
        /// </summary>
        private Point3DAnimation a1;

        private Vector3DAnimation a2;

        private Vector3DAnimation a3;

        private LodControlBase model;

        private RouteAnimateViewModel viewModel;

        /// <summary>
        /// Camera pose captured at construction, put back by Cancel once a route model has been
        /// found.
        /// </summary>
        private Point3D lastCameraPosition;

        private Vector3D lastCamearLook;

        private Vector3D lastCameraUp;

        public RouteAnimate(Map3D map3d)
        {
            this.map3D = map3d;
            this.index = 1;
            // Default speed of 5 knots and height of 3 metres, added to the Z of every point.
            this.Speed = Speed.FromKnots(5);
            this.Altitude = Length.FromMetres(3).ToDistance();
            this.elapsedTime = TimeSpan.FromSeconds(0);
            this.lastCameraPosition = this.map3D.HelixViewport3D.Camera.Position;
            this.lastCamearLook = this.map3D.HelixViewport3D.Camera.LookDirection;
            this.lastCameraUp = this.map3D.HelixViewport3D.Camera.UpDirection;
        }

        public Speed Speed { get; set; }

        public Length Altitude { get; set; }

        public AnimateStatus Status { get; set; }

        private IList<Point3D> Points { get; set; }

        /// <summary>
        /// Creates the view model that both the dialog and the end-of-route notice use, and runs
        /// the dialog through a Caliburn.Micro coroutine.
        /// </summary>
        public System.Threading.Tasks.Task ShowView()
        {
            this.viewModel = new RouteAnimateViewModel(this);

            var coroutine = Coroutine.ExecuteAsync(new List<IResult> { Show.Dialog(this.viewModel) }.GetEnumerator());
            return coroutine;
        }

        public void Start()
        {
            // Pause left index one past the interrupted segment, so stepping it back makes
            // ContinueAnimation replay that segment for its remaining time.
            if (this.Status == AnimateStatus.Pause)
            {
                this.index--;
            }
            else
            {
                this.index = 1;
                this.elapsedTime = TimeSpan.FromSeconds(0);

                // Point3D is a struct, so raising these copies by Altitude leaves the stored route
                // unchanged.
                var startPoint = this.Points.First();
                startPoint.Z += this.Altitude.ElevationValue;
                var nextPoint = this.Points[1];
                nextPoint.Z += this.Altitude.ElevationValue;

                var dirVector3D = nextPoint - startPoint;
                // Makes the camera look at the raised first point along the direction toward the
                // second, over 1000 ms, with +Z as up.
                CameraHelper.LookAt(
                    this.map3D.HelixViewport3D.Camera, startPoint, dirVector3D, new Vector3D(0, 0, 1), 1000);
            }

            this.Status = AnimateStatus.Start;
            // A null source keeps elapsedTime, so after a pause the resumed segment is shortened
            // by the time already played.
            this.ContinueAnimation(null, null);
        }

        public void Pause()
        {
            // Does nothing when no segment animation has been started.
            if (this.a1 != null)
            {
                // Restarting each animation with a null BeginTime and SnapshotAndReplace holds the
                // property at its current animated value, instead of letting it jump to the end
                // value already set on the camera.
                this.a1.BeginTime = null;
                // Example: a segment started at 10.0 s and paused at 12.5 s adds 2.5 s, which
                // Animate later subtracts from the segment's full duration.
                this.elapsedTime += TimeController.SystemNow - this.startTime;

                this.map3D.HelixViewport3D.Camera.BeginAnimation(
                    ProjectionCamera.PositionProperty, this.a1, HandoffBehavior.SnapshotAndReplace);

                this.a2.BeginTime = null;
                this.map3D.HelixViewport3D.Camera.BeginAnimation(
                    ProjectionCamera.LookDirectionProperty, this.a2, HandoffBehavior.SnapshotAndReplace);

                this.a3.BeginTime = null;
                this.map3D.HelixViewport3D.Camera.BeginAnimation(
                    ProjectionCamera.UpDirectionProperty, this.a3, HandoffBehavior.SnapshotAndReplace);
                // Detaching ContinueAnimation keeps the stopped animation from moving on to the
                // next segment.
                this.a1.Completed -= this.ContinueAnimation;
                this.Status = AnimateStatus.Pause;
            }
        }

        public void Cancel()
        {
            // Passing null removes any animation on each property, including one held by Pause.
            this.map3D.HelixViewport3D.Camera.BeginAnimation(
                ProjectionCamera.PositionProperty, null, HandoffBehavior.SnapshotAndReplace);

            this.map3D.HelixViewport3D.Camera.BeginAnimation(
                ProjectionCamera.LookDirectionProperty, null, HandoffBehavior.SnapshotAndReplace);

            this.map3D.HelixViewport3D.Camera.BeginAnimation(
                ProjectionCamera.UpDirectionProperty, null, HandoffBehavior.SnapshotAndReplace);
            this.a1 = null;
            this.a2 = null;
            this.a3 = null;
            this.Status = AnimateStatus.Stop;
            this.viewModel?.TryClose();
            // The saved pose is restored only when AnimatePath found a model, and that model is
            // then selected on the map.
            if (this.model != null)
            {
                this.map3D.HelixViewport3D.Camera.Position = this.lastCameraPosition;
                this.map3D.HelixViewport3D.Camera.LookDirection = this.lastCamearLook;
                this.map3D.HelixViewport3D.Camera.UpDirection = this.lastCameraUp;

                this.map3D.SelectedItem = this.model;
            }
        }

        /// <summary>
        /// Finds the child of the map's LOD container with the given Id. Only for a RouteControl
        /// does it copy the points into Points and open the dialog; in any other case it does
        /// nothing.
        /// </summary>
        public void AnimatePath(Guid id)
        {
            this.model = this.map3D.LodControlsContainer.Children.Where(i => i is LodControlBase)
                             .Where(o => (o as LodControlBase).Id == id).FirstOrDefault() as LodControlBase;

            if (this.model != null && this.model is RouteControl)
            {
                var rcModel = this.model as RouteControl;
                // Begins one point before the route's selected point, clamped to the first point.
                // Example: SelectedIndex 3 starts at point 2, and SelectedIndex 0 starts at point
                // 0.
                var index = rcModel.SelectedIndex - 1;
                index = index < 0 ? 0 : index;
                this.Points = new List<Point3D>();

                // SubseaPath is used instead of Path whenever it is non-null.
                Dispatcher.CurrentDispatcher.Invoke(() =>
                    {
                        if (rcModel.SubseaPath != null)
                        {
                            for (var i = index; i < rcModel.SubseaPath.Count; i++)
                            {
                                this.Points.Add(rcModel.SubseaPath[i]);
                            }
                        }
                        else
                        {
                            for (var i = index; i < rcModel.Path.Count; i++)
                            {
                                this.Points.Add(rcModel.Path[i]);
                            }
                        }

                        // A segment needs at least two points; with fewer, the dialog is not
                        // shown.
                        if (this.Points.Count < 2)
                        {
                            return;
                        }

                        this.ShowView();
                    });
            }
        }

        /// <summary>
        /// Plays one segment from start to end with the camera looking along it. start and end are
        /// copies, so raising their Z does not alter Points.
        /// </summary>
        private void Animate(Point3D start, Point3D end)
        {
            start.Z += this.Altitude.ElevationValue;
            end.Z += this.Altitude.ElevationValue;
            var l = end - start;
            // Two points at the same raised position give no direction, so the segment is skipped
            // and the next one begins.
            if (l.LengthSquared == 0)
            {
                this.ContinueAnimation(this, EventArgs.Empty);
                return;
            }

            var dis = Length.FromDistance(l.Length).ToMeters();
            // The duration in milliseconds is distance over speed. Example: 10 m at 5 knots (about
            // 2.572 m/s) gives about 3888 ms.
            double animationTimeSpans = dis.Value / this.Speed.MetresPerSecond * 1000;

            // After a resume, the part already played is taken off; if that leaves zero or less,
            // AnimateTo starts no animation.
            if (this.elapsedTime != TimeSpan.FromSeconds(0))
            {
                animationTimeSpans -= this.elapsedTime.TotalMilliseconds;
            }

            // The unit vector becomes the camera's look direction for this segment.
            l.Normalize();
            // A null result means the camera jumped at once and no Completed event will fire, so
            // the chain is advanced here.
            if (this.AnimateTo(
                this.map3D.HelixViewport3D.Camera, end, l, new Vector3D(0, 0, 1), animationTimeSpans) == null)
            {
                this.ContinueAnimation(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Handles a1.Completed and is also called directly; a null source marks a call from Start,
        /// which keeps elapsedTime. Past the last point it cancels the run, restoring the camera
        /// and closing the dialog, and then notifies the view model.
        /// </summary>
        private void ContinueAnimation(object source, EventArgs e)
        {
            if (this.index < this.Points.Count)
            {
                var start = this.Points[this.index - 1];
                var end = this.Points[this.index++];
                if (source != null)
                {
                    this.elapsedTime = TimeSpan.FromSeconds(0);
                }

                this.Animate(start, end);
            }
            else
            {
                this.Cancel();
                this.viewModel.Notify();
            }
        }

        /// <summary>
        /// Sets the camera's base values to the targets first, then animates from the old values.
        /// With FillBehavior.Stop, each animation releases its property when it completes, and the
        /// base value, already the target, shows.
        /// </summary>
        public Vector3DAnimation AnimateTo(
            ProjectionCamera camera, Point3D newPosition, Vector3D newDirection,
            Vector3D newUpDirection, double animationTime)
        {
            var oldPosition = camera.Position;
            var oldDirection = camera.LookDirection;
            var oldUpDirection = camera.UpDirection;
            camera.Position = newPosition;
            camera.LookDirection = newDirection;
            camera.UpDirection = newUpDirection;

            if (animationTime > 0)
            {
                this.startTime = TimeController.SystemNow;
                // Position moves over the segment's duration, while the look and up directions
                // turn over a fixed 2000 ms.
                this.a1 = new Point3DAnimation(oldPosition, newPosition, new Duration(TimeSpan.FromMilliseconds(animationTime)))
                {
                    FillBehavior = FillBehavior.Stop
                };
                // Each Completed handler removes its animation from the camera property.
                this.a1.Completed += (s, a) =>
                    {
                        camera.BeginAnimation(ProjectionCamera.PositionProperty, null);
                    };
                camera.BeginAnimation(ProjectionCamera.PositionProperty, this.a1);

                this.a2 = new Vector3DAnimation(
                    oldDirection, newDirection, new Duration(TimeSpan.FromMilliseconds(2000)))
                {
                    FillBehavior = FillBehavior.Stop
                };
                this.a2.Completed += (s, a) =>
                    {
                        camera.BeginAnimation(ProjectionCamera.LookDirectionProperty, null);
                    };
                camera.BeginAnimation(ProjectionCamera.LookDirectionProperty, this.a2);

                this.a3 = new Vector3DAnimation(
                    oldUpDirection, newUpDirection, new Duration(TimeSpan.FromMilliseconds(2000)))
                {
                    FillBehavior = FillBehavior.Stop
                };
                this.a3.Completed += (s, a) =>
                    {
                        camera.BeginAnimation(ProjectionCamera.UpDirectionProperty, null);
                    };
                camera.BeginAnimation(ProjectionCamera.UpDirectionProperty, this.a3);
                // Subscribed after the clearing handler; this link is what carries the run to the
                // next segment.
                this.a1.Completed += this.ContinueAnimation;
                // Any non-null result tells Animate that an animation is running.
                return this.a3;
            }

            // A non-positive duration moves the camera immediately and creates no Completed
            // handler, so the caller advances the chain.
            return null;
        }

        /// <summary>
        /// Stops any animation, restores the camera when a model was found, closes the dialog and
        /// drops the view model.
        /// </summary>
        public void Dispose()
        {
            this.Cancel();
            this.viewModel = null;
        }
    }
}
