/*
 * Edits a line entity's configuration in two parts. The base class handles its own settings and a
 * nested LineConfigViewModel handles the line style. Has-changes, save and revert each apply to
 * both parts.
 */
namespace ElleVo.Maps.ViewModels
{
    public class LineEntityConfigViewModel : EntityConfigViewModel
    {
        LineEntityConfig lineEntityConfig;

        public LineEntityConfigViewModel(LineEntityConfig lineEntityConfig) : base (lineEntityConfig)
        {
            if (lineEntityConfig == null)
                throw new System.ArgumentNullException();

            LineEntityConfig = lineEntityConfig;
        }

        public LineEntityConfig LineEntityConfig
        {
            get
            {
                return lineEntityConfig;
            }
            protected set
            {
                if (lineEntityConfig != value)
                {
                    lineEntityConfig = value;
                    // A new line editor is built only when a different config object is assigned,
                    // so reassigning the same one keeps pending line edits.
                    LineConfigViewModel = new LineConfigViewModel(lineEntityConfig.Line);
                }
            }
        }

        public LineConfigViewModel LineConfigViewModel { get; private set; }

        public override bool HasChanges()
        {
            return base.HasChanges() ||
                   LineConfigViewModel.HasChanges();
        }

        public override void SaveChanges()
        {
            if (HasChanges())
            {
                // The line editor saves only if it has changes of its own, so the combined check
                // here can pass on base changes alone.
                LineConfigViewModel.SaveChanges();
                base.SaveChanges();
            }
        }

        public override void RevertChanges()
        {
            LineConfigViewModel.RevertChanges();
            base.RevertChanges();
        }
    }   
}
