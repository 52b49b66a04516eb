/*
 * Lets a dialog choose how an object is drawn in 2D and edit the settings of each choice. The
 * constructor builds one child view model per choice from parts of the ObjectGraphics2DConfig: the
 * outline line style, the outline from dimensions, the vector file and the raster file, passing
 * the file sync service to the two file editors. Two constructor flags decide which options are
 * listed, and changing Option2D writes to the config and refreshes the four derived Is flags.
 */
using System.Collections.Generic;
using Caliburn.Micro;
using ElleVo.Framework.Framework;
using ElleVo.NavViewCore.Visualizations;
using ElleVo.NavViewCore.Visualizations.ViewModels;

namespace ElleVo.Maps.ViewModels
{
    public class ObjectGraphics2DConfigViewModel : Screen
    {
        public ObjectGraphics2DConfigViewModel(ObjectGraphics2DConfig config, IFileSyncService fileSyncService, 
                                               bool showDefault = false, bool showOutlineFromDimensions = true)
        {
            // Every child view model built below wraps a part of this same config, so their edits
            // land in it.
            Config = config;
            DisplayName = "2D Graphics";
            this.showDefault = showDefault;
            this.showOutlineFromDimensions = showOutlineFromDimensions;
            OutlineConfigVM = new LineGraphicConfigViewModel(Config.OutlineConfig);
            OutlineFromDimensionsVM = new OutlineFromDimensionsViewModel(Config.OutlineFromDimensions);

            VisualObjectVM = new ConfigureVectorObjectViewModel(Config.VisualObject, fileSyncService);
            RasterObjectVM = new ConfigureRasterObjectViewModel(Config.RasterObject, fileSyncService);
        }

        private ObjectGraphics2DConfig Config { get; set; }

        public IEnumerable<System.Tuple<GraphicsOption2D, string>> AvailableGraphicsOptions
        {
            get
            {
                // Options come in the order Default, Dimensions, Vector File, Raster File, with
                // the first two present only when their flags are set; e.g. showDefault false and
                // showOutlineFromDimensions true gives three options, starting with Dimensions.
                if (showDefault)
                {
                    yield return System.Tuple.Create(GraphicsOption2D.Default, "Default");
                }

                if (showOutlineFromDimensions)
                {
                    yield return System.Tuple.Create(GraphicsOption2D.Dimensions, "Outline from Dimensions");
                }

                yield return System.Tuple.Create(GraphicsOption2D.Visual, "Vector File");
                yield return System.Tuple.Create(GraphicsOption2D.Raster, "Raster File");
            }
        }

        public GraphicsOption2D Option2D
        {
            get => Config.GraphicsOption2D;
            set
            {
                // There is no equality check, so every assignment writes the config and raises all
                // five notifications.
                Config.GraphicsOption2D = value;
                NotifyOfPropertyChange(nameof(Option2D));
                NotifyOfPropertyChange(nameof(IsDimensions));
                NotifyOfPropertyChange(nameof(IsDefault));
                NotifyOfPropertyChange(nameof(IsVisual));
                NotifyOfPropertyChange(nameof(IsRaster));
            }
        }

        /// <summary>
        /// Each flag is derived from Option2D and has no setter, so at most one of the four is true
        /// at a time.
        /// </summary>
        public bool IsDimensions => Option2D == GraphicsOption2D.Dimensions;
        public bool IsDefault => Option2D == GraphicsOption2D.Default;
        public bool IsVisual => Option2D == GraphicsOption2D.Visual;
        public bool IsRaster => Option2D == GraphicsOption2D.Raster;

        public LineGraphicConfigViewModel OutlineConfigVM { get; private set; }
        public OutlineFromDimensionsViewModel OutlineFromDimensionsVM { get; private set; }
        public ConfigureVectorObjectViewModel VisualObjectVM { get; private set; }
        public ConfigureRasterObjectViewModel RasterObjectVM { get; private set; }

        private readonly bool showDefault;
        private readonly bool showOutlineFromDimensions;
    }
}
