// Stand-in for Autodesk AutoCAD (a CAD host): a hatch: boundary loops filled solid or with a line pattern.
using System.Collections.Generic;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public class Hatch : Entity
    {
        private readonly List<HatchLoop> loops = new List<HatchLoop>();
        private readonly List<PatternDefinition> patternDefinitions = new List<PatternDefinition>();

        public bool IsSolidFill { get; set; }

        public string PatternName { get; set; }

        public int NumberOfLoops => loops.Count;

        public int NumberOfPatternDefinitions => patternDefinitions.Count;

        public HatchLoop GetLoopAt(int loopIndex) => loops[loopIndex];

        public PatternDefinition GetPatternDefinitionAt(int index) => patternDefinitions[index];

        public override string ToString() => Describe($"Pattern={(IsSolidFill ? "SOLID" : PatternName)}\tLoops={NumberOfLoops}");
    }
}
