/*
 * Edits a fixed-length field definition. It adds FieldStart and FieldSize copies, taken from the
 * model in the constructor, on top of the base buffer. Each override of HasChanges, SaveChanges
 * and RevertChanges runs the base version first and then checks these two values.
 */
namespace ElleVo.Common.ViewModels
{
    public class FixedLengthFieldDefinitionViewModel : FieldDefinitionViewModel
    {
        private int fieldStart;
        private int fieldSize;

        public FixedLengthFieldDefinitionViewModel(FixedLengthFieldDefinition fixedLengthFd)
            : base(fixedLengthFd)
        {
            fieldStart = fixedLengthFd.FieldStart;
            fieldSize = fixedLengthFd.FieldSize;
        }

        /// <summary>
        /// The constructor only accepts a FixedLengthFieldDefinition, so this cast matches the
        /// stored model.
        /// </summary>
        private FixedLengthFieldDefinition FixedLengthFd { get { return this.fieldDefinition as FixedLengthFieldDefinition; } }

        public int FieldStart
        {
            get
            {
                return fieldStart;
            }
            set
            {
                // Start and size are stored without range checks or equality tests. Each set
                // raises a notification.
                fieldStart = value;
                RaisePropertyChanged("FieldStart");
            }
        }

        public int FieldSize
        {
            get
            {
                return fieldSize;
            }
            set
            {
                fieldSize = value;
                RaisePropertyChanged("FieldSize");
            }
        }

        public override void RevertChanges()
        {
            base.RevertChanges();
            // Only values that differ are assigned, so unchanged properties raise no notification.
            if (fieldSize != FixedLengthFd.FieldSize)
            {
                FieldSize = FixedLengthFd.FieldSize;
            }
            if (fieldStart != FixedLengthFd.FieldStart)
            {
                FieldStart = FixedLengthFd.FieldStart;
            }
        }

        public override void SaveChanges()
        {
            // The base save calls UpdateField on the model before FieldSize and FieldStart are
            // written below.
            base.SaveChanges();
            if (FixedLengthFd.FieldSize != fieldSize)
            {
                FixedLengthFd.FieldSize = fieldSize;
            }
            if (FixedLengthFd.FieldStart != fieldStart)
            {
                FixedLengthFd.FieldStart = fieldStart;
            }
        }

        public override bool HasChanges()
        {
            // Any shared-field difference returns true before the fixed-length values are
            // compared.
            if (base.HasChanges())
            {
                return true;
            }
            if (FixedLengthFd.FieldSize != fieldSize)
            {
                return true;
            }
            if (FixedLengthFd.FieldStart != fieldStart)
            {
                return true;
            }
            return false;
        }
    }
}
