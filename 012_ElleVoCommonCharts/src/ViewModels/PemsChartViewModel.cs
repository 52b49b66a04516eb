/*
 * Holds the state a WPF chart binds to for plotting camera positions and their fields of view,
 * light bar points, alignment points and a triangulated target with its recent history. SetCameras
 * and SetLightBarPoints load the fixed scene and call SetRanges, which fits a square axis window
 * around the cameras and light bar points. AddToData runs on each update: it replaces the target,
 * redraws one ray per camera and rolls the history. Each ray collection gets its camera position
 * from SetCameras, and AddToData keeps that point and swaps only the end point, so SetCameras must
 * run first. Display settings notify the view when they change and round-trip through ToXElement
 * and FromXElement.
 */
namespace ElleVo.Common.Charts.ViewModels
{
  #region Using Directives

  using System;
  using System.Collections.Generic;
  using System.Linq;
  using System.Xml.Linq;
  using Caliburn.Micro;
  using ElleVo.Common.Extensions;
  using System.Windows.Media;
  using Units;
  using ViewModel;

  #endregion

  public class PemsChartViewModel : BindableObject
  {
    /// <summary>
    /// Axis limits as raw DistanceValue numbers, written by SetRanges through the MinX to MaxY
    /// properties so the view is notified.
    /// </summary>
    public double minX;
    public double maxX;
    public double minY;
    public double maxY;

    private SolidColorBrush foregroundBrush;
    private SolidColorBrush backgroundBrush;

    private bool showDetails;
    private bool showLine;
    private int lineThickness;

    private bool showHistory;
    private bool showLegend;

    private int historyLength;

    private double historyMarkerSize;
    private double targetMarkerSize;

    private SolidColorBrush lineBrush;
    private SolidColorBrush targetMarkerBrush;
    private SolidColorBrush historyMarkerBrush;

    /// <summary>
    /// Positions of the first two cameras, stored by SetCameras and used by AddToData as ray
    /// origins; they keep their previous values when fewer cameras are passed.
    /// </summary>
    private Length cam0X;
    private Length cam0Y;
    private Length cam1X;
    private Length cam1Y;

    /// <summary>
    /// Collections are created before the settings so no binding sees a null collection; setting
    /// ShowLine here also sets LineThickness to 5.
    /// </summary>
    public PemsChartViewModel()
    {
      TargetItems = new BindableCollection<IPemsChartData>();
      HistoryItems = new BindableCollection<IPemsChartData>();

      CameraItems = new BindableCollection<IPemsChartCameraData>();
      Camera0Items = new BindableCollection<IPemsChartData>();
      Camera1Items = new BindableCollection<IPemsChartData>();
      LightBarItems = new BindableCollection<IPemsChartData>();
      Camera0RayItems = new BindableCollection<IPemsChartData>();
      Camera1RayItems = new BindableCollection<IPemsChartData>();
      AlignmentPoints = new BindableCollection<IPemsChartAlignmentPoint>();

      ShowHistory = true;
      ShowLegend = true;
      ShowLine = true;
      HistoryMarkerSize = 3;
      TargetMarkerSize = 10;
      TargetMarkerBrush = Brushes.DarkRed;
      HistoryMarkerBrush = Brushes.Yellow;
      LineBrush = Brushes.Tomato;
      HistoryLength = 30;
      ForegroundBrush = Brushes.White;
      BackgroundBrush = Brushes.Transparent;
    }

    /// <summary>
    /// Serializes the marker and history settings; colors go through ToColorString, and the history
    /// marker size is written as HistorySize, the first name FromXElement looks for.
    /// </summary>
    public XElement ToXElement(XName name)
    {
      XElement element = new XElement(name,
                                      new XElement("TargetMarkerColor", TargetMarkerBrush.Color.ToColorString()),
                                      new XElement("TargetMarkerSize", TargetMarkerSize),
                                      new XElement("ShowHistory", ShowHistory),
                                      new XElement("ShowDetails", ShowDetails),
                                      new XElement("HistoryLength", HistoryLength),
                                      new XElement("HistoryMarkerColor", HistoryMarkerBrush.Color.ToColorString()),
                                      new XElement("HistorySize", HistoryMarkerSize));
      return element;
    }
    
