using System.Collections.Generic;
using System.Linq;
using ElleVo.Common.Cad;
using ElleVo.Common.ViewModel;

namespace ElleVo.Common.GeometrySupport.ViewModels
{
    /// <summary>
    /// The layers of a drawing, one of which the user picks to load as an outline; the first layer
    /// is picked to start with.
    /// </summary>
    public class LayerSelectionViewModel : BindableObject
    {
        private CadLayer selectedItem;

        public LayerSelectionViewModel(IEnumerable<CadLayer> layers)
        {
            Layers = (layers ?? Enumerable.Empty<CadLayer>()).ToList();
            selectedItem = Layers.FirstOrDefault();
        }

        public IReadOnlyList<CadLayer> Layers { get; }

        public CadLayer SelectedItem
        {
            get => selectedItem;
            set
            {
                selectedItem = value;
                NotifyOfPropertyChange();
            }
        }
    }
}
