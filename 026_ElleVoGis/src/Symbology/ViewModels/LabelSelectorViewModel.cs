/*
 * Edits the expression of a LabelSelector and offers the attribute names of the layer's feature to
 * build it from.
 */
namespace ElleVo.Gis.Symbology.ViewModels
{
    #region Using Directives

    using System.Collections.ObjectModel;
    using System.Linq;

    using ElleVo.Gis.Layers;

    using Caliburn.Micro;

    #endregion

    class LabelSelectorViewModel : Screen
    {
        readonly LabelSelector _labelSelector;

        public LabelSelectorViewModel(LabelSelector labelSelector, IGisLayerData data)
        {
            DisplayName = "Label Selector";
            _labelSelector = labelSelector;
            // A null data or feature makes this null, and the collection then falls back to empty
            // instead of throwing.
            var attributeNames = data?.Feature?.Attributes.GetNames();
            Attributes = new ObservableCollection<string>(attributeNames ?? Enumerable.Empty<string>());
        }

        public string Expression
        {
            get { return _labelSelector.Expression; }
            // Writes straight to the selector with no validation and no change notification.
            set { _labelSelector.Expression = value; }
        }

        public ObservableCollection<string> Attributes { get; private set; }
    }
}