    /// <summary>
    /// Restores what ToXElement wrote; the nullable casts yield null for a missing element, so each
    /// absent setting keeps its current value, and HistoryMarkerSize is tried as a second name when
    /// HistorySize is absent.
    /// </summary>
    public void FromXElement(XElement element)
    {
      if (element == null)
        return;
      TargetMarkerSize = (double?)element.Element("TargetMarkerSize") ?? TargetMarkerSize;
      // The current color is passed to FromColorString with the element, and a new brush is built
      // each time so the setter raises its notification.
      TargetMarkerBrush = new SolidColorBrush(element.Element("TargetMarkerColor").FromColorString(TargetMarkerBrush.Color));

      ShowHistory = element.GetElementValue("ShowHistory", ShowHistory);
      ShowDetails = element.GetElementValue("ShowDetails", ShowDetails);

      HistoryMarkerSize = (double?)element.Element("HistorySize") ?? (double?)element.Element("HistoryMarkerSize") ?? HistoryMarkerSize;
      HistoryMarkerBrush = new SolidColorBrush(element.Element("HistoryMarkerColor").FromColorString(HistoryMarkerBrush.Color));

      HistoryLength = (int?)element.Element("HistoryLength") ?? HistoryLength;
    }

    public BindableCollection<IPemsChartData> TargetItems { get; set; }
    public BindableCollection<IPemsChartData> HistoryItems { get; set; }

    public BindableCollection<IPemsChartCameraData> CameraItems { get; set; }
    public BindableCollection<IPemsChartData> Camera0Items { get; set; }
    public BindableCollection<IPemsChartData> Camera1Items { get; set; }
    public BindableCollection<IPemsChartData> Camera0RayItems { get; set; }
    public BindableCollection<IPemsChartData> Camera1RayItems { get; set; }
    public BindableCollection<IPemsChartData> LightBarItems { get; set; }
    public BindableCollection<IPemsChartAlignmentPoint> AlignmentPoints { get; set; }

    public string XAxisLabel => $"X ({Length.DistanceUnit.Symbol})";
    public string YAxisLabel => $"Y ({Length.DistanceUnit.Symbol})";

    public double MinX
    {
      get { return minX; }
      set
      {
        minX = value;
        NotifyOfPropertyChange(() => MinX);
      }
    }
    public double MaxX
    {
      get { return maxX; }
      set
      {
        maxX = value;
        NotifyOfPropertyChange(() => MaxX);
      }
    }
    public double MinY
    {
      get { return minY; }
      set
      {
        minY = value;
        NotifyOfPropertyChange(() => MinY);
      }
    }
    public double MaxY
    {
      get { return maxY; }
      set
      {
        maxY = value;
        NotifyOfPropertyChange(() => MaxY);
      }
    }
    public double RangeY { get; set; }

    public SolidColorBrush ForegroundBrush
    {
      get { return foregroundBrush; }
      set
      {
        foregroundBrush = value;
        NotifyOfPropertyChange(() => ForegroundBrush);
      }
    }

    public SolidColorBrush BackgroundBrush
    {
      get { return backgroundBrush; }
      set
      {
        backgroundBrush = value;
        NotifyOfPropertyChange(() => BackgroundBrush);
      }
    }

    public bool ShowDetails
    {
      get { return showDetails; }
      set
      {
        showDetails = value;
        NotifyOfPropertyChange(() => ShowDetails);
      }
    }

    public bool ShowLine
    {
      get { return showLine; }
      set
      {
        // The line is hidden through its thickness: true gives 5 and false gives 0, and
        // LineThickness notifies before ShowLine does.
        showLine = value;
        if (value)
          LineThickness = 5;
        else
          LineThickness = 0;
        NotifyOfPropertyChange(() => ShowLine);
      }
    }

