// Stand-in for Autodesk AutoCAD (a CAD host): a text style.
namespace Autodesk.AutoCAD.DatabaseServices
{
    public class TextStyleTableRecord : SymbolTableRecord
    {
        /// <summary>
        /// TrueType font; an empty type face when the style uses a shape font (FileName).
        /// </summary>
        public FontDescriptor Font { get; set; } = new FontDescriptor(string.Empty, false, false, 0, 0);

        /// <summary>
        /// The font file, for example txt.shx.
        /// </summary>
        public string FileName { get; set; }

        public override string ToString() => $"STYLE\t{Name}\tFile={FileName}\tFont={Font.TypeFace}";
    }
}
