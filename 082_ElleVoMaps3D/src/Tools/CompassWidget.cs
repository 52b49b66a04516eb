/*
 * Shows the camera's compass heading for a 3D map view. Enable runs its setup only on the first
 * call: it stores the map and its perspective camera, subscribes to the viewport's CameraChanged
 * event and computes a first heading. After that, each camera change writes a newly formatted
 * heading string to the view model. Disable only hides the view model, and Dispose removes the
 * subscription.
 */
using System;
using System.ComponentModel.Composition;

using ElleVo.Common.Units;
using ElleVo.Maps3D.Tools.ViewModels;
using ElleVo.Maps3D.Models;

using HelixToolkit.Wpf;


namespace ElleVo.Maps3D.Tools
{
  [Export(typeof(IWidget))]
  [PartCreationPolicy(CreationPolicy.NonShared)]
  public class CompassWidget : IWidget, IDisposable
  {
    private CompassViewModel viewModel;
    private System.Windows.Media.Media3D.PerspectiveCamera camera;
    private Map3D map3D;

    public string Name => "Compass";

    public CompassViewModel ViewModel => viewModel;

    public bool IsEnabled { get; set; }
    public bool IsLoaded { get; set; }

    public CompassWidget()
    {
      viewModel = new CompassViewModel();
}

    public void Enable(Map3D map3D)
    {
      // The camera subscription is made here only while IsLoaded is false, and IsLoaded is set
      // true once it is made.
      if (!IsLoaded)
      {
        this.map3D = map3D;

        // The cast throws if the viewport's camera is not a PerspectiveCamera.
        camera = (System.Windows.Media.Media3D.PerspectiveCamera)map3D.HelixViewport3D.Camera;
        map3D.HelixViewport3D.CameraChanged += OnCameraChanged;
        IsLoaded = true;
        // The handler ignores its arguments, so calling it directly gives a heading before the
        // camera first moves.
        OnCameraChanged(null, null);
      }

      viewModel.IsVisible = true;
      IsEnabled = true;
    }

    public void Disable()
    {
      if (viewModel != null)
      {
        viewModel.IsVisible = false;
      }
      IsEnabled = false;
    }

    private void OnCameraChanged(object source, System.Windows.RoutedEventArgs e)
    {
      var point1 = map3D.ProjectCenter.Inverse.Transform(camera.Position);
      var projectHeading = System.Windows.Vector.AngleBetween((new System.Windows.Point(camera.Position.X, camera.Position.Y) - new System.Windows.Point(camera.LookDirection.X, camera.LookDirection.Y)), new System.Windows.Vector(0, 1));

      // AngleBetween returns signed degrees in (-180, 180], so subtracting 180 gives (-360, 0];
      // for example, 90 becomes -90 and then wraps to 270.
      double heading = projectHeading - 180;
      if (heading > 360)
      {
        heading -= 360;
      }
      if (heading < 0)
      {
        heading += 360;
      }

      viewModel.Heading = string.Format("{0,3:N1}° G", heading);
    }

    #region IDisposable
    public void Dispose()
    {
      if (map3D != null)
      {
        map3D.HelixViewport3D.CameraChanged -= OnCameraChanged;
      }
    }
    #endregion
  }
}
