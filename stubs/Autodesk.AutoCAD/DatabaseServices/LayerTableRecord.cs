// Stand-in for Autodesk AutoCAD (a CAD host): a layer.
using Autodesk.AutoCAD.Colors;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public class LayerTableRecord : SymbolTableRecord
    {
        /// <summary>
        /// A new layer is white (ACI 7), as in AutoCAD.
        /// </summary>
        public Color Color { get; set; } = Color.FromColorIndex(ColorMethod.ByAci, 7);

        public bool IsOff { get; set; }

        public bool IsLocked { get; set; }

        public bool IsFrozen { get; set; }

        public override string ToString() => $"LAYER\t{Name}\tColor={Color}\tOff={IsOff}\tFrozen={IsFrozen}\tLocked={IsLocked}";
    }
}
