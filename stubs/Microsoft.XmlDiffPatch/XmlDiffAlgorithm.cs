// Stand-in for Microsoft.XmlDiffPatch: the choice of compare algorithm (this stand-in runs one tree compare for all).
namespace Microsoft.XmlDiffPatch
{
    public enum XmlDiffAlgorithm
    {
        Precise,
    }
}
