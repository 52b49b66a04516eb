namespace ElleVo.Geodetics.Views
{
    /// <summary>
    /// Edits the user-defined projected reference systems held by its data context.
    /// </summary>
    public class EditUserProjectedCrsesView : GeodesyDialogWindow
    {
        public EditUserProjectedCrsesView()
            : base("User Projected CRS", false)
        {
        }
    }
}