    public int LineThickness
    {
      get { return lineThickness; }
      set
      {
        lineThickness = value;
        NotifyOfPropertyChange(() => LineThickness);
      }
    }

    public bool ShowHistory
    {
      get { return showHistory; }
      set
      {
        showHistory = value;
        NotifyOfPropertyChange(() => ShowHistory);
      }
    }

    public bool ShowLegend
    {
      get { return showLegend; }
      set
      {
        showLegend = value;
        NotifyOfPropertyChange(() => ShowLegend);
      }
    }

    public int HistoryLength
    {
      get { return historyLength; }
      set
      {
        historyLength = value;
        NotifyOfPropertyChange(() => HistoryLength);
      }
    }

    public double HistoryMarkerSize
    {
      get { return historyMarkerSize; }
      set
      {
        historyMarkerSize = value;
        NotifyOfPropertyChange(() => HistoryMarkerSize);
      }
    }

    public double TargetMarkerSize
    {
      get { return targetMarkerSize; }
      set
      {
        targetMarkerSize = value;
        NotifyOfPropertyChange(() => TargetMarkerSize);
      }
    }

    public SolidColorBrush LineBrush
    {
      get { return lineBrush; }
      set
      {
        lineBrush = value;
        NotifyOfPropertyChange(() => LineBrush);
      }
    }

    public SolidColorBrush TargetMarkerBrush
    {
      get { return targetMarkerBrush; }
      set
      {
        targetMarkerBrush = value;
        NotifyOfPropertyChange(() => TargetMarkerBrush);
      }
    }

    public SolidColorBrush HistoryMarkerBrush
    {
      get { return historyMarkerBrush; }
      set
      {
        historyMarkerBrush = value;
        NotifyOfPropertyChange(() => HistoryMarkerBrush);
      }
    }

    public Length TargetX { get; set; }
    public Length TargetY { get; set; }
    public Angle Angle1 { get; set; }
    public Angle Angle2 { get; set; }

    /// <summary>
    /// Replaces all alignment points with the items of the given list.
    /// </summary>
    public void SetAlignmentPoints(List<IPemsChartAlignmentPoint> points)
    {
      AlignmentPoints.Clear();
      AlignmentPoints.AddRange(points);
    }

    /// <summary>
    /// Only the first two cameras get a field-of-view wedge, a ray start and a stored position; any
    /// further cameras are still added to CameraItems and so still widen the ranges.
    /// </summary>
    public void SetCameras(List<IPemsChartCameraData> cameras)
    {
      // Both ray collections are cleared up front, so a camera missing from the list leaves its
      // ray empty.
      Camera0RayItems.Clear();
      Camera1RayItems.Clear();

      CameraItems.Clear();
      CameraItems.AddRange(cameras);

      if (cameras.Count > 0)
      {
        IPemsChartCameraData camera0 = cameras[0];
        List<IPemsChartData> items = GetCameraPoints(camera0);
        Camera0Items.Clear();
        Camera0Items.AddRange(items);

        // This camera point is the fixed start of the ray; AddToData only replaces the entry after
        // it.
        Camera0RayItems.Add(new PemsChartData {X = camera0.X, Y = camera0.Y});

        cam0X = camera0.X;
        cam0Y = camera0.Y;
      }

      if (cameras.Count > 1)
      {
        IPemsChartCameraData camera1 = cameras[1];
        List<IPemsChartData> items = GetCameraPoints(camera1);
        Camera1Items.Clear();
        Camera1Items.AddRange(items);

        Camera1RayItems.Add(new PemsChartData {X = camera1.X, Y = camera1.Y});

        cam1X = camera1.X;
        cam1Y = camera1.Y;
      }

      SetRanges();
    }

