/*
 * Two entity config view models extend the base entity settings with ellipse settings, and the
 * annotated kind adds text settings as well. Each wraps parts of its config in child view models
 * built from the config's Ellipse and, for the annotated kind, Text parts. Both forward
 * HasChanges, SaveChanges and RevertChanges to their children as well as to the base class.
 * HasChanges is true when the base or any child reports a change, SaveChanges saves the children
 * before the base, and RevertChanges reverts the children before the base.
 */
using System;

namespace ElleVo.Maps.ViewModels
{
    public class EllipseEntityConfigViewModel : EntityConfigViewModel
    {
        public EllipseEntityConfigViewModel(EllipseEntityConfig ellipseEntityConfig)
            : base(ellipseEntityConfig)
        {
            if (ellipseEntityConfig == null)
            {
                throw new ArgumentNullException();
            }

            // The base constructor has already loaded visibility, opacity and scale fields; this
            // assignment builds the ellipse child view model, whose own constructor loads the
            // ellipse values.
            EllipseEntityConfig = ellipseEntityConfig; 
        }

        public EllipseEntityConfig EllipseEntityConfig
        {
            get { return ellipseEntityConfig; }
            protected set
            {
                if (ellipseEntityConfig != value)
                {
                    ellipseEntityConfig = value;
                    // A new child view model replaces any earlier one, so edits buffered in the
                    // old child are dropped when a different config is assigned.
                    EllipseConfigViewModel = new EllipseConfigViewModel(ellipseEntityConfig.Ellipse);
                }
            }
        }

        public EllipseConfigViewModel EllipseConfigViewModel { get; private set; }

        public override bool HasChanges()
        {
            return base.HasChanges() || EllipseConfigViewModel.HasChanges();
        }

        public override void SaveChanges()
        {
            // The child is saved first, then base.SaveChanges writes the shared fields and, when
            // its own change check passes, ends with NotifyChanged on the entity config.
            if (!HasChanges()) return;

            EllipseConfigViewModel.SaveChanges();
            base.SaveChanges();
        }

        public override void RevertChanges()
        {
            EllipseConfigViewModel.RevertChanges();
            base.RevertChanges();
        }

        private EllipseEntityConfig ellipseEntityConfig;
    }

    public class AnnotatedEllipseEntityConfigViewModel : EntityConfigViewModel
    {
        public AnnotatedEllipseEntityConfigViewModel(AnnotatedEllipseEntityConfig annotatedEllipseEntityConfig) 
            : base(annotatedEllipseEntityConfig)
        {
            if (annotatedEllipseEntityConfig == null)
            {
                throw new ArgumentNullException();
            }

            AnnotatedEllipseEntityConfig = annotatedEllipseEntityConfig;
        }

        public AnnotatedEllipseEntityConfig AnnotatedEllipseEntityConfig
        {
            get { return annotatedEllipseEntityConfig; }
            protected set
            {
                if (annotatedEllipseEntityConfig != value)
                {
                    annotatedEllipseEntityConfig = value;
                    // Both children are rebuilt from the new config's Ellipse and Text parts
                    // before RevertChanges runs, since RevertChanges reverts each of them.
                    EllipseConfigViewModel = new EllipseConfigViewModel(annotatedEllipseEntityConfig.Ellipse);
                    TextConfigViewModel = new TextConfigViewModel(annotatedEllipseEntityConfig.Text);
                    RevertChanges();
                }
            }
        }

        public EllipseConfigViewModel EllipseConfigViewModel { get; private set; }
        public TextConfigViewModel TextConfigViewModel { get; private set; }

        /// <inheritdoc />
        public override void AssignFrom(EntityConfigViewModel source)
        {
            base.AssignFrom(source);

            // Child settings are copied only when the source is also an annotated ellipse view
            // model; for any other source only the base copy happens.
            if (source is AnnotatedEllipseEntityConfigViewModel)
            {
                EllipseConfigViewModel.AssignFrom((source as AnnotatedEllipseEntityConfigViewModel).EllipseConfigViewModel);
                TextConfigViewModel.AssignFrom((source as AnnotatedEllipseEntityConfigViewModel).TextConfigViewModel);
            }
        }

        /// <inheritdoc />
        public override bool HasChanges()
        {
            return base.HasChanges() || EllipseConfigViewModel.HasChanges() || TextConfigViewModel.HasChanges();
        }

        /// <inheritdoc />
        public override void SaveChanges()
        {
            if (!HasChanges()) return;

            EllipseConfigViewModel.SaveChanges();
            TextConfigViewModel.SaveChanges();
            base.SaveChanges();
        }

        /// <inheritdoc />
        public override void RevertChanges()
        {
            // Children revert before the base; base.RevertChanges reloads visibility, opacity and
            // scale limits from the entity config.
            EllipseConfigViewModel.RevertChanges();
            TextConfigViewModel.RevertChanges();
            base.RevertChanges();
        }

        private AnnotatedEllipseEntityConfig annotatedEllipseEntityConfig;
    }
}
