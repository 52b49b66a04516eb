/*
 * Edits a delimited field definition. On top of the base edit buffer it adds TrimStart and TrimEnd
 * copies. Both values are read from the model in the constructor and then change only in the view
 * model. HasChanges, SaveChanges and RevertChanges each run the base version first and then handle
 * the two trim values.
 */
namespace ElleVo.Common.ViewModels
{
    public class DelimitedFieldDefinitionViewModel : FieldDefinitionViewModel
    {
        private int trimStart;
        private int trimEnd;

        public DelimitedFieldDefinitionViewModel(DelimitedFieldDefinition delimitedFd)
            : base(delimitedFd)
        {
            trimEnd = delimitedFd.TrimEnd;
            trimStart = delimitedFd.TrimStart;
        }

        /// <summary>
        /// The constructor only accepts a DelimitedFieldDefinition, so this cast matches the object
        /// the base class stores.
        /// </summary>
        private DelimitedFieldDefinition DelimitedFd { get { return this.fieldDefinition as DelimitedFieldDefinition; } }

        public int TrimStart
        {
            get
            {
                return trimStart;
            }
            set
            {
                // Neither trim setter checks the range or equality, so every assignment raises a
                // notification.
                trimStart = value;
                RaisePropertyChanged("TrimStart");
            }
        }

        public int TrimEnd
        {
            get
            {
                return trimEnd;
            }
            set
            {
                trimEnd = value;
                RaisePropertyChanged("TrimEnd");
            }
        }

        public override void RevertChanges()
        {
            base.RevertChanges();
            // Comparing first means only values that really differ are assigned, which keeps
            // notifications to the changed properties.
            if (DelimitedFd.TrimEnd != this.TrimEnd)
            {
                this.TrimEnd = DelimitedFd.TrimEnd;
            }
            if (DelimitedFd.TrimStart != this.TrimStart)
            {
                this.TrimStart = DelimitedFd.TrimStart;
            }
        }

        public override void SaveChanges()
        {
            // The base save calls UpdateField on the model before the trim values below are
            // written to it.
            base.SaveChanges();
            if (DelimitedFd.TrimEnd != this.TrimEnd)
            {
                DelimitedFd.TrimEnd = this.TrimEnd;
            }
            if (DelimitedFd.TrimStart != this.TrimStart)
            {
                DelimitedFd.TrimStart = this.TrimStart;
            }
        }

        public override bool HasChanges()
        {
            // Any difference in the shared fields returns true before the trim values are
            // compared.
            if (base.HasChanges())
            {
                return true;
            }
            if (DelimitedFd.TrimEnd != this.TrimEnd)
            {
                return true;
            }
            if (DelimitedFd.TrimStart != this.TrimStart)
            {
                return true;
            }

            return false;
        }
    }
}