    /// <summary>
    /// Centers a square window on the box around all camera and light bar positions, with a
    /// half-width of 0.6 times the larger of the two spans, which gives a 10 percent margin on the
    /// wider side. Example: X from 0 to 10 and Y from 0 to 4 give center (5, 2) and span 10, so X
    /// runs from -1 to 11 and Y from -4 to 8. Union drops duplicate values, which leaves the
    /// minimum and maximum unchanged.
    /// </summary>
    public void SetRanges()
    {
      IEnumerable<Length> xValues = CameraItems.Select(s => s.X).Union(LightBarItems.Select(s => s.X));
      Length minXRange = xValues.Min();
      Length maxXRange = xValues.Max();
      Length centerX = (maxXRange + minXRange)/2.0;

      IEnumerable<Length> yValues = CameraItems.Select(s => s.Y).Union(LightBarItems.Select(s => s.Y));
      Length minYRange = yValues.Min();
      Length maxYRange = yValues.Max();
      Length centerY = (maxYRange + minYRange) / 2.0;

      Length distanceX = maxXRange - minXRange;
      Length distanceY = maxYRange - minYRange;
      Length max = distanceX > distanceY ? distanceX : distanceY;
      
      MinX = centerX.DistanceValue - (max.DistanceValue * 0.6);
      MaxX = centerX.DistanceValue + (max.DistanceValue * 0.6);

      MinY = centerY.DistanceValue - (max.DistanceValue * 0.6);
      MaxY = centerY.DistanceValue + (max.DistanceValue * 0.6);
    }

    /// <summary>
    /// Returns a three-point polyline for the field-of-view wedge: the far end of one edge at
    /// cam.Range, the camera itself, then the far end of the other edge, with the edges at
    /// Orientation minus and plus half the Fov.
    /// </summary>
    private List<IPemsChartData> GetCameraPoints(IPemsChartCameraData cam)
    {
      List<IPemsChartData> points = new List<IPemsChartData>();
      Tuple<Length, Length> location = GetLocation(cam.X, cam.Y, cam.Range, cam.Orientation - (cam.Fov.Divide(2.0)));
      points.Add(new PemsChartData { X = location.Item1, Y = location.Item2 });
      points.Add(new PemsChartData { X = cam.X, Y = cam.Y });
      location = GetLocation(cam.X, cam.Y, cam.Range, cam.Orientation + (cam.Fov.Divide(2.0)));
      points.Add(new PemsChartData { X = location.Item1, Y = location.Item2 });

      return points;
    }

    /// <summary>
    /// Offsets a point by range along a compass-style bearing measured from +Y towards +X: sine
    /// drives X and cosine drives Y. Example: from (2, 3) with range 5, a bearing of 0 gives (2, 8)
    /// and a bearing of 90 degrees gives (7, 3).
    /// </summary>
    private Tuple<Length, Length> GetLocation(Length X, Length Y, Length range, Angle bearing)
    {
      Length x = X + range.Multiply(Math.Sin(bearing.Radians));
      Length y = Y + range.Multiply(Math.Cos(bearing.Radians));
      Tuple<Length, Length> location = Tuple.Create(x, y);
      return location;
    }

    /// <summary>
    /// Replaces the light bar points and refits the axes, since light bar positions take part in
    /// SetRanges.
    /// </summary>
    public void SetLightBarPoints(List<IPemsChartData> lightBarPoints)
    {
      LightBarItems.Clear();
      LightBarItems.AddRange(lightBarPoints);
      SetRanges();
    }

