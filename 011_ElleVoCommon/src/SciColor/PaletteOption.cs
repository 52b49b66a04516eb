namespace ElleVo.Common.SciColor
{
    /// <summary>
    /// A palette that the user can pick, by the name that ColorMap looks it up with.
    /// </summary>
    public class PaletteOption
    {
        public PaletteOption(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public override string ToString() => Name;
    }
}
