using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;
using ElleVo.Surface.SqlSurface.DomainModel;
using System.Threading.Tasks;
using Caliburn.Micro;

namespace ElleVo.Surface.SqlSurface.ViewModels
{
    /// <summary>
    /// Configuration for the export of a region of a DTM.
    /// Where thde configuration has axis Northings(N), Eastings(E),Heights(H)
    /// The underlying point dat is indexed as X,Y,Z using the mapping
    /// N -> Y
    /// E -> X
    /// H -> Z
    /// </summary>
    internal class DtmRegionExportConfig
    {
        /// <summary>
        /// Gets or sets the name for the exported terrain.
        /// </summary>
        public string Name { get; set; } = "Exported DTM Region";

        /// <summary>
        /// Gets or sets An optional description for display purposes.
        /// </summary>
        public string Description { get; set; } = string.Empty;

        /// <summary>
        /// Contains a two dimensional coordinate defining the user-defined coordinates of the north-west 
        /// corner of the exported region.
        /// </summary>
        public Projected2D NorthWestCorner { get; set; } = new Projected2D();

        /// <summary>
        /// Gets or sets the with of the region, in lengh units - in the East axis
        /// </summary>
        public Length Width { get; set; } = Length.FromMetres(1000);

        /// <summary>
        /// Gets or sets the height of the region, in length units.  In the North axis.
        /// </summary>
        public Length Height { get; set; } = Length.FromMetres(1000);
    }

    internal class ExportDtmRegionViewModel : Screen
    {
        public ExportDtmRegionViewModel()
            : this(new DtmRegionExportConfig())
        { }

        public ExportDtmRegionViewModel(DtmRegionExportConfig config)
        {
            // The view model writes straight into this config object, so the caller reads the
            // user's entries from the same instance after the dialog closes.
            Config = config;
        }

        public DtmRegionExportConfig Config { get; }

        public string Name { get =>  Config.Name; set => Config.Name = value; }

        public string Description { get => Config.Description; set => Config.Description = value; }

        public Projected2D NorthWestCorner
        {
            get => Config.NorthWestCorner;
            set => Config.NorthWestCorner = value;
        }

        public Length Width { get => Config.Width; set => Config.Width = value; }

        public Length Height { get => Config.Height; set => Config.Height = value; }

        public Task OkAsync()
        {
            TryClose(true);
            return Task.CompletedTask;
        }
    }
}
