/*
 * Edits a polyline entity's configuration in three parts: the base class's settings, a line style
 * editor and a text style editor. Has-changes, save and revert each apply to all three.
 */
namespace ElleVo.Maps.ViewModels
{
    public class PolylineEntityConfigViewModel : EntityConfigViewModel
    {
        PolylineEntityConfig polylineEntityConfig;

        public PolylineEntityConfigViewModel(PolylineEntityConfig polylineEntityConfig) : base (polylineEntityConfig)
        {
            if (polylineEntityConfig == null)
                throw new System.ArgumentNullException();

            PolylineEntityConfig = polylineEntityConfig;
        }

        public PolylineEntityConfig PolylineEntityConfig
        {
            get
            {
                return polylineEntityConfig;
            }
            protected set
            {
                if (polylineEntityConfig != value)
                {
                    polylineEntityConfig = value;
                    // Both editors are rebuilt only when a different config object is assigned, so
                    // reassigning the same one keeps their pending edits.
                    LineConfigViewModel = new LineConfigViewModel(polylineEntityConfig.Line);
                    TextConfigViewModel = new TextConfigViewModel(polylineEntityConfig.Text);
                }
            }
        }

        public LineConfigViewModel LineConfigViewModel { get; private set; }

        public TextConfigViewModel TextConfigViewModel { get; private set; }

        public override bool HasChanges()
        {
            return base.HasChanges() ||
                   LineConfigViewModel.HasChanges() ||
                   TextConfigViewModel.HasChanges();
        }

        public override void SaveChanges()
        {
            // Saving runs when any part has changes. Each nested editor's SaveChanges is then
            // called here, line first, then text, then the base.
            if (HasChanges())
            {                
                LineConfigViewModel.SaveChanges();
                TextConfigViewModel.SaveChanges();
                base.SaveChanges();
            }
        }

        public override void RevertChanges()
        {
            LineConfigViewModel.RevertChanges();
            TextConfigViewModel.RevertChanges();
            base.RevertChanges();
        }
    }
}
