namespace ElleVo.Geodetics.Views
{
    /// <summary>
    /// Edits the user-defined vertical reference systems held by its data context.
    /// </summary>
    public class EditUserVerticalCrsesView : GeodesyDialogWindow
    {
        public EditUserVerticalCrsesView()
            : base("User Vertical CRS", false)
        {
        }
    }
}
