// Stand-in for Autodesk AutoCAD (a CAD host): base of the named records of a symbol table (layers, blocks, styles ...).
namespace Autodesk.AutoCAD.DatabaseServices
{
    public abstract class SymbolTableRecord : DBObject
    {
        public string Name { get; set; }
    }
}