    /// <summary>
    /// Treats the last entry of the batch as the triangulated target and the whole batch as history
    /// candidates; an empty batch changes nothing.
    /// </summary>
    public void AddToData(List<IPemsChartData> newBullsEyeData)
    {
      if (!newBullsEyeData.Any())
        return;

      IPemsChartData triangulatedTarget = newBullsEyeData.Last();

      // TargetItems holds at most one point: the old target is removed, and the new one is added
      // only when valid, so an invalid fix leaves the target series empty.
      if (TargetItems.Any())
      {
        TargetItems.Clear();
      }

      // Remove old pair of ray cast lines
      if (Camera0RayItems.Count() > 1)
      {
        // The Count > 1 check keeps the camera point from SetCameras and drops only the previous
        // end point.
        Camera0RayItems.Remove(Camera0RayItems.Last());
      }

      if (Camera1RayItems.Count() > 1)
      {
        Camera1RayItems.Remove(Camera1RayItems.Last());
      }

      // The flag is set before the validity check, so it is set even on a target that is not
      // shown.
      newBullsEyeData.Last().IsTarget = true;
      if (triangulatedTarget.IsValid())
      {
        TargetItems.Add(triangulatedTarget);
      }

      // Draw ray cast lines.
      // The line from the triangulated target location
      // to each camera represents an acceptable distance error.
      Camera0RayItems.FirstOrDefault();

      Length targetX = triangulatedTarget.X;
      Length targetY = triangulatedTarget.Y;

      // Each ray is as long as the camera-to-target distance but points along the target's own
      // angle for that camera, so its end lands on the target only when that angle agrees with the
      // position.
      Length distance0X = cam0X - targetX;
      Length distance0Y = cam0Y - targetY;
      Length distance0 = (distance0X.Squared() + distance0Y.Squared()).SquareRoot();

      Length distance1X = cam1X - targetX;
      Length distance1Y = cam1Y - targetY;
      Length distance1 = (distance1X.Squared() + distance1Y.Squared()).SquareRoot();

      Tuple<Length, Length> loc = GetLocation(cam0X, cam0Y, distance0, triangulatedTarget.Angle1);
      Camera0RayItems.Add(new PemsChartData {X = loc.Item1, Y = loc.Item2});

      loc = GetLocation(cam1X, cam1Y, distance1, triangulatedTarget.Angle2);
      Camera1RayItems.Add(new PemsChartData() {X = loc.Item1, Y = loc.Item2});

      // History grows only when every point in the batch is valid; one invalid point keeps the
      // whole batch out of the history.
      if (newBullsEyeData.All(s => s.IsValid()))
        HistoryItems.AddRange(newBullsEyeData);

      // Oldest points sit at the front and are removed until the count fits HistoryLength; a
      // HistoryLength of 0 empties the history.
      if (HistoryItems.Count() > HistoryLength)
        do
        {
          HistoryItems.Remove(HistoryItems.First());
        } while (HistoryItems.Count() > HistoryLength);

      // Vintage grows from 1/n for the oldest point to 1 for the newest; with 4 points it is 0.25,
      // 0.5, 0.75 and 1. The count is taken before the loop, which runs synchronously on the UI
      // dispatcher.
      int historyCount = HistoryItems.Count();
      System.Windows.Application.Current.Dispatcher.Invoke(() =>
      {
        for (int i = 0; i < historyCount; i++)
        {
          HistoryItems[i].Vintage = (i + 1.0)/historyCount;
        }
      });

      // These are plain auto-properties, so assigning them raises no change notification.
      TargetX = triangulatedTarget.X;
      TargetY = triangulatedTarget.Y;
      Angle1 = triangulatedTarget.Angle1;
      Angle2 = triangulatedTarget.Angle2;
    }

    /// <summary>
    /// Runs on the UI thread and empties every point collection except the light bars and alignment
    /// points, then adds one placeholder target flagged IsTarget with empty coordinates, so the
    /// target series is not empty after a clear; the stored camera positions are kept.
    /// </summary>
    public void ClearData()
    {
      System.Windows.Application.Current.Dispatcher.Invoke(() =>
      {
        CameraItems.Clear();
        Camera0Items.Clear();
        Camera1Items.Clear();
        Camera0RayItems.Clear();
        Camera1RayItems.Clear();
        TargetItems.Clear();
        HistoryItems.Clear();

        TargetItems.Add(new PemsChartData {X = Length.Empty, Y = Length.Empty, Angle1 = Angle.Empty, Angle2 = Angle.Empty, IsTarget = true});
        TargetX = Length.Invalid;
        TargetY = Length.Invalid;
        Angle1 = Angle.Invalid;
        Angle2 = Angle.Invalid;
      });
    }
  }
}
