using System.Collections.ObjectModel;

namespace ElleVo.Maps3DX.ViewModels
{
    /// <summary>
    /// The 3D maps that are open, shared by all modules that draw on them.
    /// </summary>
    public class Map3DxCollection : ObservableCollection<MapControlModel>
    {
        private static readonly Map3DxCollection instance = new Map3DxCollection();

        public static Map3DxCollection Instance => instance;
    }
}
