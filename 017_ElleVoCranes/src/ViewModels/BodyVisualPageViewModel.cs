/*
 * Backs a crane configuration page that edits a body visual's colour, 3D model file, 2D outline,
 * outline translation and length unit, holding working copies until SaveChanges writes them back.
 * Assigning BodyVisual copies every editable value from the model, and the dirty checks compare
 * those copies against it. Whenever the outline, unit or translation changes, the stored outline
 * is given a scale-then-translate transform, and UpdateDisplay rebuilds three derived drawings
 * from its raw bounds: the outline fitted into a 250-unit view with y flipped, an origin cross and
 * a crane reference point marker. Outlines come from DWG, SHP, VEH or XAML files through the Load
 * command.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace ElleVo.Cranes.ViewModels
{
  using Models;
  using Common;
  using Common.Commands;
  using Common.Coordinates;
  using Common.Helpers;
  using Common.Units;
  using Geodetics;
  using Framework;
  using Framework.ViewModels;
  using System.Windows.Input;

  using Common.GeometrySupport;
  using Common.GeometrySupport.ViewModels;
  using Common.GeometrySupport.Views;

  using System.Windows.Media;
  using System.Windows;

  public class BodyVisualPageViewModel : ConfigurationPageViewModelBase
  {
    /// <summary>
    /// Model object being edited; it is written only in SaveChanges, so the page's own fields hold
    /// every unsaved edit.
    /// </summary>
    private BodyVisual bodyVisual;

    private Color color;

    private string model3DFile;

    private string outlineSourceFile;

    private System.Windows.Media.Geometry outlineGeometry;

    private System.Windows.Media.Geometry viewGeometry;

    private System.Windows.Media.Geometry originGeometry;

    private System.Windows.Media.Geometry crpGeometry;

    Length height;
    Length width;

    LengthUnit lengthUnit;

    /// <summary>
    /// Working copy of the model's outline translation, kept separate so edits to X and Y do not
    /// reach the model before SaveChanges.
    /// </summary>
    Engineering3D outlineTranslation;

    private RelayCommand browse3DModelCommand;

    private RelayCommand loadCommand;

    public BodyVisualPageViewModel(string ownerTitle, BodyVisual bodyVisual, DialogButtons dialogButtons = DialogButtons.Ok | DialogButtons.Cancel)
      : base(dialogButtons)
    {
      DisplayName = ownerTitle;

      LengthUnitOptions = new ObservableCollection<Tuple<LengthUnit, string>>(LengthUnits.LengthUnitOptions);

      BodyVisual = bodyVisual;
    }

    /// <summary>
    /// Gets or sets the form of visual representation for this crane.
    /// </summary>
    public BodyVisual BodyVisual
    {
      get
      {
        return bodyVisual;
      }

      set
      {
        if (value != bodyVisual)
        {
          // The field is set before the other properties because HasChanges and the transform
          // properties read from it and from the fields assigned below.
          bodyVisual = value;

          Color = bodyVisual.Color;

          Model3DFile = bodyVisual.Model3DFile;

          OutlineSourceFile = bodyVisual.OutlineSourceFile;

          outlineTranslation = new Engineering3D(bodyVisual.OutlineTranslation);

          LengthUnit = bodyVisual.LengthUnit;

          // Assigned last, so the stored outline replaces whatever the LengthUnit setter built
          // from the previous outline, and UpdateDisplay runs with the new translation and unit
          // already in place.
          OutlineGeometry = bodyVisual.OutlineGeometry; // Updates for translation and units transformation and calculates view geometries.
        }
      }
    }

    public Color Color
    {
      get
      {
        return color;
      }

      set
      {
        if (value != color)
        {
          color = value;

          NotifyOfPropertyChange("Color");
        }
      }
    }

    public String Model3DFile
    {
      get
      {
        return model3DFile;
      }

      set
      {
        if (value != model3DFile)
        {
          model3DFile = value;

          NotifyOfPropertyChange("Model3DFile");
        }
      }
    }

    public String OutlineSourceFile
    {
      get
      {
        return outlineSourceFile;
      }

      set
      {
        if (value != outlineSourceFile)
        {
          outlineSourceFile = value;

          NotifyOfPropertyChange("OutlineSourceFile");
        }
      }
    }

    public System.Windows.Media.Geometry OutlineGeometry
    {
      get
      {
        return outlineGeometry;
      }

      set
      {
        if (value != outlineGeometry)
        {
          outlineGeometry = value;

          // The display is rebuilt before the change notification, so the derived view geometries
          // are current when bindings react to the new outline.
          UpdateDisplay();

          NotifyOfPropertyChange("OutlineGeometry");
        }
      }
    }

    /// <summary>
    /// Used to draw crane outline with x,y translations, scale transformations, and ortho-normalized (model
    /// 180 degrees rotated around x-axis). This geometry is best for viewing in display.
    /// </summary>
    public System.Windows.Media.Geometry ViewGeometry
    {
      get
      {
        return viewGeometry;
      }

      set
      {
        if (value != viewGeometry)
        {
          viewGeometry = value;

          NotifyOfPropertyChange("ViewGeometry");
        }
      }
    }

    /// <summary>
    /// Used to draw origin cross.
    /// </summary>
    public System.Windows.Media.Geometry OriginGeometry
    {
      get
      {
        return originGeometry;
      }

      set
      {
        if (value != originGeometry)
        {
          originGeometry = value;

          NotifyOfPropertyChange("OriginGeometry");
        }
      }
    }

    /// <summary>
    /// CRP (Crane Reference Point) - What point does the crane (in this instance the boom) revolve around.
    /// </summary>
    public System.Windows.Media.Geometry CrpGeometry
    {
      get
      {
        return crpGeometry;
      }

      set
      {
        if (value != crpGeometry)
        {
          crpGeometry = value;

          NotifyOfPropertyChange("CrpGeometry");
        }
      }
    }

    public Length Height
    {
      get
      {
        return height;
      }

      set
      {
        if (value != height)
        {
          height = value;

          NotifyOfPropertyChange("Height");
        }
      }
    }

    public Length Width
    {
      get
      {
        return width;
      }

      set
      {
        if (value != width)
        {
          width = value;

          NotifyOfPropertyChange("Width");
        }
      }
    }

    public ObservableCollection<Tuple<LengthUnit, String>> LengthUnitOptions { get; }

    public LengthUnit LengthUnit
    {
      get
      {
        return lengthUnit;
      }

      set
      {
        if (value != lengthUnit)
        {
          lengthUnit = value;

          NotifyOfPropertyChange("LengthUnit");

          // Reapplies the transform so the outline is rescaled for the new unit, then rebuilds the
          // display even when UpdateOutlineGeometry left an empty or null outline unchanged.
          UpdateOutlineGeometry();

          UpdateDisplay();
        }
      }
    }

    public Length OutlineTranslationX
    {
      get
      {
        return outlineTranslation.X;
      }

      set
      {
        if (value != outlineTranslation.X)
        {
          outlineTranslation.X = value;

          NotifyOfPropertyChange("OutlineTranslationX");

          // A new translation changes the TranslateTransform, so the outline transform and the
          // crane reference point marker are rebuilt together.
          UpdateOutlineGeometry();

          UpdateDisplay();
        }
      }
    }

    public Length OutlineTranslationY
    {
      get
      {
        return outlineTranslation.Y;
      }

      set
      {
        if (value != outlineTranslation.Y)
        {
          outlineTranslation.Y = value;

          NotifyOfPropertyChange("OutlineTranslationY");

          UpdateOutlineGeometry();

          UpdateDisplay();
        }
      }
    }

    public ScaleTransform ScaleTransform
    {
      get
      {

        // The factor is one page unit expressed in the working unit of measure; for example, if
        // one page unit converts to 0.001 working units, both axes are scaled by 0.001.
        var scale = 1.0.ConvertUnit(LengthUnits.GetUnit(LengthUnit), Geodesy.Instance.Working.UoM); // For Geometry translation and transformation to be compatible.
        return new ScaleTransform(scale, scale);
      }
    }

    public TranslateTransform TranslateTransform
    {
      get
      {
        // Offsets are converted to projected 2D lengths and used as raw numbers, so the shift is
        // in projected units and is not scaled along with the outline.
        Length xOffset = OutlineTranslationX.ToProjected2D();
        Length yOffset = OutlineTranslationY.ToProjected2D();

        return new TranslateTransform(xOffset.Value, yOffset.Value);
      }
    }

    public TransformGroup TransformGroup
    {
      get
      {
        // WPF applies group children in order, so points are scaled into working units first and
        // then shifted by the translation.
        return new TransformGroup { Children = { ScaleTransform, TranslateTransform } };
      }
    }

    private void UpdateOutlineGeometry()
    {
      // Empty or missing outlines are left as they are; the clone gets a new transform instead of
      // adding to the existing one, because assigning Transform replaces it.
      if (OutlineGeometry != null && !OutlineGeometry.IsEmpty())
      {
        System.Windows.Media.Geometry geometry = OutlineGeometry.Clone();
        geometry.Transform = TransformGroup;
        // Assigning a new clone goes through the OutlineGeometry setter, which also rebuilds the
        // display.
        OutlineGeometry = geometry;
      }
    }

    private void UpdateDisplay()
    {
      if (outlineGeometry != null)
      {
        System.Windows.Media.Geometry geometry = outlineGeometry.Clone();
        // Clearing the clone's transform makes Bounds report the raw file coordinates, which the
        // page treats as being in the selected length unit.
        geometry.Transform = null;

        // Import for view.
        Rect outlineBounds = geometry.Bounds;

        // Height and Width are derived only here, from the raw outline bounds, and are shown in
        // the page's length unit.
        this.Height = Length.FromUnit(outlineBounds.Height, LengthUnit);
        this.Width = Length.FromUnit(outlineBounds.Width, LengthUnit);

        #region Include X and Y translation in the display.

        // Convert translations to ortho view system with NED as Z-axis. No flip.
        double xTranslation = (-outlineTranslation.X).ToUnitType(lengthUnit).Value;
        // Negating the translation gives the crane reference point's position in the raw outline
        // coordinates, in the page's unit.
        double yTranslation = (-outlineTranslation.Y).ToUnitType(lengthUnit).Value;

        #endregion

        // Find the extra x or y extents considering the translations.

        double xExtra = 0.0;
        double xOffset = 0.0;

        // When the reference point lies outside the outline horizontally, the distance widens the
        // view; for example, bounds 0 to 10 with the point at -2 give xExtra 2 and xOffset 2,
        // shifting everything right so the point lands at x 0.
        if (xTranslation < outlineBounds.Left)
        {
          xExtra = outlineBounds.Left - xTranslation;
          // Only a point to the left needs an offset; a point to the right only widens the view,
          // since the left edge stays at zero.
          xOffset = xExtra;
        }
        else if (xTranslation > outlineBounds.Right)
        {
          xExtra = xTranslation - outlineBounds.Right;
        }

        double yExtra = 0.0;
        double yOffset = 0.0;

        // The view is flipped in y, so a point below Bottom must be pulled up into view; with Top
        // 0, Bottom 8 and the point at 10, yExtra and yOffset are both 2 and the point maps to the
        // top edge.
        if (yTranslation > outlineBounds.Bottom)
        {
          yExtra = (yTranslation - outlineBounds.Bottom);
          yOffset = yExtra;
        }
        else if (yTranslation < outlineBounds.Top)
        {
          yExtra = (outlineBounds.Top - yTranslation);
        }

        // Fits outline plus extra extents with a 20% margin into 250 view units; width 10 plus 2
        // gives 250/14.4 ≈ 17.36, height 8 plus 2 gives 250/12 ≈ 20.83, and the smaller 17.36
        // keeps both inside.
        var viewScale = Math.Min(250.0 / ((outlineBounds.Width + xExtra) * 1.2), 250 / ((outlineBounds.Height + yExtra) * 1.2));

        // The translation matrix is multiplied first, so points are shifted so that left and
        // bottom sit at zero (plus the offsets), then scaled, with the negative y scale flipping
        // the drawing upright.
        System.Windows.Media.MatrixTransform geometryTransform = new System.Windows.Media.MatrixTransform(
            MatrixHelpers.CreateTranslationMatrix(xOffset - outlineBounds.Left, -outlineBounds.Bottom - yOffset)
            * MatrixHelpers.CreateScaleMatrix(viewScale, -viewScale));

        // This transform goes on the untransformed clone, so the view does not contain the scale
        // and translation applied to the stored outline.
        geometry.Transform = geometryTransform;

        ViewGeometry = geometry;

        System.Windows.Media.GeometryGroup originGeometryGroup = new System.Windows.Media.GeometryGroup();

        // The cross runs along the raw axes x = 0 and y = 0, spanning the outline bounds, and
        // shares the view transform so it lines up with the drawn outline.
        originGeometryGroup.Children.Add(new System.Windows.Media.LineGeometry(new System.Windows.Point(0.0, outlineBounds.Bottom), new System.Windows.Point(0.0, outlineBounds.Top)));
        originGeometryGroup.Children.Add(new System.Windows.Media.LineGeometry(new System.Windows.Point(outlineBounds.Left, 0.0), new System.Windows.Point(outlineBounds.Right, 0.0)));

        originGeometryGroup.Transform = geometryTransform;

        // Frozen once built; the group is not changed after it is published to the view.
        originGeometryGroup.Freeze();

        OriginGeometry = originGeometryGroup;

        // Arm length in model units that gives 5 view units after scaling, so the marker keeps a
        // constant on-screen size; at a view scale of 17.36 each arm is about 0.29 model units.
        var lengthAdjust2 = 5.0 / viewScale;

        System.Windows.Media.GeometryGroup crpGeometryGroup = new System.Windows.Media.GeometryGroup();

        // The marker is centred on the negated translation computed above, which is the reference
        // point in raw outline coordinates.
        crpGeometryGroup.Children.Add(new System.Windows.Media.LineGeometry(new System.Windows.Point(xTranslation - lengthAdjust2, yTranslation), new System.Windows.Point(xTranslation + lengthAdjust2, yTranslation)));
        crpGeometryGroup.Children.Add(new System.Windows.Media.LineGeometry(new System.Windows.Point(xTranslation, yTranslation - lengthAdjust2), new System.Windows.Point(xTranslation, yTranslation + lengthAdjust2)));

        crpGeometryGroup.Transform = geometryTransform;

        crpGeometryGroup.Freeze();

        CrpGeometry = crpGeometryGroup;
      }
    }

    public override void SaveChanges()
    {
      if (bodyVisual.Model3DFile != model3DFile)
      {
        bodyVisual.Model3DFile = model3DFile;
      }

      if (bodyVisual.OutlineSourceFile != outlineSourceFile)
      {
        bodyVisual.OutlineSourceFile = outlineSourceFile;
      }

      if (bodyVisual.OutlineTranslation != outlineTranslation)
      {
        // A fresh copy is stored so later edits to the page's translation do not change the model
        // through a shared object.
        bodyVisual.OutlineTranslation = new Engineering3D(outlineTranslation);
      }

      if (bodyVisual.LengthUnit != lengthUnit)
      {
        bodyVisual.LengthUnit = lengthUnit;
      }

      if (bodyVisual.Color != color)
      {
        bodyVisual.Color = color;
      }

      if (bodyVisual.OutlineGeometry != outlineGeometry)
      {
        // The model receives a frozen clone, so later transform changes on the page's outline
        // cannot alter it.
        var outlineGeometryCopy = outlineGeometry.Clone();
        outlineGeometryCopy.Freeze();
        bodyVisual.OutlineGeometry = outlineGeometryCopy;

        // Pointing the page back at the model's object makes the later HasChanges comparison equal
        // again, and the setter re-derives the view geometries from it.
        OutlineGeometry = bodyVisual.OutlineGeometry; // Updates for translation and units transformation and calculates view geometries.
      }
    }

    public override void RevertChanges()
    {
      var visual = bodyVisual;
      // Clearing the field makes the setter's inequality check pass, so every working copy is
      // reloaded from the same model object.
      bodyVisual = null;
      BodyVisual = visual; // Invokes update on setter.

      // The setter replaces the translation copy without raising these, so they are raised here to
      // refresh the bound X and Y fields.
      NotifyOfPropertyChange("OutlineTranslationX");
      NotifyOfPropertyChange("OutlineTranslationY");
    }

    public override bool HasChanges()
    {
      // True as soon as any working copy differs from the model; translation and outline compare
      // against the copies taken when loading or saving.
      return (bodyVisual.Color != color ||
          bodyVisual.Model3DFile != model3DFile ||
          bodyVisual.OutlineSourceFile != outlineSourceFile ||
          bodyVisual.OutlineTranslation != outlineTranslation ||
          bodyVisual.LengthUnit != lengthUnit ||
          bodyVisual.OutlineGeometry != outlineGeometry);
    }

    public ICommand Browse3DModelCommand
    {
      get
      {
        if (browse3DModelCommand == null)
        {
          browse3DModelCommand = new RelayCommand(param => Browse3DModel(), param => CanBrowse3DModel());
        }

        return browse3DModelCommand;
      }
    }

    private void Browse3DModel()
    {
      // Splits the stored model path into a start folder and file name, resolved against the
      // shared 3D models folder.
      FileHelpers.GetAbsolutePathAndFile(Config.SharedVisualsObjects3DModelsProjectFolder, this.Model3DFile, out string initialDirectory, out string fileName);

      // Configure open file dialog box.
      Microsoft.Win32.OpenFileDialog dialog = new Microsoft.Win32.OpenFileDialog()
      {
        InitialDirectory = initialDirectory,
        FileName = fileName, // Default file name.

        DefaultExt = ".xaml", // Default file extension.
        Filter = "3D Files (*.xaml;*.3ds;*.obj;*.lwo;*.stl)|*.xaml;*.3ds;*.obj;*.objz;*.lwo;*.stl", // Filter files by extension.

        RestoreDirectory = true
      };

      // Show open file dialog box.
      bool? result = dialog.ShowDialog();

      if (result == true && dialog.FileName != null)
      {
        string filepath = dialog.FileName;
        // Stored relative to the process's current directory, not to the folder used to start the
        // dialog.
        filepath = FileHelpers.RelativePathTo(System.IO.Directory.GetCurrentDirectory(), filepath);

        this.Model3DFile = filepath;
      }
    }

    private bool CanBrowse3DModel()
    {
      return true;
    }

    public ICommand LoadCommand
    {
      get
      {
        if (loadCommand == null)
        {
          loadCommand = new RelayCommand(param => Load(), param => CanLoad());
        }

        return loadCommand;
      }
    }

    /// <summary>
    /// Runs as async void from the command, so every error from dialogs and file loading is caught
    /// below and shown in a message box.
    /// </summary>
    private async void Load()
    {
      try
      {
        FileHelpers.GetAbsolutePathAndFile(Config.SharedVisualsObjects2DOutlinesProjectFolder, this.OutlineSourceFile, out string initialDirectory, out string fileName);

        // Configure open file dialog box.
        Microsoft.Win32.OpenFileDialog dialog = new Microsoft.Win32.OpenFileDialog()
        {
          InitialDirectory = initialDirectory,
          FileName = fileName, // Default file name.

          DefaultExt = ".dwg|.shp|.xaml|.veh", // Default file extension.
          Filter = "All 2D drawing files (*.xaml;*.dwg;*.shp)|*.xaml;*.dwg;*.shp|Autodesk RealDWG (*.dwg)|*.dwg|Vessel Files (*.xaml)|*.xaml|Shape Files (*.shp)|*.shp|WinFrog Vehicle (*.veh)|*.veh", // Filter files by extension.

          RestoreDirectory = true
        };

        // Show open file dialog box.
        bool? result = dialog.ShowDialog();

        // Process open file dialog box results.
        if (result.Value)
        {
          string filepath = dialog.FileName;

          if (filepath != null && System.IO.File.Exists(filepath))
          {
            // The source file is recorded before its contents are read, so it changes even when
            // loading then yields no new outline.
            OutlineSourceFile = FileHelpers.RelativePathTo(System.IO.Directory.GetCurrentDirectory(), filepath);

            string extension = System.IO.Path.GetExtension(filepath).ToLower();

            if (extension == ".dwg")
            {
              // The DWG loader comes from the Caliburn.Micro container; if it resolves to null, no
              // geometry is loaded.
              var cadFileLoaderFactory = Caliburn.Micro.IoC.Get<Common.Cad.ICadFileLoaderFactory>();

              if (cadFileLoaderFactory != null)
              {
                // The loader stays open across both awaits: the drawing summary feeds the layer
                // list, then the chosen layer's geometry is read, and the loader is disposed after
                // that.
                using (var cadFileLoader = cadFileLoaderFactory.Create(filepath))
                {
                  var layerSelectionViewModel = new LayerSelectionViewModel(await cadFileLoader.LoadDrawingSummaryAsync());

                  var getLayerSelectionDialog = new LayerSelectionDialog() { DataContext = layerSelectionViewModel, Owner = Application.Current.MainWindow, WindowStartupLocation = WindowStartupLocation.CenterOwner };

                  var selected = getLayerSelectionDialog.ShowDialog();

                  // Geometry is read only when the layer dialog returns true; cancelling keeps the
                  // previous outline.
                  if (selected.HasValue && selected.Value)
                  {
                    this.OutlineGeometry = await cadFileLoader.LoadLayerGeometryAsync(layerSelectionViewModel.SelectedItem.Name);
                  }
                }
              }
            }
            else if (extension == ".shp")
            {
              this.OutlineGeometry = GeometryShape.LoadShape(filepath);
            }
            else if (extension == ".veh")
            {
              var vehicles = GeometryShape.SelectVehVehicle(filepath);

              this.OutlineGeometry = GeometryShape.LoadVeh(filepath, vehicles);
            }
            else if (extension == ".xaml")
            {
              var geometry = GeometryShape.LoadXaml(filepath);

              // A XAML outline with empty bounds is ignored and the previous outline is kept.
              if (geometry.Bounds != Rect.Empty)
              {
                this.OutlineGeometry = geometry;
              }
            }

            // Finally, we transform and translate Geometry as defined in the Outline transformation and translation. Translation from file origin to project origin.

            // Note the geometry center must be at the rotation center so that it is not translated by the view rotation. The Geometry.Outline translation will translate the
            // geometry to the project coordinate system.

            System.Windows.Media.Geometry outline = OutlineGeometry.Clone();
            // Runs for every file type, on whatever outline is now held, applying the unit scale
            // and translation into project coordinates.
            outline.Transform = TransformGroup;
            OutlineGeometry = outline;
          }
        }
      }
      catch (Exception e)
      {
        Framework.MessageBox.Show(e.Message);
      }
    }

    private bool CanLoad()
    {
      return true;
    }
  }
}
