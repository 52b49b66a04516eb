// Stand-in for Autodesk AutoCAD (a CAD host): the TrueType font of a text style.
namespace Autodesk.AutoCAD.DatabaseServices
{
    public struct FontDescriptor
    {
        public FontDescriptor(string typeFace, bool bold, bool italic, int characterSet, int pitchAndFamily)
        {
            TypeFace = typeFace;
            Bold = bold;
            Italic = italic;
            CharacterSet = characterSet;
            PitchAndFamily = pitchAndFamily;
        }

        public string TypeFace { get; }

        public bool Bold { get; }

        public bool Italic { get; }

        public int CharacterSet { get; }

        public int PitchAndFamily { get; }
    }
}
